/*
 * Streams each SystemLogDtoNew into the SystemLog table by binary COPY, six fields per row, in the
 * order of the command's column list. No revision column is written here. The synchronous and
 * asynchronous overrides must keep the same six writes in step.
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
	/// Объект для массовой вставки объектов SystemLogDtoNew в базу данных используя COPY.
	/// </summary>
	internal class BulkInsertDataReaderSystemLog
        : BasePostgreSqlBulkInserter<SystemLogDtoNew>
    {
        /// <inheritdoc/>
        protected override async ValueTask DoInsertObjectAsync(
            NpgsqlBinaryImporter binaryImport,
            SystemLogDtoNew instance,
            CancellationToken cancellationToken = default)
        {
			await binaryImport.WriteAsync(instance.Id, NpgsqlDbType.Bigint, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.CreateDate, NpgsqlDbType.Timestamp, cancellationToken)
                .ConfigureAwait(false);
			// Code and Type are sent as integer, the four-byte type, so their columns must be int4
			// for the binary values to be read.
			await binaryImport.WriteAsync(instance.Code, NpgsqlDbType.Integer, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Type, NpgsqlDbType.Integer, cancellationToken)
                .ConfigureAwait(false);
			await binaryImport.WriteAsync(instance.Message, NpgsqlDbType.Varchar, cancellationToken)
                .ConfigureAwait(false);
			// Message goes as varchar and Data as text; in binary COPY both carry the same string
			// bytes, so the choice only mirrors the column types.
			await binaryImport.WriteAsync(instance.Data, NpgsqlDbType.Text, cancellationToken)
                .ConfigureAwait(false);
		}

		/// <inheritdoc/>
        protected override void DoInsertObject(
            NpgsqlBinaryImporter binaryImport,
            SystemLogDtoNew instance)
        {
			binaryImport.Write(instance.Id, NpgsqlDbType.Bigint);
			binaryImport.Write(instance.CreateDate, NpgsqlDbType.Timestamp);
			binaryImport.Write(instance.Code, NpgsqlDbType.Integer);
			binaryImport.Write(instance.Type, NpgsqlDbType.Integer);
			binaryImport.Write(instance.Message, NpgsqlDbType.Varchar);
			binaryImport.Write(instance.Data, NpgsqlDbType.Text);
		}

		/// <inheritdoc/>
        protected override string GetImportCommand()
        {
            // Unquoted names fold to lower case, so the table is systemlog.
            return
@"COPY SystemLog (Id,
CreateDate,
Code,
Type,
Message,
Data) FROM STDIN (FORMAT BINARY)
";
        }
    }
}
