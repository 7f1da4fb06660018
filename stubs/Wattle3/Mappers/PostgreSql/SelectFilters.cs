// Stand-in for the SydeVia.Wattle3 framework: select filters made over the schema description.

using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql.Schema;

namespace SydeVia.Wattle3.Mappers.PostgreSql
{
    /// <summary>
    /// Equality conditions on fields of one schema object; the mapper of that object applies them.
    /// </summary>
    public interface IPostgreSqlMapperSelectFilter : IMapperSelectFilter
    {
        Guid ObjectId { get; }

        IReadOnlyList<KeyValuePair<string, object>> Conditions { get; }
    }

    public interface IPostgreSqlMapperSelectFilterFactory
    {
        IPostgreSqlMapperSelectFilter Create(Guid objectId, IReadOnlyDictionary<string, object> fieldValues);
    }

    public sealed class PostgreSqlMapperSelectFilterContext
    {
        public PostgreSqlMapperSelectFilterContext(PostgreSqlSchemaQueries schema)
        {
            Schema = schema;
        }

        public PostgreSqlSchemaQueries Schema { get; }
    }

    /// <summary>
    /// Makes a filter only from fields that the object has and that may be filtered on (Where).
    /// </summary>
    public sealed class PostgreSqlMapperSelectFilterFactory : IPostgreSqlMapperSelectFilterFactory
    {
        private readonly PostgreSqlMapperSelectFilterContext m_context;

        public PostgreSqlMapperSelectFilterFactory(PostgreSqlMapperSelectFilterContext context)
        {
            m_context = context;
        }

        public IPostgreSqlMapperSelectFilter Create(Guid objectId, IReadOnlyDictionary<string, object> fieldValues)
        {
            var schemaObject = m_context.Schema.Objects.FirstOrDefault(o => o.Id == objectId)
                ?? throw new ArgumentException($"Объект '{objectId}' не описан в схеме.", nameof(objectId));
            var conditions = new List<KeyValuePair<string, object>>();
            foreach (var fieldValue in fieldValues)
            {
                var field = schemaObject.Fields.FirstOrDefault(f => f.Name == fieldValue.Key)
                    ?? throw new ArgumentException($"У объекта '{schemaObject.Description}' нет поля '{fieldValue.Key}'.", nameof(fieldValues));
                if (!field.Where)
                {
                    throw new ArgumentException($"По полю '{field.Name}' объекта '{schemaObject.Description}' нельзя фильтровать.", nameof(fieldValues));
                }
                conditions.Add(new KeyValuePair<string, object>(field.Name, fieldValue.Value));
            }
            return new PostgreSqlMapperSelectFilter(objectId, conditions);
        }

        private sealed class PostgreSqlMapperSelectFilter : IPostgreSqlMapperSelectFilter
        {
            public PostgreSqlMapperSelectFilter(Guid objectId, IReadOnlyList<KeyValuePair<string, object>> conditions)
            {
                ObjectId = objectId;
                Conditions = conditions;
            }

            public Guid ObjectId { get; }

            public IReadOnlyList<KeyValuePair<string, object>> Conditions { get; }
        }
    }
}
