// Stand-in for the SydeVia.Wattle3 framework: the description of the objects a select filter may name.

namespace SydeVia.Wattle3.Mappers.PostgreSql.Schema
{
    public sealed class PostgreSqlSchemaQueries
    {
        public List<PostgreSqlSchemaObjectQuey> Objects { get; } = new List<PostgreSqlSchemaObjectQuey>();
    }

    public sealed class PostgreSqlSchemaObjectQuey
    {
        public string Description { get; set; }

        public Guid Id { get; set; }

        public Guid IdentityFieldId { get; set; }

        public List<PostgreSqlSchemaFieldQuey> Fields { get; } = new List<PostgreSqlSchemaFieldQuey>();
    }

    public sealed class PostgreSqlSchemaFieldQuey
    {
        public string Description { get; set; }

        public Guid Id { get; set; }

        /// <summary>
        /// The field may be sorted on.
        /// </summary>
        public bool Order { get; set; }

        /// <summary>
        /// The field may be filtered on.
        /// </summary>
        public bool Where { get; set; }

        public string Name { get; set; }

        public object EvaluatedValue { get; set; }
    }
}
