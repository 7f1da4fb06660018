/*
 * Maps rows of the PostgreSQL table driver_ddd_file_data to DriverDddFileDataDtoActual objects and
 * back, using hand-written SQL run on commands taken from the mapper session. Reads come in
 * several forms: cached and Raw lookups by Id, existence checks, lazy enumerators, a paged
 * enumerator and a paged list of Ids. Each one builds a command, prepares it, executes it with
 * SequentialAccess and turns each row into a DTO through a GetColumnIndexes/Read pair. Writes
 * either insert a row at Constants.StartRevision or raise a row's revision under an optimistic
 * check, and a successful single-row read or write passes the DTO to AddActualState. Every failure
 * inside a try goes through m_exceptionPolicy, which may replace it with another exception.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using NpgsqlTypes;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Primitives.ComplexIdentity;
using SydeVia.Wattle3.Utils;
using SydeVia.Tachograph.Processing.Generated.Interface;
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Маппер данных состояния доменного объекта "Файл DDD водителя" в БД.
    /// </summary>
    [MapperImplementation("a7bb134e-4164-43e6-b784-d9fb3a0199f7")]
    public class MapperDriverDddFileData
        : BasePostgreSqlMapper<DriverDddFileDataDtoActual>,
          IMapperDriverDddFileData,
          IPartitionsMapper,
          IMapperInitializer
    {
        #region Constructors.
        /// <summary>
        /// Маппер данных состояния доменного объекта "Файл DDD водителя" в БД.
        /// </summary>
        public MapperDriverDddFileData(IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
            : base("Маппер данных состояния доменного объекта \'Файл DDD водителя\' в БД",
                WellknownMappers.DriverDddFileData,
                selectFilterFactory,
                exceptionPolicy,
                null,
                null)
        {
            // TableName is an expression-bodied property returning a constant, so it already has
            // its value here even though the base constructor has only just run. Both constructors
            // build the PartitionsManager with the same arguments, so partition handling is the
            // same whichever overload the container picks.
            Partitions = new PartitionsManager(exceptionPolicy, TableName, Level.Level2, false);
        }


        /// <summary>
        /// Маппер данных состояния доменного объекта "Файл DDD водителя" в БД.
        /// </summary>
        public MapperDriverDddFileData(IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
            IInfrastructureMonitorMapper infrastructureMonitor = default,
            IMemoryCache<DriverDddFileDataDtoActual, long> actualDtoMemoryCache = default)
            : base("Маппер данных состояния доменного объекта \'Файл DDD водителя\' в БД",
                WellknownMappers.DriverDddFileData,
                selectFilterFactory,
                exceptionPolicy,
                infrastructureMonitor,
                actualDtoMemoryCache)
        {
            // Unlike the first constructor, which always passes null for both, this overload
            // forwards an optional infrastructure monitor and an optional memory cache keyed by
            // the long Id to the base class.
            Partitions = new PartitionsManager(exceptionPolicy, TableName, Level.Level2, false);
        }
        #endregion

        #region IMapperDriverDddFileData
        /// <summary>
        /// Имя таблицы в БД, которую мапит данный маппер.
        /// </summary>
        public string TableName => "driver_ddd_file_data";

        /// <summary>
        /// Работа с партициями этого маппера.
        /// </summary>
        public IPartitionsManager Partitions { get; private set; }

        /// <summary>
        /// Инициализация маппера.
        /// </summary>
        public virtual void Initialize(
            IMappers mappers)
        {
            // The argument check sits outside the try block, so a null mappers argument raises a
            // plain ArgumentNullException that never reaches the exception policy. Every public
            // method here follows the same rule for its own arguments.
            if (mappers == null)
                throw new ArgumentNullException(nameof(mappers));

            try
            {
                #region [REF]
                #endregion
            }
            catch (Exception exception)
            {
                // The policy returns either the exception it was given or a replacement. When it
                // keeps the same instance, ExceptionDispatchInfo rethrows it with its original
                // stack trace intact. A replacement is thrown as a new exception from this point
                // instead.
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Прочитать максимальный идентификатор.
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual long? GetMaxId(
            IMappersSession session)
        {
            // The session is later cast to IPostgreSqlMappersSession. A session of any other type
            // therefore fails with InvalidCastException inside the try, and that exception goes
            // through the policy rather than surfacing directly.
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            try
            {
                using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // MAX over an empty table still returns exactly one row, holding NULL. The method
                // therefore reads a single row and checks it for NULL instead of checking whether
                // a row exists.
                command.CommandText = "SELECT MAX(Id) AS Id FROM driver_ddd_file_data";
                command.Prepare();
                #region [REF]
                #endregion
                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess
                                                         | System.Data.CommandBehavior.SingleResult);
                // The ordinal is looked up before Read. GetOrdinal works from the result schema,
                // so it does not need a current row.
                var indexId = reader.GetOrdinal("Id");
                if (reader.Read())
                {
                    // On an empty table the single row holds NULL, so this branch is skipped and
                    // the method returns null. For example, ids 3, 8 and 5 give 8, while no rows
                    // at all give null rather than 0.
                    if (!reader.IsDBNull(indexId))
                        return reader.GetInt64(indexId);
                }
                // Here default means null for the nullable long return type, not zero. A caller
                // can therefore tell an empty table apart from a table whose largest Id is 0.
                return default;
            }
            catch (Exception exception)
            {
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Прочитать объект по идентификатору (если есть).
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual bool Exists(
            IMappersSession session,
            long id)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            try
            {
                // The typed session is kept in a local because it is needed twice: once to create
                // the command and again for RemoveActualState when the row is missing.
                var typedSession = (IPostgreSqlMappersSession)session;

                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // LIMIT 1 with SELECT 1 makes the server stop at the first match and send no
                // column data. The answer is simply whether any row came back.
                command.CommandText = "SELECT 1 FROM driver_ddd_file_data WHERE (Id = @Id) LIMIT 1";
                var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameterId);
                command.Prepare();
                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess
                                                         | System.Data.CommandBehavior.SingleResult);

                // Read returns true only if the query produced a row. This single bool is both the
                // result of the method and the trigger for the clean-up below.
                var exists = reader.Read();
                if (!exists)
                {
                    // A missing row makes the mapper drop the Id through Remove and
                    // RemoveActualState before returning false. A negative existence check
                    // therefore also clears whatever this mapper holds for that Id, not just
                    // answers the question.
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }

                return exists;
            }
            catch (Exception exception)
            {
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Прочитать объект по идентификатору (если есть).
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual async ValueTask<bool> ExistsAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                // This method is the asynchronous twin of Exists. Every awaited call uses
                // ConfigureAwait(false), so the continuations do not return to a captured
                // synchronization context. The command and the reader are disposed asynchronously
                // through await using.
                await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = "SELECT 1 FROM driver_ddd_file_data WHERE (Id = @Id) LIMIT 1";
                var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameterId);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await using var reader = await command
                    .ExecuteReaderAsync(System.Data.CommandBehavior.SequentialAccess
                                        | System.Data.CommandBehavior.SingleResult,
                        cancellationToken).ConfigureAwait(false);

                // As in Exists, a false result here leads to Remove and RemoveActualState being
                // called for the Id before the method returns.
                var exists = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                if (!exists)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }

                return exists;
            }
            catch (Exception exception)
            {
                // The asynchronous path uses ApplyAsync with the same cancellation token. Keep and
                // replace follow the same rule as the synchronous path: the same instance is
                // rethrown with its stack trace, a different one is thrown as is.
                var exception1 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Прочитать объект по идентификатору (если есть), без использования кэша.
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual bool ExistsRaw(
            IMappersSession session,
            long id)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // This method runs the same query and the same clean-up on a missing row as
                // Exists. The returned bool is computed the same way.
                command.CommandText = "SELECT 1 FROM driver_ddd_file_data WHERE (Id = @Id) LIMIT 1";
                var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameterId);
                command.Prepare();
                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess
                                                         | System.Data.CommandBehavior.SingleResult);

                var exists = reader.Read();
                if (!exists)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }

                return exists;
            }
            catch (Exception exception)
            {
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Прочитать объект по идентификатору (если есть), без использования кэша.
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual async ValueTask<bool> ExistsRawAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = "SELECT 1 FROM driver_ddd_file_data WHERE (Id = @Id) LIMIT 1";
                var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameterId);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await using var reader = await command
                    .ExecuteReaderAsync(System.Data.CommandBehavior.SequentialAccess
                                        | System.Data.CommandBehavior.SingleResult,
                        cancellationToken).ConfigureAwait(false);

                var exists = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                if (!exists)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }

                return exists;
            }
            catch (Exception exception)
            {
                var exception1 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Определение индексов колонок в ридере.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexesRaw(
            NpgsqlDataReader reader,
            out int indexId,
            out int indexRevision,
            out int indexCreateDate,
            out int indexData,
            out int indexDriverId,
            out int indexFileName
        )
        {
            // Column ordinals are resolved by name. If the SELECT text loses or renames one of
            // these six columns, GetOrdinal throws, and the error goes through the exception
            // policy of the calling method.
            indexId = reader.GetOrdinal("Id");
            indexRevision = reader.GetOrdinal("Revision");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexData = reader.GetOrdinal("Data");
            indexDriverId = reader.GetOrdinal("DriverId");
            indexFileName = reader.GetOrdinal("FileName");
        }


        /// <summary>
        /// Определение индексов колонок в ридере.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexes(
            NpgsqlDataReader reader,
            out int indexId,
            out int indexRevision,
            out int indexCreateDate,
            out int indexData,
            out int indexDriverId,
            out int indexFileName
        )
        {
            // This method resolves the same six names as GetColumnIndexesRaw. Get, GetAsync,
            // GetEnumerator and GetEnumeratorPage use this version; the Raw readers use the other
            // one.
            indexId = reader.GetOrdinal("Id");
            indexRevision = reader.GetOrdinal("Revision");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexData = reader.GetOrdinal("Data");
            indexDriverId = reader.GetOrdinal("DriverId");
            indexFileName = reader.GetOrdinal("FileName");
        }

        /// <summary>
        /// Чтение данных из ридера.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DriverDddFileDataDtoActual ReadRaw(
            NpgsqlDataReader reader,
            int indexId,
            int indexRevision,
            int indexCreateDate,
            int indexData,
            int indexDriverId,
            int indexFileName)
        {
            // The readers run with CommandBehavior.SequentialAccess, under which Npgsql only
            // allows columns to be read in ascending order. The getters here follow the SELECT
            // order Id, Revision, CreateDate, Data, DriverId, FileName. Reordering either the SQL
            // or these reads makes reading an earlier column throw. A NULL in Data or FileName
            // would also fail, because of the byte[] cast and GetString.
            return new()
            {
                Id = reader.GetInt64(indexId),
                Revision = reader.GetInt64(indexRevision),
                CreateDate = reader.GetDateTime(indexCreateDate),
                Data = (byte[])reader.GetValue(indexData),
                DriverId = reader.GetInt64(indexDriverId),
                FileName = reader.GetString(indexFileName)
            };
        }

        /// <summary>
        /// Чтение данных из ридера.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static DriverDddFileDataDtoActual Read(
            NpgsqlDataReader reader,
            int indexId,
            int indexRevision,
            int indexCreateDate,
            int indexData,
            int indexDriverId,
            int indexFileName)
        {
            // This method builds the DTO exactly as ReadRaw does, so it carries the same
            // column-order and non-NULL requirements under SequentialAccess.
            return new()
            {
                Id = reader.GetInt64(indexId),
                Revision = reader.GetInt64(indexRevision),
                CreateDate = reader.GetDateTime(indexCreateDate),
                Data = (byte[])reader.GetValue(indexData),
                DriverId = reader.GetInt64(indexDriverId),
                FileName = reader.GetString(indexFileName)
            };
        }

        /// <summary>
        /// Прочитать объект по идентификатору (если есть).
        /// </summary>
        /// <exception cref="ArgumentNullException">hostMappersSession</exception>
        public virtual DriverDddFileDataDtoActual? Get(
            IHostMappersSession hostMappersSession,
            long id)
        {
            if (hostMappersSession == null)
                throw new ArgumentNullException(nameof(hostMappersSession));

            try
            {
                // A hit from TryGetFromCache returns before the database session is even
                // requested. Such a hit calls neither SeedRevision nor AddActualState.
                if (TryGetFromCache(id, out var objectFromCache))
                    return objectFromCache!;

                // Only on a cache miss is the mapper session taken from the host session. The
                // method therefore opens no database work when the object is already available.
                var typedSession = (IPostgreSqlMappersSession)hostMappersSession.GetMappersSession();

                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // The column list must keep the order that Read consumes under SequentialAccess.
                // The WHERE clause binds @Id as a bigint parameter, so the Id is never formatted
                // into the SQL text.
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
Data,
DriverId,
FileName
FROM driver_ddd_file_data WHERE
(Id = @Id)";
                var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameterId);
                command.Prepare();
                #region [REF]
                #endregion
                // SingleResult tells the provider to expect one result set. SequentialAccess
                // streams the Data bytea column instead of buffering the whole row.
                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess
                                                         | System.Data.CommandBehavior.SingleResult);
                // The row is read before the ordinals are resolved. With no row the method returns
                // without any lookups, and only the found path pays for them.
                if (reader.Read())
                {
                    GetColumnIndexes(reader,
                        out var indexId,
                        out var indexRevision,
                        out var indexCreateDate,
                        out var indexData,
                        out var indexDriverId,
                        out var indexFileName);

                    #region [REF]
                    #endregion
                    var actualDto = Read(reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexData,
                        indexDriverId,
                        indexFileName);

                    // The stored revision goes to SeedRevision before the DTO is passed to
                    // AddActualState together with the session. Each successful load therefore
                    // reports the revision that is current in the table.
                    SeedRevision(actualDto.Revision);
                    AddActualState(typedSession, actualDto);
                    return actualDto;
                }

                // Unlike GetRaw, a missing row here returns null without calling Remove or
                // RemoveActualState.
                return default;
            }
            catch (Exception exception)
            {
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Прочитать объект по идентификатору (если есть).
        /// </summary>
        /// <exception cref="ArgumentNullException">hostMappersSession</exception>
        public virtual async ValueTask<DriverDddFileDataDtoActual?> GetAsync(
            IHostMappersSession hostMappersSession,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (hostMappersSession == null)
                throw new ArgumentNullException(nameof(hostMappersSession));

            try
            {
                // The asynchronous version also checks the cache before awaiting the mapper
                // session. A hit completes without any awaits on the database.
                if (TryGetFromCache(id, out var objectFromCache))
                    return objectFromCache!;

                // The host session supplies the mapper session asynchronously here. The cast to
                // the PostgreSQL session follows the same rule as in the synchronous path.
                var typedSession = (IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(
                    cancellationToken).ConfigureAwait(false);

                await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
Data,
DriverId,
FileName
FROM driver_ddd_file_data WHERE
(Id = @Id)";
                var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameterId);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await using var reader = await command
                    .ExecuteReaderAsync(System.Data.CommandBehavior.SequentialAccess
                                        | System.Data.CommandBehavior.SingleResult,
                        cancellationToken).ConfigureAwait(false);
                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexes(reader,
                        out var indexId,
                        out var indexRevision,
                        out var indexCreateDate,
                        out var indexData,
                        out var indexDriverId,
                        out var indexFileName);

                    var actualDto = Read(reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexData,
                        indexDriverId,
                        indexFileName);

                    SeedRevision(actualDto.Revision);
                    AddActualState(typedSession, actualDto);
                    return actualDto;
                }

                return default;
            }
            catch (Exception exception)
            {
                // Failures from the cast, preparing, executing or reading all end up here and go
                // through ApplyAsync.
                var exception1 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Прочитать объект по идентификатору (если есть).
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual DriverDddFileDataDtoActual? GetRaw(
            IMappersSession session,
            long id)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            try
            {
                // GetRaw takes an IMappersSession directly and skips the cache lookup, so it
                // always queries the table.
                var typedSession = (IPostgreSqlMappersSession)session;

                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
Data,
DriverId,
FileName
FROM driver_ddd_file_data WHERE (Id = @Id)";
                var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameterId);
                command.Prepare();
                #region [REF]
                #endregion
                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess
                                                         | System.Data.CommandBehavior.SingleResult);
                // The Raw pair of helpers is used here. It resolves the same columns in the same
                // order as the non-Raw pair.
                if (reader.Read())
                {
                    GetColumnIndexesRaw(reader,
                        out var indexId,
                        out var indexRevision,
                        out var indexCreateDate,
                        out var indexData,
                        out var indexDriverId,
                        out var indexFileName);

                    #region [REF]
                    #endregion
                    var actualDto = ReadRaw(reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexData,
                        indexDriverId,
                        indexFileName);

                    SeedRevision(actualDto.Revision);
                    AddActualState(typedSession, actualDto);
                    return actualDto;
                }

                // When no row exists, the Id is dropped through Remove and RemoveActualState
                // before null is returned. This matches what Exists does on a miss.
                Remove(id);
                RemoveActualState(typedSession, id);

                return default;
            }
            catch (Exception exception)
            {
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Прочитать объект по идентификатору (если есть).
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual async ValueTask<DriverDddFileDataDtoActual?> GetRawAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
Data,
DriverId,
FileName
FROM driver_ddd_file_data WHERE (Id = @Id)";
                var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameterId);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await using var reader = await command
                    .ExecuteReaderAsync(System.Data.CommandBehavior.SequentialAccess
                                        | System.Data.CommandBehavior.SingleResult,
                        cancellationToken).ConfigureAwait(false);
                // This method is the asynchronous form of GetRaw. A found row is seeded and added
                // to the actual state; a missing one is removed, as in the synchronous version.
                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexesRaw(reader,
                        out var indexId,
                        out var indexRevision,
                        out var indexCreateDate,
                        out var indexData,
                        out var indexDriverId,
                        out var indexFileName);

                    var actualDto = ReadRaw(reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexData,
                        indexDriverId,
                        indexFileName);

                    SeedRevision(actualDto.Revision);
                    AddActualState(typedSession, actualDto);
                    return actualDto;
                }

                // A miss runs the same removal pair as GetRaw before default, which is null, is
                // returned.
                Remove(id);
                RemoveActualState(typedSession, id);

                return default;
            }
            catch (Exception exception)
            {
                var exception1 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Обновить объект.
        /// </summary>
        /// <exception cref="ArgumentNullException">session; data</exception>
        public virtual DriverDddFileDataDtoActual Update(
            IMappersSession session,
            DriverDddFileDataDtoChanged data)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            if (data == null)
                throw new ArgumentNullException(nameof(data));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                // The returned DTO takes every field from data but receives a fresh revision from
                // NewRevision. That value is what the UPDATE below writes and compares against the
                // stored row.
                var dto = new DriverDddFileDataDtoActual
                {
                    Id = data.Id,
                    Revision = NewRevision(),
                    CreateDate = data.CreateDate,
                    Data = data.Data,
                    DriverId = data.DriverId,
                    FileName = data.FileName
                };

                using (var command = typedSession.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // Only the Revision column is written. The condition Revision < @New_Revision
                    // acts as an optimistic check. For example, a stored revision of 5 with a new
                    // revision of 7 updates one row, while a stored revision of 9, or no row with
                    // that Id, updates none.
                    command.CommandText = @"UPDATE driver_ddd_file_data SET
Revision = @New_Revision
WHERE
(Id = @Id) AND (Revision < @New_Revision)";
                    var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint)
                    { TypedValue = dto.Revision };
                    command.Parameters.Add(parameterNewRevision);
                    var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameterId);

                    command.Prepare();
                    // Any affected-row count other than 1 raises InvalidOperationException naming
                    // the Id and MapperId. That exception then goes through the exception policy
                    // like any other failure.
                    if (command.ExecuteNonQuery() != 1)
                        throw new InvalidOperationException(
                            $"Конкуренция при обновлении записи с идентификатором \'{dto.Id}\' маппером \'{MapperId}\'.");
                }

                // AddActualState is reached only after the conditional UPDATE changed exactly one
                // row. A failed revision check therefore leaves the actual state untouched.
                AddActualState(typedSession, dto);
                return dto;
            }
            catch (Exception exception)
            {
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Обновить объект.
        /// </summary>
        /// <exception cref="ArgumentNullException">session; data</exception>
        public virtual async ValueTask<DriverDddFileDataDtoActual> UpdateAsync(
            IMappersSession session,
            DriverDddFileDataDtoChanged data,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            if (data == null)
                throw new ArgumentNullException(nameof(data));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                // This is the asynchronous form of Update. It uses the same NewRevision value and
                // the same Revision < @New_Revision check.
                var result = new DriverDddFileDataDtoActual
                {
                    Id = data.Id,
                    Revision = NewRevision(),
                    CreateDate = data.CreateDate,
                    Data = data.Data,
                    DriverId = data.DriverId,
                    FileName = data.FileName
                };

                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"UPDATE driver_ddd_file_data SET
Revision = @New_Revision
WHERE
(Id = @Id) AND (Revision < @New_Revision)";
                    var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint)
                    { TypedValue = result.Revision };
                    command.Parameters.Add(parameterNewRevision);
                    var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameterId);

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    // As in Update, a count other than 1 is treated as a concurrent change and
                    // thrown as InvalidOperationException before AddActualState can run.
                    if (await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false) != 1)
                        throw new InvalidOperationException(
                            $"Конкуренция при обновлении записи с идентификатором \'{result.Id}\' маппером \'{MapperId}\'.");
                }

                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var exception1 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Вставить объекты в базу без возврата вставленных значений (аргументы) в максимальной скорости.
        /// </summary>
        /// <exception cref="ArgumentNullException">session; data</exception>
        public virtual void BulkInsert(
            IMappersSession session,
            IEnumerable<DriverDddFileDataDtoNew> data)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            if (data == null)
                throw new ArgumentNullException(nameof(data));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                // Each call creates its own BulkInsertDataReaderDriverDddFileData, so no state is
                // carried between bulk inserts. This method returns nothing and does not call
                // AddActualState for the inserted rows.
                new BulkInsertDataReaderDriverDddFileData().Insert(typedSession, data);
            }
            catch (Exception exception)
            {
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Вставить объекты в базу без возврата вставленных значений (аргументы) в максимальной скорости.
        /// </summary>
        /// <exception cref="ArgumentNullException">session; data</exception>
        public virtual async ValueTask BulkInsertAsync(
            IMappersSession session,
            IEnumerable<DriverDddFileDataDtoNew> data,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            if (data == null)
                throw new ArgumentNullException(nameof(data));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                // The asynchronous bulk insert also uses a fresh helper per call and passes the
                // cancellation token through to it.
                await new BulkInsertDataReaderDriverDddFileData().InsertAsync(typedSession, data, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                var exception1 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Вставить объект (идентификатор назначается кодом).
        /// </summary>
        /// <exception cref="ArgumentNullException">session; data</exception>
        public virtual DriverDddFileDataDtoActual New(
            IMappersSession session,
            DriverDddFileDataDtoNew data)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            if (data == null)
                throw new ArgumentNullException(nameof(data));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                // A new row always starts at Constants.StartRevision. The Id comes from the caller
                // rather than the database, so the caller must supply a unique one.
                var dto = new DriverDddFileDataDtoActual
                {
                    Id = data.Id,
                    Revision = Constants.StartRevision,
                    CreateDate = data.CreateDate,
                    Data = data.Data,
                    DriverId = data.DriverId,
                    FileName = data.FileName
                };

                using (var command = typedSession.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // The placeholders are matched by name, not by position. That is why the
                    // parameters below can be added in a different order from the VALUES list.
                    command.CommandText = @"INSERT INTO driver_ddd_file_data
(
Id,
Revision,
CreateDate,
Data,
DriverId,
FileName
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@Data,
@DriverId,
@FileName
)";
                    var parameterCreateDate =
                        new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp)
                        { TypedValue = dto.CreateDate };
                    command.Parameters.Add(parameterCreateDate);

                    // Data and FileName are added through the untyped Parameters.Add overload with
                    // explicit Bytea and Text types. The other values use generic
                    // NpgsqlParameter<T>, which avoids boxing.
                    command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = dto.Data;
                    var parameterDriverId = new NpgsqlParameter<long>("@DriverId", NpgsqlDbType.Bigint)
                    { TypedValue = dto.DriverId };
                    command.Parameters.Add(parameterDriverId);

                    command.Parameters.Add("@FileName", NpgsqlDbType.Text).Value = dto.FileName;

                    // @Id takes data.Id and @New_Revision takes Constants.StartRevision directly.
                    // Both therefore match the values already placed in dto.
                    var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameterId);
                    var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint)
                    { TypedValue = Constants.StartRevision };
                    command.Parameters.Add(parameterNewRevision);

                    command.Prepare();
                    // The affected-row count is not checked here. A failing insert surfaces only
                    // as a database exception, which then goes through the policy.
                    command.ExecuteNonQuery();
                }

                AddActualState(typedSession, dto);
                return dto;
            }
            catch (Exception exception)
            {
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Вставить объект (идентификатор назначается кодом).
        /// </summary>
        /// <exception cref="ArgumentNullException">session; data</exception>
        public virtual async ValueTask<DriverDddFileDataDtoActual> NewAsync(
            IMappersSession session,
            DriverDddFileDataDtoNew data,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            if (data == null)
                throw new ArgumentNullException(nameof(data));

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                var result = new DriverDddFileDataDtoActual
                {
                    Id = data.Id,
                    Revision = Constants.StartRevision,
                    CreateDate = data.CreateDate,
                    Data = data.Data,
                    DriverId = data.DriverId,
                    FileName = data.FileName
                };

                // This is the asynchronous form of New. The command is disposed through await
                // using once the INSERT has run.
                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"INSERT INTO driver_ddd_file_data
(
Id,
Revision,
CreateDate,
Data,
DriverId,
FileName
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@Data,
@DriverId,
@FileName
)";
                    var parameterCreateDate =
                        new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp)
                        { TypedValue = result.CreateDate };
                    command.Parameters.Add(parameterCreateDate);

                    command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
                    var parameterDriverId = new NpgsqlParameter<long>("@DriverId", NpgsqlDbType.Bigint)
                    { TypedValue = result.DriverId };
                    command.Parameters.Add(parameterDriverId);

                    command.Parameters.Add("@FileName", NpgsqlDbType.Text).Value = result.FileName;

                    var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameterId);
                    var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint)
                    { TypedValue = Constants.StartRevision };
                    command.Parameters.Add(parameterNewRevision);

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }

                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var exception1 = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }

        /// <summary>
        /// Выбор объектов.
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual IEnumerable<DriverDddFileDataDtoActual> GetEnumerator(
            IMappersSession session,
            IMapperSelectFilter? selectFilter = default)
        {
            // This is an iterator method. This check and everything below run only when
            // enumeration starts, so a null session throws on the first MoveNext rather than at
            // the call.
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // The command is declared outside the try so that the outer finally can dispose it.
            // That happens whether enumeration ends normally, fails, or is stopped early by
            // disposing the enumerator.
            NpgsqlCommand? command = default;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;

                    command = typedSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
Data,
DriverId,
FileName
FROM driver_ddd_file_data";
                    // No ordering or limit is passed, so unless the filter adds one the row order
                    // is not fixed. The filter is cast directly, so a filter that is not an
                    // IPostgreSqlMapperSelectFilter throws InvalidCastException, which goes
                    // through the policy.
                    ExpandCommand(command,
                        orderBy: null,
                        limit: null,
                        selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    var exception1 = m_exceptionPolicy.Apply(exception);
                    if (exception1 == exception)
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                    throw exception1;
                }

                // The reader stays null until ExecuteReader succeeds. The inner finally always
                // runs SilentDispose on it, even when preparing or executing failed.
                NpgsqlDataReader? reader = default;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexData;
                    int indexDriverId;
                    int indexFileName;

                    try
                    {
                        // Prepare, execute and the ordinal lookup share one try/catch. A failure
                        // in any of them goes through the policy before the first element is
                        // produced.
                        command.Prepare();
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess
                                                       | System.Data.CommandBehavior.SingleResult);
                        GetColumnIndexes(reader,
                            out indexId,
                            out indexRevision,
                            out indexCreateDate,
                            out indexData,
                            out indexDriverId,
                            out indexFileName);
                    }
                    catch (Exception exception)
                    {
                        var exception1 = m_exceptionPolicy.Apply(exception);
                        if (exception1 == exception)
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                        throw exception1;
                    }

                    // Each Read and DTO build gets its own try/catch, and yield return sits
                    // outside it. C# does not allow yield return inside a try block that has a
                    // catch clause.
                    while (true)
                    {
                        DriverDddFileDataDtoActual actualDto;

                        try
                        {
                            if (!reader.Read())
                                break;

                            actualDto = Read(reader,
                                indexId,
                                indexRevision,
                                indexCreateDate,
                                indexData,
                                indexDriverId,
                                indexFileName);

                            // Each row's revision is passed to SeedRevision. Unlike
                            // GetEnumeratorPage, this enumerator does not call AddActualState for
                            // the rows it yields.
                            SeedRevision(actualDto.Revision);
                        }
                        catch (Exception exception)
                        {
                            var exception1 = m_exceptionPolicy.Apply(exception);
                            if (exception1 == exception)
                                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                            throw exception1;
                        }

                        // Rows are produced lazily while the reader stays open. The command and
                        // the reader remain undisposed until the caller finishes or disposes the
                        // enumeration.
                        yield return actualDto;
                    }
                }
                finally
                {
                    // Disposing the reader here, before the command in the outer finally, releases
                    // the objects in reverse order of creation.
                    reader.SilentDispose();
                }
            }
            finally
            {
                // The command is disposed last, after the reader, whichever way enumeration ended.
                command.SilentDispose();
            }
        }

        /// <summary>
        /// Выбор объектов.
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual IEnumerable<DriverDddFileDataDtoActual> GetEnumeratorRaw(
            IMappersSession session,
            IMapperSelectFilter? selectFilter = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            NpgsqlCommand? command = default;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;

                    command = typedSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
Data,
DriverId,
FileName
FROM driver_ddd_file_data";
                    // GetEnumeratorRaw builds the same SQL and passes the filter the same way as
                    // GetEnumerator. The only difference is that it uses the Raw ordinal and read
                    // helpers.
                    ExpandCommand(command,
                        orderBy: null,
                        limit: null,
                        selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    var exception1 = m_exceptionPolicy.Apply(exception);
                    if (exception1 == exception)
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                    throw exception1;
                }

                NpgsqlDataReader? reader = default;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexData;
                    int indexDriverId;
                    int indexFileName;

                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess
                                                       | System.Data.CommandBehavior.SingleResult);
                        GetColumnIndexesRaw(reader,
                            out indexId,
                            out indexRevision,
                            out indexCreateDate,
                            out indexData,
                            out indexDriverId,
                            out indexFileName);
                    }
                    catch (Exception exception)
                    {
                        var exception1 = m_exceptionPolicy.Apply(exception);
                        if (exception1 == exception)
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                        throw exception1;
                    }

                    while (true)
                    {
                        DriverDddFileDataDtoActual actualDto;

                        try
                        {
                            if (!reader.Read())
                                break;

                            actualDto = ReadRaw(reader,
                                indexId,
                                indexRevision,
                                indexCreateDate,
                                indexData,
                                indexDriverId,
                                indexFileName);

                            SeedRevision(actualDto.Revision);
                        }
                        catch (Exception exception)
                        {
                            var exception1 = m_exceptionPolicy.Apply(exception);
                            if (exception1 == exception)
                                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                            throw exception1;
                        }

                        yield return actualDto;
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
        /// Выбор объектов с пагинацией.
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        /// <exception cref="ArgumentOutOfRangeException">pageIndex; pageSize</exception>
        public virtual IEnumerable<DriverDddFileDataDtoActual> GetEnumeratorPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter? selectFilter = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            // Pages are numbered from 1, so pageIndex 0 or below is rejected. Because this is an
            // iterator, the check only fires when enumeration starts.
            if (pageIndex < 1)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));

            // The page size is limited to the range 1 to 1000 inclusive. For example, 1000 is
            // accepted and 1001 throws ArgumentOutOfRangeException.
            if (pageSize < 1 || pageSize > 1000)
                throw new ArgumentOutOfRangeException(nameof(pageSize));

            NpgsqlCommand? command = default;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;

                    command = typedSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    // The interpolated string holds only the verbatim literal, so the resulting
                    // text is the same SELECT used by GetEnumerator.
                    command.CommandText = $"{@"SELECT
Id,
Revision,
CreateDate,
Data,
DriverId,
FileName
FROM driver_ddd_file_data"}";
                    // The 1L makes the multiplication run in long, so large page numbers cannot
                    // overflow int. For example, pageIndex 3 with pageSize 50 skips 100 rows and
                    // returns rows 101 to 150.
                    var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint)
                    { TypedValue = (pageIndex - 1L) * pageSize };
                    command.Parameters.Add(parameterSkipCount);
                    var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer)
                    { TypedValue = pageSize };
                    command.Parameters.Add(parameterPageSize);
                    // The limit text refers to @__PageSize and @__SkipCount, which are added to
                    // the command just above, so the names must stay in step. Ordering by Id DESC
                    // gives the pages a fixed order, with the highest Ids on page 1.
                    ExpandCommand(command,
                        orderBy: " Id DESC ",
                        limit: " LIMIT @__PageSize OFFSET @__SkipCount ",
                        selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    var exception1 = m_exceptionPolicy.Apply(exception);
                    if (exception1 == exception)
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                    throw exception1;
                }

                NpgsqlDataReader? reader = default;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexData;
                    int indexDriverId;
                    int indexFileName;
                    IPostgreSqlMappersSession typedSession;

                    try
                    {
                        command.Prepare();
                        // The session is cast again here because the variable from the first try
                        // block is out of scope. AddActualState inside the loop needs it for every
                        // yielded row.
                        typedSession = (IPostgreSqlMappersSession)session;
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess
                                                       | System.Data.CommandBehavior.SingleResult);
                        GetColumnIndexes(reader,
                            out indexId,
                            out indexRevision,
                            out indexCreateDate,
                            out indexData,
                            out indexDriverId,
                            out indexFileName);
                    }
                    catch (Exception exception)
                    {
                        var exception1 = m_exceptionPolicy.Apply(exception);
                        if (exception1 == exception)
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                        throw exception1;
                    }

                    while (true)
                    {
                        DriverDddFileDataDtoActual actualDto;

                        try
                        {
                            if (!reader.Read())
                                break;

                            actualDto = Read(reader,
                                indexId,
                                indexRevision,
                                indexCreateDate,
                                indexData,
                                indexDriverId,
                                indexFileName);

                            SeedRevision(actualDto.Revision);
                        }
                        catch (Exception exception)
                        {
                            var exception1 = m_exceptionPolicy.Apply(exception);
                            if (exception1 == exception)
                                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                            throw exception1;
                        }

                        // Each row of a page is passed to AddActualState before it is yielded. A
                        // caller therefore only registers the rows it actually enumerates;
                        // stopping early leaves the rest out.
                        AddActualState(typedSession, actualDto);
                        yield return actualDto;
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
        /// Выбор идентификаторов с пагинацией.
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        /// <exception cref="ArgumentOutOfRangeException">pageIndex; pageSize</exception>
        public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter? selectFilter = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            if (pageIndex < 1)
                throw new ArgumentOutOfRangeException(nameof(pageIndex));

            if (pageSize < 1 || pageSize > 1000)
                throw new ArgumentOutOfRangeException(nameof(pageSize));

            NpgsqlCommand? command = default;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;

                    command = typedSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    // Only the Id column is selected, so this paged query transfers no row data.
                    // It uses the same page arithmetic, the same 1 to 1000 size limit and the same
                    // Id DESC order as GetEnumeratorPage.
                    command.CommandText = @"SELECT Id FROM driver_ddd_file_data";
                    var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint)
                    { TypedValue = (pageIndex - 1L) * pageSize };
                    command.Parameters.Add(parameterSkipCount);
                    var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer)
                    { TypedValue = pageSize };
                    command.Parameters.Add(parameterPageSize);
                    ExpandCommand(command,
                        orderBy: " Id DESC ",
                        limit: " LIMIT @__PageSize OFFSET @__SkipCount ",
                        selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    var exception1 = m_exceptionPolicy.Apply(exception);
                    if (exception1 == exception)
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                    throw exception1;
                }

                NpgsqlDataReader? reader = default;
                try
                {
                    int indexId;

                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SequentialAccess
                                                       | System.Data.CommandBehavior.SingleResult);
                        // The single ordinal is resolved once after execution and reused for every
                        // row.
                        indexId = reader.GetOrdinal("Id");
                    }
                    catch (Exception exception)
                    {
                        var exception1 = m_exceptionPolicy.Apply(exception);
                        if (exception1 == exception)
                            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                        throw exception1;
                    }

                    while (true)
                    {
                        long actualDto;

                        try
                        {
                            if (!reader.Read())
                                break;

                            // Each row yields a bare long. No DTO is built, and neither
                            // SeedRevision nor AddActualState is called for these Ids.
                            actualDto = reader.GetInt64(indexId);
                        }
                        catch (Exception exception)
                        {
                            var exception1 = m_exceptionPolicy.Apply(exception);
                            if (exception1 == exception)
                                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                            throw exception1;
                        }

                        yield return actualDto;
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
        /// Определить кол-во объектов.
        /// </summary>
        /// <exception cref="ArgumentNullException">session</exception>
        public virtual long GetCount(
            IMappersSession session,
            IMapperSelectFilter? selectFilter = default)
        {
            if (session == null)
                throw new ArgumentNullException(nameof(session));

            try
            {
                using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // COUNT(*) always returns exactly one row, even for an empty table or a filter
                // that matches nothing.
                command.CommandText = "SELECT COUNT(*) FROM driver_ddd_file_data";
                // Here the filter is converted with as instead of a direct cast. A filter of
                // another type therefore becomes null rather than throwing, unlike in the
                // enumerators.
                ExpandCommand(command,
                    selectFilter as IPostgreSqlMapperSelectFilter,
                    null);

                command.Prepare();
                #region [REF]
                #endregion
                // PostgreSQL returns COUNT(*) as bigint, which Npgsql boxes as Int64, so the
                // unboxing cast to long matches. The null-forgiving operator is used because COUNT
                // always yields a value.
                return (long)command.ExecuteScalar()!;
            }
            catch (Exception exception)
            {
                var exception1 = m_exceptionPolicy.Apply(exception);
                if (exception1 == exception)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exception).Throw();

                throw exception1;
            }
        }
        #endregion
    }
}
