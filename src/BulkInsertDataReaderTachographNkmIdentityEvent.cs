/*
 * Streams TachographNkmIdentityEventDtoNew objects into th_nkmidentity_event through PostgreSQL
 * binary COPY, with a synchronous and an asynchronous row writer. Binary COPY maps values to
 * columns by position, so the column list in GetImportCommand and the write sequence in both
 * writers must stay in the same order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers.PostgreSql;
using NpgsqlTypes;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	internal class BulkInsertDataReaderTachographNkmIdentityEvent :
		BasePostgreSqlBulkInserter<TachographNkmIdentityEventDtoNew>
	{

		protected override async ValueTask DoInsertObjectAsync(
			NpgsqlBinaryImporter binaryImport,
			TachographNkmIdentityEventDtoNew instance,
			CancellationToken cancellationToken = default)
		{
			// Each call adds one field to the current row, and these five calls match the five
			// COPY columns; adding a column means changing both writers and the command.
			await binaryImport.WriteAsync(instance.Id, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.CreateDate, NpgsqlDbType.Timestamp, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.TachographId, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.CustomerId, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Data, NpgsqlDbType.Bytea, cancellationToken).ConfigureAwait(false);
		}

		protected override void DoInsertObject(
			NpgsqlBinaryImporter binaryImport,
			TachographNkmIdentityEventDtoNew instance)
		{
			binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
			// NpgsqlDbType.Timestamp sends CreateDate as timestamp without time zone.
			binaryImport.Write(instance.CreateDate, NpgsqlDbType.Timestamp);
			binaryImport.Write(instance.TachographId, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CustomerId, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.Data, NpgsqlDbType.Bytea);
		}


		/// <summary>
		/// FORMAT BINARY is what lets the importer's typed Write calls supply the row data.
		/// </summary>
		protected override string GetImportCommand()
		{
			return @"COPY th_nkmidentity_event (Id,
CreateDate,
TachographId,
CustomerId,
Data) FROM STDIN (FORMAT BINARY)
";
		}
	}
}
