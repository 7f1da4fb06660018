/*
 * Streams TachographNavigationEventDtoNew objects into the th_navigation_event table through
 * PostgreSQL binary COPY. The COPY command names five columns, and the synchronous and
 * asynchronous writers emit one value per column in that same order.
 */
using System.Data.Common;
using SydeVia.Wattle3.Mappers.PostgreSql;
using Npgsql;
using SydeVia.Tachograph.Processing.Generated.Interface;

// ReSharper disable once CheckNamespace
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// TachographNavigationEvent.
    /// </summary>
    internal class BulkInsertDataReaderTachographNavigationEvent :
        BasePostgreSqlBulkInserter<TachographNavigationEventDtoNew>
    {
        /// <summary>
        /// Writes the same five values as DoInsertObject, passing the cancellation token to each
        /// write.
        /// </summary>
        protected override async System.Threading.Tasks.ValueTask
            DoInsertObjectAsync(NpgsqlBinaryImporter binaryImport, TachographNavigationEventDtoNew instance,
                System.Threading.CancellationToken cancellationToken = default)
        {
            // Binary COPY matches values to columns by position, so this order must follow the
            // column list in GetImportCommand.
            await binaryImport.WriteAsync(instance.Id, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
            // Timestamp is the PostgreSQL timestamp without time zone type.
            await binaryImport.WriteAsync(instance.CreateDate, NpgsqlTypes.NpgsqlDbType.Timestamp, cancellationToken)
                .ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.TachographId, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.CustomerId, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.Data, NpgsqlTypes.NpgsqlDbType.Bytea, cancellationToken)
                .ConfigureAwait(false);
        }
        /// <summary>
        /// When adding or reordering a column, change this method and the asynchronous one
        /// together.
        /// </summary>
        protected override void DoInsertObject(NpgsqlBinaryImporter binaryImport, TachographNavigationEventDtoNew instance)
        {
            binaryImport.Write(instance.Id, NpgsqlTypes.NpgsqlDbType.Bigint);
            binaryImport.Write(instance.CreateDate, NpgsqlTypes.NpgsqlDbType.Timestamp);
            binaryImport.Write(instance.TachographId, NpgsqlTypes.NpgsqlDbType.Bigint);
            binaryImport.Write(instance.CustomerId, NpgsqlTypes.NpgsqlDbType.Bigint);
            binaryImport.Write(instance.Data, NpgsqlTypes.NpgsqlDbType.Bytea);
        }

        protected override string GetImportCommand()
        {
            // The line breaks between column names are only whitespace to PostgreSQL, and the
            // unquoted names fold to lower case.
            return "COPY th_navigation_event (Id,\r\nCreateDate,\r\nTachographId,\r\nCustomerId,\r\nData) FROM STDIN (FORMAT BINARY)\r\n";
        }

        public BulkInsertDataReaderTachographNavigationEvent()
        {
        }
    }
}
