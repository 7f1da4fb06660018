/*
 * Streams driver DDD file records into the driver_ddd_file_data table through PostgreSQL binary
 * COPY, one row per DTO instance. GetImportCommand supplies the COPY statement that opens the
 * binary import, and the two DoInsertObject overloads, async and sync, write each row's six fields
 * into that importer. The two overloads must write identical columns, types and order, so a change
 * to one needs the same change in the other and in the command.
 */
using System.Threading;
using System.Threading.Tasks;

using Npgsql;
using NpgsqlTypes;

using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.PostgreSql;

// ReSharper disable once CheckNamespace
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// BulkInsertDriverDddFileData.
    /// </summary>
    internal class
        BulkInsertDataReaderDriverDddFileData : BasePostgreSqlBulkInserter<
            DriverDddFileDataDtoNew>
    {
        /// <inheritdoc />
        protected override async ValueTask DoInsertObjectAsync(NpgsqlBinaryImporter binaryImport,
            DriverDddFileDataDtoNew instance,
            CancellationToken cancellationToken = default)
        {
            // Binary COPY fills columns by position, so this write order must match the column
            // list in GetImportCommand exactly. A mismatch either puts values in the wrong columns
            // or fails on a type mismatch.
            await binaryImport.WriteAsync(instance.Id, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
            // Revision is not taken from the instance: every row gets Constants.StartRevision.
            await binaryImport.WriteAsync(Constants.StartRevision, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
            await binaryImport.WriteAsync(instance.CreateDate, NpgsqlDbType.Timestamp, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
            await binaryImport.WriteAsync(instance.Data, NpgsqlDbType.Bytea, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
            await binaryImport.WriteAsync(instance.DriverId, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
            await binaryImport.WriteAsync(instance.FileName, NpgsqlDbType.Text, cancellationToken)
                .ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <inheritdoc />
        protected override void DoInsertObject(NpgsqlBinaryImporter binaryImport,
            DriverDddFileDataDtoNew instance)
        {
            // Same six fields, types and order as the async overload.
            binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
            binaryImport.Write(Constants.StartRevision, NpgsqlDbType.Bigint);
            binaryImport.Write(instance.CreateDate, NpgsqlDbType.Timestamp);
            binaryImport.Write(instance.Data, NpgsqlDbType.Bytea);
            binaryImport.Write(instance.DriverId, NpgsqlDbType.Bigint);
            binaryImport.Write(instance.FileName, NpgsqlDbType.Text);
        }

        /// <inheritdoc />
        protected override string GetImportCommand()
        {
            // The CRLF pieces are only whitespace between column names. The order of this list is
            // what the Write calls must follow.
            return "COPY driver_ddd_file_data (Id," + "\r\n" +
                "Revision," + "\r\n" +
                "CreateDate," + "\r\n" +
                "Data," + "\r\n" +
                "DriverId," + "\r\n" +
                "FileName) FROM STDIN (FORMAT BINARY)" + "\r\n";
        }
    }
}
