/*
 * Maps driver card DTOs to and from the PostgreSQL table driver_card through Npgsql commands
 * created on the caller's session. It covers drawing ids from a sequence, existence checks,
 * single-row reads, inserts, optimistic updates, bulk insert, streamed and paged enumeration, and
 * counting. Each public operation casts the abstract session to IPostgreSqlMappersSession, builds
 * a parameterized command, prepares it and runs it, so a session of any other type fails with
 * InvalidCastException. Reads and writes keep the base mapper's in-memory state in step: rows that
 * are read or written go to SeedRevision and/or AddActualState, and ids found missing or stale go
 * to Remove and RemoveActualState. Optimistic concurrency rests on the Revision column: New writes
 * Constants.StartRevision, and Update moves a row from the caller's revision to one from
 * NewRevision, failing when no row still carries the old revision.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using NpgsqlTypes;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Utils;
using SydeVia.Tachograph.Processing.Generated.Interface;

#pragma warning disable 1591

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
  /// <summary>
  /// Класс 'Маппер данных состояния доменного объекта 'Карта водителя' в БД'.
  /// </summary>
  [MapperImplementation("2bb1acca-6334-41e4-a49c-9bcc1724b94a")]
  public class MapperDriverCard
    : BasePostgreSqlMapper<DriverCardDtoActual>
    , IMapperDriverCard
  {
    /// <summary>
    /// Конструктор с параметрами.
    /// </summary>
    /// <param name="exceptionPolicy">Политика исключений.</param>
    /// <param name="selectFilterFactory">Фабрика создания фильтров чтения данных.</param>
    public MapperDriverCard(
      IMappersExceptionPolicy exceptionPolicy,
      IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
      : base(
        "Маппер данных состояния доменного объекта 'Карта водителя' в БД",
        WellknownMappers.DriverCard,
        selectFilterFactory,
        exceptionPolicy,
        null,
        null)
    {
    }

    /// <summary>
    /// Конструктор с параметрами.
    /// </summary>
    /// <param name="exceptionPolicy">Политика исключений.</param>
    /// <param name="selectFilterFactory">Фабрика создания фильтров чтения данных.</param>
    /// <param name="infrastructureMonitor">Монитор для итв подсистемы.</param>
    /// <param name="actualDtoMemoryCache">Кэш для DTO актуального состояния в памяти.</param>
    public MapperDriverCard(
      IMappersExceptionPolicy exceptionPolicy,
      IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
      IInfrastructureMonitorMapper infrastructureMonitor = null,
      IMemoryCache<DriverCardDtoActual, Int64> actualDtoMemoryCache = null)
      : base(
        "Маппер данных состояния доменного объекта 'Карта водителя' в БД",
        WellknownMappers.DriverCard,
        selectFilterFactory,
        exceptionPolicy,
        infrastructureMonitor,
        actualDtoMemoryCache)
    {
    }

    /// <summary>
    /// Имя таблицы/коллекции для сохранения объектов данного маппера.
    /// </summary>
    public string TableName => "driver_card";

    /// <summary>
    /// Инициализировать.
    /// </summary>
    /// <param name="mappers">Набор мапперов.</param>
    public virtual void Initialize(IMappers mappers)
    {
      // The argument check sits outside the try block, so a null mappers set reaches the caller as
      // a plain ArgumentNullException that never goes through the exception policy. Every method
      // in this class guards its arguments the same way.
      if (mappers == null) throw new ArgumentNullException(nameof(mappers));

      try
      {

      }
      catch (Exception exception)
      {
        // This is the exception mapping used in every catch block of the class. The policy gets
        // the caught exception and returns either that same instance or a replacement, and the two
        // following lines choose how to rethrow based on which it returned.
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        // When the policy returns the original instance, ExceptionDispatchInfo rethrows it with
        // its original stack trace kept. Writing "throw exceptionMapped" for that case would reset
        // the trace to this frame and hide where the failure came from.
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        // This line is reached only when the policy returned a different exception. That
        // replacement is thrown from here, with its own fresh stack trace.
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Возвращает идентификатор нового объекта ('NEXT'). Синхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <returns>Идентификатор.</returns>
    public virtual Int64 GetNextId(IMappersSession session)
    {
      // A null session is rejected before the try block, so this ArgumentNullException is not
      // passed to the exception policy.
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        // The cast is inside the try block, so a session of another type causes an
        // InvalidCastException, and that exception goes through the policy like any database
        // error.
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        // The using block disposes the command on both the return path and the exception path,
        // before the catch block runs.
        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;
          // Each call to NEXTVAL uses up one value of Sequence_Driver_Card whether or not the
          // caller ever stores a row with it. PostgreSQL does not return sequence values when a
          // transaction rolls back, so gaps in Id are expected.
          command.CommandText =
            "SELECT NEXTVAL('Sequence_Driver_Card');";

          // Every command in this class is prepared before it runs. The SQL text here is fixed, so
          // the prepared statement can be reused across calls on the same connection.
          command.Prepare();
          // ExecuteScalar returns the bigint boxed as object, and the cast unboxes it to Int64.
          // The null-forgiving operator only silences nullable analysis: a null result would fail
          // the unboxing with NullReferenceException.
          return (Int64) command.ExecuteScalar()!;
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Возвращает список идентификаторов ('NEXT'). Синхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="count">Количество идентификаторов.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    /// <returns>Идентификаторы.</returns>
    public virtual IList<Int64> GetNextIds(IMappersSession session, Int32 count, CancellationToken cancellationToken)
    {
      // Counts of zero or less are rejected before any database work. There is no upper bound
      // apart from Int32.MaxValue, and the list at the end is sized to count.
      if (session == null) throw new ArgumentNullException(nameof(session));
      if (count <= 0) throw new ArgumentOutOfRangeException(nameof(count));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;
        // The token is checked once before the command is built, so a cancelled request draws no
        // sequence values at all.
        cancellationToken.ThrowIfCancellationRequested();

        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;
          // GENERATE_SERIES(1, @count) produces count rows, and NEXTVAL runs once per row. For
          // example, count = 3 gives three rows, each with a fresh value, returned in the order
          // the reader delivers them. The values need not be consecutive if other sessions draw
          // from the same sequence at the same time.
          command.CommandText =
            "SELECT NEXTVAL('Sequence_Driver_Card') AS Id " +
            "FROM GENERATE_SERIES(1, @count);";
          // count is bound as an Integer parameter, which matches its Int32 type, so the series
          // bound is never spliced into the SQL text.
          command.Parameters.Add("@count", NpgsqlDbType.Integer).Value = count;

          command.Prepare();

          // SingleResult tells the provider to expect one result set. SequentialAccess requires
          // each row's columns to be read in increasing ordinal order, which is trivial here
          // because there is only one column.
          using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
          {
            // The ordinal is looked up once through the alias Id and reused for every row, rather
            // than resolved by name inside the loop.
            int indexId = reader.GetOrdinal("Id");

            // The list is sized to exactly count because the series yields exactly that many rows,
            // so it never has to grow.
            List<Int64> id = new List<Int64>(count);

            while (reader.Read())
            {
              // Cancellation is checked again for each row. Cancelling partway through throws
              // OperationCanceledException, which goes through the exception policy, and the
              // sequence values already drawn are lost.
              cancellationToken.ThrowIfCancellationRequested();

              Int64 itemId = reader.GetInt64(indexId);
              id.Add(itemId);
            }
            // The list is returned while the reader and command are still inside their using
            // blocks, and both are disposed on the way out.
            return id;
          }
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Возвращает идентификатор нового объекта ('NEXT'). Асинхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    /// <returns>Идентификатор.</returns>
    public virtual async ValueTask<Int64> GetNextIdAsync(
      IMappersSession session,
      CancellationToken cancellationToken = default)
    {
      // This is the asynchronous form of GetNextId and uses the same SQL. ConfigureAwait(false) on
      // every await lets continuations resume without the caller's synchronization context.
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        // The await using block calls DisposeAsync on the command, including when an await inside
        // the block throws.
        await using (NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken)
                                                               .ConfigureAwait(false))
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT NEXTVAL('Sequence_Driver_Card');";

          command.Prepare();
          // The awaited scalar is unboxed exactly as in GetNextId, and the result is parenthesized
          // so the cast applies to the awaited value and not to the task.
          return (Int64) (await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false))!;
        }
      }
      catch (Exception exception)
      {
        // The async catch blocks use ApplyAsync and pass the caller's token to the policy. The
        // rest of the rethrow logic matches the synchronous methods.
        Exception exceptionMapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                                                           .ConfigureAwait(false);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Проверяет существование объекта по идентификатору. Синхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="id">Идентификатор.</param>
    /// <returns>true - есть, false - нет.</returns>
    public virtual Boolean Exists(IMappersSession session, Int64 id)
    {
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;
          // SELECT 1 with LIMIT 1 asks only whether a row exists: no columns of the row are
          // fetched, and the database can stop after the first match.
          command.CommandText =
            "SELECT 1 " +
            "FROM driver_card " +
            "WHERE (Id = @Id) " +
            "LIMIT 1";

          // The strongly typed NpgsqlParameter<Int64> is declared as Bigint, which matches the
          // Int64 id, so the value is not boxed through the untyped Value property.
          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          command.Prepare();

          // Read returns true exactly when a row with this Id exists. That boolean is the method's
          // whole result.
          using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
          {
            // Результат есть/нет.
            Boolean exists = reader.Read();

            // Если записи нет в БД, то удаляем ее из кэша.
            if (!exists)
            {
              // On a miss the id goes to both Remove and RemoveActualState, which, as the comment
              // above says, drops the record from the cache. A hit leaves any cached copy in
              // place, even one with an older revision.
              Remove(id);
              RemoveActualState(typedSession, id);
            }

            // The reader is disposed on return, after any cache removal has finished, so no cache
            // call runs while another command is needed on the connection.
            return exists;
          }
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Проверяет существование объекта по идентификатору. Асинхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="id">Идентификатор.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    /// <returns>true - есть, false - нет.</returns>
    public virtual async ValueTask<Boolean> ExistsAsync(
      IMappersSession session,
      Int64 id,
      CancellationToken cancellationToken = default)
    {
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        await using (NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT 1 " +
            "FROM driver_card " +
            "WHERE (Id = @Id) " +
            "LIMIT 1";

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          // The async variants prepare with PrepareAsync and pass the token, so a cancellation can
          // stop preparation as well as execution.
          await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

          await using (NpgsqlDataReader reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
          {
            // Результат есть/нет.
            Boolean exists = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

            // Если записи нет в БД, то удаляем ее из кэша.
            if (!exists)
            {
              Remove(id);
              // The same removal pair runs on a miss as in Exists. It runs inside the reader's
              // await using block, before the result is returned.
              RemoveActualState(typedSession, id);
            }

            return exists;
          }
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                                                           .ConfigureAwait(false);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Проверяет существование объекта по идентификатору (без использования механизма кэша). Синхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="id">Идентификатор.</param>
    /// <returns>true - есть, false - нет.</returns>
    public virtual Boolean ExistsRaw(IMappersSession session, Int64 id)
    {
      // ExistsRaw runs the same query as Exists. On a miss it also calls Remove and
      // RemoveActualState, so its effect on the cache matches Exists line for line.
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT 1 " +
            "FROM driver_card " +
            "WHERE (Id = @Id) " +
            "LIMIT 1";

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          command.Prepare();

          using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
          {
            // Результат есть/нет.
            Boolean exists = reader.Read();

            // Если записи нет в БД, то удаляем ее из кэша.
            if (!exists)
            {
              Remove(id);
              // As in Exists, only the missing-row case touches the cache. A found row returns
              // true without reading or changing any cached copy.
              RemoveActualState(typedSession, id);
            }

            return exists;
          }
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Проверяет существование объекта по идентификатору (без использования механизма кэша). Асинхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="id">Идентификатор.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    /// <returns>true - есть, false - нет.</returns>
    public virtual async ValueTask<Boolean> ExistsRawAsync(
      IMappersSession session,
      Int64 id,
      CancellationToken cancellationToken = default)
    {
      // This is the asynchronous form of ExistsRaw, with the same query and the same cache removal
      // on a miss.
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        await using (NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT 1 " +
            "FROM driver_card " +
            "WHERE (Id = @Id) " +
            "LIMIT 1";

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

          await using (NpgsqlDataReader reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
          {
            // Результат есть/нет.
            Boolean exists = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

            // Если записи нет в БД, то удаляем ее из кэша.
            if (!exists)
            {
              Remove(id);
              // Removal happens while the reader is still open. The two removal calls receive only
              // the session and the id, and no further command is issued here.
              RemoveActualState(typedSession, id);
            }

            return exists;
          }
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                                                           .ConfigureAwait(false);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Проверяет существование объекта по идентификатору и ревизии. Синхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="id">Идентификатор.</param>
    /// <param name="revision">Ревизия.</param>
    /// <returns>true - есть, false - нет.</returns>
    public virtual Boolean ExistsRevision(IMappersSession session, Int64 id, Int64 revision)
    {
      // ExistsRevision checks for a row with both this Id and this Revision, then uses the answer
      // to decide whether the cached copy can be trusted.
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;
          // Filtering on both columns makes the query true only when the stored row is at exactly
          // the revision asked about. A row with the same Id at any other revision counts as not
          // found.
          command.CommandText =
            "SELECT 1 " +
            "FROM driver_card " +
            "WHERE (Id = @Id) AND (Revision = @Revision) " +
            "LIMIT 1";

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          // The revision is bound as Bigint to match the Int64 Revision column, in the same way as
          // the Id parameter.
          NpgsqlParameter<Int64> parameterRevision = new NpgsqlParameter<Int64>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
          command.Parameters.Add(parameterRevision);

          command.Prepare();

          using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
          {
            // Результат есть/нет.
            Boolean exists = reader.Read();

            // Если записи такой ревизии нет, то удаляем из кэша устаревшую версию записи.
            if (exists)
            {
              // Row at this revision found: a cached copy is removed only if its revision differs.
              // For example, if the cache holds revision 7 and the database row is at 8, asking
              // about revision 8 returns true, and because 7 != 8 the stale entry is dropped.
              if (TryGetFromCache(id, out DriverCardDtoActual cachedData))
              {
                // Ревизии различаются.
                if (cachedData.Revision != revision)
                {
                  Remove(id);
                  RemoveActualState(typedSession, id);
                }
              }
            }
            else
            {
              // No row at this revision: a cached copy is removed only if it carries exactly that
              // revision, since the database has moved away from it. Cache at 7 and asking about 7
              // returns false and evicts. Cache at 7 and asking about 6 returns false but keeps
              // the entry.
              if (TryGetFromCache(id, out DriverCardDtoActual cachedData))
              {
                // Ревизии совпадают, значит кэш устарел.
                if (cachedData.Revision == revision)
                {
                  Remove(id);
                  RemoveActualState(typedSession, id);
                }
              }
            }

            // The return value reflects only the database. The cache branches above never change
            // it.
            return exists;
          }
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Проверяет существование объекта по идентификатору и ревизии. Асинхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="id">Идентификатор.</param>
    /// <param name="revision">Ревизия.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    /// <returns>true - есть, false - нет.</returns>
    public virtual async ValueTask<Boolean> ExistsRevisionAsync(
      IMappersSession session,
      Int64 id,
      Int64 revision,
      CancellationToken cancellationToken = default)
    {
      // This is the asynchronous form of ExistsRevision, with the same two-branch cache check
      // after the read.
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        await using (NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT 1 " +
            "FROM driver_card " +
            "WHERE (Id = @Id) AND (Revision = @Revision) " +
            "LIMIT 1";

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          NpgsqlParameter<Int64> parameterRevision = new NpgsqlParameter<Int64>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
          command.Parameters.Add(parameterRevision);

          await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

          await using (NpgsqlDataReader reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
          {
            // Результат есть/нет.
            Boolean exists = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

            // Если записи такой ревизии нет, то удаляем из кэша устаревшую версию записи.
            if (exists)
            {
              // This branch repeats the synchronous rule: when the row exists but the cache holds
              // another revision, the cached copy is dropped.
              if (TryGetFromCache(id, out DriverCardDtoActual cachedData))
              {
                // Ревизии различаются.
                if (cachedData.Revision != revision)
                {
                  Remove(id);
                  RemoveActualState(typedSession, id);
                }
              }
            }
            else
            {
              // This branch repeats the synchronous rule: when the row is absent but the cache
              // holds exactly the queried revision, the cached copy is dropped.
              if (TryGetFromCache(id, out DriverCardDtoActual cachedData))
              {
                // Ревизии совпадают, значит кэш устарел.
                if (cachedData.Revision == revision)
                {
                  Remove(id);
                  RemoveActualState(typedSession, id);
                }
              }
            }

            return exists;
          }
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                                                           .ConfigureAwait(false);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Resolves each column's ordinal by name so callers can read by index afterwards. GetOrdinal
    /// throws IndexOutOfRangeException if the result set lacks any of the six names, so every
    /// SELECT that feeds ReadRaw must include all of them.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void GetColumnIndexesRaw
    (
      NpgsqlDataReader reader,
      out Int32 indexId,
      out Int32 indexRevision,
      out Int32 indexCreateDate,
      out Int32 indexDriverId,
      out Int32 indexData,
      out Int32 indexPrevDriverCardId
    )
    {
      indexId = reader.GetOrdinal("Id");
      indexRevision = reader.GetOrdinal("Revision");
      indexCreateDate = reader.GetOrdinal("CreateDate");
      indexDriverId = reader.GetOrdinal("DriverId");
      indexData = reader.GetOrdinal("Data");
      indexPrevDriverCardId = reader.GetOrdinal("PrevDriverCardId");
    }

    /// <summary>
    /// The body is the same as GetColumnIndexesRaw. Get, GetAsync, GetEnumerator and
    /// GetEnumeratorPage use this version, while GetRaw, GetRawAsync and GetEnumeratorRaw use the
    /// Raw one.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void GetColumnIndexes
    (
      NpgsqlDataReader reader,
      out Int32 indexId,
      out Int32 indexRevision,
      out Int32 indexCreateDate,
      out Int32 indexDriverId,
      out Int32 indexData,
      out Int32 indexPrevDriverCardId
    )
    {
      indexId = reader.GetOrdinal("Id");
      indexRevision = reader.GetOrdinal("Revision");
      indexCreateDate = reader.GetOrdinal("CreateDate");
      indexDriverId = reader.GetOrdinal("DriverId");
      indexData = reader.GetOrdinal("Data");
      indexPrevDriverCardId = reader.GetOrdinal("PrevDriverCardId");
    }

    /// <summary>
    /// Builds a new DTO from the reader's current row, reading the columns in the order Id,
    /// Revision, CreateDate, DriverId, Data, PrevDriverCardId. That is also their order in every
    /// SELECT here, which SequentialAccess requires. Reordering either the reads or the select list
    /// can make the reader throw.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DriverCardDtoActual ReadRaw
    (
      NpgsqlDataReader reader,
      Int32 indexId,
      Int32 indexRevision,
      Int32 indexCreateDate,
      Int32 indexDriverId,
      Int32 indexData,
      Int32 indexPrevDriverCardId
    )
    {
      // Each call returns a fresh object. This helper neither looks at nor changes any cache, so
      // callers decide about SeedRevision and AddActualState.
      DriverCardDtoActual data = new DriverCardDtoActual();
      data.Id = reader.GetInt64(indexId);
      data.Revision = reader.GetInt64(indexRevision);
      data.CreateDate = reader.GetDateTime(indexCreateDate);
      data.DriverId = reader.GetInt64(indexDriverId);
      // A bytea value comes back from GetValue as Byte[]. A NULL Data column would come back as
      // DBNull, and this cast would then throw InvalidCastException.
      data.Data = (Byte[]) reader.GetValue(indexData);
      // PrevDriverCardId is the only nullable column read. IsDBNull and GetInt64 both target the
      // same ordinal, which SequentialAccess allows, and NULL maps to a null Int64?.
      if (reader.IsDBNull(indexPrevDriverCardId))
        data.PrevDriverCardId = null;
      else
        data.PrevDriverCardId = reader.GetInt64(indexPrevDriverCardId);
      return data;
    }

    /// <summary>
    /// The body is the same as ReadRaw: one new DTO per call, with the same column order and the
    /// same NULL handling for PrevDriverCardId.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DriverCardDtoActual Read
    (
      NpgsqlDataReader reader,
      Int32 indexId,
      Int32 indexRevision,
      Int32 indexCreateDate,
      Int32 indexDriverId,
      Int32 indexData,
      Int32 indexPrevDriverCardId
    )
    {
      DriverCardDtoActual data = new DriverCardDtoActual();
      data.Id = reader.GetInt64(indexId);
      data.Revision = reader.GetInt64(indexRevision);
      data.CreateDate = reader.GetDateTime(indexCreateDate);
      data.DriverId = reader.GetInt64(indexDriverId);
      data.Data = (Byte[]) reader.GetValue(indexData);
      if (reader.IsDBNull(indexPrevDriverCardId))
        data.PrevDriverCardId = null;
      else
        data.PrevDriverCardId = reader.GetInt64(indexPrevDriverCardId);
      return data;
    }

    /// <summary>
    /// Возвращает объект по идентификатору. Синхронный метод.
    /// </summary>
    /// <param name="hostMappersSession">Сессия мапперов БД хоста.</param>
    /// <param name="id">Идентификатор.</param>
    /// <returns>Данные.</returns>
    public virtual DriverCardDtoActual Get(IHostMappersSession hostMappersSession, Int64 id)
    {
      // Get receives a host session rather than a mappers session. It asks that host for the
      // database session only when the cache cannot answer.
      if (hostMappersSession == null) throw new ArgumentNullException(nameof(hostMappersSession));

      try
      {
        // Cache first: on a hit the cached instance is returned at once, with no query and no call
        // to GetMappersSession. Two calls with the same id therefore hit the database once, as
        // long as the entry stays cached.
        if (TryGetFromCache(id, out DriverCardDtoActual dataCached))
        {
          return dataCached;
        }

        // The mappers session is obtained here only on a cache miss, and the cast to the
        // PostgreSQL session type is inside the try block, like the other casts.
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) hostMappersSession.GetMappersSession();

        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;
          // The query has no LIMIT, and only the first row the reader returns is used. Any further
          // rows with the same Id would be dropped when the reader is disposed.
          command.CommandText =
            "SELECT\r\n" +
            "Id,\r\n" +
            "Revision,\r\n" +
            "CreateDate,\r\n" +
            "DriverId,\r\n" +
            "Data,\r\n" +
            "PrevDriverCardId\r\n" +
            "FROM driver_card WHERE\r\n" +
            "(Id = @Id)";

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          command.Prepare();

          using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
          {
            // Ordinals are resolved after Read succeeds, and only for the single row that is used.
            if (reader.Read())
            {
              GetColumnIndexes(reader, out Int32 indexId, out Int32 indexRevision, out Int32 indexCreateDate, out Int32 indexDriverId, out Int32 indexData, out Int32 indexPrevDriverCardId);
              DriverCardDtoActual data = Read(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData, indexPrevDriverCardId);

              // Обновляем начальную ревизию из 'данных хоста'.
              SeedRevision(data.Revision);

              // После чтения из 'БД', необходимо обновить состояние объекта в кэше.
              AddActualState(typedSession, data);

              // The instance returned is the same one passed to AddActualState, after SeedRevision
              // has seen its revision.
              return data;
            }
          }

          // When no row matches, Get returns null. Unlike GetRaw it does not call Remove on a
          // miss, though a cache hit would already have returned earlier.
          return null;
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Возвращает объект по идентификатору. Асинхронный метод.
    /// </summary>
    /// <param name="hostMappersSession">Сессия мапперов БД хоста.</param>
    /// <param name="id">Идентификатор.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    /// <returns>Данные.</returns>
    public virtual async ValueTask<DriverCardDtoActual> GetAsync(
      IHostMappersSession hostMappersSession,
      Int64 id,
      CancellationToken cancellationToken = default)
    {
      if (hostMappersSession == null) throw new ArgumentNullException(nameof(hostMappersSession));

      try
      {
        // The cache check comes before any await, so on a hit the ValueTask completes
        // synchronously without touching the host session.
        if (TryGetFromCache(id, out DriverCardDtoActual dataCached))
        {
          return dataCached;
        }

        // The host's session is awaited only on a miss, with the caller's token, and then cast to
        // the PostgreSQL session type as in Get.
        IMappersSession mappersSession = await hostMappersSession.GetMappersSessionAsync(cancellationToken)
                                                                 .ConfigureAwait(false);
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) mappersSession;

        await using (NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT\r\n" +
            "Id,\r\n" +
            "Revision,\r\n" +
            "CreateDate,\r\n" +
            "DriverId,\r\n" +
            "Data,\r\n" +
            "PrevDriverCardId\r\n" +
            "FROM driver_card WHERE\r\n" +
            "(Id = @Id)";

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

          await using (NpgsqlDataReader reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
          {
            if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
              GetColumnIndexes(reader, out Int32 indexId, out Int32 indexRevision, out Int32 indexCreateDate, out Int32 indexDriverId, out Int32 indexData, out Int32 indexPrevDriverCardId);
              DriverCardDtoActual data = Read(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData, indexPrevDriverCardId);

              // Обновляем начальную ревизию из 'данных хоста'.
              SeedRevision(data.Revision);

              // После чтения из 'БД', необходимо обновить состояние объекта в кэше.
              AddActualState(typedSession, data);

              return data;
            }
          }

          // Null signals that no row matched, just as in Get, and no cache removal is done.
          return null;
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                                                           .ConfigureAwait(false);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Возвращает объект по идентификатору (без использования механизма кэша). Синхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="id">Идентификатор.</param>
    /// <returns>Данные.</returns>
    public virtual DriverCardDtoActual GetRaw(IMappersSession session, Int64 id)
    {
      // GetRaw never calls TryGetFromCache, so it always runs the query. It still updates cached
      // state afterwards: AddActualState when the row is found, Remove and RemoveActualState when
      // it is not.
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT\r\n" +
            "Id,\r\n" +
            "Revision,\r\n" +
            "CreateDate,\r\n" +
            "DriverId,\r\n" +
            "Data,\r\n" +
            "PrevDriverCardId\r\n" +
            "FROM driver_card WHERE (Id = @Id)";

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          command.Prepare();

          using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
          {
            if (reader.Read())
            {
              // This path uses the Raw index and read helpers, whose bodies match the ones Get
              // uses.
              GetColumnIndexesRaw(reader, out Int32 indexId, out Int32 indexRevision, out Int32 indexCreateDate, out Int32 indexDriverId, out Int32 indexData, out Int32 indexPrevDriverCardId);
              DriverCardDtoActual data = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData, indexPrevDriverCardId);

              // Обновляем начальную ревизию из 'данных хоста'.
              SeedRevision(data.Revision);

              // После чтения из 'БД', необходимо обновить состояние объекта в кэше.
              AddActualState(typedSession, data);

              return data;
            }
            // These calls are reached only when Read found no row. The cached state for that id is
            // then cleared before null is returned.
            Remove(id);
            RemoveActualState(typedSession, id);
          }

          return null;
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Возвращает объект по идентификатору (без использования механизма кэша). Асинхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="id">Идентификатор.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    /// <returns>Данные.</returns>
    public virtual async ValueTask<DriverCardDtoActual> GetRawAsync(
      IMappersSession session,
      Int64 id,
      CancellationToken cancellationToken = default)
    {
      // This is the asynchronous form of GetRaw, with the same cache bypass on the read and the
      // same updates to cached state afterwards.
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        await using (NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT\r\n" +
            "Id,\r\n" +
            "Revision,\r\n" +
            "CreateDate,\r\n" +
            "DriverId,\r\n" +
            "Data,\r\n" +
            "PrevDriverCardId\r\n" +
            "FROM driver_card WHERE (Id = @Id)";

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
          command.Parameters.Add(parameterId);

          await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

          await using (NpgsqlDataReader reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
          {
            if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
            {
              GetColumnIndexesRaw(reader, out Int32 indexId, out Int32 indexRevision, out Int32 indexCreateDate, out Int32 indexDriverId, out Int32 indexData, out Int32 indexPrevDriverCardId);
              DriverCardDtoActual data = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData, indexPrevDriverCardId);

              // Обновляем начальную ревизию из 'данных хоста'.
              SeedRevision(data.Revision);

              // После чтения из 'БД', необходимо обновить состояние объекта в кэше.
              AddActualState(typedSession, data);

              return data;
            }
            // This is the async counterpart of the miss handling in GetRaw: the id's cached state
            // is removed before null is returned.
            Remove(id);
            RemoveActualState(typedSession, id);
          }

          return null;
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                                                           .ConfigureAwait(false);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Обновляет данные. Синхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="data">Новые данные.</param>
    /// <returns>Актуальное состояние данных.</returns>
    public virtual DriverCardDtoActual Update(IMappersSession session, DriverCardDtoChanged data)
    {
      // Update requires both the session and the changed DTO. It returns a new actual DTO rather
      // than changing its input.
      if (session == null) throw new ArgumentNullException(nameof(session));
      if (data == null) throw new ArgumentNullException(nameof(data));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        // Создаем новую ревизию для данных.
        DriverCardDtoActual result = new DriverCardDtoActual
        {
          Id = data.Id,
          Revision = NewRevision(),
          CreateDate = data.CreateDate,
          DriverId = data.DriverId,
          Data = data.Data,
          PrevDriverCardId = data.PrevDriverCardId,
        };

        // result already carries a revision from NewRevision before the database is reached. If
        // the update then fails, that revision is never stored.
        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;

          StringBuilder commandTextBuilder = new StringBuilder();
          // After the builder finishes, the statement reads UPDATE driver_card SET Revision =
          // @New_Revision, PrevDriverCardId = @PrevDriverCardId WHERE (Id = @Id) AND (Revision =
          // @Old_Revision). Only these two columns are written, although result also copies
          // CreateDate, DriverId and Data from the input.
          commandTextBuilder.Append("UPDATE driver_card SET ");
          commandTextBuilder.AppendLine("Revision = @New_Revision");
          commandTextBuilder.AppendLine(", PrevDriverCardId = @PrevDriverCardId");
          // ADO.NET represents SQL NULL as DBNull.Value, so a missing PrevDriverCardId is bound
          // that way and clears the column.
          if (!result.PrevDriverCardId.HasValue)
          {
            command.Parameters.Add("@PrevDriverCardId", NpgsqlDbType.Bigint).Value = DBNull.Value;
          }
          else
          {
            command.Parameters.Add("@PrevDriverCardId", NpgsqlDbType.Bigint).Value = result.PrevDriverCardId;
          }
          // Matching on both Id and the old revision turns the statement into a compare-and-set.
          // It changes the row only if nobody has moved it since the caller read revision
          // data.Revision.
          commandTextBuilder.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
          command.CommandText = commandTextBuilder.ToString();

          // The old revision comes from the caller's DTO, which is the revision the caller last
          // saw. The new revision comes from result.
          NpgsqlParameter<Int64> parameterOldRevision = new NpgsqlParameter<Int64>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
          command.Parameters.Add(parameterOldRevision);

          NpgsqlParameter<Int64> parameterNewRevision = new NpgsqlParameter<Int64>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
          command.Parameters.Add(parameterNewRevision);

          // All parameters are bound by name, so the order they are added in does not have to
          // match their order in the SQL text.
          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
          command.Parameters.Add(parameterId);

          // The statement text depends on whether PrevDriverCardId is null only through the
          // parameter value, not through the SQL, so one prepared text serves both cases.
          command.Prepare();

          // Если записей не обновлено, значит конкуренция.
          if (command.ExecuteNonQuery() != 1)
          {
            // Zero affected rows means the Id is absent or its revision has moved on. For example,
            // with data.Revision = 5 and another writer having already replaced revision 5, no row
            // matches. The exception is thrown inside the try block, so it also goes through the
            // policy.
            throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
          }
        }

        // После записи в 'БД', необходимо обновить состояние объекта в кэше.
        AddActualState(typedSession, result);

        // AddActualState has already run by this point, and only after the affected-row check
        // passed, so a failed update leaves the cached state as it was.
        return result;
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Обновляет данные. Асинхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="data">Новые данные.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    /// <returns>Актуальное состояние данных.</returns>
    public virtual async ValueTask<DriverCardDtoActual> UpdateAsync(
      IMappersSession session,
      DriverCardDtoChanged data,
      CancellationToken cancellationToken = default)
    {
      // This is the asynchronous form of Update, with the same statement, concurrency check and
      // cache update order.
      if (session == null) throw new ArgumentNullException(nameof(session));
      if (data == null) throw new ArgumentNullException(nameof(data));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        // Создаем новую ревизию для данных.
        DriverCardDtoActual result = new DriverCardDtoActual
        {
          Id = data.Id,
          Revision = NewRevision(),
          CreateDate = data.CreateDate,
          DriverId = data.DriverId,
          Data = data.Data,
          PrevDriverCardId = data.PrevDriverCardId,
        };

        await using (NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
        {
          command.CommandType = System.Data.CommandType.Text;

          StringBuilder commandTextBuilder = new StringBuilder();
          commandTextBuilder.Append("UPDATE driver_card SET ");
          commandTextBuilder.AppendLine("Revision = @New_Revision");
          // The PrevDriverCardId assignment is added before the WHERE clause, so the clause order
          // matches the synchronous version exactly.
          commandTextBuilder.AppendLine(", PrevDriverCardId = @PrevDriverCardId");
          if (!result.PrevDriverCardId.HasValue)
          {
            command.Parameters.Add("@PrevDriverCardId", NpgsqlDbType.Bigint).Value = DBNull.Value;
          }
          else
          {
            command.Parameters.Add("@PrevDriverCardId", NpgsqlDbType.Bigint).Value = result.PrevDriverCardId;
          }
          commandTextBuilder.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
          command.CommandText = commandTextBuilder.ToString();

          NpgsqlParameter<Int64> parameterOldRevision = new NpgsqlParameter<Int64>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
          command.Parameters.Add(parameterOldRevision);

          NpgsqlParameter<Int64> parameterNewRevision = new NpgsqlParameter<Int64>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
          command.Parameters.Add(parameterNewRevision);

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
          command.Parameters.Add(parameterId);

          await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

          // Если записей не обновлено, значит конкуренция.
          if (await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false) != 1)
          {
            // The same concurrency exception as in Update, raised when ExecuteNonQueryAsync
            // reports any count other than one.
            throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
          }
        }

        // После записи в 'БД', необходимо обновить состояние объекта в кэше.
        AddActualState(typedSession, result);

        // The result has been handed to AddActualState only after the row count check passed.
        return result;
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                                                           .ConfigureAwait(false);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }
    
    /// <summary>
    /// Массовая вставка данных. Синхронный метод. Побыстрее, чем обычный SQL запрос.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="data">Данные.</param>
    public virtual void BulkInsert(IMappersSession session, IEnumerable<DriverCardDtoNew> data)
    {
      // BulkInsert validates its arguments and hands the whole sequence to
      // BulkInsertDataReaderDriverCard.Insert. This method itself sets no revisions and makes no
      // cache calls.
      if (session == null) throw new ArgumentNullException(nameof(session));
      if (data == null) throw new ArgumentNullException(nameof(data));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        // A new helper is created for each call, so no state carries over between bulk inserts on
        // this mapper.
        BulkInsertDataReaderDriverCard dataReader = new BulkInsertDataReaderDriverCard();
        dataReader.Insert(typedSession, data);
      }
      catch (Exception exception)
      {
        // Failures raised while the helper enumerates data or writes rows go through the same
        // policy as the single-row methods.
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Массовая вставка данных. Асинхронный метод. Побыстрее, чем обычный SQL запрос.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="data">Данные.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    public virtual async ValueTask BulkInsertAsync(
      IMappersSession session,
      IEnumerable<DriverCardDtoNew> data,
      CancellationToken cancellationToken = default)
    {
      if (session == null) throw new ArgumentNullException(nameof(session));
      if (data == null) throw new ArgumentNullException(nameof(data));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        BulkInsertDataReaderDriverCard dataReader = new BulkInsertDataReaderDriverCard();
        // The async bulk path awaits InsertAsync with the caller's token and maps exceptions
        // through ApplyAsync.
        await dataReader.InsertAsync(typedSession, data, cancellationToken).ConfigureAwait(false);
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                                                           .ConfigureAwait(false);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Создает новый объект. Синхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="data">Новые данные.</param>
    /// <returns>Актуальное состояние данных.</returns>
    public virtual DriverCardDtoActual New(IMappersSession session, DriverCardDtoNew data)
    {
      // New inserts one row at the starting revision and returns it as the actual DTO.
      if (session == null) throw new ArgumentNullException(nameof(session));
      if (data == null) throw new ArgumentNullException(nameof(data));

      try
      {
        // The cast is inside the try block, so a session of the wrong type is mapped by the policy
        // like a database error.
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        DriverCardDtoActual result = new DriverCardDtoActual
        {
          Id = data.Id,
          Revision = Constants.StartRevision,
          CreateDate = data.CreateDate,
          DriverId = data.DriverId,
          Data = data.Data,
          PrevDriverCardId = data.PrevDriverCardId,
        };

        // result is fully built before the command exists. Its revision is always
        // Constants.StartRevision, and the same constant is bound again as @New_Revision below.
        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "INSERT INTO driver_card\r\n" +
            "(\r\n" +
            "Id,\r\n" +
            "Revision,\r\n" +
            "CreateDate,\r\n" +
            "DriverId,\r\n" +
            "Data,\r\n" +
            "PrevDriverCardId\r\n" +
            ")\r\n" +
            "VALUES\r\n" +
            "(\r\n" +
            "@Id,\r\n" +
            "@New_Revision,\r\n" +
            "@CreateDate,\r\n" +
            "@DriverId,\r\n" +
            "@Data,\r\n" +
            "@PrevDriverCardId\r\n" +
            ")";

          // CreateDate is sent as Timestamp, and DriverId as Bigint through a typed parameter.
          NpgsqlParameter<DateTime> parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
          command.Parameters.Add(parameterCreateDate);

          NpgsqlParameter<Int64> parameterDriverId = new NpgsqlParameter<Int64>("@DriverId", NpgsqlDbType.Bigint) { TypedValue = result.DriverId };
          command.Parameters.Add(parameterDriverId);

          // Data goes through the untyped Value property as Bytea, so the byte array is written as
          // the column's binary content.
          command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;

          // A null PrevDriverCardId is bound as DBNull.Value so the column is stored as SQL NULL.
          if (!result.PrevDriverCardId.HasValue)
          {
            command.Parameters.Add("@PrevDriverCardId", NpgsqlDbType.Bigint).Value = DBNull.Value;
          }
          else
          {
            command.Parameters.Add("@PrevDriverCardId", NpgsqlDbType.Bigint).Value = result.PrevDriverCardId;
          }

          // The Id is not generated here. It comes from data.Id, and GetNextId or GetNextIds can
          // draw values from the sequence for it.
          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
          command.Parameters.Add(parameterId);

          // Parameters are added in a different order from the VALUES list. Binding is by name, so
          // the order does not matter.
          NpgsqlParameter<Int64> parameterNewRevision = new NpgsqlParameter<Int64>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
          command.Parameters.Add(parameterNewRevision);

          command.Prepare();

          // The affected row count is not inspected. A rejected insert shows up as an exception
          // from ExecuteNonQuery, which is then mapped by the policy.
          command.ExecuteNonQuery();
        }

        // После записи в 'БД', необходимо обновить состояние объекта в кэше.
        AddActualState(typedSession, result);

        // The cache is updated only after the insert has run without throwing.
        return result;
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Создает новый объект. Асинхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="data">Новые данные.</param>
    /// <param name="cancellationToken">Токен отмены задачи.</param>
    /// <returns>Актуальное состояние данных.</returns>
    public virtual async ValueTask<DriverCardDtoActual> NewAsync(
      IMappersSession session,
      DriverCardDtoNew data,
      CancellationToken cancellationToken = default)
    {
      // This is the asynchronous form of New, with the same SQL, parameters and cache update
      // order.
      if (session == null) throw new ArgumentNullException(nameof(session));
      if (data == null) throw new ArgumentNullException(nameof(data));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        DriverCardDtoActual result = new DriverCardDtoActual
        {
          Id = data.Id,
          Revision = Constants.StartRevision,
          CreateDate = data.CreateDate,
          DriverId = data.DriverId,
          Data = data.Data,
          PrevDriverCardId = data.PrevDriverCardId,
        };

        await using (NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "INSERT INTO driver_card\r\n" +
            "(\r\n" +
            "Id,\r\n" +
            "Revision,\r\n" +
            "CreateDate,\r\n" +
            "DriverId,\r\n" +
            "Data,\r\n" +
            "PrevDriverCardId\r\n" +
            ")\r\n" +
            "VALUES\r\n" +
            "(\r\n" +
            "@Id,\r\n" +
            "@New_Revision,\r\n" +
            "@CreateDate,\r\n" +
            "@DriverId,\r\n" +
            "@Data,\r\n" +
            "@PrevDriverCardId\r\n" +
            ")";

          NpgsqlParameter<DateTime> parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
          command.Parameters.Add(parameterCreateDate);

          NpgsqlParameter<Int64> parameterDriverId = new NpgsqlParameter<Int64>("@DriverId", NpgsqlDbType.Bigint) { TypedValue = result.DriverId };
          command.Parameters.Add(parameterDriverId);

          command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;

          if (!result.PrevDriverCardId.HasValue)
          {
            command.Parameters.Add("@PrevDriverCardId", NpgsqlDbType.Bigint).Value = DBNull.Value;
          }
          else
          {
            command.Parameters.Add("@PrevDriverCardId", NpgsqlDbType.Bigint).Value = result.PrevDriverCardId;
          }

          NpgsqlParameter<Int64> parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
          command.Parameters.Add(parameterId);

          NpgsqlParameter<Int64> parameterNewRevision = new NpgsqlParameter<Int64>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
          command.Parameters.Add(parameterNewRevision);

          await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

          // The row count from the async execution is ignored here, as in New.
          await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
        }

        // После записи в 'БД', необходимо обновить состояние объекта в кэше.
        AddActualState(typedSession, result);

        // The returned DTO is the same instance stored through AddActualState.
        return result;
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                                                           .ConfigureAwait(false);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }

    /// <summary>
    /// Возвращает список объектов. Синхронный метод.
    /// </summary>
    /// <remarks>
    /// Не возвращает соединение с 'ПУЛА'! Пока не сделаете Dispose у возвращаемого объекта.
    /// </remarks>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="selectFilter">Фильтр(запрос) для выборки объектов из БД. Null - выбрать все.</param>
    /// <returns>Данные.</returns>
    public virtual IEnumerable<DriverCardDtoActual> GetEnumerator(
      IMappersSession session,
      IMapperSelectFilter selectFilter = null)
    {
      // GetEnumerator is an iterator, so nothing, not even this null check, runs until the
      // consumer first calls MoveNext. The command and reader stay open between yields until
      // enumeration ends or the enumerator is disposed.
      if (session == null) throw new ArgumentNullException(nameof(session));

      // The command is declared outside both try blocks so the outer finally can dispose it
      // whichever stage fails.
      NpgsqlCommand command = null;

      try
      {
        // Building the command is wrapped in its own try and catch, because a C# iterator cannot
        // yield inside a try that has a catch clause. Each non-yielding stage therefore gets a
        // separate mapping block.
        try
        {
          IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;
          command = typedSession.CreateCommand();
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT\r\n" +
            "Id,\r\n" +
            "Revision,\r\n" +
            "CreateDate,\r\n" +
            "DriverId,\r\n" +
            "Data,\r\n" +
            "PrevDriverCardId\r\n" +
            "FROM driver_card";
          // The filter is cast directly. A filter that is not an IPostgreSqlMapperSelectFilter
          // throws InvalidCastException, which is then mapped, while null passes through to
          // ExpandCommand as null.
          ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter) selectFilter);
        }
        catch (Exception exception)
        {
          Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
          if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
          throw exceptionMapped;
        }

        // The reader starts as null so the inner finally can skip disposal when execution failed
        // before a reader existed.
        NpgsqlDataReader reader = null;

        try
        {
          // The ordinals are declared outside the try so the loop can use them. They are
          // definitely assigned because the catch block always throws.
          Int32 indexId;
          Int32 indexRevision;
          Int32 indexCreateDate;
          Int32 indexDriverId;
          Int32 indexData;
          Int32 indexPrevDriverCardId;

          try
          {
            // Preparation and execution are deferred to the first MoveNext as well, so database
            // errors appear during enumeration rather than at the call.
            command.Prepare();

            reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
            // Ordinals are resolved once from the result's row description, before the first Read,
            // and reused for every row.
            GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexDriverId, out indexData, out indexPrevDriverCardId);
          }
          catch (Exception exception)
          {
            Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionMapped;
          }

          // The loop uses break and an assigned local instead of a while condition, so that Read
          // and Read-DTO stay inside a mapped try while the yield stays outside it, as the
          // language requires.
          while (true)
          {
            DriverCardDtoActual data;

            try
            {
              // When Read returns false, the loop ends and both finally blocks run, disposing the
              // reader first and then the command.
              if(!reader.Read()) break;

              // Every row goes to SeedRevision. None goes to AddActualState, for the reason given
              // in the comment below.
              data = Read(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData, indexPrevDriverCardId);

              // Обновляем начальную ревизию из 'данных хоста'.
              SeedRevision(data.Revision);
            }
            catch (Exception exception)
            {
              Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
              if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
              throw exceptionMapped;
            }
            // Postgre SQL не позволяет обновлять состояние объекта пока читает из БД.

            yield return data;
          }
        }
        finally
        {
          // This finally runs when the rows run out, when any stage throws, or when the consumer
          // disposes the enumerator early, for example by breaking out of a foreach.
          reader?.SilentDispose();
        }
      }
      finally
      {
        // The command is disposed last, after the reader, because the outer finally runs after the
        // inner one.
        command?.SilentDispose();
      }
    }

    /// <summary>
    /// Возвращает список объектов (без использования механизма кэша). Синхронный метод.
    /// </summary>
    /// <remarks>
    /// Не возвращает соединение с 'ПУЛА'! Пока не сделаете Dispose у возвращаемого объекта.
    /// </remarks>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="selectFilter">Фильтр(запрос) для выборки объектов из БД. Null - выбрать все.</param>
    /// <returns>Данные.</returns>
    public virtual IEnumerable<DriverCardDtoActual> GetEnumeratorRaw(
      IMappersSession session,
      IMapperSelectFilter selectFilter = null)
    {
      // GetEnumeratorRaw follows the same deferred steps as GetEnumerator, using the Raw index and
      // read helpers. It also calls SeedRevision for each row and makes no AddActualState call.
      if (session == null) throw new ArgumentNullException(nameof(session));

      NpgsqlCommand command = null;

      try
      {
        try
        {
          IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;
          command = typedSession.CreateCommand();
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT\r\n" +
            "Id,\r\n" +
            "Revision,\r\n" +
            "CreateDate,\r\n" +
            "DriverId,\r\n" +
            "Data,\r\n" +
            "PrevDriverCardId\r\n" +
            "FROM driver_card";
          // The same direct cast as in GetEnumerator applies: only a PostgreSQL select filter or
          // null is accepted.
          ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter) selectFilter);
        }
        catch (Exception exception)
        {
          Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
          if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
          throw exceptionMapped;
        }

        NpgsqlDataReader reader = null;

        try
        {
          Int32 indexId;
          Int32 indexRevision;
          Int32 indexCreateDate;
          Int32 indexDriverId;
          Int32 indexData;
          Int32 indexPrevDriverCardId;

          try
          {
            command.Prepare();

            reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
            GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexCreateDate, out indexDriverId, out indexData, out indexPrevDriverCardId);
          }
          catch (Exception exception)
          {
            Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionMapped;
          }

          while (true)
          {
            DriverCardDtoActual data;

            try
            {
              if(!reader.Read()) break;

              data = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData, indexPrevDriverCardId);

              // Обновляем начальную ревизию из 'данных хоста'.
              SeedRevision(data.Revision);
            }
            catch (Exception exception)
            {
              Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
              if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
              throw exceptionMapped;
            }
            // Postgre SQL не позволяет обновлять состояние объекта пока читает из БД.

            yield return data;
          }
        }
        finally
        {
          // The reader is closed on completion, on error or on early disposal of the enumerator,
          // before the command is disposed.
          reader?.SilentDispose();
        }
      }
      finally
      {
        command?.SilentDispose();
      }
    }

    /// <summary>
    /// Возвращает список объектов страницы. Синхронный метод.
    /// </summary>
    /// <remarks>
    /// Не возвращает соединение с 'ПУЛА'! Пока не сделаете Dispose у возвращаемого объекта.
    /// </remarks>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="pageIndex">Индекс страницы с данными. Начинается с единицы.</param>
    /// <param name="pageSize">Размер страницы с данными. Не может быть меньше единицы и больше 1000.</param>
    /// <param name="selectFilter">Фильтр(запрос) для выборки объектов из БД. Null - выбрать все.</param>
    /// <returns>Данные.</returns>
    public virtual IEnumerable<DriverCardDtoActual> GetEnumeratorPage(
      IMappersSession session,
      Int32 pageIndex,
      Int32 pageSize,
      IMapperSelectFilter selectFilter = null)
    {
      // The page checks are deferred like the null check: an invalid pageIndex or pageSize throws
      // on the first MoveNext, not when GetEnumeratorPage is called.
      if (session == null) throw new ArgumentNullException(nameof(session));
      if (pageIndex < 1) throw new ArgumentOutOfRangeException(nameof(pageIndex));
      // pageSize must be between 1 and 1000 inclusive. For example, 0 and 1001 are rejected, while
      // 1 and 1000 are accepted.
      if (pageSize < 1 || pageSize > 1000) throw new ArgumentOutOfRangeException(nameof(pageSize));

      NpgsqlCommand command = null;

      try
      {
        try
        {
          IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;
          command = typedSession.CreateCommand();
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText =
            "SELECT\r\n" +
            "Id,\r\n" +
            "Revision,\r\n" +
            "CreateDate,\r\n" +
            "DriverId,\r\n" +
            "Data,\r\n" +
            "PrevDriverCardId\r\n" +
            "FROM driver_card";
          // The skip count is computed in Int64 because of the 1L. For example, pageIndex 3 with
          // pageSize 50 skips 100 rows and returns rows 101 to 150. Int32.MaxValue pages of 1000
          // would overflow Int32 but still fit here.
          NpgsqlParameter<Int64> parameterSkipCount = new NpgsqlParameter<Int64>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
          command.Parameters.Add(parameterSkipCount);

          NpgsqlParameter<Int32> parameterPageSize = new NpgsqlParameter<Int32>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
          command.Parameters.Add(parameterPageSize);

          // ExpandCommand receives an Id DESC ordering and the LIMIT and OFFSET text, so pages
          // count from the highest Id downwards and stay stable as long as no rows are inserted or
          // removed between calls.
          ExpandCommand(command, null, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter) selectFilter);
        }
        catch (Exception exception)
        {
          Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
          if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
          throw exceptionMapped;
        }

        NpgsqlDataReader reader = null;

        try
        {
          Int32 indexId;
          Int32 indexRevision;
          Int32 indexCreateDate;
          Int32 indexDriverId;
          Int32 indexData;
          Int32 indexPrevDriverCardId;
          // The typed session is declared outside the try so each loop iteration can pass it to
          // AddActualState.
          IPostgreSqlMappersSession typedSession;

          try
          {
            command.Prepare();

            // The session is cast again here because the earlier typedSession variable belongs to
            // the first try block and is out of scope.
            typedSession = (IPostgreSqlMappersSession) session;
            reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
            GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexDriverId, out indexData, out indexPrevDriverCardId);
          }
          catch (Exception exception)
          {
            Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionMapped;
          }

          while (true)
          {
            DriverCardDtoActual data;

            try
            {
              if(!reader.Read()) break;

              // Each row goes to SeedRevision inside the mapped try block, as in GetEnumerator.
              data = Read(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData, indexPrevDriverCardId);

              // Обновляем начальную ревизию из 'данных хоста'.
              SeedRevision(data.Revision);
            }
            catch (Exception exception)
            {
              Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
              if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
              throw exceptionMapped;
            }

            // После чтения из 'БД', необходимо обновить состояние объекта в кэше.
            AddActualState(typedSession, data);

            // Unlike GetEnumerator, each page row is also passed to AddActualState before it is
            // yielded, so the cache is updated while the reader is still open.
            yield return data;
          }
        }
        finally
        {
          reader?.SilentDispose();
        }
      }
      finally
      {
        command?.SilentDispose();
      }
    }

    /// <summary>
    /// Возвращает список идентификаторов объектов страницы. Синхронный метод.
    /// </summary>
    /// <remarks>
    /// Не возвращает соединение с 'ПУЛА'! Пока не сделаете Dispose у возвращаемого объекта.
    /// </remarks>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="pageIndex">Индекс страницы с данными. Начинается с единицы.</param>
    /// <param name="pageSize">Размер страницы с данными. Не может быть меньше единицы и больше 1000.</param>
    /// <param name="selectFilter">Фильтр(запрос) для выборки объектов из БД. Null - выбрать все.</param>
    /// <returns>Данные.</returns>
    public virtual IEnumerable<Int64> GetEnumeratorIdentitiesPage(
      IMappersSession session,
      Int32 pageIndex,
      Int32 pageSize,
      IMapperSelectFilter selectFilter = null)
    {
      // GetEnumeratorIdentitiesPage pages ids only, with the same deferred checks, ordering and
      // LIMIT and OFFSET as GetEnumeratorPage, and with no cache calls at all.
      if (session == null) throw new ArgumentNullException(nameof(session));
      if (pageIndex < 1) throw new ArgumentOutOfRangeException(nameof(pageIndex));
      if (pageSize < 1 || pageSize > 1000) throw new ArgumentOutOfRangeException(nameof(pageSize));

      NpgsqlCommand command = null;

      try
      {
        try
        {
          IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;
          command = typedSession.CreateCommand();
          command.CommandType = System.Data.CommandType.Text;
          // Only Id is selected, so the DTO read helpers are not used and no revision is seen.
          command.CommandText = "SELECT Id FROM driver_card";
          // The skip count is computed the same way as in GetEnumeratorPage: (pageIndex - 1) *
          // pageSize in Int64 arithmetic.
          NpgsqlParameter<Int64> parameterSkipCount = new NpgsqlParameter<Int64>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
          command.Parameters.Add(parameterSkipCount);

          NpgsqlParameter<Int32> parameterPageSize = new NpgsqlParameter<Int32>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
          command.Parameters.Add(parameterPageSize);

          ExpandCommand(command, null, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter) selectFilter);
        }
        catch (Exception exception)
        {
          Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
          if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
          throw exceptionMapped;
        }

        NpgsqlDataReader reader = null;

        try
        {
          Int32 indexId;

          try
          {
            command.Prepare();

            reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
            // The Id ordinal is looked up once from the row description, before the first Read.
            indexId = reader.GetOrdinal("Id");
          }
          catch (Exception exception)
          {
            Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionMapped;
          }

          while (true)
          {
            Int64 id;

            try
            {
              if(!reader.Read()) break;

              // The id is copied into a local inside the mapped try block and yielded outside it,
              // as the language requires.
              id = reader.GetInt64(indexId);
            }
            catch (Exception exception)
            {
              Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
              if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
              throw exceptionMapped;
            }

            yield return id;
          }
        }
        finally
        {
          reader?.SilentDispose();
        }
      }
      finally
      {
        command?.SilentDispose();
      }
    }

    /// <summary>
    /// Возвращает количество объектов. Синхронный метод.
    /// </summary>
    /// <param name="session">Сессия с базой данных.</param>
    /// <param name="selectFilter">Фильтр(запрос) для выборки объектов из БД. Null - выбрать все.</param>
    /// <returns>Данные.</returns>
    public virtual Int64 GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null)
    {
      // GetCount counts rows of driver_card, optionally narrowed by the filter.
      if (session == null) throw new ArgumentNullException(nameof(session));

      try
      {
        IPostgreSqlMappersSession typedSession = (IPostgreSqlMappersSession) session;

        using (NpgsqlCommand command = typedSession.CreateCommand())
        {
          command.CommandType = System.Data.CommandType.Text;
          command.CommandText = "SELECT COUNT(*) FROM driver_card";
          // This call uses a different ExpandCommand overload, and the filter is converted with
          // "as": a filter of another type becomes null, where the enumerators would throw
          // InvalidCastException.
          ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);

          command.Prepare();
          // COUNT(*) returns bigint, which comes back boxed and is unboxed to Int64. An empty or
          // fully filtered table gives 0, not null.
          return (Int64) command.ExecuteScalar()!;
        }
      }
      catch (Exception exception)
      {
        Exception exceptionMapped = m_exceptionPolicy.Apply(exception);
        if (ReferenceEquals(exceptionMapped, exception)) ExceptionDispatchInfo.Capture(exception).Throw();
        throw exceptionMapped;
      }
    }
  }
}
