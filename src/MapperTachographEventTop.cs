/*
 * Reads and writes rows of the PostgreSQL table th_event_top through Npgsql commands created from
 * the caller's mapper session. Each row holds an Id, a Revision, a ModificationDate and an
 * EventId. Single-row lookups, existence checks, the count and the maximum Id each run one
 * parameterised statement and close it before returning. The enumerator methods are C# iterators
 * that keep their command and reader open until the caller finishes or disposes the enumeration.
 * Writes use Revision for optimistic concurrency: New stores a starting revision, and Update
 * changes a row only while its stored revision still equals the one the caller read. Every method
 * that touches the database routes failures through the shared m_exceptionPolicy, which either
 * rethrows the original exception or replaces it.
 */
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Runtime.ExceptionServices;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Threading.Tasks;
    using Npgsql;
    using SydeVia.Wattle3.Mappers.Interfaces;
    using SydeVia.Wattle3.Mappers.PostgreSql;
    using SydeVia.Wattle3.DomainObjects.Interfaces;
    using SydeVia.Wattle3.Mappers;
    using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
    using SydeVia.Wattle3.Caching.Interfaces;
    using SydeVia.Wattle3.Utils;
    using SydeVia.Tachograph.Processing.Generated.Interface;

    ///<summary>
    ///Маппер данных состояния доменного объекта 'Идентификационные данные тахографа' в БД.
    ///</summary>
    [MapperImplementation("b7b67754-d562-4b8f-b39a-7861d2ead875")]
    public class MapperTachographEventTop: BasePostgreSqlMapper<TachographEventTopDtoActual>, IMapperInitializer, IMapperTachographEventTop
    {
        ///<summary>
        ///Конструктор.
        ///<param name="exceptionPolicy">Политика работы с исключениями.</param>
        ///<param name="selectFilterFactory">Фабрика фильтров.</param>
        ///</summary>
        public MapperTachographEventTop(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory
            )
            :
            base("Маппер данных состояния доменного объекта 'Идентификационные данные тахографа' в БД", WellknownMappers.TachographEventTop, selectFilterFactory, exceptionPolicy, null, null)
        {
        }

        ///<summary>
        ///Конструктор.
        ///<param name="exceptionPolicy">Политика работы с исключениями.</param>
        ///<param name="selectFilterFactory">Фабрика фильтров.</param>
        ///<param name="infrastructureMonitor">Монитор инфраструктуры.</param>
        ///</summary>
        public MapperTachographEventTop(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
            IInfrastructureMonitorMapper infrastructureMonitor = null
            )
            :
            base("Маппер данных состояния доменного объекта 'Идентификационные данные тахографа' в БД", WellknownMappers.TachographEventTop, selectFilterFactory, exceptionPolicy, infrastructureMonitor, null)
        {
        }

        ///<summary>
        ///Имя таблицы.
        ///</summary>
        public string TableName
        {
            // The SQL text in each method below names th_event_top literally instead of reading
            // this property, so renaming the table means changing this value and every command
            // string together.
            get { return "th_event_top"; }
        }

        ///<summary>
        ///Инициализация маппера.
        ///</summary>
        ///<param name="mappers">Мапперы.</param>
        public virtual void Initialize(IMappers mappers)
        {
            // A null mappers collection is rejected with ArgumentNullException. The check sits
            // outside the try block, so that exception bypasses the exception policy.
            if (mappers == null)
            {
                throw new ArgumentNullException("mappers");
            }

            try
            {
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Возвращает максимальное значение идентификатора.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<returns>Максимальное значение идентификатора.</returns>
        public virtual long? GetMaxId(
            IMappersSession session
            )
        {
            // The session check is outside the try block, so a null session surfaces as a plain
            // ArgumentNullException and is never passed to the exception policy; the same holds
            // for the argument checks in the other methods.
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                // The session is cast to the PostgreSQL-specific interface to obtain an Npgsql
                // command. A session of another type raises InvalidCastException inside the try,
                // so that failure goes through the exception policy. The using block disposes the
                // command on every exit path, including the early return from inside the reader
                // block.
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // MAX is aliased to Id so that GetOrdinal below can find the column by name.
                    // MAX over an empty table yields one row holding NULL rather than no row at
                    // all.
                    command.CommandText =
@"SELECT MAX(Id) AS Id FROM th_event_top";

                    // Prepare asks Npgsql to prepare the statement on the server before it runs;
                    // every command in this class follows the same prepare-then-execute order.
                    command.Prepare();
                    // SingleResult tells the provider that only one result set is expected.
                    // SequentialAccess makes the reader stream columns, which requires them to be
                    // read in increasing column order.
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        // The ordinal can be looked up before Read because the result's column
                        // layout is known as soon as the reader is open.
                        var indexIdMax = reader.GetOrdinal("Id");
                        // Example: with stored ids 3 and 7 the single row holds 7, which is
                        // returned. With an empty table the row holds NULL, which falls through to
                        // return null, as does the case where Read finds no row.
                        if (reader.Read())
                        {
                            if (!reader.IsDBNull(indexIdMax))
                            {
                                // GetInt64 matches the bigint type of the Id column, which MAX
                                // preserves.
                                return reader.GetInt64(indexIdMax);
                            }
                        }
                    }

                    // Callers must treat null as "the table has no rows", not as an id of zero.
                    return null;
                }
            }
            catch (Exception exception)
            {
                // The policy decides how a failure is reported. When Apply hands back the same
                // exception object, ExceptionDispatchInfo rethrows it with its original stack
                // trace intact. When Apply returns a different exception, that replacement is
                // thrown instead. The throw after the if is reached only in the replacement case,
                // because Capture(...).Throw() cannot return normally.
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Проверка на наличие объекта с заданным идентификатором.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор.</param>
        ///<returns>Результат проверки. true - объект найден, false - объект не найден.</returns>
        public virtual bool Exists(
            IMappersSession session,
            long id
            )
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // SELECT 1 with LIMIT 1 returns at most one row and carries no real data; the
                    // method only needs to know whether a matching row exists.
                    command.CommandText =
@"SELECT 1 FROM th_event_top WHERE (Id = @Id) LIMIT 1";

                    // NpgsqlParameter<long> with TypedValue passes the id as bigint without boxing
                    // it into object. The name @Id must match the placeholder in the SQL text.
                    var param_id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_id);

                    // The value is assigned after the parameter is added. Parameters are bound by
                    // name, so the order of these steps does not affect the statement.
                    param_id.TypedValue = id;

                    command.Prepare();
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        // Read returns true when the query produced a row, that is when a row with
                        // this Id exists, and false otherwise; no column is read. Example: if id
                        // 42 is stored, 42 gives true and an absent 43 gives false.
                        return reader.Read();
                    }
                }
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Проверка на наличие объекта с заданным идентификатором.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор.</param>
        ///<param name="cancellationToken">Токен отмены задачи.</param>
        ///<returns>Результат проверки. true - объект найден, false - объект не найден.</returns>
        public virtual async ValueTask<bool> ExistsAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            // Because the method is async, this ArgumentNullException is not thrown at the call
            // itself. It is stored in the returned ValueTask, so the caller sees it when awaiting.
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                // CreateCommandAsync is awaited before await using takes ownership of the command,
                // and await using then disposes it asynchronously on every exit path.
                // ConfigureAwait(false) on each await lets continuations run without the caller's
                // synchronization context.
                await using (var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText =
@"SELECT 1 FROM th_event_top WHERE (Id = @Id) LIMIT 1";

                    var param_id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_id);

                    param_id.TypedValue = id;

                    // The token is passed to every asynchronous step, so cancellation can
                    // interrupt preparing, executing or reading. An OperationCanceledException
                    // raised this way goes through the exception policy like any other failure.
                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
                    {
                        // ReadAsync gives the same answer as Read in Exists: true exactly when a
                        // row with this Id exists.
                        return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                // ApplyAsync is the asynchronous counterpart of Apply and receives the same token.
                // The rethrow-or-replace decision that follows is the same as in the synchronous
                // methods.
                var wrappedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Проверка на наличие объекта с заданным идентификатором.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор.</param>
        ///<returns>Результат проверки. true - объект найден, false - объект не найден.</returns>
        public virtual bool ExistsRaw(
            IMappersSession session,
            long id
            )
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText =
@"SELECT 1 FROM th_event_top WHERE (Id = @Id) LIMIT 1";

                    var param_id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_id);

                    param_id.TypedValue = id;

                    command.Prepare();
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        // Runs the same query with the same parameter as Exists and returns the
                        // same result for the same id.
                        return reader.Read();
                    }
                }
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Проверка на наличие объекта с заданным идентификатором.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор.</param>
        ///<param name="cancellationToken">Токен отмены задачи.</param>
        ///<returns>Результат проверки. true - объект найден, false - объект не найден.</returns>
        public virtual async ValueTask<bool> ExistsRawAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                await using (var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText =
@"SELECT 1 FROM th_event_top WHERE (Id = @Id) LIMIT 1";

                    var param_id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_id);

                    param_id.TypedValue = id;

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
                    {
                        // Same query and result as ExistsAsync: true when a row with this Id
                        // exists.
                        return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                var wrappedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Проверка существования объекта с заданным идентификатором и ревизией.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор.</param>
        ///<param name="revision">Ревизия.</param>
        ///<returns>Результат проверки. true - объект найден, false - объект не найден.</returns>
        public virtual bool ExistsRevision(
            IMappersSession session,
            long id,
            long revision
            )
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // Both conditions must hold, so the check succeeds only when the stored row
                    // has this Id and still carries this exact Revision. Example: a row with Id 10
                    // and Revision 4 gives true for (10, 4) and false for (10, 3) or (11, 4).
                    command.CommandText =
@"SELECT 1 FROM th_event_top WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);

                    var param_Revision = new NpgsqlParameter<long>("@Revision", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Revision);

                    // Both values are assigned after both parameters are added. Binding is by
                    // name, so @Id and @Revision could be added in either order.
                    param_Id.TypedValue = id;
                    param_Revision.TypedValue = revision;

                    command.Prepare();
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        // A false result does not say which condition failed: the row may be
                        // missing, or its revision may have moved on since the caller read it.
                        return reader.Read();
                    }
                }
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Проверка существования объекта с заданным идентификатором и ревизией.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор.</param>
        ///<param name="revision">Ревизия.</param>
        ///<param name="cancellationToken">Токен отмены задачи.</param>
        ///<returns>Результат проверки. true - объект найден, false - объект не найден.</returns>
        public virtual async ValueTask<bool> ExistsRevisionAsync(
            IMappersSession session,
            long id,
            long revision,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                await using (var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText =
@"SELECT 1 FROM th_event_top WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);

                    var param_Revision = new NpgsqlParameter<long>("@Revision", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Revision);

                    param_Id.TypedValue = id;
                    param_Revision.TypedValue = revision;

                    // Same check as ExistsRevision, with each I/O step awaited and cancellable
                    // through the token.
                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
                    {
                        return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                var wrappedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }


        ///<summary>
        ///Получает индексы колонок выборки.
        ///</summary>
        ///<param name="reader">Читатель данных.</param>
        ///<param name="indexId">Индекс колонки с данными 'Идентификатор'.</param>
        ///<param name="indexRevision">Индекс колонки с данными 'Ревизия'.</param>
        ///<param name="indexModificationDate">Индекс колонки с данными 'Дата изменения'.</param>
        ///<param name="indexEventId">Индекс колонки с данными 'Идентификатор события'.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexesRaw(NpgsqlDataReader reader, out int indexId, out int indexRevision, out int indexModificationDate, out int indexEventId)
        {
            // GetOrdinal resolves each column by name once per reader, so the per-row reads can
            // use integer indexes. It throws when the query selected no column with that name, so
            // the names here must match the SELECT lists.
            indexId = reader.GetOrdinal("Id");
            indexRevision = reader.GetOrdinal("Revision");
            indexModificationDate = reader.GetOrdinal("ModificationDate");
            indexEventId = reader.GetOrdinal("EventId");
        }

        ///<summary>
        ///Получает индексы колонок выборки.
        ///</summary>
        ///<param name="reader">Читатель данных.</param>
        ///<param name="indexId">Индекс колонки с данными 'Идентификатор'.</param>
        ///<param name="indexRevision">Индекс колонки с данными 'Ревизия'.</param>
        ///<param name="indexModificationDate">Индекс колонки с данными 'Дата изменения'.</param>
        ///<param name="indexEventId">Индекс колонки с данными 'Идентификатор события'.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexes(NpgsqlDataReader reader, out int indexId, out int indexRevision, out int indexModificationDate, out int indexEventId)
        {
            // Looks up the same four column names as GetColumnIndexesRaw, so both return the same
            // ordinals for the same reader.
            indexId = reader.GetOrdinal("Id");
            indexRevision = reader.GetOrdinal("Revision");
            indexModificationDate = reader.GetOrdinal("ModificationDate");
            indexEventId = reader.GetOrdinal("EventId");
        }

        ///<summary>
        ///Читает данные из записи выборки.
        ///<param name="reader">Читатель данных.</param>
        ///<param name="indexId">Индекс колонки с данными 'Идентификатор'.</param>
        ///<param name="indexRevision">Индекс колонки с данными 'Ревизия'.</param>
        ///<param name="indexModificationDate">Индекс колонки с данными 'Дата изменения'.</param>
        ///<param name="indexEventId">Индекс колонки с данными 'Идентификатор события'.</param>
        ///<returns>Данные состояния доменного объекта 'Идентификационные данные тахографа' в БД.</returns>
        ///</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TachographEventTopDtoActual ReadRaw(NpgsqlDataReader reader, int indexId, int indexRevision, int indexModificationDate, int indexEventId)
        {
            // The properties are read in the SELECT order Id, Revision, ModificationDate, EventId,
            // which the sequential-access readers opened in this class require; reading them out
            // of column order would fail. None of the getters checks IsDBNull, so a NULL in any of
            // these columns makes the typed getter throw instead of yielding a default value.
            return new TachographEventTopDtoActual
            {
                Id = reader.GetInt64(indexId),
                Revision = reader.GetInt64(indexRevision),
                ModificationDate = reader.GetDateTime(indexModificationDate),
                EventId = reader.GetInt64(indexEventId),
            };
        }

        ///<summary>
        ///Читает данные из записи выборки.
        ///<param name="reader">Читатель данных.</param>
        ///<param name="indexId">Индекс колонки с данными 'Идентификатор'.</param>
        ///<param name="indexRevision">Индекс колонки с данными 'Ревизия'.</param>
        ///<param name="indexModificationDate">Индекс колонки с данными 'Дата изменения'.</param>
        ///<param name="indexEventId">Индекс колонки с данными 'Идентификатор события'.</param>
        ///<returns>Данные состояния доменного объекта 'Идентификационные данные тахографа' в БД.</returns>
        ///</summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TachographEventTopDtoActual Read(NpgsqlDataReader reader, int indexId, int indexRevision, int indexModificationDate, int indexEventId)
        {
            // Builds the DTO column for column as ReadRaw does, so Get and GetRaw produce equal
            // objects for the same row.
            return new TachographEventTopDtoActual
            {
                Id = reader.GetInt64(indexId),
                Revision = reader.GetInt64(indexRevision),
                ModificationDate = reader.GetDateTime(indexModificationDate),
                EventId = reader.GetInt64(indexEventId),
            };
        }

        ///<summary>
        ///Возвращает сохраненные в БД данные состояния доменного объекта 'Идентификационные данные тахографа' по идентификатору.
        ///</summary>
        ///<param name="hostMappersSession">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор. Не может быть равен null.</param>
        ///<returns>Данные состояния доменного объекта 'Идентификационные данные тахографа' в БД.</returns>
        public virtual TachographEventTopDtoActual Get(
            IHostMappersSession hostMappersSession,
            long id)
        {
            // Unlike most methods here, this one receives a host session and asks it for the
            // mappers session inside the try, so a failure in GetMappersSession also goes through
            // the exception policy.
            if (hostMappersSession == null)
            {
                throw new ArgumentNullException("hostMappersSession");
            }

            try
            {
                using (var command = ((IPostgreSqlMappersSession)hostMappersSession.GetMappersSession()).CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // The query filters on Id alone, and only the first row is read, so at most
                    // one DTO is returned.
                    command.CommandText =
@"SELECT
Id,
Revision,
ModificationDate,
EventId
FROM th_event_top WHERE
(Id = @Id)";

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);

                    param_Id.TypedValue = id;

                    command.Prepare();
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        // Column ordinals are resolved only after a row is confirmed. A missing Id
                        // skips the lookup and goes straight to return null.
                        if (reader.Read())
                        {
                            int
                                indexId,
                                indexRevision,
                                indexModificationDate,
                                indexEventId;

                            GetColumnIndexes(reader, out indexId, out indexRevision, out indexModificationDate, out indexEventId);

                            var __result = Read(reader, indexId, indexRevision, indexModificationDate, indexEventId);
                            // Each revision read from the database is passed to the base class's
                            // SeedRevision before the DTO leaves the mapper. Get, GetRaw and the
                            // enumerators that read full rows all do this; the id-only enumerator
                            // does not, since it reads no revision.
                            SeedRevision(__result.Revision);

                            return __result;
                        }
                    }

                    // A missing row is signalled by null, not by an exception, so callers must
                    // check the result.
                    return null;
                }
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Возвращает сохраненные в БД данные состояния доменного объекта 'Идентификационные данные тахографа' по идентификатору.
        ///</summary>
        ///<param name="hostMappersSession">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор. Не может быть равен null.</param>
        ///<param name="cancellationToken">Токен отмены задачи.</param>
        ///<returns>Данные состояния доменного объекта 'Идентификационные данные тахографа' в БД.</returns>
        public virtual async ValueTask<TachographEventTopDtoActual> GetAsync(
            IHostMappersSession hostMappersSession,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (hostMappersSession == null)
            {
                throw new ArgumentNullException("hostMappersSession");
            }

            try
            {
                // The host session is awaited first for the mappers session; that session is then
                // cast and awaited again for the command. Both awaits sit inside the try, so
                // failures at either step reach the exception policy.
                await using (var command = await ((IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken)
                    .ConfigureAwait(false))
                    .CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText =
@"SELECT
Id,
Revision,
ModificationDate,
EventId
FROM th_event_top WHERE
(Id = @Id)";

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);

                    param_Id.TypedValue = id;

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
                    {
                        // Async counterpart of Get. A row that is found is read with the same
                        // helpers and passed to SeedRevision; when no row is found, the method
                        // yields null.
                        if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            int
                                indexId,
                                indexRevision,
                                indexModificationDate,
                                indexEventId;

                            GetColumnIndexes(reader, out indexId, out indexRevision, out indexModificationDate, out indexEventId);

                            var __result = Read(reader, indexId, indexRevision, indexModificationDate, indexEventId);
                            SeedRevision(__result.Revision);

                            return __result;
                        }
                    }

                    return null;
                }
            }
            catch (Exception exception)
            {
                var wrappedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Возвращает данные выборки доменного объекта 'Идентификационные данные тахографа' по идентификатору
        ///из сохраненных в БД в сыром виде, без разыменования и без контроля актуальности ссылок.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор. Не может быть равен null.</param>
        ///<returns>Данные выборки доменного объекта 'Идентификационные данные тахографа'.</returns>
        public virtual TachographEventTopDtoActual GetRaw(
            IMappersSession session,
            long id)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // Same column list and Id filter as Get, but this method takes a plain mappers
                    // session rather than a host session, and rows are read through the Raw
                    // helpers, which produce the same DTO.
                    command.CommandText =
@"SELECT
Id,
Revision,
ModificationDate,
EventId
FROM th_event_top WHERE (Id = @Id)";

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);

                    param_Id.TypedValue = id;

                    command.Prepare();
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        if (reader.Read())
                        {
                            int
                                indexId,
                                indexRevision,
                                indexModificationDate,
                                indexEventId;

                            GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexModificationDate, out indexEventId);

                            var __result = ReadRaw(reader, indexId, indexRevision, indexModificationDate, indexEventId);
                            SeedRevision(__result.Revision);

                            return __result;
                        }
                    }

                    // As in Get, an absent Id produces null rather than an exception.
                    return null;
                }
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Возвращает данные выборки доменного объекта 'Идентификационные данные тахографа' по идентификатору
        ///из сохраненных в БД в сыром виде, без разыменования и без контроля актуальности ссылок.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="id">Идентификатор. Не может быть равен null.</param>
        ///<param name="cancellationToken">Токен отмены задачи.</param>
        ///<returns>Данные выборки доменного объекта 'Идентификационные данные тахографа'.</returns>
        public virtual async ValueTask<TachographEventTopDtoActual> GetRawAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                // Async counterpart of GetRaw: the command comes straight from the given session,
                // with no host-session step before it.
                await using (var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText =
@"SELECT
Id,
Revision,
ModificationDate,
EventId
FROM th_event_top WHERE (Id = @Id)";

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);

                    param_Id.TypedValue = id;

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
                    {
                        // The found-row path matches GetRaw: Raw ordinals, Raw read, then
                        // SeedRevision with the row's revision.
                        if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            int
                                indexId,
                                indexRevision,
                                indexModificationDate,
                                indexEventId;

                            GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexModificationDate, out indexEventId);

                            var __result = ReadRaw(reader, indexId, indexRevision, indexModificationDate, indexEventId);
                            SeedRevision(__result.Revision);

                            return __result;
                        }
                    }

                    return null;
                }
            }
            catch (Exception exception)
            {
                var wrappedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Обновляет данные состояния доменного объекта 'Идентификационные данные тахографа' в БД.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="data">Обновленные данные состояния доменного объекта 'Идентификационные данные тахографа' в БД. Не может быть равен null.</param>
        ///<returns>Обновленные данные в БД.</returns>
        public virtual TachographEventTopDtoActual Update(
            IMappersSession session,
            TachographEventTopDtoChanged data)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                // The returned DTO is built before the database is touched. Id and field values
                // come from data, while Revision comes from the base class's NewRevision, and that
                // new value is what the statement writes. data.Revision is kept aside as the
                // revision the caller expects to find in the row.
                var result = new TachographEventTopDtoActual
                {
                    Id = data.Id,
                    Revision = NewRevision(),

                    ModificationDate = data.ModificationDate,
                    EventId = data.EventId,
                };

                using (var command = postgreSqlSession.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // The statement is assembled piece by piece. AppendLine ends each SET fragment
                    // with a line break, and the leading space in the WHERE fragment keeps it
                    // apart from the preceding clause. The result is UPDATE th_event_top SET
                    // Revision = @New_Revision, ModificationDate = @ModificationDate, EventId =
                    // @EventId WHERE (Id = @Id) AND (Revision = @Old_Revision), with line breaks
                    // between the parts.
                    var __commandText = new System.Text.StringBuilder();

                    __commandText.Append(@"UPDATE th_event_top SET ");

                    __commandText.AppendLine(@"Revision = @New_Revision");

                    __commandText.AppendLine(@", ModificationDate = @ModificationDate");
                    // The DateTime is typed as TimestampTZ here and in New, so Npgsql sends it as
                    // a timestamp with time zone value.
                    var param_ModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.TimestampTZ);
                    command.Parameters.Add(param_ModificationDate);
                    param_ModificationDate.TypedValue = result.ModificationDate;

                    __commandText.AppendLine(@", EventId = @EventId");
                    var param_EventId = new NpgsqlParameter<long>("@EventId", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_EventId);
                    param_EventId.TypedValue = result.EventId;

                    // This WHERE clause is the optimistic concurrency check: the row changes only
                    // if it still carries the revision the caller read.
                    __commandText.Append(@" WHERE (Id = @Id) AND (Revision = @Old_Revision)");

                    command.CommandText = __commandText.ToString();

                    var param_Old_Revision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Old_Revision);
                    // Old_Revision is the caller's revision and New_Revision the freshly issued
                    // one. Swapping them would make the WHERE clause look for the new value, so
                    // normal updates would miss their row.
                    param_Old_Revision.TypedValue = data.Revision;

                    var param_New_Revision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_New_Revision);
                    param_New_Revision.TypedValue = result.Revision;

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);
                    param_Id.TypedValue = data.Id;

                    command.Prepare();
                    // Example: data.Revision is 5 and the stored row also has 5, so one row is
                    // updated and its revision becomes the new value. If another writer has
                    // already moved the row to 6, or the Id does not exist, zero rows match and
                    // the check below throws.
                    var count = command.ExecuteNonQuery();
                    // Any count other than one is treated as a conflict. The
                    // InvalidOperationException is thrown inside the try, so it is itself passed
                    // through the exception policy before reaching the caller.
                    if (count != 1)
                    {
                        throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                    }
                }

                // Callers must use this returned DTO, not data, for the next Update, because its
                // Revision is the one now stored in the row.
                return result;
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Обновляет данные состояния доменного объекта 'Идентификационные данные тахографа' в БД.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="data">Обновленные данные состояния доменного объекта 'Идентификационные данные тахографа' в БД. Не может быть равен null.</param>
        ///<param name="cancellationToken">Токен отмены задачи.</param>
        ///<returns>Обновленные данные в БД.</returns>
        public virtual async ValueTask<TachographEventTopDtoActual> UpdateAsync(
            IMappersSession session,
            TachographEventTopDtoChanged data,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                var result = new TachographEventTopDtoActual
                {
                    Id = data.Id,
                    Revision = NewRevision(),

                    ModificationDate = data.ModificationDate,
                    EventId = data.EventId,
                };

                // Same build, statement and row-count check as Update, with the command created,
                // prepared and executed asynchronously under the caller's token.
                await using (var command = await postgreSqlSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    var __commandText = new System.Text.StringBuilder();

                    __commandText.Append(@"UPDATE th_event_top SET ");

                    __commandText.AppendLine(@"Revision = @New_Revision");

                    __commandText.AppendLine(@", ModificationDate = @ModificationDate");
                    var param_ModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.TimestampTZ);
                    command.Parameters.Add(param_ModificationDate);
                    param_ModificationDate.TypedValue = result.ModificationDate;

                    __commandText.AppendLine(@", EventId = @EventId");
                    var param_EventId = new NpgsqlParameter<long>("@EventId", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_EventId);
                    param_EventId.TypedValue = result.EventId;

                    __commandText.Append(@" WHERE (Id = @Id) AND (Revision = @Old_Revision)");

                    command.CommandText = __commandText.ToString();

                    var param_Old_Revision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Old_Revision);
                    param_Old_Revision.TypedValue = data.Revision;

                    var param_New_Revision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_New_Revision);
                    param_New_Revision.TypedValue = result.Revision;

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);
                    param_Id.TypedValue = data.Id;

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    // The same single-row rule applies: zero matched rows, because of a stale
                    // revision or a missing Id, raises the conflict exception.
                    var count = await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                    if (count != 1)
                    {
                        throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                    }
                }

                return result;
            }
            catch (Exception exception)
            {
                var wrappedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Записывает данные новых объектов доменной области в БД.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="data">Новые данные состояния доменного объекта 'Идентификационные данные тахографа' в БД. Не может быть равен null.</param>
        public virtual void BulkInsert(
            IMappersSession session,
            IEnumerable<TachographEventTopDtoNew> data)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                // All rows are handed to BulkInsertDataReaderTachographEventTop, created fresh for
                // this call. This method builds no SQL, assigns no revisions and returns no DTOs
                // itself, so callers get nothing back describing the inserted rows.
                var reader = new BulkInsertDataReaderTachographEventTop();
                // The sequence is passed on as given; an empty sequence is not rejected here, and
                // any failure from the insert goes through the exception policy.
                reader.Insert(postgreSqlSession, data);
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Записывает данные новых объектов доменной области в БД.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="data">Новые данные состояния доменного объекта 'Идентификационные данные тахографа' в БД. Не может быть равен null.</param>
        ///<param name="cancellationToken">Токен отмены задачи.</param>
        public virtual async ValueTask BulkInsertAsync(
            IMappersSession session,
            IEnumerable<TachographEventTopDtoNew> data,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                var reader = new BulkInsertDataReaderTachographEventTop();
                // Same delegation as BulkInsert, awaiting InsertAsync with the caller's token.
                await reader.InsertAsync(postgreSqlSession, data, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                var wrappedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Создаёт в БД записи с данными новых состояний доменных объектов 'Идентификационные данные тахографа'.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="data">Новые данные состояния доменного объекта 'Идентификационные данные тахографа' в БД. Не может быть равен null.</param>
        ///<returns>Данные созданной записи.</returns>
        public virtual TachographEventTopDtoActual New(
            IMappersSession session,
            TachographEventTopDtoNew data)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                // A new row starts at Constants.StartRevision rather than a value from
                // NewRevision. The first Update of this row must therefore supply that starting
                // value as its expected revision, which the returned DTO already carries.
                var result = new TachographEventTopDtoActual
                {
                    Id = data.Id,
                    Revision = Constants.StartRevision,
                    ModificationDate = data.ModificationDate,
                    EventId = data.EventId,
                };

                using (var command = postgreSqlSession.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // All four columns are supplied explicitly, including Id, so the caller
                    // chooses the identifier; nothing here generates one.
                    command.CommandText =
@"INSERT INTO th_event_top
(
Id,
Revision,
ModificationDate,
EventId
)
VALUES
(
@Id,
@New_Revision,
@ModificationDate,
@EventId
)";

                    // Parameters are added in a different order from the placeholders in VALUES.
                    // This works because Npgsql binds them by name.
                    var param_ModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.TimestampTZ);
                    command.Parameters.Add(param_ModificationDate);
                    param_ModificationDate.TypedValue = result.ModificationDate;

                    var param_EventId = new NpgsqlParameter<long>("@EventId", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_EventId);
                    param_EventId.TypedValue = result.EventId;

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);
                    param_Id.TypedValue = data.Id;

                    var param_New_Revision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_New_Revision);
                    // The same constant is stored in the DTO above and written here, so the
                    // returned object matches the inserted row.
                    param_New_Revision.TypedValue = Constants.StartRevision;

                    command.Prepare();
                    // The affected-row count is not checked. A failed insert is reported only by
                    // the exception the command raises, which is passed to the exception policy.
                    command.ExecuteNonQuery();
                }

                return result;
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Создаёт в БД записи с данными новых состояний доменных объектов 'Идентификационные данные тахографа'.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="data">Новые данные состояния доменного объекта 'Идентификационные данные тахографа' в БД. Не может быть равен null.</param>
        ///<param name="cancellationToken">Токен отмены задачи.</param>
        ///<returns>Данные созданной записи.</returns>
        public virtual async ValueTask<TachographEventTopDtoActual> NewAsync(
            IMappersSession session,
            TachographEventTopDtoNew data,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                var result = new TachographEventTopDtoActual
                {
                    Id = data.Id,
                    Revision = Constants.StartRevision,
                    ModificationDate = data.ModificationDate,
                    EventId = data.EventId,
                };

                // Same row construction and INSERT as New, with creating, preparing and executing
                // the command awaited under the caller's token.
                await using (var command = await postgreSqlSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText =
@"INSERT INTO th_event_top
(
Id,
Revision,
ModificationDate,
EventId
)
VALUES
(
@Id,
@New_Revision,
@ModificationDate,
@EventId
)";

                    var param_ModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.TimestampTZ);
                    command.Parameters.Add(param_ModificationDate);
                    param_ModificationDate.TypedValue = result.ModificationDate;

                    var param_EventId = new NpgsqlParameter<long>("@EventId", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_EventId);
                    param_EventId.TypedValue = result.EventId;

                    var param_Id = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_Id);
                    param_Id.TypedValue = data.Id;

                    var param_New_Revision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param_New_Revision);
                    param_New_Revision.TypedValue = Constants.StartRevision;

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }

                return result;
            }
            catch (Exception exception)
            {
                var wrappedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

        ///<summary>
        ///Получить перечислитель по всем данным выборки 'Идентификационные данные тахографа'.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="selectFilter">Фильтр. Может быть равен null.</param>
        ///<returns>Перечислитель по данным выборки 'Идентификационные данные тахографа'.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual IEnumerable<TachographEventTopDtoActual> GetEnumerator(
            IMappersSession session, IMapperSelectFilter selectFilter = null)
        {
            // This is an iterator method, so none of its body runs at the call. The null check,
            // command creation and query all happen on the first MoveNext, and a null session is
            // reported then, not when GetEnumerator is called.
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            // command and, below, reader are declared outside their try blocks so the finally
            // clauses can dispose them. Those finally clauses run when the loop ends, when an
            // exception escapes, or when the caller stops early and disposes the enumerator, as
            // foreach does on break.
            NpgsqlCommand command = null;
            try
            {
                // Failures are handled in three stages, each with its own catch feeding the
                // exception policy: building the command, executing it and resolving columns, and
                // reading each row.
                try
                {
                    var postgreSqlSession = (IPostgreSqlMappersSession)session;
                    command = postgreSqlSession.CreateCommand();
                    command.CommandType = CommandType.Text;

                    command.CommandText =
@"SELECT
Id,
Revision,
ModificationDate,
EventId
FROM th_event_top";

                    // The query has no WHERE, ORDER BY or LIMIT of its own, so its final shape
                    // comes from ExpandCommand and the filter. The explicit cast throws
                    // InvalidCastException for a filter of another type, which the catch hands to
                    // the policy; a null filter passes through as null.
                    ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var wrappedException = m_exceptionPolicy.Apply(exception);
                    if (wrappedException == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    // ReSharper disable once HeuristicUnreachableCode
                    // ReSharper disable once NotResolvedInText
                    throw wrappedException;
                }

            NpgsqlDataReader reader = null;
            try
            {
                int
                    indexId,
                    indexRevision,
                    indexModificationDate,
                    indexEventId;

                try
                {
                    command.Prepare();
                    // The reader stays open across yields, so the command, the reader and the
                    // session's connection remain in use for as long as the caller keeps
                    // iterating.
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                    // Ordinals are looked up once, after the query runs and before the first row,
                    // and then reused for every row.
                    GetColumnIndexes(reader, out indexId, out indexRevision, out indexModificationDate, out indexEventId);
                }
                catch (Exception exception)
                {
                    var wrappedException = m_exceptionPolicy.Apply(exception);
                    if (wrappedException == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    // ReSharper disable once HeuristicUnreachableCode
                    // ReSharper disable once NotResolvedInText
                    throw wrappedException;
                }

                // The try/catch wraps only Read and the DTO construction because C# does not allow
                // yield return inside a try block that has a catch clause. Each row is produced
                // inside the protected region and handed out after it.
                for (; ; )
                {
                    TachographEventTopDtoActual __item;

                    try
                    {
                        if (!reader.Read())
                        {
                            // At the end of the result set the loop exits, and the finally blocks
                            // then dispose the reader and then the command.
                            break;
                        }

                        __item = Read(reader, indexId, indexRevision, indexModificationDate, indexEventId);
                        SeedRevision(__item.Revision);
                    }
                    catch (Exception exception)
                    {
                        var wrappedException = m_exceptionPolicy.Apply(exception);
                        if (wrappedException == exception)
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        // ReSharper disable once HeuristicUnreachableCode
                        // ReSharper disable once NotResolvedInText
                        throw wrappedException;
                    }

                    yield return __item;
                }
            }
            finally
            {
                // The inner finally runs first, so the reader is always released before the
                // command that produced it.
                reader.SilentDispose();
            }

            }
            finally
            {
                // Runs even when building the command failed, so a command created before a failed
                // ExpandCommand is still disposed.
                command.SilentDispose();
            }
        }

        ///<summary>
        ///Получить перечислитель по всем данным выборки доменного объекта 'Идентификационные данные тахографа'
        ///из сохраненных в БД в сыром виде, без разыменования и без контроля актуальности ссылок.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="selectFilter">Фильтр. Может быть равен null.</param>
        ///<returns>Перечислитель по данным выборки доменного объекта 'Идентификационные данные тахографа'.</returns>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual IEnumerable<TachographEventTopDtoActual> GetEnumeratorRaw(
            IMappersSession session,
            IMapperSelectFilter selectFilter = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            NpgsqlCommand command = null;
            try
            {
                try
                {
                    var postgreSqlSession = (IPostgreSqlMappersSession)session;
                    command = postgreSqlSession.CreateCommand();
                    command.CommandType = CommandType.Text;

                    command.CommandText =
@"SELECT
Id,
Revision,
ModificationDate,
EventId
FROM th_event_top";

                    // Same flow as GetEnumerator, including the filter cast and the lazy start,
                    // but rows are read through the Raw index and read helpers, which yield equal
                    // DTOs.
                    ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var wrappedException = m_exceptionPolicy.Apply(exception);
                    if (wrappedException == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    // ReSharper disable once HeuristicUnreachableCode
                    // ReSharper disable once NotResolvedInText
                    throw wrappedException;
                }

            NpgsqlDataReader reader = null;
            try
            {
                int
                    indexId,
                    indexRevision,
                    indexModificationDate,
                    indexEventId;

                try
                {
                    command.Prepare();
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                    GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexModificationDate, out indexEventId);
                }
                catch (Exception exception)
                {
                    var wrappedException = m_exceptionPolicy.Apply(exception);
                    if (wrappedException == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    // ReSharper disable once HeuristicUnreachableCode
                    // ReSharper disable once NotResolvedInText
                    throw wrappedException;
                }

                for (; ; )
                {
                    TachographEventTopDtoActual __item;

                    try
                    {
                        if (!reader.Read())
                        {
                            break;
                        }

                        // Each Raw row is also passed to SeedRevision, exactly as in the non-Raw
                        // enumerator.
                        __item = ReadRaw(reader, indexId, indexRevision, indexModificationDate, indexEventId);
                        SeedRevision(__item.Revision);
                    }
                    catch (Exception exception)
                    {
                        var wrappedException = m_exceptionPolicy.Apply(exception);
                        if (wrappedException == exception)
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        // ReSharper disable once HeuristicUnreachableCode
                        // ReSharper disable once NotResolvedInText
                        throw wrappedException;
                    }

                    yield return __item;
                }
            }
            finally
            {
                reader.SilentDispose();
            }

            }
            finally
            {
                command.SilentDispose();
            }
        }

        ///<summary>
        ///Получить перечислитель по выборке данных выборки 'Идентификационные данные тахографа'.
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="pageIndex">Номер страницы.</param>
        ///<param name="pageSize">Размер страницы.</param>
        ///<param name="selectFilter">Фильтр. Может быть равен null.</param>
        ///<returns>Перечислитель по выборке данных выборки 'Идентификационные данные тахографа'.</returns>
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual IEnumerable<TachographEventTopDtoActual> GetEnumeratorPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter selectFilter = null)
        {
            // These checks, like the rest of the body, run only when enumeration starts, so
            // invalid arguments surface on the first MoveNext rather than at the call.
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            // Pages are numbered from 1, so zero or a negative index is rejected.
            if (pageIndex < 1)
            {
                throw new ArgumentOutOfRangeException("pageIndex");
            }

            // Page size must lie between 1 and 1000 inclusive; for example, 0 or 1001 throws.
            if ((pageSize < 1) || (pageSize > 1000))
            {
                throw new ArgumentOutOfRangeException("pageSize");
            }

            NpgsqlCommand command = null;
            try
            {
                try
                {
                    var postgreSqlSession = (IPostgreSqlMappersSession)session;
                    command = postgreSqlSession.CreateCommand();
                    command.CommandType = CommandType.Text;

                    command.CommandText =
@"SELECT
Id,
Revision,
ModificationDate,
EventId
FROM th_event_top";

                    var param__SkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param__SkipCount);
                    // The skip count is computed as long by subtracting 1L first, so a large index
                    // multiplied by the page size cannot overflow int. Example: pageIndex 3 and
                    // pageSize 50 give 100 skipped rows, so the page holds the 101st to 150th
                    // rows.
                    param__SkipCount.TypedValue = (pageIndex - 1L) * pageSize;

                    var param__PageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer);
                    command.Parameters.Add(param__PageSize);
                    param__PageSize.TypedValue = pageSize;

                    // ExpandCommand receives the ordering Id DESC and LIMIT/OFFSET text that
                    // refers to the two parameters added above, so their names must match.
                    // Example: with Ids 1 to 120 and pageSize 50, page 1 yields 120 down to 71,
                    // page 2 yields 70 down to 21, and page 3 yields 20 down to 1.
                    ExpandCommand(command, null, @" Id DESC ", @" LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var wrappedException = m_exceptionPolicy.Apply(exception);
                    if (wrappedException == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    // ReSharper disable once HeuristicUnreachableCode
                    // ReSharper disable once NotResolvedInText
                    throw wrappedException;
                }

            NpgsqlDataReader reader = null;
            try
            {
                int
                    indexId,
                    indexRevision,
                    indexModificationDate,
                    indexEventId;

                try
                {
                    command.Prepare();
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                    // Ordinals are resolved once per page query, as in the unpaged enumerator.
                    GetColumnIndexes(reader, out indexId, out indexRevision, out indexModificationDate, out indexEventId);
                }
                catch (Exception exception)
                {
                    var wrappedException = m_exceptionPolicy.Apply(exception);
                    if (wrappedException == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    // ReSharper disable once HeuristicUnreachableCode
                    // ReSharper disable once NotResolvedInText
                    throw wrappedException;
                }

                for (; ; )
                {
                    TachographEventTopDtoActual __item;

                    try
                    {
                        if (!reader.Read())
                        {
                            break;
                        }

                        __item = Read(reader, indexId, indexRevision, indexModificationDate, indexEventId);
                        SeedRevision(__item.Revision);
                    }
                    catch (Exception exception)
                    {
                        var wrappedException = m_exceptionPolicy.Apply(exception);
                        if (wrappedException == exception)
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        // ReSharper disable once HeuristicUnreachableCode
                        // ReSharper disable once NotResolvedInText
                        throw wrappedException;
                    }

                    // Each yielded DTO has already been passed to SeedRevision. Rows arrive lazily
                    // in descending Id order, and the reader stays open between them.
                    yield return __item;
                }
            }
            finally
            {
                reader.SilentDispose();
            }

            }
            finally
            {
                command.SilentDispose();
            }
        }

        ///<summary>
        ///Получить перечислитель идентификаторов по выборке данных выборки 'Идентификационные данные тахографа'.
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="pageIndex">Номер страницы.</param>
        ///<param name="pageSize">Размер страницы.</param>
        ///<param name="selectFilter">Фильтр. Может быть равен null.</param>
        ///<returns>Перечислитель идентификаторов по выборке данных выборки 'Идентификационные данные тахографа'.</returns>
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter selectFilter = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            if (pageIndex < 1)
            {
                throw new ArgumentOutOfRangeException("pageIndex");
            }

            if ((pageSize < 1) || (pageSize > 1000))
            {
                throw new ArgumentOutOfRangeException("pageSize");
            }

            NpgsqlCommand command = null;

            try
            {
                try
                {
                    var postgreSqlSession = (IPostgreSqlMappersSession)session;
                    command = postgreSqlSession.CreateCommand();
                    command.CommandType = CommandType.Text;

                    // Only Id is selected, so rows can be paged without reading the other columns.
                    // Paging, ordering and the filter handling match GetEnumeratorPage, so the
                    // same arguments pick the same rows.
                    command.CommandText =
@"SELECT Id FROM th_event_top";

                    var param__SkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint);
                    command.Parameters.Add(param__SkipCount);
                    // Same long arithmetic as in GetEnumeratorPage: for example, pageIndex 2 and
                    // pageSize 1000 skip 1000 ids.
                    param__SkipCount.TypedValue = (pageIndex - 1L) * pageSize;

                    var param__PageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer);
                    command.Parameters.Add(param__PageSize);
                    param__PageSize.TypedValue = pageSize;

                    ExpandCommand(command, null, @" Id DESC ", @" LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var wrappedException = m_exceptionPolicy.Apply(exception);
                    if (wrappedException == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    // ReSharper disable once HeuristicUnreachableCode
                    // ReSharper disable once NotResolvedInText
                    throw wrappedException;
                }

            NpgsqlDataReader reader = null;
            try
            {
                int indexId;

                try
                {
                    command.Prepare();
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                    // With a single column the ordinal is looked up directly. No Read helper is
                    // used, and SeedRevision is never called, because no revision is read.
                    indexId = reader.GetOrdinal("Id");
                }
                catch (Exception exception)
                {
                    var wrappedException = m_exceptionPolicy.Apply(exception);
                    if (wrappedException == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    // ReSharper disable once HeuristicUnreachableCode
                    // ReSharper disable once NotResolvedInText
                    throw wrappedException;
                }

                for (; ; )
                {
                    long __item;

                    try
                    {
                        if (!reader.Read())
                        {
                            break;
                        }

                        // The Id is read with GetInt64 and no null check, and the plain long is
                        // yielded.
                        __item = reader.GetInt64(indexId);
                    }
                    catch (Exception exception)
                    {
                        var wrappedException = m_exceptionPolicy.Apply(exception);
                        if (wrappedException == exception)
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        // ReSharper disable once HeuristicUnreachableCode
                        // ReSharper disable once NotResolvedInText
                        throw wrappedException;
                    }

                    yield return __item;
                }
            }
            finally
            {
                reader.SilentDispose();
            }

            }
            finally
            {
                // Disposal follows the same order as in the other enumerators: reader first, then
                // command, on normal end, on error or on early disposal.
                command.SilentDispose();
            }
        }

        ///<summary>
        ///Возвращает количество записей выборки 'Идентификационные данные тахографа'.
        ///</summary>
        ///<param name="session">Сессия. Не может быть равен null.</param>
        ///<param name="selectFilter">Фильтр. Может быть равен null.</param>
        ///<returns>Количество записей выборки 'Идентификационные данные тахографа'.</returns>
        public virtual long GetCount(
            IMappersSession session,
            IMapperSelectFilter selectFilter = null)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // COUNT(*) returns exactly one row even for an empty table, so ExecuteScalar
                    // yields 0 rather than null in that case.
                    command.CommandText =
@"SELECT COUNT(*) FROM th_event_top";

                    // This ExpandCommand overload receives only the filter, with no ordering or
                    // paging. The filter is converted with as, so a filter that does not implement
                    // the PostgreSQL interface becomes null here instead of raising
                    // InvalidCastException as it does in the enumerators.
                    ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);

                    command.Prepare();
                    // PostgreSQL's COUNT returns bigint, which Npgsql delivers as a long, so the
                    // unboxing cast matches the value ExecuteScalar returns.
                    return (long)command.ExecuteScalar();
                }
            }
            catch (Exception exception)
            {
                var wrappedException = m_exceptionPolicy.Apply(exception);
                if (wrappedException == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // ReSharper disable once HeuristicUnreachableCode
                // ReSharper disable once NotResolvedInText
                throw wrappedException;
            }
        }

    }
}
