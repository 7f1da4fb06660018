/*
 * Streams navigation snapshot rows into the th_navigation_snapshot table through PostgreSQL binary
 * COPY. GetImportCommand supplies the COPY statement and its column list. DoInsertObject and
 * DoInsertObjectAsync each write one instance's eight values in exactly that column order, one
 * blocking and one awaited, emitting the same sequence.
 */
using System;
using Npgsql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.PostgreSql;
using CancellationToken = System.Threading.CancellationToken;
using NpgsqlTypes;
using System.Threading.Tasks;
            
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Specializes the bulk inserter for TachographNavigationSnapshotDtoNew, so the column list and
    /// both write methods must stay in step.
    /// </summary>
    internal class BulkInsertDataReaderTachographNavigationSnapshot : BasePostgreSqlBulkInserter<TachographNavigationSnapshotDtoNew>
    {
        /// <summary>
        /// Binary COPY matches values to columns by position only, so adding, removing or
        /// reordering a write here without the same change in GetImportCommand and DoInsertObject
        /// shifts every later value into the wrong column.
        /// </summary>
        protected override async System.Threading.Tasks.ValueTask DoInsertObjectAsync(
            NpgsqlBinaryImporter binaryImport,
            TachographNavigationSnapshotDtoNew instance,
            CancellationToken cancellationToken = default)
        {
            await binaryImport.WriteAsync(instance.Id, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
            // Every row gets the same starting revision whatever the instance holds, so no DTO
            // property feeds Revision.
            await binaryImport.WriteAsync(Constants.StartRevision, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.CreateDate, NpgsqlDbType.Timestamp, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.ModificationDate, NpgsqlDbType.Timestamp, cancellationToken).ConfigureAwait(false);
            var eventId = instance.EventId;
            // A missing EventId becomes a SQL NULL, which still takes its slot so that Data lands
            // in the sixth column.
            if (!eventId.HasValue)
            {
                await binaryImport.WriteNullAsync(cancellationToken).ConfigureAwait(false);
            }
            else
            {
                await binaryImport.WriteAsync(eventId.Value, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
            }

            await binaryImport.WriteAsync(instance.Data, NpgsqlDbType.Bytea, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.TachographId, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
            await binaryImport.WriteAsync(instance.CustomerId, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Blocking twin of DoInsertObjectAsync, with the same column order and null handling.
        /// </summary>
        protected override void DoInsertObject(NpgsqlBinaryImporter binaryImport, TachographNavigationSnapshotDtoNew instance)
        {
            binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
            binaryImport.Write(Constants.StartRevision, NpgsqlDbType.Bigint);
            binaryImport.Write(instance.CreateDate, NpgsqlDbType.Timestamp);
            binaryImport.Write(instance.ModificationDate, NpgsqlDbType.Timestamp);
            var eventId = instance.EventId;
            if (!eventId.HasValue)
            {
                binaryImport.WriteNull();
            }
            else
            {
                binaryImport.Write(eventId.Value, NpgsqlDbType.Bigint);
            }

            binaryImport.Write(instance.Data, NpgsqlDbType.Bytea);
            binaryImport.Write(instance.TachographId, NpgsqlDbType.Bigint);
            binaryImport.Write(instance.CustomerId, NpgsqlDbType.Bigint);
        }
    
        protected override string GetImportCommand()
        {
            // The column names are unquoted, so PostgreSQL folds them to lowercase, and the line
            // breaks inside the list are plain whitespace to the parser.
            return "COPY th_navigation_snapshot (Id,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nEventId,\r\nData,\r\nTachographId,\r\nCustomerId) FROM STDIN (FORMAT BINARY)\r\n";
        }
    }
}
