/*
 * Bulk-inserts TachographEventTopDtoNew objects into th_event_top by binary COPY, four columns per
 * row: the id, the start revision, the modification date and the event id. Both overrides write
 * these four values in that order.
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
	/// Объект для массовой вставки объектов TachographEventTopDtoNew в базу данных используя COPY.
	/// </summary>
	internal class BulkInsertDataReaderTachographEventTop
        : BasePostgreSqlBulkInserter<TachographEventTopDtoNew>
    {
        /// <inheritdoc/>
        protected override async ValueTask DoInsertObjectAsync(
            NpgsqlBinaryImporter binaryImport,
            TachographEventTopDtoNew instance,
            CancellationToken cancellationToken = default)
        {
			await binaryImport.WriteAsync(instance.Id, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			// ModificationDate goes as timestamptz, unlike the plain timestamp of the customer
			// tables, so its column must be timestamp with time zone for the binary value to
			// match.
			await binaryImport.WriteAsync(instance.ModificationDate, NpgsqlDbType.TimestampTz, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.EventId, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
		}

		/// <inheritdoc/>
        protected override void DoInsertObject(
            NpgsqlBinaryImporter binaryImport,
            TachographEventTopDtoNew instance)
        {
			binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
			binaryImport.Write(Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.ModificationDate, NpgsqlDbType.TimestampTz);
			binaryImport.Write(instance.EventId, NpgsqlDbType.Bigint);
		}

		/// <inheritdoc/>
        protected override string GetImportCommand()
        {
            // Unquoted identifiers fold to lower case; any columns left out of this list take
            // their defaults.
            return
@"COPY th_event_top (Id,
Revision,
ModificationDate,
EventId) FROM STDIN (FORMAT BINARY)
";
        }
    }
}
