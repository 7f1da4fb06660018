// Stand-in for the SydeVia.Wattle3 framework: the PostgreSQL session, one open connection in autocommit mode.

using Npgsql;
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Wattle3.Mappers.PostgreSql
{
    public interface IPostgreSqlMappersSession
    {
        NpgsqlCommand CreateCommand();

        ValueTask<NpgsqlCommand> CreateCommandAsync(CancellationToken cancellationToken);
    }

    /// <summary>
    /// A session over one open connection; it is its own host and gives every command the
    /// timeout it was opened with. Each statement commits on its own.
    /// </summary>
    public sealed class PostgreSqlMappersSession : IMappersSession, IHostMappersSession, IPostgreSqlMappersSession, IDisposable
    {
        private readonly NpgsqlConnection m_connection;
        private readonly int m_commandTimeout;

        public PostgreSqlMappersSession(NpgsqlConnection connection, int commandTimeout)
        {
            m_connection = connection;
            m_commandTimeout = commandTimeout;
        }

        public IMappersSession GetMappersSession()
        {
            return this;
        }

        public ValueTask<IMappersSession> GetMappersSessionAsync(CancellationToken cancellationToken)
        {
            return ValueTask.FromResult<IMappersSession>(this);
        }

        public NpgsqlCommand CreateCommand()
        {
            var command = m_connection.CreateCommand();
            command.CommandTimeout = m_commandTimeout;
            return command;
        }

        public ValueTask<NpgsqlCommand> CreateCommandAsync(CancellationToken cancellationToken)
        {
            return ValueTask.FromResult(CreateCommand());
        }

        public void Dispose()
        {
            m_connection.Dispose();
        }
    }
}
