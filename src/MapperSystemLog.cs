/*
 * Maps the SystemLog table in PostgreSQL to SystemLogDtoActual records through Npgsql commands,
 * built on a session that the caller passes in and that is cast to IPostgreSqlMappersSession. Ids
 * come from the Sequence_SystemLog sequence through GetNextId or GetNextIds. The caller then
 * supplies them inside SystemLogDtoNew to New or BulkInsert, and Exists, Get, the enumerators and
 * GetCount read rows back. Each read path resolves column ordinals once with a GetColumnIndexes
 * helper and then builds records with the matching Read helper. Every database step routes
 * exceptions through m_exceptionPolicy, which either rethrows the original with its stack trace or
 * throws the replacement the policy returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Primitives.ComplexIdentity;
using SydeVia.Wattle3.Utils;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Маппер данных состояния доменного объекта "Системный лог" в БД.
    /// </summary>
    [MapperImplementation("7b65a3f6-32bf-4df2-9463-bf98b2fd9b03")]
    public class MapperSystemLog
        : BasePostgreSqlMapper<SystemLogDtoActual>,
            IPartitionsMapper,
            IMapperInitializer,
            IMapperSystemLog
    {
        #region ************************************* CONSTRUCTORS *************************************
        /// <summary>
        /// Маппер данных состояния доменного объекта "Системный лог" в БД.
        /// </summary>
        public MapperSystemLog(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
            : base(
                  description: "Маппер данных состояния доменного объекта 'Системный лог' в БД",
                  mapperId: WellknownMappers.SystemLog,
                  selectFilterFactory: selectFilterFactory,
                  exceptionPolicy: exceptionPolicy,
                  null,
                  null)
        {
            // The partitions manager is created over TableName at Level.Second. TableName is a
            // constant expression-bodied property, so it can be read here while the constructor is
            // still running.
            Partitions = new PartitionsManager(
                exceptionPolicy: exceptionPolicy,
                tableName: TableName,
                level: Level.Second,
                false);
        }

        /// <summary>
        /// Маппер данных состояния доменного объекта "Системный лог" в БД.
        /// </summary>
        public MapperSystemLog(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
            IInfrastructureMonitorMapper? infrastructureMonitor = null)
            : base(
                  description: "Маппер данных состояния доменного объекта 'Системный лог' в БД",
                  mapperId: WellknownMappers.SystemLog,
                  selectFilterFactory: selectFilterFactory,
                  exceptionPolicy: exceptionPolicy,
                  infrastructureMonitor: infrastructureMonitor,
                  null)
        {
            // Differs from the first constructor only in forwarding infrastructureMonitor to the
            // base. A call with just the two required arguments binds to the first constructor,
            // because C# prefers the overload that needs no default arguments.
            Partitions = new PartitionsManager(
                exceptionPolicy: exceptionPolicy,
                tableName: TableName,
                level: Level.Second,
                false);
        }
        #endregion

        #region ************************************* PROPERTIES *************************************
        /// <summary>
        /// System.String.<br/>
        /// Полное имя таблицы в БД.<br/>
        /// </summary>
        public string TableName => "SystemLog";

        /// <summary>
        /// Управление созданием раздела таблицы по вторичному уровню.
        /// </summary>
        public IPartitionsManager Partitions { get; private set; }

        #endregion

        #region ************************************* Initialize *************************************
        /// <summary>Инициализирует mapper.</summary>     
        public virtual void Initialize(IMappers mappers)
        {
            // The guard runs before the try, so a null argument surfaces as ArgumentNullException
            // and is never handed to the exception policy; the other methods follow the same rule.
            if (mappers == null)
                throw new ArgumentNullException("mappers");

            try
            {
            }
            catch (Exception exception)
            {
                // The policy returns either the same exception or a replacement. Rethrowing the
                // same instance through ExceptionDispatchInfo keeps its original stack trace,
                // which a plain throw of the variable would reset.
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                else
                    throw applied;
            }
        }
        #endregion

        #region ************************************* GetNextId, GetNextIds *************************************
        /// <summary>
        /// Возвращает значения Id очередной записи в БД.
        /// </summary>
        public virtual Int64 GetNextId(IMappersSession session)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            try
            {
                // The session must be an IPostgreSqlMappersSession. Any other implementation fails
                // this cast with InvalidCastException inside the try, so that error goes through
                // the exception policy like a database error.
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // NEXTVAL advances the sequence on every call, and PostgreSQL does not give
                    // the value back if the surrounding transaction rolls back, so stored ids can
                    // have gaps.
                    command.CommandText = "SELECT NEXTVAL('Sequence_SystemLog');";
                    // A PostgreSQL sequence yields bigint, which Npgsql returns boxed as Int64, so
                    // this unboxing cast matches exactly; a cast to any other numeric type here
                    // would throw.
                    return (Int64)command.ExecuteScalar();
                }
            }
            catch (Exception exception)
            {
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                // ExceptionDispatchInfo.Throw does not return, but the compiler does not treat it
                // as ending the block. This throw satisfies the return-value flow check and is
                // reached only when the policy returned a different exception.
                throw applied;
            }
        }

        /// <summary>
        /// Возвращает значения Id очередной записи в БД.
        /// </summary>
        public virtual IList<Int64> GetNextIds(IMappersSession session, Int32 count, CancellationToken cancellationToken)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            // Zero or negative counts are rejected before any query runs. Because count also sizes
            // the result list below, an accepted value always gives a valid capacity.
            if (count <= 0)
                throw new ArgumentOutOfRangeException("count");

            try
            {
                var conn = (IPostgreSqlMappersSession)session;
                // Cancellation is checked once before the query is sent and then once per row
                // read, not while the command itself is executing.
                cancellationToken.ThrowIfCancellationRequested();

                using (var command = conn.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // GENERATE_SERIES(1, @count) yields count rows, and NEXTVAL is evaluated once
                    // per row. With count = 3 the result holds three fresh values; they are
                    // unique, but they need not be consecutive when other sessions draw from the
                    // sequence at the same time.
                    command.CommandText = "SELECT NEXTVAL('Sequence_SystemLog') AS Id FROM GENERATE_SERIES(1, @count);";
                    // The parameter is typed Integer to match the Int32 count and the integer
                    // bounds that GENERATE_SERIES takes here.
                    command.Parameters.Add("@count", NpgsqlTypes.NpgsqlDbType.Integer).Value = count;

                    // SingleResult and SequentialAccess let Npgsql stream the rows.
                    // SequentialAccess requires columns to be read in ordinal order, which holds
                    // trivially for the single Id column.
                    using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
                    {
                        Int32 indexId = reader.GetOrdinal("Id");
                        // Pre-sizing the list to count avoids regrowth, because the series
                        // produces exactly count rows.
                        var result = new List<Int64>(count);
                        while (reader.Read())
                        {
                            // A cancellation in the middle of the read throws
                            // OperationCanceledException, which passes through the policy like any
                            // other failure. The sequence values already drawn stay consumed.
                            cancellationToken.ThrowIfCancellationRequested();
                            Int64 id = reader.GetInt64(indexId);
                            result.Add(id);
                        }
                        return result;
                    }
                }
            }
            catch (Exception exception)
            {
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }

        /// <summary>
        /// Возвращает значения Id очередной записи в БД.
        /// </summary>
        public virtual async ValueTask<Int64> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            try
            {
                var conn = (IPostgreSqlMappersSession)session;
                // CreateCommandAsync receives the token, so a cancellation can take effect before
                // the command even exists. The await using disposes the command asynchronously,
                // even when execution throws.
                var command = await conn.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                await using (command.ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = "SELECT NEXTVAL('Sequence_SystemLog');";
                    // Uses the same bigint-to-Int64 unboxing as GetNextId. Awaiting
                    // ExecuteScalarAsync with the token lets the caller cancel the round trip.
                    var result = (Int64)await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
                    return result;
                }
            }
            catch (Exception exception)
            {
                // The async paths consult the policy through ApplyAsync with the same token. The
                // rethrow-or-replace decision that follows matches the synchronous methods.
                Exception applied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                    .ConfigureAwait(false);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }
        #endregion

        #region ************************************* Exists *************************************
        /// <summary>
        /// Запись с указанным id существует.         
        /// </summary>   
        public virtual bool Exists(IMappersSession session, Int64 id)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // SELECT 1 with LIMIT 1 asks only whether a matching row exists. No column
                    // value is read; the answer is whatever reader.Read() reports about the first
                    // row.
                    command.CommandText = "SELECT 1 FROM SystemLog WHERE (Id = @Id) LIMIT 1";

                    // The generic NpgsqlParameter<Int64> with TypedValue sends the id as bigint
                    // without boxing it into object, matching how Id is bound everywhere in this
                    // class.
                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(parameterId);

                    using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
                    {
                        // True when the query returned a row, false for an unknown id. The reader
                        // is disposed first and then the command, as the using blocks unwind after
                        // the value is computed.
                        return reader.Read();
                    }
                }
            }
            catch (Exception exception)
            {
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }

        /// <summary>
        /// Запись с указанным id существует.         
        /// </summary>   
        public virtual async ValueTask<Boolean> ExistsAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            try
            {
                // Same statement and answer as Exists, but creating the command, executing it and
                // reading the row all receive the token.
                var conn = (IPostgreSqlMappersSession)session;
                var command = await conn.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                await using (command.ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = "SELECT 1 FROM SystemLog WHERE (Id = @Id) LIMIT 1";

                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(parameterId);

                    // ExecuteReaderAsync returns the reader before any row is consumed. Ownership
                    // passes to the await using below, which disposes the reader before the outer
                    // block disposes the command.
                    NpgsqlDataReader reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
                    await using (reader.ConfigureAwait(false))
                    {
                        // Read() всегда действие async, чтобы можно было например отменить.
                        return await reader.ReadAsync(cancellationToken)
                            .ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Exception applied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                    .ConfigureAwait(false);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }

        /// <summary>
        /// Запись с указанным id существует.         
        /// </summary>   
        public virtual bool ExistsRaw(IMappersSession session, Int64 id)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            try
            {
                // Runs the same statement as Exists, with the same parameter, and gives the same
                // result for the same id.
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = "SELECT 1 FROM SystemLog WHERE (Id = @Id) LIMIT 1";

                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(parameterId);

                    using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
                    {
                        return reader.Read();
                    }
                }
            }
            catch (Exception exception)
            {
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }

        /// <summary>
        /// Запись с указанным id существует.         
        /// </summary>   
        public virtual async ValueTask<Boolean> ExistsRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            try
            {
                // Matches ExistsAsync step for step: the same SQL, the same bigint parameter and
                // the same cancellation points.
                var conn = (IPostgreSqlMappersSession)session;
                var command = await conn.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                await using (command.ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = "SELECT 1 FROM SystemLog WHERE (Id = @Id) LIMIT 1";

                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(parameterId);

                    NpgsqlDataReader reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
                    await using (reader.ConfigureAwait(false))
                    {
                        // Read() всегда действие async, чтобы можно было например отменить.
                        return await reader.ReadAsync(cancellationToken)
                            .ConfigureAwait(false);
                    }
                }
            }
            catch (Exception exception)
            {
                Exception applied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                    .ConfigureAwait(false);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }
        #endregion

        #region ************************************* GetColumnIndexes, Read, Get *************************************
        /// <summary>
        /// Считывает индексы колонок из результата запроса как в БД.
        /// Сохраняет в соответствующие переменные.
        /// </summary>
        /// <param name="reader">Результат запроса из получаемый из методов CreateTableReader и CreateTableReaderSelective.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexesRaw(
            NpgsqlDataReader reader,
            out Int32 indexId,
            out Int32 indexCreateDate,
            out Int32 indexCode,
            out Int32 indexType,
            out Int32 indexMessage,
            out Int32 indexData)
        {
            // GetOrdinal looks columns up by name, so the indexes stay correct even if a query
            // lists the six columns in another order. A result set missing any of these names
            // makes GetOrdinal throw.
            indexId = reader.GetOrdinal("Id");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexCode = reader.GetOrdinal("Code");
            indexType = reader.GetOrdinal("Type");
            indexMessage = reader.GetOrdinal("Message");
            indexData = reader.GetOrdinal("Data");
        }

        /// <summary>
        /// Считывает индексы колонок из результата запроса.
        /// </summary>
        /// <param name="reader">Результат запроса из получаемый из методов CreateTableReader и CreateTableReaderSelective.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexes(
            NpgsqlDataReader reader,
            out Int32 indexId,
            out Int32 indexCreateDate,
            out Int32 indexCode,
            out Int32 indexType,
            out Int32 indexMessage,
            out Int32 indexData)
        {
            // Resolves the same six names as GetColumnIndexesRaw. Get, GetAsync, GetEnumerator and
            // GetEnumeratorPage call this variant, while the Raw paths call the other one.
            indexId = reader.GetOrdinal("Id");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexCode = reader.GetOrdinal("Code");
            indexType = reader.GetOrdinal("Type");
            indexMessage = reader.GetOrdinal("Message");
            indexData = reader.GetOrdinal("Data");
        }

        /// <summary>
        /// Считывает данные из результата запроса как в БД.
        /// </summary>
        /// <param name="reader">Результат запроса из получаемый из методов CreateTableReader.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static SystemLogDtoActual ReadRaw(
            NpgsqlDataReader reader,
            Int32 indexId,
            Int32 indexCreateDate,
            Int32 indexCode,
            Int32 indexType,
            Int32 indexMessage,
            Int32 indexData)
        {
            // Expects the ordinals from GetColumnIndexesRaw, positioned on the current row. Under
            // SequentialAccess the getters below must run in increasing column order, which holds
            // because every SELECT here lists Id, CreateDate, Code, Type, Message, Data in that
            // order.
            var result = new SystemLogDtoActual();
            result.Id = reader.GetInt64(indexId);
            // CreateDate is read back as DateTime; New writes it with NpgsqlDbType.Timestamp.
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.Code = reader.GetInt32(indexCode);
            result.Type = reader.GetInt32(indexType);
            // Message and Data are read with GetString, which does not return null, so every read
            // path expects both columns to hold non-NULL text.
            result.Message = reader.GetString(indexMessage);
            result.Data = reader.GetString(indexData);
            return result;
        }

        /// <summary>
        /// Считывает данные из результата запроса как в БД.
        /// </summary>
        /// <param name="reader">Результат запроса из получаемый из методов CreateTableReader.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static SystemLogDtoActual Read(
            NpgsqlDataReader reader,
            Int32 indexId,
            Int32 indexCreateDate,
            Int32 indexCode,
            Int32 indexType,
            Int32 indexMessage,
            Int32 indexData)
        {
            // Performs the same field-by-field copy as ReadRaw. Keep the getter order in step with
            // the SELECT lists when adding or moving a column, because SequentialAccess forbids
            // reading backwards.
            var result = new SystemLogDtoActual();
            result.Id = reader.GetInt64(indexId);
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.Code = reader.GetInt32(indexCode);
            result.Type = reader.GetInt32(indexType);
            result.Message = reader.GetString(indexMessage);
            result.Data = reader.GetString(indexData);
            return result;
        }

        /// <summary>
        /// Возвращает данные записи с указанным id.
        /// </summary>
        public virtual SystemLogDtoActual? Get(IHostMappersSession hostMappersSession, Int64 id)
        {
            // Unlike the other methods, this one takes an IHostMappersSession and obtains the
            // mappers session from it inside the try. A failure there goes through the exception
            // policy.
            if (hostMappersSession == null)
                throw new ArgumentNullException("hostMappersSession");

            try
            {
                using (var command = ((IPostgreSqlMappersSession)hostMappersSession.GetMappersSession()).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText =
@"SELECT
Id,
CreateDate,
Code,
Type,
Message,
Data
FROM SystemLog WHERE
(Id = @Id)";

                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(parameterId);

                    using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
                    {
                        // Ordinals are resolved only after Read() reports a row, so an unknown id
                        // costs no lookups and simply yields null.
                        if (reader.Read())
                        {
                            GetColumnIndexes(
                                reader: reader,
                                out Int32 indexId,
                                out Int32 indexCreateDate,
                                out Int32 indexCode,
                                out Int32 indexType,
                                out Int32 indexMessage,
                                out Int32 indexData);

                            // Only the first row is converted. Any further rows with the same Id
                            // would be left unread when the reader is disposed.
                            return Read(
                                reader: reader,
                                indexId: indexId,
                                indexCreateDate: indexCreateDate,
                                indexCode: indexCode,
                                indexType: indexType,
                                indexMessage: indexMessage,
                                indexData: indexData);
                        }
                        // Null means no row with this id exists.
                        return null;
                    }
                }
            }
            catch (Exception exception)
            {
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }

        /// <summary>
        /// Возвращает данные записи с указанным id.
        /// </summary>
        public virtual async ValueTask<SystemLogDtoActual?> GetAsync(IHostMappersSession hostMappersSession, Int64 id, CancellationToken cancellationToken = default)
        {
            if (hostMappersSession == null)
                throw new ArgumentNullException("hostMappersSession");

            try
            {
                // The host session is resolved asynchronously with the token before the command is
                // created, then cast the same way as in Get.
                var conn = (IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken)
                    .ConfigureAwait(false);
                var command = await conn.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                await using (command.ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText =
@"SELECT
Id,
CreateDate,
Code,
Type,
Message,
Data
FROM SystemLog WHERE
(Id = @Id)";

                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(parameterId);

                    var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken)
                        .ConfigureAwait(false);
                    await using (reader.ConfigureAwait(false))
                    {
                        // Applies the same single-row rule as Get. The row read is awaited so the
                        // token can cancel it.
                        if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            GetColumnIndexes(
                                reader: reader,
                                out Int32 indexId,
                                out Int32 indexCreateDate,
                                out Int32 indexCode,
                                out Int32 indexType,
                                out Int32 indexMessage,
                                out Int32 indexData);

                            return Read(
                                reader: reader,
                                indexId: indexId,
                                indexCreateDate: indexCreateDate,
                                indexCode: indexCode,
                                indexType: indexType,
                                indexMessage: indexMessage,
                                indexData: indexData);
                        }
                        return null;
                    }
                }
            }
            catch (Exception exception)
            {
                Exception applied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                    .ConfigureAwait(false);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }

        /// <summary>
        /// Возвращает данные записи с указанным id.
        /// </summary>
        public virtual SystemLogDtoActual? GetRaw(IMappersSession session, Int64 id)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            try
            {
                // Same query and result shape as Get, but it takes the mappers session directly
                // and pairs GetColumnIndexesRaw with ReadRaw.
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText =
@"SELECT
Id,
CreateDate,
Code,
Type,
Message,
Data
FROM SystemLog WHERE (Id = @Id)";

                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(parameterId);

                    using (NpgsqlDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
                    {
                        if (reader.Read())
                        {
                            GetColumnIndexesRaw(
                                reader: reader,
                                out Int32 indexId,
                                out Int32 indexCreateDate,
                                out Int32 indexCode,
                                out Int32 indexType,
                                out Int32 indexMessage,
                                out Int32 indexData);

                            return ReadRaw(
                                reader: reader,
                                indexId: indexId,
                                indexCreateDate: indexCreateDate,
                                indexCode: indexCode,
                                indexType: indexType,
                                indexMessage: indexMessage,
                                indexData: indexData);
                        }
                        return null;
                    }
                }
            }
            catch (Exception exception)
            {
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }

        /// <summary>
        /// Возвращает данные записи с указанным id.
        /// </summary>
        public virtual async ValueTask<SystemLogDtoActual?> GetRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            try
            {
                // Asynchronous counterpart of GetRaw; the token reaches command creation,
                // execution and the row read.
                var conn = (IPostgreSqlMappersSession)session;
                var command = await conn.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                await using (command.ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText =
@"SELECT
Id,
CreateDate,
Code,
Type,
Message,
Data
FROM SystemLog WHERE (Id = @Id)";

                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(parameterId);

                    var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken)
                        .ConfigureAwait(false);
                    await using (reader.ConfigureAwait(false))
                    {
                        if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            GetColumnIndexesRaw(
                                reader: reader,
                                out Int32 indexId,
                                out Int32 indexCreateDate,
                                out Int32 indexCode,
                                out Int32 indexType,
                                out Int32 indexMessage,
                                out Int32 indexData);

                            return ReadRaw(
                                reader: reader,
                                indexId: indexId,
                                indexCreateDate: indexCreateDate,
                                indexCode: indexCode,
                                indexType: indexType,
                                indexMessage: indexMessage,
                                indexData: indexData);
                        }
                        return null;
                    }
                }
            }
            catch (Exception exception)
            {
                Exception applied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                    .ConfigureAwait(false);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }
        #endregion

        #region ************************************* BulkInsert *************************************
        /// <summary>
        /// Добавляет новые записи в таблицу в БД.
        /// </summary>
        public virtual void BulkInsert(IMappersSession session, IEnumerable<SystemLogDtoNew> data)
        {
            if (session == null)
                throw new ArgumentNullException("session");
            // Both checks run before the try, so a null data sequence never reaches the bulk
            // inserter or the policy. An empty sequence passes both checks.
            if (data == null)
                throw new ArgumentNullException("data");

            try
            {
                var conn = (IPostgreSqlMappersSession)session;
                // A fresh BulkInsertDataReaderSystemLog is made for every call and handed the
                // session and the records. How the rows are written is left to that class.
                var bulkInsert = new BulkInsertDataReaderSystemLog();
                bulkInsert.Insert(conn, data);
            }
            catch (Exception exception)
            {
                // This method returns void, so it needs no trailing throw: the if branch does not
                // return, and the else branch throws the replacement.
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                else
                    throw applied;
            }
        }

        /// <summary>
        /// Добавляет новые записи в таблицу в БД.
        /// </summary>
        public virtual async ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<SystemLogDtoNew> data, CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException("session");
            if (data == null)
                throw new ArgumentNullException("data");

            try
            {
                var conn = (IPostgreSqlMappersSession)session;
                var bulkInsert = new BulkInsertDataReaderSystemLog();
                // The token is passed on to InsertAsync, and any exception it raises, cancellation
                // included, goes through ApplyAsync.
                await bulkInsert.InsertAsync(conn, data, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Exception applied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                    .ConfigureAwait(false);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                else
                    throw applied;
            }
        }
        #endregion

        #region ************************************* New *************************************
        /// <summary>
        /// Добавляет новую запись в БД.
        /// </summary>
        public virtual SystemLogDtoActual New(IMappersSession session, SystemLogDtoNew data)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (data == null)
                throw new ArgumentNullException("data");

            try
            {
                var conn = (IPostgreSqlMappersSession)session;
                // The result is built from the input before the insert and returned as is. The
                // caller therefore gets back exactly the values it supplied, including the Id it
                // obtained beforehand, for example from GetNextId.
                var result = new SystemLogDtoActual()
                {
                    Id = data.Id,
                    CreateDate = data.CreateDate,
                    Code = data.Code,
                    Type = data.Type,
                    Message = data.Message,
                    Data = data.Data
                };

                using (var command = conn.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // The INSERT does not generate an id; whatever data.Id holds is stored as
                    // given, so the id must be drawn before New is called.
                    command.CommandText =
@"INSERT INTO SystemLog
(
Id,
CreateDate,
Code,
Type,
Message,
Data
)
VALUES
(
@Id,
@CreateDate,
@Code,
@Type,
@Message,
@Data
)";

                    // Parameters are bound by name, so the order in which they are added need not
                    // match the column order of the INSERT.
                    var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
                    {
                        TypedValue = result.CreateDate
                    };
                    command.Parameters.Add(parameterCreateDate);
                    var parameterCode = new NpgsqlParameter<Int32>("@Code", NpgsqlTypes.NpgsqlDbType.Integer)
                    {
                        TypedValue = result.Code
                    };
                    command.Parameters.Add(parameterCode);
                    var parameterType = new NpgsqlParameter<Int32>("@Type", NpgsqlTypes.NpgsqlDbType.Integer)
                    {
                        TypedValue = result.Type
                    };
                    command.Parameters.Add(parameterType);
                    // Message is declared as varchar with size 1024 and Data as text. Both values
                    // come from result, which holds the same values as data.
                    command.Parameters.Add("@Message", NpgsqlTypes.NpgsqlDbType.Varchar, 1024).Value = result.Message;
                    command.Parameters.Add("@Data", NpgsqlTypes.NpgsqlDbType.Text).Value = result.Data;
                    // The id comes from data.Id rather than result.Id; both hold the same value,
                    // because result was copied from data above.
                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = data.Id
                    };
                    command.Parameters.Add(parameterId);

                    // The affected-row count is not inspected. The insert counts as done when
                    // ExecuteNonQuery returns without throwing.
                    command.ExecuteNonQuery();
                }
                // Nothing is read back from the database; the returned record is the one assembled
                // before the insert.
                return result;
            }
            catch (Exception exception)
            {
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }

        /// <summary>
        /// Добавляет новую запись в БД.
        /// </summary>
        public virtual async ValueTask<SystemLogDtoActual> NewAsync(IMappersSession session, SystemLogDtoNew data, CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            if (data == null)
                throw new ArgumentNullException("data");

            try
            {
                var conn = (IPostgreSqlMappersSession)session;
                var result = new SystemLogDtoActual()
                {
                    Id = data.Id,
                    CreateDate = data.CreateDate,
                    Code = data.Code,
                    Type = data.Type,
                    Message = data.Message,
                    Data = data.Data
                };

                // Same statement and parameters as New, with the token passed to command creation
                // and execution.
                var command = await conn.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                await using (command.ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText =
@"INSERT INTO SystemLog
(
Id,
CreateDate,
Code,
Type,
Message,
Data
)
VALUES
(
@Id,
@CreateDate,
@Code,
@Type,
@Message,
@Data
)";

                    var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
                    {
                        TypedValue = result.CreateDate
                    };
                    command.Parameters.Add(parameterCreateDate);
                    var parameterCode = new NpgsqlParameter<Int32>("@Code", NpgsqlTypes.NpgsqlDbType.Integer)
                    {
                        TypedValue = result.Code
                    };
                    command.Parameters.Add(parameterCode);
                    var parameterType = new NpgsqlParameter<Int32>("@Type", NpgsqlTypes.NpgsqlDbType.Integer)
                    {
                        TypedValue = result.Type
                    };
                    command.Parameters.Add(parameterType);
                    command.Parameters.Add("@Message", NpgsqlTypes.NpgsqlDbType.Varchar, 1024).Value = result.Message;
                    command.Parameters.Add("@Data", NpgsqlTypes.NpgsqlDbType.Text).Value = result.Data;
                    var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = data.Id
                    };
                    command.Parameters.Add(parameterId);

                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }
                return result;
            }
            catch (Exception exception)
            {
                Exception applied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                    .ConfigureAwait(false);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }
        #endregion

        #region ************************************* GetEnumerator *************************************
        /// <summary>
        /// Список данных по фильтру selectFilter.       
        /// </summary>   
        public virtual IEnumerable<SystemLogDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = null)
        {
            // Because this method uses yield return, its whole body runs only on the first
            // MoveNext, this check included. A null session therefore throws nothing until
            // enumeration starts.
            if (session == null)
                throw new ArgumentNullException("session");

            // The command is declared outside the try so that the outer finally can dispose it
            // whichever step fails.
            NpgsqlCommand? command = null;
            try
            {
                // C# forbids yield return inside a try block that has a catch clause. Each failing
                // step is therefore wrapped in its own try/catch, and the yield sits outside them,
                // enclosed only by finally blocks.
                try
                {
                    IPostgreSqlMappersSession pgsqlSession = (IPostgreSqlMappersSession)session;
                    command = pgsqlSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText =
@"SELECT
Id,
CreateDate,
Code,
Type,
Message,
Data
FROM SystemLog";

                    // The explicit cast throws InvalidCastException for a filter of another
                    // IMapperSelectFilter type, and that error goes through the policy; GetCount
                    // uses as instead. No orderBy or limit is passed, so no ordering of rows is
                    // requested.
                    ExpandCommand(
                        command: command,
                        where: null,
                        orderBy: null,
                        limit: null,
                        selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    Exception applied = m_exceptionPolicy.Apply(exception);
                    if (applied == exception)
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    throw applied;
                }

                // The reader is also declared outside its try, so the inner finally can dispose it
                // before the outer finally disposes the command.
                NpgsqlDataReader? reader = null;
                try
                {
                    Int32 indexId;
                    Int32 indexCreateDate;
                    Int32 indexCode;
                    Int32 indexType;
                    Int32 indexMessage;
                    Int32 indexData;
                    try
                    {
                        // Rows are streamed while the caller iterates, so the session's connection
                        // stays busy with this reader until enumeration ends or is disposed.
                        // Npgsql allows only one open reader per connection.
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
                        // Column ordinals are resolved once per query and reused for every row.
                        GetColumnIndexes(
                            reader: reader,
                            out indexId,
                            out indexCreateDate,
                            out indexCode,
                            out indexType,
                            out indexMessage,
                            out indexData);
                    }
                    catch (Exception exception)
                    {
                        Exception applied = m_exceptionPolicy.Apply(exception);
                        if (applied == exception)
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        throw applied;
                    }

                    while (true)
                    {
                        SystemLogDtoActual data;
                        try
                        {
                            // A false result from Read() ends the loop, so an empty result set
                            // yields no items.
                            if (!reader.Read())
                                break;
                            data = Read(
                                reader: reader,
                                indexId: indexId,
                                indexCreateDate: indexCreateDate,
                                indexCode: indexCode,
                                indexType: indexType,
                                indexMessage: indexMessage,
                                indexData: indexData);
                        }
                        catch (Exception exception)
                        {
                            // A failure while reading or converting a row stops the enumeration
                            // after the records already yielded. The finally blocks still close
                            // the reader and the command.
                            Exception applied = m_exceptionPolicy.Apply(exception);
                            if (applied == exception)
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            throw applied;
                        }
                        // Each record reaches the caller before the next row is read. Leaving a
                        // foreach early disposes the enumerator, which runs both finally blocks.
                        yield return data;
                    }
                }
                finally
                {
                    // Runs on normal completion, on any exception and when the caller abandons the
                    // enumeration. The reader is closed before the command that produced it.
                    reader.SilentDispose();
                }
            }
            finally
            {
                command.SilentDispose();
            }
        }

        /// <summary>
        /// Список данных по фильтру selectFilter.
        /// </summary>   
        public virtual IEnumerable<SystemLogDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            NpgsqlCommand? command = null;
            try
            {
                try
                {
                    // Provides the same deferred, streamed enumeration as GetEnumerator over the
                    // same SELECT, but pairs GetColumnIndexesRaw with ReadRaw.
                    IPostgreSqlMappersSession pgsqlSession = (IPostgreSqlMappersSession)session;
                    command = pgsqlSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText =
@"SELECT
Id,
CreateDate,
Code,
Type,
Message,
Data
FROM SystemLog";

                    // Uses the same unordered query and the same explicit filter cast as
                    // GetEnumerator.
                    ExpandCommand(
                        command: command,
                        where: null,
                        orderBy: null,
                        limit: null,
                        selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    Exception applied = m_exceptionPolicy.Apply(exception);
                    if (applied == exception)
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    throw applied;
                }

                NpgsqlDataReader? reader = null;
                try
                {
                    Int32 indexId;
                    Int32 indexCreateDate;
                    Int32 indexCode;
                    Int32 indexType;
                    Int32 indexMessage;
                    Int32 indexData;
                    try
                    {
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
                        GetColumnIndexesRaw(
                            reader: reader,
                            out indexId,
                            out indexCreateDate,
                            out indexCode,
                            out indexType,
                            out indexMessage,
                            out indexData);
                    }
                    catch (Exception exception)
                    {
                        Exception applied = m_exceptionPolicy.Apply(exception);
                        if (applied == exception)
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        throw applied;
                    }

                    while (true)
                    {
                        SystemLogDtoActual data;
                        try
                        {
                            if (!reader.Read())
                                break;
                            data = ReadRaw(
                                reader: reader,
                                indexId: indexId,
                                indexCreateDate: indexCreateDate,
                                indexCode: indexCode,
                                indexType: indexType,
                                indexMessage: indexMessage,
                                indexData: indexData);
                        }
                        catch (Exception exception)
                        {
                            Exception applied = m_exceptionPolicy.Apply(exception);
                            if (applied == exception)
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            throw applied;
                        }
                        yield return data;
                    }
                }
                finally
                {
                    // As in GetEnumerator, the reader and then the command are disposed when
                    // iteration finishes, fails or is abandoned.
                    reader.SilentDispose();
                }
            }
            finally
            {
                command.SilentDispose();
            }
        }

        /// <summary>
        /// Список данных по фильтру selectFilter.
        /// </summary>   
        public virtual IEnumerable<SystemLogDtoActual> GetEnumeratorPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter? selectFilter = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");
            // pageIndex is one-based: 1 is the first page and 0 is rejected. Like every check in
            // an iterator, it fires only when enumeration begins.
            if (pageIndex < 1)
                throw new ArgumentOutOfRangeException("pageIndex");
            // pageSize must lie between 1 and 1000 inclusive.
            if (pageSize < 1 || pageSize > 1000)
                throw new ArgumentOutOfRangeException("pageSize");

            NpgsqlCommand? command = null;
            try
            {
                try
                {
                    IPostgreSqlMappersSession pgsqlSession = (IPostgreSqlMappersSession)session;
                    command = pgsqlSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText =
@"SELECT
Id,
CreateDate,
Code,
Type,
Message,
Data
FROM SystemLog";

                    // The offset is computed in Int64 through 1L. For example, pageIndex 3 with
                    // pageSize 50 skips (3 - 1) × 50 = 100 rows, while pageIndex 3,000,000 with
                    // pageSize 1000 gives 2,999,999,000, which would overflow Int32.
                    var parameterSkipCount = new NpgsqlParameter<Int64>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = (pageIndex - 1L) * pageSize
                    };
                    command.Parameters.Add(parameterSkipCount);
                    // The names @__PageSize and @__SkipCount must match the limit text passed to
                    // ExpandCommand below, or the statement will reference unbound parameters.
                    var parameterPageSize = new NpgsqlParameter<Int32>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer)
                    {
                        TypedValue = pageSize
                    };
                    command.Parameters.Add(parameterPageSize);

                    // The order and limit text ask for rows by Id descending. With pageSize 50,
                    // page 1 holds the 50 highest matching ids and page 2 the next 50.
                    ExpandCommand(
                        command: command,
                        where: null,
                        orderBy: " Id DESC ",
                        limit: " LIMIT @__PageSize OFFSET @__SkipCount ",
                        selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    Exception applied = m_exceptionPolicy.Apply(exception);
                    if (applied == exception)
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    throw applied;
                }

                NpgsqlDataReader? reader = null;
                try
                {
                    Int32 indexId;
                    Int32 indexCreateDate;
                    Int32 indexCode;
                    Int32 indexType;
                    Int32 indexMessage;
                    Int32 indexData;
                    try
                    {
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
                        GetColumnIndexes(
                            reader: reader,
                            out indexId,
                            out indexCreateDate,
                            out indexCode,
                            out indexType,
                            out indexMessage,
                            out indexData);
                    }
                    catch (Exception exception)
                    {
                        Exception applied = m_exceptionPolicy.Apply(exception);
                        if (applied == exception)
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        throw applied;
                    }

                    while (true)
                    {
                        SystemLogDtoActual data;
                        try
                        {
                            if (!reader.Read())
                                break;
                            data = Read(
                                reader: reader,
                                indexId: indexId,
                                indexCreateDate: indexCreateDate,
                                indexCode: indexCode,
                                indexType: indexType,
                                indexMessage: indexMessage,
                                indexData: indexData);
                        }
                        catch (Exception exception)
                        {
                            Exception applied = m_exceptionPolicy.Apply(exception);
                            if (applied == exception)
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            throw applied;
                        }
                        yield return data;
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

        /// <summary>
        /// Список данных по фильтру selectFilter.
        /// </summary>   
        public virtual IEnumerable<Int64> GetEnumeratorIdentitiesPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter? selectFilter = null)
        {
            // Like the other paged enumerator, these argument checks run only on the first
            // MoveNext.
            if (session == null)
                throw new ArgumentNullException("session");
            if (pageIndex < 1)
                throw new ArgumentOutOfRangeException("pageIndex");
            if (pageSize < 1 || pageSize > 1000)
                throw new ArgumentOutOfRangeException("pageSize");

            NpgsqlCommand? command = null;
            try
            {
                try
                {
                    IPostgreSqlMappersSession pgsqlSession = (IPostgreSqlMappersSession)session;
                    command = pgsqlSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    // Selects only Id, with the same paging, ordering and argument limits as
                    // GetEnumeratorPage. For the same filter and page it yields the ids of the
                    // records that method would return.
                    command.CommandText =
@"SELECT Id FROM SystemLog";

                    // Uses the same Int64 offset arithmetic: pageIndex 2 with pageSize 1000 skips
                    // 1000 rows.
                    var parameterSkipCount = new NpgsqlParameter<Int64>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = (pageIndex - 1L) * pageSize
                    };
                    command.Parameters.Add(parameterSkipCount);
                    var parameterPageSize = new NpgsqlParameter<Int32>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer)
                    {
                        TypedValue = pageSize
                    };
                    command.Parameters.Add(parameterPageSize);

                    ExpandCommand(
                        command: command,
                        where: null,
                        orderBy: " Id DESC ",
                        limit: " LIMIT @__PageSize OFFSET @__SkipCount ",
                        selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    Exception applied = m_exceptionPolicy.Apply(exception);
                    if (applied == exception)
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    throw applied;
                }

                NpgsqlDataReader? reader = null;
                try
                {
                    int indexId;
                    try
                    {
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
                        // Only one column is read, so its ordinal is looked up directly instead of
                        // through GetColumnIndexes.
                        indexId = reader.GetOrdinal("Id");
                    }
                    catch (Exception exception)
                    {
                        Exception applied = m_exceptionPolicy.Apply(exception);
                        if (applied == exception)
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        throw applied;
                    }

                    while (true)
                    {
                        Int64 id;
                        try
                        {
                            if (!reader.Read())
                                break;
                            // Ids are read with GetInt64, matching the bigint type used for Id
                            // throughout this class.
                            id = reader.GetInt64(indexId);
                        }
                        catch (Exception exception)
                        {
                            Exception applied = m_exceptionPolicy.Apply(exception);
                            if (applied == exception)
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            throw applied;
                        }
                        yield return id;
                    }
                }
                finally
                {
                    // The reader is closed here, and the command in the finally after this one,
                    // whether paging ran to the end or stopped early.
                    reader.SilentDispose();
                }
            }
            finally
            {
                command.SilentDispose();
            }
        }
        #endregion

        #region ************************************* Count *************************************
        /// <summary>
        /// Возвращает количество записей которые удволетворяют условию фильтра select.         
        /// </summary>   
        public virtual Int64 GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = null)
        {
            if (session == null)
                throw new ArgumentNullException("session");

            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText =
@"SELECT COUNT(*) FROM SystemLog";

                    // Uses as rather than a cast, so a filter that is not an
                    // IPostgreSqlMapperSelectFilter reaches ExpandCommand as null instead of
                    // throwing.
                    ExpandCommand(command: command, selectFilter: selectFilter as IPostgreSqlMapperSelectFilter);
                    // COUNT(*) returns bigint, so the boxed value unboxes to Int64. With no
                    // matching rows it is 0, not NULL.
                    return (Int64)command.ExecuteScalar();
                }
            }
            catch (Exception exception)
            {
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw applied;
            }
        }
        #endregion
    }
}
