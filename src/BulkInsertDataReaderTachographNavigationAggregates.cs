/*
 * Writes TachographNavigationAggregatesDtoNew objects into the th_navigation_aggregates table
 * through a PostgreSQL binary COPY. Each object becomes one row of eight fields, written by the
 * sync or the async method. Binary COPY matches fields to columns only by position, so both
 * methods must write in the order of the column list in GetImportCommand. Adding, removing or
 * reordering a column means changing all three methods together.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using NpgsqlTypes;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Primitives;
using SydeVia.Tachograph.Processing.Generated.Interface;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	internal class BulkInsertDataReaderTachographNavigationAggregates
		: BasePostgreSqlBulkInserter<TachographNavigationAggregatesDtoNew>
	{
		#region BasePostgreSqlBulkInserter<TachographNavigationAggregatesDtoNew>

		protected override void DoInsertObject(
			NpgsqlBinaryImporter binaryImport,
			TachographNavigationAggregatesDtoNew instance)
		{
			binaryImport.Write(
				instance.Id,
				NpgsqlDbType.Bigint);
			// The Revision column always gets the shared StartRevision constant, never a value
			// from the instance, so every row inserted here starts at that revision.
			binaryImport.Write(
				SydeVia.Wattle3.Mappers.Constants.StartRevision,
				NpgsqlDbType.Bigint);
			binaryImport.Write(
				value: instance.CreateDate,
				NpgsqlDbType.Timestamp);
			binaryImport.Write(
				value: instance.ModificationDate,
				NpgsqlDbType.Timestamp);
			// A null EventId still needs an explicit null marker to fill its column slot; skipping
			// it would shift Data, TachographId and CustomerId one column to the left and break
			// the row.
			if (instance.EventId.HasValue)
			{
				binaryImport.Write(
					instance.EventId.Value,
					NpgsqlDbType.Bigint);
			}
			else
			{
				binaryImport.WriteNull();
			}
			binaryImport.Write(
				value: instance.Data,
				NpgsqlDbType.Bytea);
			binaryImport.Write(
				instance.TachographId,
				NpgsqlDbType.Bigint);
			binaryImport.Write(
				instance.CustomerId,
				NpgsqlDbType.Bigint);
		}

		/// <summary>
		/// Async twin of DoInsertObject; it passes the token to each write and must keep the same
		/// field order and null handling.
		/// </summary>
		protected override async ValueTask DoInsertObjectAsync(
			NpgsqlBinaryImporter binaryImport,
			TachographNavigationAggregatesDtoNew instance,
			CancellationToken cancellationToken = default)
		{
			await binaryImport.WriteAsync(
				instance.Id,
				NpgsqlDbType.Bigint,
				cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(
				SydeVia.Wattle3.Mappers.Constants.StartRevision,
				NpgsqlDbType.Bigint,
				cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(
				value: instance.CreateDate,
				NpgsqlDbType.Timestamp,
				cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(
				value: instance.ModificationDate,
				NpgsqlDbType.Timestamp,
				cancellationToken).ConfigureAwait(false);
			if (instance.EventId.HasValue)
			{
				await binaryImport.WriteAsync(
					instance.EventId.Value,
					NpgsqlDbType.Bigint,
					cancellationToken).ConfigureAwait(false);
			}
			else
			{
				await binaryImport.WriteNullAsync(cancellationToken).ConfigureAwait(false);
			}
			await binaryImport.WriteAsync(
				value: instance.Data,
				NpgsqlDbType.Bytea,
				cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(
				instance.TachographId,
				NpgsqlDbType.Bigint,
				cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(
				instance.CustomerId,
				NpgsqlDbType.Bigint,
				cancellationToken).ConfigureAwait(false);
		}

		protected override string GetImportCommand()
		{
			// The line breaks inside the column list are only whitespace to SQL; the eight names
			// here set the field order both insert methods follow.
			return
				"COPY th_navigation_aggregates (Id,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nEventId,\r\nData,\r\nTachographId,\r\nCustomerId) FROM STDIN (FORMAT BINARY)\r\n";
		}

		#endregion
	}
}
