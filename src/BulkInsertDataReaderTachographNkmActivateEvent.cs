using System;

using System.Threading;
using System.Threading.Tasks;

using Npgsql;
using NpgsqlTypes;

using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Tachograph.Processing.Generated.Interface;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
  /// <summary>
  /// Активация тахографа в НКМ
  /// </summary>
  class BulkInsertDataReaderTachographNkmActivateEvent
    : BasePostgreSqlBulkInserter<TachographNkmActivateEventDtoNew>
  {
    /// <summary>
    /// Вызывается при вставке объектов в СУБД.
    /// </summary>
    /// <param name="binaryImport">Объект бинарной записи.</param>
    /// <param name="instance">Данные об объекте.</param>
    /// <param name="cancellationToken">Токен отмены.</param>
    protected override async ValueTask DoInsertObjectAsync(
      NpgsqlBinaryImporter binaryImport,
      TachographNkmActivateEventDtoNew instance,
      CancellationToken cancellationToken = default
    )
    {
      // Each row must write exactly five fields in the COPY column order; a missing, extra or
      // reordered write corrupts the row or makes the server reject the import.
      await binaryImport.WriteAsync(instance.Id,NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
      // Timestamp is the type without time zone, so CreateDate is stored as given with no zone
      // conversion.
      await binaryImport.WriteAsync(instance.CreateDate,NpgsqlDbType.Timestamp, cancellationToken).ConfigureAwait(false);
      await binaryImport.WriteAsync(instance.TachographId,NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
      await binaryImport.WriteAsync(instance.CustomerId,NpgsqlDbType.Bigint, cancellationToken).ConfigureAwait(false);
      await binaryImport.WriteAsync(instance.Data,NpgsqlDbType.Bytea, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// Вызывается при вставке объектов в СУБД.
    /// </summary>
    /// <param name="binaryImport">Объект бинарной записи.</param>
    /// <param name="instance">Данные об объекте.</param>
    protected override void DoInsertObject(
      NpgsqlBinaryImporter binaryImport,
      TachographNkmActivateEventDtoNew instance
    )
    {
      // Keep this write sequence identical to the asynchronous variant, or the two paths will
      // produce different rows.
      binaryImport.Write(instance.Id,NpgsqlDbType.Bigint);
      binaryImport.Write(instance.CreateDate,NpgsqlDbType.Timestamp);
      binaryImport.Write(instance.TachographId,NpgsqlDbType.Bigint);
      binaryImport.Write(instance.CustomerId,NpgsqlDbType.Bigint);
      binaryImport.Write(instance.Data,NpgsqlDbType.Bytea);
    }

    /// <summary>
    /// Возвращает команду импорта.
    /// </summary>
    protected override string GetImportCommand()
    {
      // The column order here must match the write order in both insert methods, since binary COPY
      // maps fields by position: Id, CreateDate, TachographId, CustomerId, Data.
      return "COPY th_nkmactivate_event (Id,\r\nCreateDate,\r\nTachographId,\r\nCustomerId,\r\nData) FROM STDIN (FORMAT BINARY)\r\n";
    }

    /// <summary> Конструктор. </summary>
    public BulkInsertDataReaderTachographNkmActivateEvent()
    {
    }
  }
}
