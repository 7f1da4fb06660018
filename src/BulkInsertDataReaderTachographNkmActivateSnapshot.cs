/*
 * Bulk-loads TachographNkmActivateSnapshotDtoNew records into the th_nkmactivate_snapshot table
 * through PostgreSQL binary COPY. GetImportCommand names eight columns, and the two write methods
 * emit one record's values in that same order, one asynchronously and one synchronously.
 */
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    internal class BulkInsertDataReaderTachographNkmActivateSnapshot : global::SydeVia.Wattle3.Mappers.PostgreSql.BasePostgreSqlBulkInserter<global::SydeVia.Tachograph.Processing.Generated.Interface.TachographNkmActivateSnapshotDtoNew>
    {
        protected override async global::System.Threading.Tasks.ValueTask DoInsertObjectAsync(global::Npgsql.NpgsqlBinaryImporter binaryImport, global::SydeVia.Tachograph.Processing.Generated.Interface.TachographNkmActivateSnapshotDtoNew instance, System.Threading.CancellationToken cancellationToken = default)
        {
                await binaryImport.WriteAsync(instance.Id, global::NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
                // Revision is not read from the instance; every row written here gets the shared
                // StartRevision constant.
                await binaryImport.WriteAsync(global::SydeVia.Wattle3.Mappers.Constants.StartRevision, global::NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
                await binaryImport.WriteAsync(instance.CreateDate, global::NpgsqlTypes.NpgsqlDbType.Timestamp, cancellationToken).ConfigureAwait(false);
                await binaryImport.WriteAsync(instance.ModificationDate, global::NpgsqlTypes.NpgsqlDbType.Timestamp, cancellationToken).ConfigureAwait(false);

                var eventId = instance.EventId;
                // A null EventId still needs a field, written as SQL NULL; skipping the write
                // would shift every later value into the wrong column.
                if (eventId == null)
                {
                    await binaryImport.WriteNullAsync(cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    await binaryImport.WriteAsync(eventId.Value, global::NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
                }
                    // Data is sent as bytea, while the three identifier columns around it are
                    // bigint.
                    await binaryImport.WriteAsync(instance.Data, global::NpgsqlTypes.NpgsqlDbType.Bytea, cancellationToken).ConfigureAwait(false);
                    await binaryImport.WriteAsync(instance.TachographId, global::NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
                    await binaryImport.WriteAsync(instance.CustomerId, global::NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Synchronous twin of DoInsertObjectAsync; the two must keep the same fields, order and
        /// NpgsqlDbType values, or rows differ depending on which path runs.
        /// </summary>
        protected override void DoInsertObject(global::Npgsql.NpgsqlBinaryImporter binaryImport, global::SydeVia.Tachograph.Processing.Generated.Interface.TachographNkmActivateSnapshotDtoNew instance)
        {
                binaryImport.Write(instance.Id, global::NpgsqlTypes.NpgsqlDbType.Bigint);
                binaryImport.Write(global::SydeVia.Wattle3.Mappers.Constants.StartRevision, global::NpgsqlTypes.NpgsqlDbType.Bigint);
                binaryImport.Write(instance.CreateDate, global::NpgsqlTypes.NpgsqlDbType.Timestamp);
                binaryImport.Write(instance.ModificationDate, global::NpgsqlTypes.NpgsqlDbType.Timestamp);

                var eventId = instance.EventId;
                if (eventId == null)
                {
                    binaryImport.WriteNull();
                }
                else
                {
                    binaryImport.Write(eventId.Value, global::NpgsqlTypes.NpgsqlDbType.Bigint);
                }
                    binaryImport.Write(instance.Data, global::NpgsqlTypes.NpgsqlDbType.Bytea);
                    binaryImport.Write(instance.TachographId, global::NpgsqlTypes.NpgsqlDbType.Bigint);
                    binaryImport.Write(instance.CustomerId, global::NpgsqlTypes.NpgsqlDbType.Bigint);
        }

        /// <summary>
        /// Binary COPY matches values to columns by position, not name, so this list must follow
        /// the write order: Id, Revision, CreateDate, ModificationDate, EventId, Data,
        /// TachographId, CustomerId.
        /// </summary>
        protected override string GetImportCommand()
        {
            // The CRLF breaks inside the string are plain whitespace to PostgreSQL and do not
            // change the column list.
            return "COPY th_nkmactivate_snapshot (Id,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nEventId,\r\nData,\r\nTachographId,\r\nCustomerId) FROM STDIN (FORMAT BINARY)\r\n";
        }
    }
}
