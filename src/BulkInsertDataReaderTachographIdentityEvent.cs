/*
 * Streams TachographIdentityEventDtoNew objects into th_identity_event by binary COPY, writing
 * each object's five fields in the column order that the COPY command lists.
 */
using Npgsql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers.PostgreSql;
using System.Threading;
using System.Threading.Tasks;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	internal class BulkInsertDataReaderTachographIdentityEvent :
		BasePostgreSqlBulkInserter<TachographIdentityEventDtoNew>
	{
		/// <summary>
		/// Writes the fields of one object. Binary COPY matches values to columns by position, so
		/// this order must match the column list in GetImportCommand.
		/// </summary>
		protected override async ValueTask DoInsertObjectAsync(NpgsqlBinaryImporter binaryImport, TachographIdentityEventDtoNew instance,
			CancellationToken cancellationToken = default)
		{
			await binaryImport.WriteAsync(instance.Id, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			// Timestamp maps to timestamp without time zone.
			await binaryImport.WriteAsync(instance.CreateDate, NpgsqlTypes.NpgsqlDbType.Timestamp, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.TachographId, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.CustomerId, NpgsqlTypes.NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Data, NpgsqlTypes.NpgsqlDbType.Bytea, cancellationToken).ConfigureAwait(false);
		}
		
		/// <summary>
		/// Synchronous twin of DoInsertObjectAsync. A column change must update both methods and
		/// the COPY text together.
		/// </summary>
		protected override void DoInsertObject(NpgsqlBinaryImporter binaryImport, TachographIdentityEventDtoNew instance)
		{
			binaryImport.Write(instance.Id, NpgsqlTypes.NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CreateDate, NpgsqlTypes.NpgsqlDbType.Timestamp);
			binaryImport.Write(instance.TachographId, NpgsqlTypes.NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CustomerId, NpgsqlTypes.NpgsqlDbType.Bigint);
			binaryImport.Write(instance.Data, NpgsqlTypes.NpgsqlDbType.Bytea);
		}
		
		protected override string GetImportCommand()
		{
			// The table's column types must agree with the written types: bigint, timestamp and
			// bytea.
			return
@"COPY th_identity_event (Id,
CreateDate,
TachographId,
CustomerId,
Data) FROM STDIN (FORMAT BINARY)
";
		}
	}
}
