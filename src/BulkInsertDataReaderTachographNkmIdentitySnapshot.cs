/*
 * Copies TachographNkmIdentitySnapshotDtoNew objects into th_nkmidentity_snapshot with binary
 * COPY, one row per object, with the start revision as the second column. Two fields may be
 * absent: EventId, a nullable value, and Data, a reference. Each gets an explicit NULL in its slot
 * when missing. The column list is the same as the identity snapshot inserter's, but the dates
 * here are sent as plain timestamp.
 */
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{

	using System;
	using System.Threading;
	using System.Threading.Tasks;
	using NpgsqlTypes;
	using Npgsql;
	using SydeVia.Wattle3.Mappers.PostgreSql;
	
	using SydeVia.Tachograph.Processing.Generated.Interface;

	/// <summary>
	/// Объект для массовой вставки объектов TachographNkmIdentitySnapshotDtoNew в базу данных используя COPY.
	/// </summary>
	internal class BulkInsertDataReaderTachographNkmIdentitySnapshot
        : BasePostgreSqlBulkInserter<TachographNkmIdentitySnapshotDtoNew>
    {
        /// <inheritdoc/>
        protected override async ValueTask DoInsertObjectAsync(
            NpgsqlBinaryImporter binaryImport,
            TachographNkmIdentitySnapshotDtoNew instance,
            CancellationToken cancellationToken = default)
        {
			await binaryImport.WriteAsync(instance.Id, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.CreateDate, NpgsqlDbType.Timestamp, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.ModificationDate, NpgsqlDbType.Timestamp, cancellationToken)
                .ConfigureAwait(false);
			// The nullable EventId is unwrapped with .Value only after HasValue is true; otherwise
			// WriteNull fills the slot. For a null EventId the row reads: id, revision, two dates,
			// NULL, then Data.
			if (instance.EventId.HasValue)
			{
				await binaryImport.WriteAsync(instance.EventId.Value, NpgsqlDbType.Bigint, cancellationToken)
                    .ConfigureAwait(false);
			}
			else
			{
				await binaryImport.WriteNullAsync(cancellationToken)
                    .ConfigureAwait(false);
			}
			// An empty Data array is not null and is written as a zero-length bytea; only a null
			// reference becomes NULL.
			if (instance.Data != null)
			{
				await binaryImport.WriteAsync(instance.Data, NpgsqlDbType.Bytea, cancellationToken)
                    .ConfigureAwait(false);
			}
			else
			{
				await binaryImport.WriteNullAsync(cancellationToken)
                    .ConfigureAwait(false);
			}
			await binaryImport.WriteAsync(instance.TachographId, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.CustomerId, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
		}

		/// <inheritdoc/>
        protected override void DoInsertObject(
            NpgsqlBinaryImporter binaryImport,
            TachographNkmIdentitySnapshotDtoNew instance)
        {
			// The synchronous path mirrors the async one write for write, both null branches
			// included, so the rows are the same whichever path the base class takes.
			binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
			binaryImport.Write(Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CreateDate, NpgsqlDbType.Timestamp);
			binaryImport.Write(instance.ModificationDate, NpgsqlDbType.Timestamp);
			if (instance.EventId.HasValue)
			{
				binaryImport.Write(instance.EventId.Value, NpgsqlDbType.Bigint);
			}
			else
			{
				binaryImport.WriteNull();
			}
			if (instance.Data != null)
			{
				binaryImport.Write(instance.Data, NpgsqlDbType.Bytea);
			}
			else
			{
				binaryImport.WriteNull();
			}
			binaryImport.Write(instance.TachographId, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CustomerId, NpgsqlDbType.Bigint);
		}

		/// <inheritdoc/>
        protected override string GetImportCommand()
        {
            // The table is th_nkmidentity_snapshot, with no underscore between nkm and identity.
            return
@"COPY th_nkmidentity_snapshot (Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId) FROM STDIN (FORMAT BINARY)
";
        }
    }
}
