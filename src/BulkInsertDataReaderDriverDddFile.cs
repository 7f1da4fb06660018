/*
 * Streams DriverDddFileDtoNew objects into the driver_ddd_file table through a PostgreSQL binary
 * COPY. The base inserter supplies the COPY command from GetImportCommand and then calls the async
 * or sync write method once per object. Each object becomes one row of five typed values. The
 * order of those values must match the column list in the command.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using NpgsqlTypes;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Utils;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using Npgsql;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Класс массового вставлятора объектов DriverDddFileDtoNew.
    /// </summary>
    internal class BulkInsertDataReaderDriverDddFile: BasePostgreSqlBulkInserter<DriverDddFileDtoNew>
    {
        /// <inheritdoc/>
        protected override async ValueTask DoInsertObjectAsync(
            NpgsqlBinaryImporter binaryImport,
            DriverDddFileDtoNew instance,
            CancellationToken cancellationToken = default)
        {
            // Values are written in the same order as the columns in GetImportCommand; reordering
            // or dropping one would put values in the wrong columns or break the row.
            await binaryImport.WriteAsync(
                instance.Id,
                NpgsqlDbType.Bigint, 
                cancellationToken).ConfigureAwait(false);
            // Revision is not read from the instance: every row written here gets
            // Constants.StartRevision.
            await binaryImport.WriteAsync(
                Constants.StartRevision,
                NpgsqlDbType.Bigint, 
                cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(
                instance.CreateDate,
                NpgsqlDbType.Timestamp, 
                cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(
                instance.DriverId,
                NpgsqlDbType.Bigint, 
                cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(
                instance.Data,
                NpgsqlDbType.Bytea, 
                cancellationToken).ConfigureAwait(false);
        }
        
        /// <inheritdoc/>
        protected override void DoInsertObject(
            NpgsqlBinaryImporter binaryImport,
            DriverDddFileDtoNew instance)
        {
            // Synchronous twin of DoInsertObjectAsync; any change to the columns or their types
            // must be made in both, or the two paths will write different rows.
            binaryImport.Write(
                instance.Id,
                NpgsqlDbType.Bigint);
            binaryImport.Write(
                Constants.StartRevision,
                NpgsqlDbType.Bigint);
            binaryImport.Write(
                instance.CreateDate,
                NpgsqlDbType.Timestamp);
            binaryImport.Write(
                instance.DriverId,
                NpgsqlDbType.Bigint);
            binaryImport.Write(
                instance.Data,
                NpgsqlDbType.Bytea);
        }
        
        /// <inheritdoc/>
        protected override string GetImportCommand()
        {
            // Column names are unquoted, so PostgreSQL folds them to lower case; for example
            // CreateDate targets the column createdate.
            var sb = new StringBuilder();
            sb.Append("COPY "); 
            sb.Append("driver_ddd_file"); 
            sb.Append(" (");
            sb.Append("Id"); 
            sb.Append(",\r\n");
            sb.Append("Revision"); 
            sb.Append(",\r\n");
            sb.Append("CreateDate"); 
            sb.Append(",\r\n");
            sb.Append("DriverId"); 
            sb.Append(",\r\n");
            sb.Append("Data"); 
            sb.Append(")");
            // Binary format is needed because the write methods send typed binary values, not
            // text.
            sb.Append(" FROM STDIN (FORMAT BINARY)");
            sb.Append("\r\n");
            return sb.ToString();
        }
    }
}
