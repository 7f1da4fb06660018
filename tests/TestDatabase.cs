using Npgsql;
using SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.PostgreSql;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

/// <summary>
/// A fresh database made from src/schema.sql on the server that BACKEND_DB names, dropped at the end of the run.
/// </summary>
public sealed class TestDatabase : IDisposable
{
    private readonly string m_adminConnectionString;
    private readonly string m_name = "backend_test_" + Guid.NewGuid().ToString("N");

    public TestDatabase()
    {
        var server = Environment.GetEnvironmentVariable("BACKEND_DB")
            ?? throw new InvalidOperationException("BACKEND_DB must hold an Npgsql connection string.");
        m_adminConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = "postgres", Pooling = false }.ConnectionString;
        Execute(m_adminConnectionString, $"CREATE DATABASE {m_name}");
        ConnectionString = new NpgsqlConnectionStringBuilder(server) { Database = m_name }.ConnectionString;
        Execute(ConnectionString, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
    }

    public string ConnectionString { get; }

    public static void Execute(string connectionString, string sql)
    {
        using var connection = new NpgsqlConnection(connectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Empties every table, so each test starts from the schema alone.
    /// </summary>
    public void Clear()
    {
        Execute(ConnectionString, @"DO $$ DECLARE t text; BEGIN
FOR t IN SELECT tablename FROM pg_tables WHERE schemaname = 'public' LOOP EXECUTE 'TRUNCATE ' || quote_ident(t); END LOOP; END $$;");
    }

    public void Dispose()
    {
        NpgsqlConnection.ClearAllPools();
        Execute(m_adminConnectionString, $"DROP DATABASE IF EXISTS {m_name} WITH (FORCE)");
    }
}

[CollectionDefinition("Database")]
public sealed class DatabaseCollection : ICollectionFixture<TestDatabase>
{
}

/// <summary>
/// Each test gets empty tables, the Mappers registry over the test database and an open session, as a caller would.
/// </summary>
[Collection("Database")]
public abstract class DatabaseTest : IDisposable
{
    protected DatabaseTest(TestDatabase database)
    {
        Database = database;
        database.Clear();
        Mappers = new Mappers(new MappersExceptionPolicy(), database.ConnectionString, null, commandTimeout: 30);
        Session = Mappers.OpenSession();
    }

    protected TestDatabase Database { get; }

    protected Mappers Mappers { get; }

    protected PostgreSqlMappersSession Session { get; }

    protected T Mapper<T>(Guid mapperId)
    {
        return (T)Mappers.GetMapper(mapperId);
    }

    /// <summary>
    /// Runs SQL behind the mappers' back.
    /// </summary>
    protected void Sql(string sql)
    {
        TestDatabase.Execute(Database.ConnectionString, sql);
    }

    /// <summary>
    /// Reads one value behind the mappers' back.
    /// </summary>
    protected object Scalar(string sql)
    {
        using var connection = new NpgsqlConnection(Database.ConnectionString);
        connection.Open();
        using var command = new NpgsqlCommand(sql, connection);
        return command.ExecuteScalar();
    }

    public void Dispose()
    {
        Session.Dispose();
    }
}
