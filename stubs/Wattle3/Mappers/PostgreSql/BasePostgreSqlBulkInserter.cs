// Stand-in for the SydeVia.Wattle3 framework: bulk insert through PostgreSQL's binary COPY.

using Npgsql;

namespace SydeVia.Wattle3.Mappers.PostgreSql
{
    /// <summary>
    /// Runs the COPY command of GetImportCommand on the session's connection, writes one row per
    /// item through DoInsertObject and completes the import; rows are stored only on completion.
    /// </summary>
    public abstract class BasePostgreSqlBulkInserter<T>
    {
        protected abstract ValueTask DoInsertObjectAsync(NpgsqlBinaryImporter binaryImport, T instance, CancellationToken cancellationToken = default);

        protected abstract void DoInsertObject(NpgsqlBinaryImporter binaryImport, T instance);

        protected abstract string GetImportCommand();

        public void Insert(IPostgreSqlMappersSession session, IEnumerable<T> data)
        {
            using var command = session.CreateCommand();
            using var binaryImport = command.Connection!.BeginBinaryImport(GetImportCommand());
            foreach (var instance in data)
            {
                binaryImport.StartRow();
                DoInsertObject(binaryImport, instance);
            }
            binaryImport.Complete();
        }

        public async ValueTask InsertAsync(IPostgreSqlMappersSession session, IEnumerable<T> data, CancellationToken cancellationToken)
        {
            await using var command = await session.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
            await using var binaryImport = await command.Connection!.BeginBinaryImportAsync(GetImportCommand(), cancellationToken).ConfigureAwait(false);
            foreach (var instance in data)
            {
                await binaryImport.StartRowAsync(cancellationToken).ConfigureAwait(false);
                await DoInsertObjectAsync(binaryImport, instance, cancellationToken).ConfigureAwait(false);
            }
            await binaryImport.CompleteAsync(cancellationToken).ConfigureAwait(false);
        }
    }
}
