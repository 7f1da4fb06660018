/*
 * Writes each CustomerDtoNew as one row of a binary COPY into the customer table, and supplies the
 * start revision itself because the new record has no revision. The base inserter drives the
 * import. This class gives the COPY command and, for each instance, the field values in column
 * order. It does this through a synchronous and an asynchronous path, which must stay alike.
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
	/// Объект для массовой вставки объектов CustomerDtoNew в базу данных используя COPY.
	/// </summary>
	internal class BulkInsertDataReaderCustomer
        : BasePostgreSqlBulkInserter<CustomerDtoNew>
    {
        /// <inheritdoc/>
        protected override async ValueTask DoInsertObjectAsync(
            NpgsqlBinaryImporter binaryImport,
            CustomerDtoNew instance,
            CancellationToken cancellationToken = default)
        {
			// Binary COPY is positional: each write fills the next column of the list in
			// GetImportCommand. The order here, the order in DoInsertObject and that list must
			// therefore all match, nine fields each.
			await binaryImport.WriteAsync(instance.Id, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.CreateDate, NpgsqlDbType.Timestamp, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.ModificationDate, NpgsqlDbType.Timestamp, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Activated, NpgsqlDbType.Boolean, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Enabled, NpgsqlDbType.Boolean, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Login, NpgsqlDbType.Varchar, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Password, NpgsqlDbType.Varchar, cancellationToken)
                .ConfigureAwait(false);
			// Profile goes as jsonb, so the server parses the string as JSON and a malformed value
			// makes the COPY fail.
			await binaryImport.WriteAsync(instance.Profile, NpgsqlDbType.Jsonb, cancellationToken)
                .ConfigureAwait(false);
		}

		/// <inheritdoc/>
        protected override void DoInsertObject(
            NpgsqlBinaryImporter binaryImport,
            CustomerDtoNew instance)
        {
			binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
			binaryImport.Write(Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CreateDate, NpgsqlDbType.Timestamp);
			binaryImport.Write(instance.ModificationDate, NpgsqlDbType.Timestamp);
			binaryImport.Write(instance.Activated, NpgsqlDbType.Boolean);
			binaryImport.Write(instance.Enabled, NpgsqlDbType.Boolean);
			binaryImport.Write(instance.Login, NpgsqlDbType.Varchar);
			binaryImport.Write(instance.Password, NpgsqlDbType.Varchar);
			binaryImport.Write(instance.Profile, NpgsqlDbType.Jsonb);
		}

		/// <inheritdoc/>
        protected override string GetImportCommand()
        {
            // The names are unquoted, so PostgreSQL folds them to lower case; the table written is
            // customer, with columns id, revision and so on.
            return
@"COPY Customer (Id,
Revision,
CreateDate,
ModificationDate,
Activated,
Enabled,
Login,
Password,
Profile) FROM STDIN (FORMAT BINARY)
";
        }
    }
}
