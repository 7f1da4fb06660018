/*
 * Maps rows of the customer_driver table to CustomerDriverDtoActual objects and writes
 * CustomerDriverDtoNew data back, using parameterised SQL on Npgsql commands created from a
 * session cast to IPostgreSqlMappersSession. Id allocation from a sequence, existence checks,
 * single-row reads, inserts, streamed and paged enumeration and a count all follow one shape:
 * check arguments, build and prepare a command, execute it, and map rows with the
 * GetColumnIndexes/Read pairs or their Raw twins. Failures inside the database work go through
 * m_exceptionPolicy, which returns either the same exception, rethrown with its stack trace
 * intact, or a replacement that is thrown instead. New and BulkInsert store whatever Id the
 * caller's data carries, while GetNextId and GetNextIds are the methods here that draw ids from
 * the sequence.
 */
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    using Npgsql;
    using SydeVia.Tachograph.Processing.Generated.Interface;
    using SydeVia.Wattle3.DomainObjects.Interfaces;
    using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
    using SydeVia.Wattle3.Mappers;
    using SydeVia.Wattle3.Mappers.Interfaces;
    using SydeVia.Wattle3.Mappers.Primitives;
    using SydeVia.Wattle3.Mappers.PostgreSql;
    using SydeVia.Wattle3.Utils;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Маппер данных состояния доменного объекта 'Водитель пользователя' в БД.
    /// </summary>
    [MapperImplementation("0aaeb6da-dff6-4168-ac95-3cf4c6176069")]
    public class MapperCustomerDriver: 
        BasePostgreSqlMapper<CustomerDriverDtoActual>, 
        IMapperCustomerDriver, IMapperInitializer
    {
        #region constructors
        /// <summary>
        /// Маппер данных состояния доменного объекта 'Водитель пользователя' в БД.
        /// </summary>
        public MapperCustomerDriver(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory
            )
            : base(
                "Маппер данных состояния доменного объекта 'Водитель пользователя' в БД", 
                WellknownMappers.CustomerDriver, 
                selectFilterFactory, exceptionPolicy)
        {}

        /// <summary>
        /// Маппер данных состояния доменного объекта 'Водитель пользователя' в БД.
        /// </summary>
        public MapperCustomerDriver(
            IMappersExceptionPolicy exceptionPolicy, 
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
            IInfrastructureMonitorMapper infrastructureMonitor = null)
            :base(
                "Маппер данных состояния доменного объекта 'Водитель пользователя' в БД", 
                WellknownMappers.CustomerDriver, 
                selectFilterFactory, exceptionPolicy, infrastructureMonitor)
        { }
        #endregion

        #region properties
        /// <summary>
        /// Таблица OLTP системы.
        /// </summary>
        public string TableName => @"customer_driver";
        #endregion

        #region IMapperInitializer
        /// <summary>
        /// Инициализация маппера после построения локатора.
        /// </summary>
        public virtual void Initialize(IMappers mappers)
        {
            // A null locator is rejected with ArgumentNullException. The throw sits outside the
            // try block, so it never reaches the exception policy. The same holds for every
            // argument check in this class.
            if (mappers == null)
            {
                throw new ArgumentNullException(nameof(mappers));
            }
            try
            {
            }
            catch (Exception exception)
            {
                // The policy may return the very exception it was given or a different one, and
                // reference equality tells the two apart. When it is the same object,
                // ExceptionDispatchInfo rethrows it with its original stack trace. A plain "throw
                // exception;" would reset that trace to this line.
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // Reached only when the policy returned a different exception.
                // ExceptionDispatchInfo.Throw does not return, but the compiler does not treat
                // that call as ending the block, so this throw is still needed for the catch to
                // end in a throw on every path.
                throw exception2;
            }
        }
        #endregion

        #region CRUD
        /// <summary>
        /// Возвращает id для нового экземпляра DTO.
        /// </summary>
        public virtual long GetNextId(IMappersSession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // The session is cast, not type-checked. A session of another type raises
                // InvalidCastException inside the try, so unlike the null check above, that error
                // does pass through the exception policy.
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // NEXTVAL advances the sequence and returns the new value as bigint.
                    // PostgreSQL never rolls back a nextval call, so a value handed out here stays
                    // used even if the transaction that inserts it later fails.
                    command.CommandText = @"SELECT NEXTVAL('Sequence_Customer_Driver');";
                    command.Prepare();
                    // ExecuteScalar returns the bigint boxed as object. The unboxing cast to long
                    // works because the runtime type of that value is exactly Int64.
                    return (long)command.ExecuteScalar();
                }
            }
            catch (Exception exception)
            {
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }   
        }

        /// <summary>
        /// Возвращает набор id для новых экземпляров DTO.
        /// </summary>
        public virtual IList<long> GetNextIds(
            IMappersSession session,
            int count,
            CancellationToken cancellationToken)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // At least one id must be requested. Zero or a negative count throws instead of
            // returning an empty list.
            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            try
            {
                var sessionOld = ((IPostgreSqlMappersSession)session);
                // Cancellation is checked once before the round trip and again for each row read
                // below. The synchronous Prepare and ExecuteReader calls take no token, so a
                // cancel issued while they run is only seen at the next check.
                cancellationToken.ThrowIfCancellationRequested();

                using (var command = sessionOld.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // GENERATE_SERIES(1, @count) produces count rows, and NEXTVAL is evaluated
                    // once per row. For count = 3 the result is three rows, each holding a fresh
                    // sequence value under the alias Id. Other sessions may draw from the same
                    // sequence at the same time, so the three values need not be consecutive.
                    command.CommandText = @"SELECT NEXTVAL('Sequence_Customer_Driver') AS Id FROM GENERATE_SERIES(1, @count);";
                    command.Parameters.Add(@"@count", NpgsqlTypes.NpgsqlDbType.Integer).Value = count;
                    command.Prepare();
                    // SingleResult states that only one result set is expected. SequentialAccess
                    // makes the reader stream the columns of each row in order instead of
                    // buffering the whole row. Every reader in this class is opened this way.
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        var indexId = reader.GetOrdinal(@"Id");
                        // The capacity is set to count because the query returns exactly that many
                        // rows.
                        var result = new List<long>(count);
                        while (reader.Read())
                        {
                            // A cancellation here throws OperationCanceledException, which passes
                            // through the exception policy like any other failure. Values already
                            // taken from the sequence by this statement stay consumed.
                            cancellationToken.ThrowIfCancellationRequested();
                            var id = reader.GetInt64(indexId);
                            result.Add(id);
                        }

                        return result;
                    }
                }
            }
            catch (Exception exception)
            {
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            } 
        }

        /// <summary>
        /// Возвращает id для нового экземпляра DTO.
        /// </summary>
        public virtual async ValueTask<long> GetNextIdAsync(
            IMappersSession session,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // await using disposes the command asynchronously when the method exits, whether
                // it returns or throws. ConfigureAwait(false) lets the continuations run without
                // returning to a captured synchronisation context.
                await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT NEXTVAL('Sequence_Customer_Driver');";
                command.Prepare();
                return
                    (long)(await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false));
            }
            catch (Exception exception)
            {
                // The async methods pass the caller's token to ApplyAsync, so the policy step can
                // itself be cancelled. The same-instance test and the rethrow then work as in the
                // synchronous methods.
                var exception2 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }
        }

        /// <summary>
        /// Проверяет, что запись существует.
        /// Возвращает истину, если запись существует.
        /// Возвращает ложь, если данные удалены или не существуют в БД.
        /// </summary>
        public virtual bool Exists(IMappersSession session,long id)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // SELECT 1 with LIMIT 1 returns no column data and stops at the first match.
                    // The only thing that matters is whether a row comes back at all.
                    command.CommandText = @"SELECT 1 FROM customer_driver WHERE (Id = @Id) LIMIT 1";
                    // A typed NpgsqlParameter<long> declared as Bigint sends the id without boxing
                    // it. This matches GetInt64, which Read and ReadRaw use to read the Id column
                    // back.
                    var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    }; 
                    command.Parameters.Add(id_Parameter);
                    // Prepare creates a server-side prepared statement for this constant SQL text
                    // on the command's connection.
                    command.Prepare();
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        // Read returns true when the id has a row and false when the result is
                        // empty. No range check is made on id, so values such as 0 or negative
                        // numbers simply yield false.
                        return reader.Read();
                    }
                }
            }
            catch (Exception exception)
            {
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            } 
        }

        /// <summary>
        /// Проверяет, что запись существует.
        /// Возвращает истину, если запись существует.
        /// Возвращает ложь, если данные удалены или не существуют в БД.
        /// </summary>
        public virtual async ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // Asynchronous form of Exists, with the same SQL. The token is passed to command
                // creation, prepare, execute and read.
                await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT 1 FROM customer_driver WHERE (Id = @Id) LIMIT 1";
                var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                {
                    TypedValue = id
                };
                command.Parameters.Add(id_Parameter);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                // Using declarations are disposed in reverse order, so the reader is released
                // before the command that produced it.
                await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
                return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                var exception2 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }
        }

        /// <summary>
        /// Проверяет, что запись существует.
        /// Возвращает истину, если запись существует.
        /// Возвращает ложь, если данные удалены или не существуют в БД.
        /// </summary>
        public virtual bool ExistsRaw(IMappersSession session,long id)
        {
            // ExistsRaw has the same body and SQL text as Exists, so both give the same answer for
            // the same session and id.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"SELECT 1 FROM customer_driver WHERE (Id = @Id) LIMIT 1";
                    var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    }; 
                    command.Parameters.Add(id_Parameter);
                    command.Prepare();
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        return reader.Read();
                    }
                }
            }
            catch (Exception exception)
            {
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            } 
        }

        /// <summary>
        /// Проверяет, что запись существует.
        /// Возвращает истину, если запись существует.
        /// Возвращает ложь, если данные удалены или не существуют в БД.
        /// </summary>
        public virtual async ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // Same steps as ExistsAsync. Each awaited call receives the caller's token.
                await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT 1 FROM customer_driver WHERE (Id = @Id) LIMIT 1";
                var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                {
                    TypedValue = id
                };
                command.Parameters.Add(id_Parameter);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
                return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                var exception2 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }
        }

        /// <summary>
        /// Чтение данных.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexesRaw(
            NpgsqlDataReader reader,
            out int indexId,
            out int indexCreateDate,
            out int indexDriverId,
            out int indexCustomerId)
        {
            // Each ordinal is found by the column name used in the SELECT lists, not by position.
            // GetOrdinal throws if a name is missing from the result, so renaming a column in the
            // SQL means changing the string here as well.
            indexId = reader.GetOrdinal(@"Id");
            indexCreateDate = reader.GetOrdinal(@"CreateDate");
            indexDriverId = reader.GetOrdinal(@"DriverId");
            indexCustomerId = reader.GetOrdinal(@"CustomerId");
        }
        /// <summary>
        /// Чтение данных.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexes(
            NpgsqlDataReader reader,
            out int indexId,
            out int indexCreateDate,
            out int indexDriverId,
            out int indexCustomerId)
        {
            // Performs the same lookups as GetColumnIndexesRaw. The non-Raw reads and enumerators
            // use this method, while GetRaw, GetRawAsync and GetEnumeratorRaw use the Raw one.
            indexId = reader.GetOrdinal(@"Id");
            indexCreateDate = reader.GetOrdinal(@"CreateDate");
            indexDriverId = reader.GetOrdinal(@"DriverId");
            indexCustomerId = reader.GetOrdinal(@"CustomerId");
        }
        /// <summary>
        /// Чтение данных.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static CustomerDriverDtoActual ReadRaw(
            NpgsqlDataReader reader,
            int indexId,
            int indexCreateDate,
            int indexDriverId,
            int indexCustomerId)
        {
            // Every caller opens its reader with SequentialAccess, under which Npgsql only lets
            // the columns of a row be read in ascending ordinal order. Object initializers run in
            // source order, so Id, CreateDate, DriverId and CustomerId are read in the same order
            // as the SELECT lists. Reordering either the initializer or a SELECT list can make a
            // read fail at runtime. Call this only after Read has returned true.
            return new CustomerDriverDtoActual
            {
                 Id = reader.GetInt64(indexId),
                 CreateDate = reader.GetDateTime(indexCreateDate),
                 DriverId = reader.GetInt64(indexDriverId),
                 CustomerId = reader.GetInt64(indexCustomerId)
            };
        }
        /// <summary>
        /// Чтение данных.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static CustomerDriverDtoActual Read(
            NpgsqlDataReader reader,
            int indexId,
            int indexCreateDate,
            int indexDriverId,
            int indexCustomerId)
        {
            // Maps a row exactly as ReadRaw does, reading the columns in SELECT order for the same
            // sequential-access reason.
            return new CustomerDriverDtoActual
            {
                 Id = reader.GetInt64(indexId),
                 CreateDate = reader.GetDateTime(indexCreateDate),
                 DriverId = reader.GetInt64(indexDriverId),
                 CustomerId = reader.GetInt64(indexCustomerId)
            };
        }
        /// <summary>
        /// Возвращает элемент по указанному id.
        /// </summary>
        public virtual CustomerDriverDtoActual Get(IHostMappersSession hostMappersSession,long id)
        {
            if (hostMappersSession == null)
            {
                throw new ArgumentNullException(nameof(hostMappersSession));
            }

            try
            {
                // The host session supplies the mappers session through GetMappersSession. That
                // session is then cast just like the plain session the Raw methods receive.
                using (var command = ((IPostgreSqlMappersSession)hostMappersSession.GetMappersSession()).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // Filters on Id only. Only the first returned row is mapped; any further rows
                    // stay unread and are discarded when the reader is disposed.
                    command.CommandText = @"SELECT
Id,
CreateDate,
DriverId,
CustomerId
FROM customer_driver WHERE
(Id = @Id)";
                    var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(id_Parameter);
                    command.Prepare();
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        // Ordinals are resolved only once a row exists. With no row, the reader is
                        // disposed and execution falls through to return null.
                        if (reader.Read())
                        {
                            GetColumnIndexes(
                                reader,
                                out var indexId,
                                out var indexCreateDate,
                                out var indexDriverId,
                                out var indexCustomerId);
                            return
                                Read(
                                    reader, 
                                    indexId, 
                                    indexCreateDate, 
                                    indexDriverId, 
                                    indexCustomerId);
                        }
                    }
                    // A missing id is reported as null, not as an exception.
                    return null;
                }
            }
            catch (Exception exception)
            {
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }
        }

        /// <summary>
        /// Возвращает экземпляр DTO по id пользователя и id водителя.
        /// </summary>
        public virtual async ValueTask<CustomerDriverDtoActual> GetAsync(
            IHostMappersSession hostMappersSession,
            long customerId,
            long driverId,
            CancellationToken cancellationToken = default)
        {
            if (hostMappersSession == null)
            {
                throw new ArgumentNullException(nameof(hostMappersSession));
            }

            try
            {
                // The host-session lookup and the command creation are both awaited with the
                // caller's token before any SQL is assigned.
                await using var command = await ((IPostgreSqlMappersSession)(await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false))).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                // Matches on the customer and driver pair instead of on Id, and maps the first row
                // returned. The query has no ORDER BY, so if the pair occurs in more than one row,
                // which row comes back is not fixed.
                command.CommandText = @"SELECT
Id,
CreateDate,
DriverId,
CustomerId
FROM customer_driver WHERE
(CustomerId = @CustomerId)
AND
(DriverId = @DriverId)";
                // Npgsql binds these parameters by name, so the order in which they are added does
                // not have to match their order in the SQL.
                var customerId_Parameter = new NpgsqlParameter<long>(@"@CustomerId", NpgsqlTypes.NpgsqlDbType.Bigint)
                {
                    TypedValue = customerId
                };
                command.Parameters.Add(customerId_Parameter);
                var driverId_Parameter = new NpgsqlParameter<long>(@"@DriverId", NpgsqlTypes.NpgsqlDbType.Bigint)
                {
                    TypedValue = driverId
                };
                command.Parameters.Add(driverId_Parameter);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexes(
                        reader,
                        out var indexId,
                        out var indexCreateDate,
                        out var indexDriverId,
                        out var indexCustomerId);
                    return
                        Read(
                            reader, 
                            indexId, 
                            indexCreateDate, 
                            indexDriverId, 
                            indexCustomerId);
                }
                // When the pair has no row, the method returns null.
                return null;
            }
            catch (Exception exception)
            {
                var exception2 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw exception2;
            }
        }

        /// <summary>
        /// Возвращает экземпляр DTO по его id.
        /// </summary>
        public virtual async ValueTask<CustomerDriverDtoActual> GetAsync(
            IHostMappersSession hostMappersSession,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (hostMappersSession == null)
            {
                throw new ArgumentNullException(nameof(hostMappersSession));
            }

            try
            {
                // Asynchronous form of Get: same SQL and the same mapping through GetColumnIndexes
                // and Read. The token flows into every awaited step.
                await using var command = await ((IPostgreSqlMappersSession)(await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false))).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT
Id,
CreateDate,
DriverId,
CustomerId
FROM customer_driver WHERE
(Id = @Id)";
                var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                {
                    TypedValue = id
                };
                command.Parameters.Add(id_Parameter);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexes(
                        reader,
                        out var indexId,
                        out var indexCreateDate,
                        out var indexDriverId,
                        out var indexCustomerId);
                    return
                        Read(
                            reader, 
                            indexId, 
                            indexCreateDate, 
                            indexDriverId, 
                            indexCustomerId);
                }
                return null;
            }
            catch (Exception exception)
            {
                var exception2 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw exception2;
            }
        }

        /// <summary>
        /// Возвращает элемент по указанному id.
        /// </summary>
        public virtual CustomerDriverDtoActual GetRaw(
            IMappersSession session,long id)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // Same query as Get, but run on the session passed in directly and mapped with
                    // GetColumnIndexesRaw and ReadRaw.
                    command.CommandText = @"SELECT
