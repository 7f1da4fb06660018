/*
 * Bulk-loads TablePartitionDtoNew objects into the TablePartition table through PostgreSQL binary
 * COPY. GetImportCommand names nine columns, and both DoInsertObject variants write one field per
 * column in that same order with matching types. Binary COPY matches fields by position, not by
 * name, so the column list and both write sequences must change together.
 */
#nullable enable

using System.Threading;
using System.Threading.Tasks;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers.PostgreSql;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    internal class BulkInsertDataReaderTablePartition : BasePostgreSqlBulkInserter<TablePartitionDtoNew>
    {
        /// <summary>
        /// Writes the same nine fields with the same types as DoInsertObject, passing the token to
        /// each write; any change here must also be made there.
        /// </summary>
        protected override async ValueTask DoInsertObjectAsync(
            Npgsql.NpgsqlBinaryImporter binaryImport,
            TablePartitionDtoNew instance,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Each write fills the next column of the current row, so reordering these lines puts
            // values into the wrong columns or triggers a server type error.
            await binaryImport.WriteAsync(instance.Id, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
            // NpgsqlDbType.Timestamp is timestamp without time zone, while Day is sent as a date
            // with no time part.
            await binaryImport.WriteAsync(instance.CreateDate, NpgsqlTypes.NpgsqlDbType.Timestamp, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.TableName, NpgsqlTypes.NpgsqlDbType.Text, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.PartitionName, NpgsqlTypes.NpgsqlDbType.Text, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.Day, NpgsqlTypes.NpgsqlDbType.Date, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.MinGroupId, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.MaxNotIncludeGroupId, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.MinId, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.MaxNotIncludeId, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
        }

        protected override void DoInsertObject(
            Npgsql.NpgsqlBinaryImporter binaryImport,
            TablePartitionDtoNew instance)
        {
            binaryImport.Write(instance.Id, NpgsqlTypes.NpgsqlDbType.Bigint);
            binaryImport.Write(instance.CreateDate, NpgsqlTypes.NpgsqlDbType.Timestamp);
            binaryImport.Write(instance.TableName, NpgsqlTypes.NpgsqlDbType.Text);
            binaryImport.Write(instance.PartitionName, NpgsqlTypes.NpgsqlDbType.Text);
            binaryImport.Write(instance.Day, NpgsqlTypes.NpgsqlDbType.Date);
            binaryImport.Write(instance.MinGroupId, NpgsqlTypes.NpgsqlDbType.Bigint);
            binaryImport.Write(instance.MaxNotIncludeGroupId, NpgsqlTypes.NpgsqlDbType.Bigint);
            binaryImport.Write(instance.MinId, NpgsqlTypes.NpgsqlDbType.Bigint);
            binaryImport.Write(instance.MaxNotIncludeId, NpgsqlTypes.NpgsqlDbType.Bigint);
        }

        protected override string GetImportCommand()
        {
            // The line breaks count only as whitespace to SQL, and PostgreSQL folds unquoted names
            // to lowercase, so they resolve as tablepartition, createdate and so on.
            return "COPY TablePartition (Id,\r\nCreateDate,\r\nTableName,\r\nPartitionName,\r\nDay,\r\nMinGroupId,\r\nMaxNotIncludeGroupId,\r\nMinId,\r\nMaxNotIncludeId) FROM STDIN (FORMAT BINARY)\r\n";
        }
    }
}
