// Stand-in for the SydeVia.Wattle3 framework: the registry of mappers over one PostgreSQL database.

using Npgsql;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Utils;

namespace SydeVia.Wattle3.Mappers.PostgreSql
{
    /// <summary>
    /// Keeps one mapper per MapperId and opens sessions over the connection string.
    /// </summary>
    public abstract class BasePostgreSqlMappers
    {
        private readonly Dictionary<Guid, IMapper> m_mappers = new Dictionary<Guid, IMapper>();
        private readonly string m_connectionString;
        private readonly int m_commandTimeout;

        protected BasePostgreSqlMappers(IMappersExceptionPolicy exceptionPolicy, string connectionString, ITimeService timeService, TimeSpan? timeStatisticsStep, int commandTimeout)
        {
            ExceptionPolicy = exceptionPolicy;
            m_connectionString = connectionString;
            m_commandTimeout = commandTimeout;
        }

        protected IMappersExceptionPolicy ExceptionPolicy { get; }

        protected virtual string GetMapperDisplayName(Guid mapperId)
        {
            return mapperId.ToString();
        }

        protected void AddMapper(IMapper mapper)
        {
            m_mappers.Add(mapper.MapperId, mapper);
        }

        /// <summary>
        /// Hands back the mapper it removed, or null when none was registered under the id.
        /// </summary>
        protected IMapper RemoveMapper(Guid mapperId)
        {
            m_mappers.Remove(mapperId, out var mapper);
            return mapper;
        }

        public IMapper GetMapper(Guid mapperId)
        {
            if (!m_mappers.TryGetValue(mapperId, out var mapper))
            {
                throw new KeyNotFoundException($"Маппер '{GetMapperDisplayName(mapperId)}' [{mapperId}] не зарегистрирован.");
            }
            return mapper;
        }

        /// <summary>
        /// Opens a connection; the session closes it when disposed.
        /// </summary>
        public PostgreSqlMappersSession OpenSession()
        {
            var connection = new NpgsqlConnection(m_connectionString);
            connection.Open();
            return new PostgreSqlMappersSession(connection, m_commandTimeout);
        }
    }
}