Id,
CreateDate,
DriverId,
CustomerId
FROM customer_driver WHERE (Id = @Id)";
                    var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = id
                    };
                    command.Parameters.Add(id_Parameter);
                    command.Prepare();
                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        if (reader.Read())
                        {
                            GetColumnIndexesRaw(
                                reader,
                                out var indexId,
                                out var indexCreateDate,
                                out var indexDriverId,
                                out var indexCustomerId);
                            return
                                ReadRaw(
                                    reader, 
                                    indexId, 
                                    indexCreateDate, 
                                    indexDriverId, 
                                    indexCustomerId);
                        }
                    }
                    return null;
                }
            }
            catch (Exception exception)
            {
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }
        }

        /// <summary>
        /// Возвращает экземпляр DTO по его id.
        /// </summary>
        public virtual async ValueTask<CustomerDriverDtoActual> GetRawAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // Asynchronous form of GetRaw. The command comes straight from the given session
                // instead of through a host session.
                await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT
Id,
CreateDate,
DriverId,
CustomerId
FROM customer_driver WHERE (Id = @Id)";
                var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                {
                    TypedValue = id
                };
                command.Parameters.Add(id_Parameter);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexesRaw(
                        reader,
                        out var indexId,
                        out var indexCreateDate,
                        out var indexDriverId,
                        out var indexCustomerId);
                    return
                        ReadRaw(
                            reader, 
                            indexId, 
                            indexCreateDate, 
                            indexDriverId, 
                            indexCustomerId);
                }
                return null;
            }
            catch (Exception exception)
            {
                var exception2 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw exception2;
            }
        }

        /// <summary>
        /// Массовое добавление добавление записей.
        /// Рекомендация, используйте идентификаторы которые получены от последовательности.
        /// Не проверяет существующие записи.
        /// 
        /// Версия для очень большого количества данных.
        /// </summary>
        public virtual void BulkInsert(IMappersSession session,
            IEnumerable<CustomerDriverDtoNew> data)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            try
            {
                // Rows go to a new BulkInsertDataReaderCustomerDriver together with the cast
                // session. This method does not enumerate data or check individual rows itself,
                // and any error from Insert passes through the policy below.
                var sessionOld = (IPostgreSqlMappersSession)session;
                var bulkInsertDataReader = new BulkInsertDataReaderCustomerDriver();
                bulkInsertDataReader.Insert(sessionOld, data);
            }
            catch (Exception exception)
            {
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }
        }

        /// <summary>
        /// Массовое добавление добавление записей.
        /// Рекомендация, используйте идентификаторы которые получены от последовательности.
        /// Не проверяет существующие записи.
        /// 
        /// Версия для очень большого количества данных.
        /// </summary>
        public virtual async ValueTask BulkInsertAsync(
            IMappersSession session,
            IEnumerable<CustomerDriverDtoNew> data,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            try
            {
                var sessionOld = (IPostgreSqlMappersSession)session;
                // Async counterpart of BulkInsert. It uses a fresh reader object per call and
                // passes the caller's token to InsertAsync.
                var bulkInsertDataReader = new BulkInsertDataReaderCustomerDriver();
                await bulkInsertDataReader.InsertAsync(sessionOld, data, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                var exception2 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }
        }
        /// <summary>
        /// Добавить запись.
        /// Рекомендация, используйте идентификаторы которые получены от последовательности.
        /// Не проверяет существующие записи.
        /// </summary>
        public virtual CustomerDriverDtoActual New(IMappersSession session,CustomerDriverDtoNew data)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            try
            {
                var sessionOld = (IPostgreSqlMappersSession)session;
                // The returned DTO is built from the input before the insert and copies all four
                // values. Nothing is read back from the database, and the object reaches the
                // caller only after ExecuteNonQuery completes without an exception.
                var result = new CustomerDriverDtoActual
                {
                     Id = data.Id,
                     CreateDate = data.CreateDate,
                     DriverId = data.DriverId,
                     CustomerId = data.CustomerId
                };
                using (var command = sessionOld.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // All four columns are given explicitly, and Id comes straight from data.Id,
                    // because this method never calls the sequence. An Id of 0 or one already in
                    // use is sent as it is, and any error the database raises passes through the
                    // exception policy.
                    command.CommandText = @"INSERT INTO customer_driver
(
Id,
CreateDate,
DriverId,
CustomerId
)
VALUES
(
@Id,
@CreateDate,
@DriverId,
@CustomerId
)";
                    // Timestamp is PostgreSQL's timestamp without time zone type. Read and ReadRaw
                    // later read this column back with GetDateTime.
                    var createDate_Parameter = new NpgsqlParameter<System.DateTime>(@"@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
                    {
                        TypedValue = result.CreateDate
                    }; 
                    command.Parameters.Add(createDate_Parameter);
                    var driverId_Parameter = new NpgsqlParameter<long>(@"@DriverId", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = result.DriverId
                    }; 
                    command.Parameters.Add(driverId_Parameter);
                    var customerId_Parameter = new NpgsqlParameter<long>(@"@CustomerId", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = result.CustomerId
                    }; 
                    command.Parameters.Add(customerId_Parameter);
                    // Parameters are bound by name, so adding @Id last does not matter. @Id takes
                    // data.Id, while the others take their values from result, which holds the
                    // same values copied above.
                    var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = data.Id
                    }; 
                    command.Parameters.Add(id_Parameter);
                    command.Prepare();
                    // The affected-row count is not used; success is judged only by the absence of
                    // an exception.
                    command.ExecuteNonQuery();
                }

                return result;
            }
            catch (Exception exception)
            {
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }   
        }

        /// <summary>
        /// Добавить запись.
        /// Рекомендация, используйте идентификаторы которые получены от последовательности.
        /// Не проверяет существующие записи.
        /// </summary>
        public virtual async ValueTask<CustomerDriverDtoActual> NewAsync(
            IMappersSession session,
            CustomerDriverDtoNew data,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            try
            {
                var sessionOld = (IPostgreSqlMappersSession)session;
                var result = new CustomerDriverDtoActual
                {
                     Id = data.Id,
                     CreateDate = data.CreateDate,
                     DriverId = data.DriverId,
                     CustomerId = data.CustomerId
                };
                // Mirrors New. The result is copied from data first and returned only after the
                // awaited insert has finished.
                await using var command = await sessionOld.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"INSERT INTO customer_driver
(
Id,
CreateDate,
DriverId,
CustomerId
)
VALUES
(
@Id,
@CreateDate,
@DriverId,
@CustomerId
)";
                var createDate_Parameter = new NpgsqlParameter<System.DateTime>(@"@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
                {
                    TypedValue = result.CreateDate
                };
                command.Parameters.Add(createDate_Parameter);
                var driverId_Parameter = new NpgsqlParameter<long>(@"@DriverId", NpgsqlTypes.NpgsqlDbType.Bigint)
                {
                    TypedValue = result.DriverId
                };
                command.Parameters.Add(driverId_Parameter);
                var customerId_Parameter = new NpgsqlParameter<long>(@"@CustomerId", NpgsqlTypes.NpgsqlDbType.Bigint)
                {
                    TypedValue = result.CustomerId
                };
                command.Parameters.Add(customerId_Parameter);
                var id_Parameter = new NpgsqlParameter<long>(@"@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
                {
                    TypedValue = data.Id
                };
                command.Parameters.Add(id_Parameter);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);

                return result;
            }
            catch (Exception exception)
            {
                var exception2 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            }   
        }

        /// <summary>
        /// Получить все данные из репозитория как перечислитель.
        /// </summary>
        /// <param name="session">Сессия работы с БД.</param>
        /// <param name="selectFilter">Настройки выбора данных.</param>
        /// <exception cref="ArgumentNullException">session должен быть указанным.</exception>
        public virtual IEnumerable<CustomerDriverDtoActual> GetEnumerator(IMappersSession session,IMapperSelectFilter selectFilter = default)
        {
            // The method contains yield return, so it runs lazily. This null check and the query
            // itself run on the first MoveNext of the returned sequence, not when GetEnumerator is
            // called, and each new enumeration runs the query again.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // Declared outside the try blocks so the outer finally can dispose it no matter how
            // far setup got. It is still null there if CreateCommand failed.
            NpgsqlCommand command = null;
            try
            {
                try
                {
                    var sessionOld = (IPostgreSqlMappersSession)session;
                    command = sessionOld.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"SELECT
Id,
CreateDate,
DriverId,
CustomerId
FROM customer_driver";
                    // The filter is cast directly: a filter of another IMapperSelectFilter type
                    // throws InvalidCastException here and passes through the policy, while a null
                    // filter stays null. In the positions where GetEnumeratorPage passes its
                    // ordering and LIMIT text, this call passes null.
                    ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var exception2 = m_exceptionPolicy.Apply(exception);
                    if (exception2 == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    throw exception2;
                }

                NpgsqlDataReader reader = null;
                try
                {
                    int indexId;
                    int indexCreateDate;
                    int indexDriverId;
                    int indexCustomerId;
                    try
                    {
                        // Prepare, execute and ordinal lookup share one guarded block. The
                        // ordinals are taken from the result's column metadata before any row is
                        // read and are reused for every row.
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        GetColumnIndexes(
                            reader,
                            out indexId,
                            out indexCreateDate,
                            out indexDriverId,
                            out indexCustomerId);
                    }
                    catch (Exception exception)
                    {
                        var exception2 = m_exceptionPolicy.Apply(exception);
                        if (exception2 == exception)
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        throw exception2;
                    }
                    // C# does not allow yield return inside a try block that has a catch clause.
                    // So each pass reads and maps a row into current inside the guarded block, and
                    // the value is yielded only after that block ends.
                    while (true)
                    {
                        CustomerDriverDtoActual current;
                        try
                        {
                            if (!reader.Read())
                            {
                                // When the rows run out, the loop ends normally and both finally
                                // blocks release the reader and the command.
                                break;
                            }
                            current = Read(
                                reader, 
                                indexId, 
                                indexCreateDate, 
                                indexDriverId, 
                                indexCustomerId);
                        }
                        catch (Exception exception)
                        {
                            var exception2 = m_exceptionPolicy.Apply(exception);
                            if (exception2 == exception)
                            {
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }

                            throw exception2;
                        }

                        // The reader stays open between yields, so the command's connection stays
                        // occupied by this result until enumeration ends. Breaking out of a
                        // foreach early disposes the enumerator, which runs both finally blocks.
                        yield return current;
                    }
                }
                finally
                {
                    // Runs when the loop ends, when an exception escapes, or when the enumerator
                    // is disposed early. The reader is still null here if Prepare or ExecuteReader
                    // failed.
                    reader.SilentDispose();
                }
            }
            finally
            {
                // The command is disposed after the reader, in the outer finally, so the reader
                // never outlives the command that produced it.
                command.SilentDispose();
            }
        }

        /// <summary>
        /// Получить все данные из репозитория как перечислитель.
        /// </summary>
        /// <param name="session">Сессия работы с БД.</param>
        /// <param name="selectFilter">Настройки выбора данных.</param>
        /// <exception cref="ArgumentNullException">session должен быть указанным.</exception>
        public virtual IEnumerable<CustomerDriverDtoActual> GetEnumeratorRaw(IMappersSession session,IMapperSelectFilter selectFilter = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            NpgsqlCommand command = null;
            try
            {
                try
                {
                    var sessionOld = (IPostgreSqlMappersSession)session;
                    // Same lazy, streaming shape as GetEnumerator. Only the ordinal lookup and the
                    // row mapping use the Raw helpers.
                    command = sessionOld.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"SELECT
Id,
CreateDate,
DriverId,
CustomerId
FROM customer_driver";
                    ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var exception2 = m_exceptionPolicy.Apply(exception);
                    if (exception2 == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    throw exception2;
                }

                NpgsqlDataReader reader = null;
                try
                {
                    int indexId;
                    int indexCreateDate;
                    int indexDriverId;
                    int indexCustomerId;
                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        GetColumnIndexesRaw(
                            reader,
                            out indexId,
                            out indexCreateDate,
                            out indexDriverId,
                            out indexCustomerId);
                    }
                    catch (Exception exception)
                    {
                        var exception2 = m_exceptionPolicy.Apply(exception);
                        if (exception2 == exception)
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        throw exception2;
                    }
                    while (true)
                    {
                        CustomerDriverDtoActual current;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            current = ReadRaw(
                                reader, 
                                indexId, 
                                indexCreateDate, 
                                indexDriverId, 
                                indexCustomerId);
                        }
                        catch (Exception exception)
                        {
                            var exception2 = m_exceptionPolicy.Apply(exception);
                            if (exception2 == exception)
                            {
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }

                            throw exception2;
                        }

                        // As in GetEnumerator, the yield stays outside the guarded block, and the
                        // reader stays open until enumeration ends or is abandoned.
                        yield return current;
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
        /// Получить данные из репозитория как перечислитель одной страницы.
        /// Сортировка по IdDESC.
        /// </summary>
        /// <param name="session">Сессия работы с БД.</param>
        /// <param name="pageIndex">Номер страницы, начиная с 1.</param>
        /// <param name="pageSize">Количество записей на странице, от 1.</param>
        /// <param name="selectFilter">Настройки выбора данных.</param>
        /// <exception cref="ArgumentOutOfRangeException">pageIndex < 1.</exception>
        /// <exception cref="ArgumentOutOfRangeException">pageSize должен быть от 1 до 1000.</exception>
        public virtual IEnumerable<CustomerDriverDtoActual> GetEnumeratorPage(IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter selectFilter = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            // pageIndex counts from 1 and pageSize must be between 1 and 1000. As with the other
            // iterators, these checks fire only on the first MoveNext, not when the method is
            // called.
            if (pageIndex < 1) 
            {            
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            }
            if (pageSize < 1 || pageSize > 1000) 
            {            
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }

            NpgsqlCommand command = null;
            try
            {
                try
                {
                    var sessionOld = (IPostgreSqlMappersSession)session;
                    command = sessionOld.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"SELECT
Id,
CreateDate,
DriverId,
CustomerId
FROM customer_driver";
                    // The skip count is computed in long because pageIndex - 1L widens the
                    // product. For pageIndex = 3 and pageSize = 50 the skip is 2 × 50 = 100, so
                    // the page holds rows 101 to 150 in Id DESC order. Even pageIndex =
                    // int.MaxValue with pageSize = 1000 gives about 2.1 trillion without
                    // overflowing.
                    var __SkipCount_Parameter = new NpgsqlParameter<long>(@"@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = (pageIndex - 1L) * pageSize
                    };
                    command.Parameters.Add(__SkipCount_Parameter);
                    // The page size fits the Integer type because it never exceeds 1000.
                    var __PageSize_Parameter = new NpgsqlParameter<int>(@"@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer)
                    {
                        TypedValue = pageSize
                    };
                    command.Parameters.Add(__PageSize_Parameter);
                    // The LIMIT and OFFSET text refers to @__PageSize and @__SkipCount by name, so
                    // it must match the parameter names added above. Id DESC puts the highest Id
                    // on page 1, and because the ordering uses Id, each page boundary falls at a
                    // fixed Id.
                    ExpandCommand(command, null, @" Id DESC ", @" LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var exception2 = m_exceptionPolicy.Apply(exception);
                    if (exception2 == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    throw exception2;
                }

                NpgsqlDataReader reader = null;
                try
                {
                    int indexId;
                    int indexCreateDate;
                    int indexDriverId;
                    int indexCustomerId;
                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        // Ordinals are resolved once, right after execution, before the first row
                        // of the page is read.
                        GetColumnIndexes(
                            reader,
                            out indexId,
                            out indexCreateDate,
                            out indexDriverId,
                            out indexCustomerId);
                    }
                    catch (Exception exception)
                    {
                        var exception2 = m_exceptionPolicy.Apply(exception);
                        if (exception2 == exception)
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        throw exception2;
                    }
                    while (true)
                    {
                        CustomerDriverDtoActual current;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            current = Read(
                                reader, 
                                indexId, 
                                indexCreateDate, 
                                indexDriverId, 
                                indexCustomerId);
                        }
                        catch (Exception exception)
                        {
                            var exception2 = m_exceptionPolicy.Apply(exception);
                            if (exception2 == exception)
                            {
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }

                            throw exception2;
                        }

                        // Rows are yielded one at a time as they are read, so at most pageSize
                        // DTOs are produced per enumeration.
                        yield return current;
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
        /// Получить идентификаторы страницы.
        /// </summary>
        /// <param name="session">Сессия работы с БД.</param>
        /// <param name="pageIndex">Номер страницы, начиная с 1.</param>
        /// <param name="pageSize">Количество записей на странице, от 1.</param>
        /// <param name="selectFilter">Настройки выбора данных.</param>
        /// <exception cref="ArgumentOutOfRangeException">pageIndex < 1.</exception>
        /// <exception cref="ArgumentOutOfRangeException">pageSize должен быть от 1 до 1000.</exception>
        public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, 
            int pageIndex, 
            int pageSize, 
            IMapperSelectFilter selectFilter = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            if (pageIndex < 1) 
            {            
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            }
            if (pageSize < 1 || pageSize > 1000) 
            {            
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }

            NpgsqlCommand command = null;
            try
            {
                try
                {
                    var sessionOld = (IPostgreSqlMappersSession)session;
                    command = sessionOld.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    // Selects only Id, so rows map straight to long without the DTO helpers. The
                    // skip arithmetic, LIMIT text and Id DESC order match GetEnumeratorPage. For
                    // the same filter and unchanged data, page N of ids therefore lines up with
                    // page N of DTOs.
                    command.CommandText = @"SELECT Id FROM customer_driver";
                    var __SkipCount_Parameter = new NpgsqlParameter<long>(@"@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint)
                    {
                        TypedValue = (pageIndex - 1L) * pageSize
                    }; 
                    command.Parameters.Add(__SkipCount_Parameter);
                    var __PageSize_Parameter = new NpgsqlParameter<int>(@"@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer)
                    {
                        TypedValue = pageSize
                    }; 
                    command.Parameters.Add(__PageSize_Parameter);
                    ExpandCommand(command, null, @" Id DESC ", @" LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var exception2 = m_exceptionPolicy.Apply(exception);
                    if (exception2 == exception)
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    throw exception2;
                }

                NpgsqlDataReader reader = null;
                try
                {
                    int indexId;
                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        // Only one ordinal is needed, and it is resolved once before the first
                        // row.
                        indexId = reader.GetOrdinal(@"Id");
                    }
                    catch (Exception exception)
                    {
                        var exception2 = m_exceptionPolicy.Apply(exception);
                        if (exception2 == exception)
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        throw exception2;
                    }
                    while (true)
                    {
                        long current;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            // Each id is read inside the guarded block and yielded outside it, for
                            // the same yield-in-try reason as the DTO enumerators.
                            current = reader.GetInt64(indexId);
                        }
                        catch (Exception exception)
                        {
                            var exception2 = m_exceptionPolicy.Apply(exception);
                            if (exception2 == exception)
                            {
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }

                            throw exception2;
                        }

                        yield return current;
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
        /// Получить количество записей в репозитории.
        /// </summary>
        /// <param name="session">Сессия работы с БД.</param>
        /// <param name="selectFilter">Настройки выбора данных.</param>
        public virtual long GetCount(IMappersSession session,
            IMapperSelectFilter selectFilter = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // In PostgreSQL, COUNT(*) returns bigint, so the scalar unboxes to long. With
                    // no matching rows the result is 0, not null.
                    command.CommandText = @"SELECT COUNT(*) FROM customer_driver";
                    // This ExpandCommand call receives the filter through an as cast. A filter of
                    // another type therefore becomes null and the count covers the whole table,
                    // instead of throwing as the direct casts in the enumerators do.
                    ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);
                    command.Prepare();
                    return (long)command.ExecuteScalar();
                }
            }
            catch (Exception exception)
            {
                var exception2 = m_exceptionPolicy.Apply(exception);
                if (exception2 == exception)
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw exception2;
            } 
        }
        #endregion
    }
}
