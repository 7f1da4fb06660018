/*
 * Bulk-loads TaskDtoNew objects into the task table through binary COPY, eleven fields per row, in
 * the order of GetImportCommand's column list. Available sits before Revision in that list, so the
 * start revision is the third value written, not the second. Details is the one field given an
 * explicit NULL when missing. Both overrides repeat the same writes in the same order.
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
	/// Объект для массовой вставки объектов TaskDtoNew в базу данных используя COPY.
	/// </summary>
	internal class BulkInsertDataReaderTask
        : BasePostgreSqlBulkInserter<TaskDtoNew>
    {
        /// <inheritdoc/>
        protected override async ValueTask DoInsertObjectAsync(
            NpgsqlBinaryImporter binaryImport,
            TaskDtoNew instance,
            CancellationToken cancellationToken = default)
        {
			await binaryImport.WriteAsync(instance.Id, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			// Available is written second because the column list puts it second. Moving it after
			// Revision here without changing the list would send the revision number to a boolean
			// column and fail the import.
			await binaryImport.WriteAsync(instance.Available, NpgsqlDbType.Boolean, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.CreateDate, NpgsqlDbType.Timestamp, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.ModificationDate, NpgsqlDbType.Timestamp, cancellationToken)
                .ConfigureAwait(false);
			// State and StateDetails are sent as smallint, the two-byte integer type, to match
			// int2 columns.
			await binaryImport.WriteAsync(instance.State, NpgsqlDbType.Smallint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.StateDetails, NpgsqlDbType.Smallint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Data, NpgsqlDbType.Bytea, cancellationToken)
                .ConfigureAwait(false);
			// A null Details takes the WriteNull branch, so the row keeps eleven fields and Count
			// stays in the Count column.
			if (instance.Details != null)
			{
				await binaryImport.WriteAsync(instance.Details, NpgsqlDbType.Varchar, cancellationToken)
                    .ConfigureAwait(false);
			}
			else
			{
				await binaryImport.WriteNullAsync(cancellationToken)
                    .ConfigureAwait(false);
			}
			// Count and DataType close the row as four-byte integers, matching the last two names
			// in the list.
			await binaryImport.WriteAsync(instance.Count, NpgsqlDbType.Integer, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.DataType, NpgsqlDbType.Integer, cancellationToken)
                .ConfigureAwait(false);
		}

		/// <inheritdoc/>
        protected override void DoInsertObject(
            NpgsqlBinaryImporter binaryImport,
            TaskDtoNew instance)
        {
			binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.Available, NpgsqlDbType.Boolean);
			binaryImport.Write(Wattle3.Mappers.Constants.StartRevision, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CreateDate, NpgsqlDbType.Timestamp);
			binaryImport.Write(instance.ModificationDate, NpgsqlDbType.Timestamp);
			binaryImport.Write(instance.State, NpgsqlDbType.Smallint);
			binaryImport.Write(instance.StateDetails, NpgsqlDbType.Smallint);
			binaryImport.Write(instance.Data, NpgsqlDbType.Bytea);
			if (instance.Details != null)
			{
				binaryImport.Write(instance.Details, NpgsqlDbType.Varchar);
			}
			else
			{
				binaryImport.WriteNull();
			}
			binaryImport.Write(instance.Count, NpgsqlDbType.Integer);
			binaryImport.Write(instance.DataType, NpgsqlDbType.Integer);
		}

		/// <inheritdoc/>
        protected override string GetImportCommand()
        {
            // Unquoted, Task folds to the table name task.
            return
@"COPY Task (Id,
Available,
Revision,
CreateDate,
ModificationDate,
State,
StateDetails,
Data,
Details,
Count,
DataType) FROM STDIN (FORMAT BINARY)
";
        }
    }
}
