// Stand-in for the SydeVia.Wattle3 framework: the base of every PostgreSQL mapper.

using System.Reflection;
using System.Text;
using Npgsql;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Wattle3.Mappers.PostgreSql
{
    /// <summary>
    /// Holds a mapper's id and exception policy, completes its SQL texts with the select filter,
    /// and keeps its cache of actual records (none when no cache is handed in) and its revisions.
    /// </summary>
    public abstract class BasePostgreSqlMapper<T> : IMapper
    {
        private static readonly PropertyInfo s_idProperty = typeof(T).GetProperty("Id");

        protected readonly IMappersExceptionPolicy m_exceptionPolicy;

        private readonly IMemoryCache<T, long> m_actualDtoMemoryCache;

        private long m_lastRevision = Constants.StartRevision;

        protected BasePostgreSqlMapper(
            string description,
            Guid mapperId,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
            IMappersExceptionPolicy exceptionPolicy,
            IInfrastructureMonitorMapper infrastructureMonitor = null,
            IMemoryCache<T, long> actualDtoMemoryCache = null)
        {
            m_exceptionPolicy = exceptionPolicy;
            MapperId = mapperId;
            m_actualDtoMemoryCache = actualDtoMemoryCache;
        }

        public Guid MapperId { get; }

        /// <summary>
        /// Appends to the command text the condition (the mapper's own where text and the filter's
        /// conditions, joined with AND), then ORDER BY orderBy, then the limit text as given.
        /// </summary>
        protected void ExpandCommand(NpgsqlCommand command, string where = null, string orderBy = null, string limit = null, IPostgreSqlMapperSelectFilter selectFilter = null)
        {
            var conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(where))
            {
                conditions.Add(where);
            }
            if (selectFilter != null)
            {
                if (selectFilter.ObjectId != MapperId)
                {
                    throw new ArgumentException($"Фильтр выборки объекта '{selectFilter.ObjectId}' не подходит мапперу '{MapperId}'.", nameof(selectFilter));
                }
                foreach (var condition in selectFilter.Conditions)
                {
                    var parameterName = $"@__Filter{command.Parameters.Count}";
                    conditions.Add($"({condition.Key} = {parameterName})");
                    command.Parameters.Add(new NpgsqlParameter(parameterName, condition.Value ?? DBNull.Value));
                }
            }
            var text = new StringBuilder(command.CommandText);
            if (conditions.Count > 0)
            {
                text.Append(" WHERE ").Append(string.Join(" AND ", conditions));
            }
            if (!string.IsNullOrWhiteSpace(orderBy))
            {
                text.Append(" ORDER BY ").Append(orderBy);
            }
            if (!string.IsNullOrWhiteSpace(limit))
            {
                text.Append(' ').Append(limit);
            }
            command.CommandText = text.ToString();
        }

        /// <summary>
        /// The count form: the filter first, then the mapper's own where text.
        /// </summary>
        protected void ExpandCommand(NpgsqlCommand command, IPostgreSqlMapperSelectFilter filter, string where = null)
        {
            ExpandCommand(command, where, null, null, filter);
        }

        protected bool TryGetFromCache(long id, out T value)
        {
            if (m_actualDtoMemoryCache == null)
            {
                value = default;
                return false;
            }
            return m_actualDtoMemoryCache.TryGet(id, out value);
        }

        protected void Remove(long id)
        {
            m_actualDtoMemoryCache?.Remove(id);
        }

        /// <summary>
        /// Sessions run in autocommit, so the actual state goes into the cache at once.
        /// </summary>
        protected void AddActualState(IPostgreSqlMappersSession session, T dto)
        {
            m_actualDtoMemoryCache?.Set((long)s_idProperty.GetValue(dto), dto);
        }

        protected void RemoveActualState(IPostgreSqlMappersSession session, long id)
        {
            m_actualDtoMemoryCache?.Remove(id);
        }

        /// <summary>
        /// Makes every later NewRevision greater than a revision read from the database.
        /// </summary>
        protected void SeedRevision(long revision)
        {
            long last;
            while ((last = Interlocked.Read(ref m_lastRevision)) < revision)
            {
                if (Interlocked.CompareExchange(ref m_lastRevision, revision, last) == last) { return; }
            }
        }

        /// <summary>
        /// A revision greater than every revision seeded or issued before.
        /// </summary>
        protected long NewRevision()
        {
            return Interlocked.Increment(ref m_lastRevision);
        }
    }
}
