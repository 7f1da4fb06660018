/*
 * Copies TachographCustomerProfileDtoNew objects into th_customer_profile through binary COPY, one
 * row each, with the start revision as the second column. CloseDate is the only nullable field
 * here; when it has no value, an explicit NULL is written in its slot. The async and sync
 * overrides repeat the same eight writes in the same order, matching the column list of
 * GetImportCommand.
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
	/// Объект для массовой вставки объектов TachographCustomerProfileDtoNew в базу данных используя COPY.
	/// </summary>
	internal class BulkInsertDataReaderTachographCustomerProfile
        : BasePostgreSqlBulkInserter<TachographCustomerProfileDtoNew>
    {
        /// <inheritdoc/>
        protected override async ValueTask DoInsertObjectAsync(
            NpgsqlBinaryImporter binaryImport,
            TachographCustomerProfileDtoNew instance,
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
			// A NULL written in CloseDate's place keeps the row at eight fields, so CustomerId
			// still lands in its own column. Skipping the write would leave the row one field
			// short and the import would fail.
			if (instance.CloseDate.HasValue)
			{
				await binaryImport.WriteAsync(instance.CloseDate.Value, NpgsqlDbType.Timestamp, cancellationToken)
                    .ConfigureAwait(false);
			}
			else
			{
				await binaryImport.WriteNullAsync(cancellationToken)
                    .ConfigureAwait(false);
			}
			await binaryImport.WriteAsync(instance.CustomerId, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Profile, NpgsqlDbType.Jsonb, cancellationToken)
                .ConfigureAwait(false);
			// TachographId comes last, after Profile, as it does in the column list.
			await binaryImport.WriteAsync(instance.TachographId, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
		}

		/// <inheritdoc/>
        protected override void DoInsertObject(
            NpgsqlBinaryImporter binaryImport,
            TachographCustomerProfileDtoNew instance)
        {
			binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
			binaryImport.Write(Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CreateDate, NpgsqlDbType.Timestamp);
			binaryImport.Write(instance.ModificationDate, NpgsqlDbType.Timestamp);
			if (instance.CloseDate.HasValue)
			{
				binaryImport.Write(instance.CloseDate.Value, NpgsqlDbType.Timestamp);
			}
			else
			{
				binaryImport.WriteNull();
			}
			binaryImport.Write(instance.CustomerId, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.Profile, NpgsqlDbType.Jsonb);
			binaryImport.Write(instance.TachographId, NpgsqlDbType.Bigint);
		}

		/// <inheritdoc/>
        protected override string GetImportCommand()
        {
            // The table name th_customer_profile differs from the type name. The eight columns
            // listed here are the ones each row fills; any other columns of the table take their
            // defaults.
            return
@"COPY th_customer_profile (Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId) FROM STDIN (FORMAT BINARY)
";
        }
    }
}
