/*
 * Streams TachographDtoNew objects into the Tachograph table using PostgreSQL binary COPY.
 * GetImportCommand names nine columns, and the async and sync writers each write one row's nine
 * values in that same order, so the column list and both write sequences must change together.
 * Revision is never read from the instance, and the two nullable ids become SQL NULL when they
 * have no value.
 */
using System;
using System.Threading.Tasks;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using Npgsql;
using System.Data.Common;
using System.Threading;
using NpgsqlTypes;
#nullable enable

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    internal class BulkInsertDataReaderTachograph : BasePostgreSqlBulkInserter<TachographDtoNew>
    {
		
		/// <inheritdoc cref="BasePostgreSqlBulkInserter{T}"/>
        protected override async ValueTask DoInsertObjectAsync(
            NpgsqlBinaryImporter binaryImport,
            TachographDtoNew instance,
            CancellationToken cancellationToken = default)
        {
			// Each write fills the next column of the current row, and the NpgsqlDbType chosen
			// sets the binary encoding, so it has to fit that column's type.
			await binaryImport.WriteAsync(instance.Id, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			// Revision comes from a shared constant, so every row inserted here starts at the same
			// revision whatever the instance holds.
			await binaryImport.WriteAsync(SydeVia.Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.CreateDate, NpgsqlDbType.TimestampTz, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.ModificationDate, NpgsqlDbType.TimestampTz, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.SerialNumber, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.SerialDisplayNumber1, NpgsqlDbType.Text, cancellationToken).ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.SerialDisplayNumber2, NpgsqlDbType.Text, cancellationToken).ConfigureAwait(false);
			// An empty nullable id still needs a written value to keep the columns aligned, so
			// WriteNull fills its slot; reading Value on an empty nullable would throw
			// InvalidOperationException.
			var resultCustomerProfileId = instance.CustomerProfileId;
			if (resultCustomerProfileId == null)
				await binaryImport.WriteNullAsync(cancellationToken).ConfigureAwait(false);
			else
	  			await binaryImport.WriteAsync(resultCustomerProfileId.Value, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
			// CustomerId fills the last of the nine columns, which closes the row.
			var resultCustomerId = instance.CustomerId;
			if (resultCustomerId == null)
				await binaryImport.WriteNullAsync(cancellationToken).ConfigureAwait(false);
			else
	  			await binaryImport.WriteAsync(resultCustomerId.Value, NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
		}
		
		/// <inheritdoc cref="BasePostgreSqlBulkInserter{T}"/>
        protected override void DoInsertObject(
            NpgsqlBinaryImporter binaryImport,
            TachographDtoNew instance)
        {
			// This synchronous twin must write the same columns, in the same order and with the
			// same types, as the async method above.
			binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
			binaryImport.Write(SydeVia.Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CreateDate, NpgsqlDbType.TimestampTz);
			binaryImport.Write(instance.ModificationDate, NpgsqlDbType.TimestampTz);
			binaryImport.Write(instance.SerialNumber, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.SerialDisplayNumber1, NpgsqlDbType.Text);
			binaryImport.Write(instance.SerialDisplayNumber2, NpgsqlDbType.Text);
			var resultCustomerProfileId = instance.CustomerProfileId;
			if (resultCustomerProfileId == null)
				binaryImport.WriteNull();
			else
	  			binaryImport.Write(resultCustomerProfileId.Value, NpgsqlDbType.Bigint);
			var resultCustomerId = instance.CustomerId;
			if (resultCustomerId == null)
				binaryImport.WriteNull();
			else
	  			binaryImport.Write(resultCustomerId.Value, NpgsqlDbType.Bigint);
		}
		
		/// <inheritdoc />
        protected override string GetImportCommand()
        {
            // The nine names match the nine writes in order; the line breaks inside the list are
            // only whitespace to PostgreSQL.
            return "COPY Tachograph (Id,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nSerialNumber,\r\nSerialDisplayNumber1,\r\nSerialDisplayNumber2,\r\nCustomerProfileId,\r\nCustomerId) FROM STDIN (FORMAT BINARY)\r\n";
        }
	}
}
