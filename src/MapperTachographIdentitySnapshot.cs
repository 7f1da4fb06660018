using System;
using System.Collections.Generic;
using System.Data;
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

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Маппер.
    /// </summary>
    [MapperImplementation("609a1f18-2fb9-4cde-a524-4a8f54200e37")]
    public class MapperTachographIdentitySnapshot : BasePostgreSqlMapper<TachographIdentitySnapshotDtoActual>,
        IMapperTachographIdentitySnapshot
    {
        /// <summary>
        /// .ctor.
        /// </summary>
        public MapperTachographIdentitySnapshot(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
        : base(
            "Маппер данных состояния доменного объекта 'Снимок - идентификационные данные тахографа' в БД",
            WellknownMappers.TachographIdentitySnapshot,
            selectFilterFactory,
            exceptionPolicy,
            null,
            null)
        {
        }

        /// <summary>
        /// .ctor.
        /// </summary>
        public MapperTachographIdentitySnapshot(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
            IInfrastructureMonitorMapper infrastructureMonitor = null,
            IMemoryCache<TachographIdentitySnapshotDtoActual, long> actualDtoMemoryCache = null)
        : base(
            "Маппер данных состояния доменного объекта 'Снимок - идентификационные данные тахографа' в БД",
            WellknownMappers.TachographIdentitySnapshot,
            selectFilterFactory,
            exceptionPolicy,
            infrastructureMonitor,
            actualDtoMemoryCache)
        {
        }

        /// <summary>
        /// Имя таблицы.
        /// </summary>
        public string TableName => @"th_identity_snapshot";

        #region Методы

        /// <summary>
        /// Initialize.
        /// </summary>
        public virtual void Initialize(IMappers mappers)
        {
            // A null argument throws ArgumentNullException before the try block, so this argument
            // error is never handed to m_exceptionPolicy; every other method here checks its
            // arguments the same way, outside the guarded region.
            if (mappers is null) throw new ArgumentNullException("mappers");

            try
            {
            }
            catch (Exception exception)
            {
                // The policy returns either the very exception it was given or a different one,
                // and the reference comparison on the next line tells these two outcomes apart.
                var newException = m_exceptionPolicy.Apply(exception);
                // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, which a
                // plain throw of the caught variable would reset; the same three-step handling
                // closes the other methods and each guarded block of the enumerators.
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                // Reached only when the policy substituted an exception, so the caller sees the
                // replacement and not the original.
                throw newException;
            }
        }

        /// <summary>
        /// Возвратить максимальный идентификатор.
        /// </summary>
        public virtual long? GetMaxId(IMappersSession session)
        {
            // Returns the largest Id stored in th_identity_snapshot, or null when the table holds
            // no rows; it never touches TryGetFromCache or any other mapper state.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                // A session of another implementation makes this cast throw InvalidCastException;
                // because the cast sits inside the try, that exception also goes through the
                // policy.
                var typedSession = (IPostgreSqlMappersSession)session;
                // The using declaration disposes the command when the method returns, on both the
                // normal and the exceptional path, after the reader declared below has been
                // disposed.
                using var command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                // MAX over an empty table still produces exactly one row whose Id is NULL, so an
                // empty table is recognised by the IsDBNull test below rather than by Read
                // returning false.
                command.CommandText = @"SELECT MAX(Id) AS Id FROM th_identity_snapshot";

                // The statement is prepared on the server before it runs; every command in this
                // class follows the same create, configure, prepare, execute order.
                command.Prepare();
                // SingleResult declares that one result set is expected, and SequentialAccess
                // means the columns of a row may only be read in ascending ordinal order without
                // going back, an order that every read in this class keeps.
                using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                // The ordinal is looked up by the alias given in the SQL, so renaming the alias
                // there requires changing this string too.
                int __columnOrdinal_Id = reader.GetOrdinal("Id");
                if (reader.Read())
                {
                    // With rows whose Ids are 5 and 12 the single result row holds 12 and GetInt64
                    // returns it; with an empty table the value is NULL and execution falls
                    // through to the null return.
                    if (!reader.IsDBNull(__columnOrdinal_Id))
                    {
                        return reader.GetInt64(__columnOrdinal_Id);
                    }
                }

                return null;
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Проверить существование по идентификатору.
        /// </summary>
        public virtual bool Exists(IMappersSession session, long id)
        {
            // Reports whether a row with this id is stored; a false answer also calls Remove and
            // RemoveActualState for that id, while a true answer leaves mapper state as it is.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                using var command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                // Selecting the constant 1 with LIMIT 1 lets the server stop at the first match
                // and send no real columns, so only the presence of a row carries the answer.
                command.CommandText = @"SELECT 1 FROM th_identity_snapshot WHERE (Id = @Id) LIMIT 1";

                // The id is sent as a typed bigint parameter instead of being written into the SQL
                // text, so the prepared statement text stays the same for every id.
                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);

                command.Prepare();
                using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                // Read returns true exactly when the query produced a row, and that value is both
                // the branch condition and the method's result.
                var result = reader.Read();
                if (!result)
                {
                    // Remove takes only the id, while RemoveActualState also needs the session;
                    // both run only when no row was found.
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return result;
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Проверить существование по идентификатору.
        /// </summary>
        public virtual async ValueTask<bool> ExistsAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            // Asynchronous counterpart of Exists with the same query and the same miss handling;
            // every awaited call uses ConfigureAwait(false), so continuations do not resume on a
            // captured synchronization context.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                // The command is created first and then bound to an await using declaration, so
                // DisposeAsync runs when the method leaves, including when an exception is thrown.
                await using var commandDisposable = command.ConfigureAwait(false);
                command.CommandType = CommandType.Text;
                command.CommandText = @"SELECT 1 FROM th_identity_snapshot WHERE (Id = @Id) LIMIT 1";

                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);

                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
                    .ConfigureAwait(false);
                // await using declarations are disposed in reverse order, so the reader is
                // released before the command it belongs to.
                await using var readerDisposable = reader.ConfigureAwait(false);
                var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                if (!result)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return result;
            }
            catch (Exception exception)
            {
                // The asynchronous policy variant is awaited and receives the same cancellation
                // token; the rethrow logic that follows matches the synchronous methods.
                var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Проверить существование по идентификатору.
        /// </summary>
        public virtual bool ExistsRaw(IMappersSession session, long id)
        {
            // Same SQL, parameter, result and miss handling as Exists, including the calls to
            // Remove and RemoveActualState when no row comes back.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                using var command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = @"SELECT 1 FROM th_identity_snapshot WHERE (Id = @Id) LIMIT 1";

                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);

                command.Prepare();
                using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                var result = reader.Read();
                if (!result)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return result;
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Проверить существование по идентификатору.
        /// </summary>
        public virtual async ValueTask<bool> ExistsRawAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            // Same SQL, cancellation handling and miss handling as ExistsAsync.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                await using var commandDisposable = command.ConfigureAwait(false);
                command.CommandType = CommandType.Text;
                command.CommandText = @"SELECT 1 FROM th_identity_snapshot WHERE (Id = @Id) LIMIT 1";

                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);

                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
                    .ConfigureAwait(false);
                await using var readerDisposable = reader.ConfigureAwait(false);
                var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                if (!result)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return result;
            }
            catch (Exception exception)
            {
                var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Проверить существование по идентификатору и ревизии.
        /// </summary>
        public virtual bool ExistsRevision(IMappersSession session, long id, long revision)
        {
            // Reports whether the row with this id currently holds exactly this revision, and
            // reconciles the entry returned by TryGetFromCache with that answer in both
            // directions.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                using var command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                // Both conditions must hold for a row to come back, so a stored row with another
                // revision counts as a miss here.
                command.CommandText = @"SELECT 1 FROM th_identity_snapshot WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);
                var parameter_Revision = new NpgsqlParameter<long>(@"@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
                command.Parameters.Add(parameter_Revision);

                command.Prepare();
                using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                var result = reader.Read();
                // A match proves the table holds revision; an entry from TryGetFromCache with any
                // other revision disagrees with the table and is removed. Example: the table holds
                // 7, the caller asks for 7, the entry holds 5, so Remove and RemoveActualState
                // run.
                if (result)
                {
                    if (TryGetFromCache(id, out var cached) && cached.Revision != revision)
                    {
                        Remove(id);
                        RemoveActualState(typedSession, id);
                    }
                }
                else
                {
                    // A miss means the row is gone or now has another revision, so an entry
                    // holding exactly the asked revision cannot be current and is removed.
                    // Example: entry 7, caller asks 7, table now holds 8; the query misses, 7
                    // equals 7, and the entry goes. An entry with a different revision is kept,
                    // since this query cannot tell whether it matches.
                    if (TryGetFromCache(id, out var cached) && cached.Revision == revision)
                    {
                        Remove(id);
                        RemoveActualState(typedSession, id);
                    }
                }

                return result;
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Проверить существование по идентификатору и ревизии.
        /// </summary>
        public virtual async ValueTask<bool> ExistsRevisionAsync(
            IMappersSession session,
            long id,
            long revision,
            CancellationToken cancellationToken = default)
        {
            // Asynchronous counterpart of ExistsRevision with the same query and the same two-way
            // reconciliation of the entry from TryGetFromCache.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                await using var commandDisposable = command.ConfigureAwait(false);
                command.CommandType = CommandType.Text;
                command.CommandText = @"SELECT 1 FROM th_identity_snapshot WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);
                var parameter_Revision = new NpgsqlParameter<long>(@"@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
                command.Parameters.Add(parameter_Revision);

                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
                    .ConfigureAwait(false);
                await using var readerDisposable = reader.ConfigureAwait(false);

                var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                if (result)
                {
                    // Same rule as the synchronous method: found with a different cached revision
                    // means the entry is removed.
                    if (TryGetFromCache(id, out var cached) && cached.Revision != revision)
                    {
                        Remove(id);
                        RemoveActualState(typedSession, id);
                    }
                }
                else
                {
                    // Same rule as the synchronous method: not found while the entry holds the
                    // asked revision means the entry is removed.
                    if (TryGetFromCache(id, out var cached) && cached.Revision == revision)
                    {
                        Remove(id);
                        RemoveActualState(typedSession, id);
                    }
                }

                return result;
            }
            catch (Exception exception)
            {
                var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        #endregion

        #region Чтение объектов

        /// <summary>
        /// Получить индексы колонок в результирующем наборе объекта.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexesRaw(
            NpgsqlDataReader reader,
            out int indexId,
            out int indexRevision,
            out int indexCreateDate,
            out int indexModificationDate,
            out int indexEventId,
            out int indexData,
            out int indexTachographId,
            out int indexCustomerId)
        {
            // Each ordinal is found by column name, so the SELECT may list columns in any order; a
            // name absent from the result set makes GetOrdinal throw, and the callers' guarded
            // blocks pass that to the policy.
            indexId = reader.GetOrdinal("Id");
            indexRevision = reader.GetOrdinal("Revision");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexModificationDate = reader.GetOrdinal("ModificationDate");
            indexEventId = reader.GetOrdinal("EventId");
            indexData = reader.GetOrdinal("Data");
            indexTachographId = reader.GetOrdinal("TachographId");
            indexCustomerId = reader.GetOrdinal("CustomerId");
        }

        /// <summary>
        /// Получить индексы колонок в результирующем наборе объекта.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexes(
            NpgsqlDataReader reader,
            out int indexId,
            out int indexRevision,
            out int indexCreateDate,
            out int indexModificationDate,
            out int indexEventId,
            out int indexData,
            out int indexTachographId,
            out int indexCustomerId)
        {
            // Same lookups as GetColumnIndexesRaw; Get, GetAsync, GetEnumerator and
            // GetEnumeratorPage use this pair with Read, the Raw methods use the Raw pair.
            indexId = reader.GetOrdinal("Id");
            indexRevision = reader.GetOrdinal("Revision");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexModificationDate = reader.GetOrdinal("ModificationDate");
            indexEventId = reader.GetOrdinal("EventId");
            indexData = reader.GetOrdinal("Data");
            indexTachographId = reader.GetOrdinal("TachographId");
            indexCustomerId = reader.GetOrdinal("CustomerId");
        }

        /// <summary>
        /// Считать данные объекта в DTO-объекте.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TachographIdentitySnapshotDtoActual ReadRaw(
            NpgsqlDataReader reader,
            int indexId,
            int indexRevision,
            int indexCreateDate,
            int indexModificationDate,
            int indexEventId,
            int indexData,
            int indexTachographId,
            int indexCustomerId)
        {
            // The caller must already have called Read and received true; each call allocates a
            // new DTO, so yielded items never share an instance.
            var result = new TachographIdentitySnapshotDtoActual();
            // Fields are read in the SELECT column order Id, Revision, CreateDate,
            // ModificationDate, EventId, Data, TachographId, CustomerId, which the
            // SequentialAccess readers in this class require; moving a line would ask for a column
            // the reader has already passed.
            result.Id = reader.GetInt64(indexId);
            result.Revision = reader.GetInt64(indexRevision);
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.ModificationDate = reader.GetDateTime(indexModificationDate);
            result.EventId = reader.GetInt64(indexEventId);
            // Data is the only column checked for NULL: SQL NULL becomes a null array, and a bytea
            // value arrives from GetValue as a byte array. The typed getters used for the other
            // columns do not accept NULL.
            if (reader.IsDBNull(indexData))
            {
                result.Data = null;
            }
            else
            {
                result.Data = (byte[])reader.GetValue(indexData);
            }
            result.TachographId = reader.GetInt64(indexTachographId);
            result.CustomerId = reader.GetInt64(indexCustomerId);
            return result;
        }

        /// <summary>
        /// Считать данные объекта в DTO-объекте.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TachographIdentitySnapshotDtoActual Read(
            NpgsqlDataReader reader,
            int indexId,
            int indexRevision,
            int indexCreateDate,
            int indexModificationDate,
            int indexEventId,
            int indexData,
            int indexTachographId,
            int indexCustomerId)
        {
            // Same mapping as ReadRaw, reading the fields in the same sequential order and
            // treating only Data as nullable.
            var result = new TachographIdentitySnapshotDtoActual();
            result.Id = reader.GetInt64(indexId);
            result.Revision = reader.GetInt64(indexRevision);
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.ModificationDate = reader.GetDateTime(indexModificationDate);
            result.EventId = reader.GetInt64(indexEventId);
            if (reader.IsDBNull(indexData))
            {
                result.Data = null;
            }
            else
            {
                result.Data = (byte[])reader.GetValue(indexData);
            }
            result.TachographId = reader.GetInt64(indexTachographId);
            result.CustomerId = reader.GetInt64(indexCustomerId);
            return result;
        }

        /// <summary>
        /// Возвратить объект по идентификатору.
        /// </summary>
        public virtual TachographIdentitySnapshotDtoActual Get(IHostMappersSession hostMappersSession, long id)
        {
            // Returns the DTO for id, trying TryGetFromCache first; only on a miss is the host
            // asked for a mappers session, so a hit does no database work at all.
            if (hostMappersSession is null) throw new ArgumentNullException("hostMappersSession");

            try
            {
                // A cached entry is returned as it is, with no round trip and no revision
                // comparison; ExistsRevision is where cached and stored revisions are compared.
                if (TryGetFromCache(id, out var cached))
                {
                    return cached;
                }

                // The session is obtained from the host only after the cache miss and is used both
                // for the command and for AddActualState below.
                var session = hostMappersSession.GetMappersSession();
                var typedSession = (IPostgreSqlMappersSession)session;
                using var command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_identity_snapshot WHERE
(Id = @Id)";

                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);

                command.Prepare();
                using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                // Only the first returned row is read; ordinals are looked up after Read succeeds,
                // so an empty result skips the lookups.
                if (reader.Read())
                {
                    GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexEventId, out var indexData, out var indexTachographId, out var indexCustomerId);
                    var dto = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                    // SeedRevision receives the loaded revision before AddActualState records the
                    // DTO with the session, and the same DTO instance is then returned.
                    SeedRevision(dto.Revision);
                    AddActualState(typedSession, dto);
                    return dto;
                }
                
                // A missing row returns null without calling Remove or RemoveActualState, unlike
                // GetRaw and the Exists family.
                return null;
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Возвратить объект по идентификатору.
        /// </summary>
        public virtual async ValueTask<TachographIdentitySnapshotDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default)
        {
            // Asynchronous counterpart of Get: the cache check still comes first, and
            // GetMappersSessionAsync is awaited only after a miss.
            if (hostMappersSession is null) throw new ArgumentNullException("hostMappersSession");

            try
            {
                if (TryGetFromCache(id, out var cached))
                {
                    return cached;
                }

                // The token passed here also reaches command creation, preparation, execution and
                // ReadAsync below.
                var session = await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false);
                var typedSession = (IPostgreSqlMappersSession)session;
                var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                await using var commandDisposable = command.ConfigureAwait(false);
                command.CommandType = CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_identity_snapshot WHERE
(Id = @Id)";

                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);

                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
                    .ConfigureAwait(false);
                // Declared after the command, so the reader is disposed first when the method
                // returns.
                await using var readerDisposable = reader.ConfigureAwait(false);
                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexEventId, out var indexData, out var indexTachographId, out var indexCustomerId);
                    var dto = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                    SeedRevision(dto.Revision);
                    AddActualState(typedSession, dto);
                    return dto;
                }

                return null;
            }
            catch (Exception exception)
            {
                var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Возвратить объект по идентификатору без учёта отложенных данных.
        /// </summary>
        public virtual TachographIdentitySnapshotDtoActual GetRaw(IMappersSession session, long id)
        {
            // Always queries the table and never consults TryGetFromCache, so it sees the stored
            // row even when a cached entry exists; it takes the session directly rather than
            // through a host.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                using var command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_identity_snapshot WHERE (Id = @Id)";

                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);

                command.Prepare();
                using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                if (reader.Read())
                {
                    // Uses the Raw ordinal and read helpers; the DTO is then seeded and added with
                    // AddActualState as in Get.
                    GetColumnIndexesRaw(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexEventId, out var indexData, out var indexTachographId, out var indexCustomerId);
                    var dto = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                    SeedRevision(dto.Revision);
                    AddActualState(typedSession, dto);
                    return dto;
                }
                else
                {
                    // On a miss the id goes to Remove and RemoveActualState, as in the Exists
                    // family, before null is returned.
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                
                return null;
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Возвратить объект по идентификатору без учёта отложенных данных.
        /// </summary>
        public virtual async ValueTask<TachographIdentitySnapshotDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
        {
            // Asynchronous counterpart of GetRaw with the same cache bypass and the same miss
            // handling.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                await using var commandDisposable = command.ConfigureAwait(false);
                command.CommandType = CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_identity_snapshot WHERE (Id = @Id)";

                var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter_Id);

                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
                    .ConfigureAwait(false);
                await using var readerDisposable = reader.ConfigureAwait(false);
                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexesRaw(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexEventId, out var indexData, out var indexTachographId, out var indexCustomerId);
                    var dto = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                    SeedRevision(dto.Revision);
                    AddActualState(typedSession, dto);
                    return dto;
                }
                else
                {
                    // Same miss handling as GetRaw: Remove takes the id, RemoveActualState the
                    // session and id.
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }

                return null;
            }
            catch (Exception exception)
            {
                var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }
        #endregion

        #region Обновление данных

        /// <summary>
        /// Обновить данные с контролем ревизии объекта.
        /// </summary>
        /// <param name="session">Сессия к источнику данных.</param>
        public virtual TachographIdentitySnapshotDtoActual Update(IMappersSession session, TachographIdentitySnapshotDtoChanged data)
        {
            // Writes a changed snapshot under optimistic concurrency: data.Revision is the
            // revision the caller last read, and the update succeeds only if the table still holds
            // it.
            if (session is null) throw new ArgumentNullException("session");
            if (data is null) throw new ArgumentNullException("data");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // The returned DTO is built before any SQL runs and takes its revision from
                // NewRevision. CreateDate, TachographId and CustomerId are copied from data but
                // are not part of the SET clause, so the table keeps its own values for those
                // columns.
                var result = new TachographIdentitySnapshotDtoActual {
                    Id = data.Id
                    ,Revision = NewRevision()
                    ,CreateDate = data.CreateDate
                    ,ModificationDate = data.ModificationDate
                    ,EventId = data.EventId
                    ,Data = data.Data
                    ,TachographId = data.TachographId
                    ,CustomerId = data.CustomerId
                };
                using (var command = typedSession.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // The text becomes UPDATE th_identity_snapshot SET Revision = @New_Revision,
                    // ModificationDate = @ModificationDate, EventId = @EventId, Data = @Data WHERE
                    // (Id = @Id) AND (Revision = @Old_Revision), with AppendLine line breaks
                    // between the SET items.
                    var commandText = new StringBuilder();
                    commandText.Append(@"UPDATE th_identity_snapshot SET ");
                    commandText.AppendLine(@"Revision = @New_Revision");
                    commandText.AppendLine(@", ModificationDate = @ModificationDate");
                    // Each SET item's parameter is added right after its text; the parameters are
                    // named, so they match the placeholders regardless of the order in which they
                    // are added.
                    var parameter_ModificationDate = new NpgsqlParameter<DateTime>(@"@ModificationDate", NpgsqlDbType.TimestampTZ) { TypedValue = result.ModificationDate };
                    command.Parameters.Add(parameter_ModificationDate);
                    commandText.AppendLine(@", EventId = @EventId");
                    var parameter_EventId = new NpgsqlParameter<long>(@"@EventId", NpgsqlDbType.Bigint) { TypedValue = result.EventId };
                    command.Parameters.Add(parameter_EventId);
                    commandText.AppendLine(@", Data = @Data");
                    // A null Data is sent as DBNull.Value so the column becomes SQL NULL; both
                    // branches name the bytea type explicitly instead of leaving it to inference.
                    if (result.Data is null)
                    {
                        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
                    }
                    commandText.Append(@" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
                    command.CommandText = commandText.ToString();
                    // Old_Revision comes from data and New_Revision from result. Example:
                    // data.Revision 4 and NewRevision giving 9 means the row changes only if it
                    // still holds 4, and then it holds 9.
                    var parameter_Old_Revision = new NpgsqlParameter<long>(@"@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                    command.Parameters.Add(parameter_Old_Revision);
                    var parameter_New_Revision = new NpgsqlParameter<long>(@"@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                    command.Parameters.Add(parameter_New_Revision);
                    var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameter_Id);

                    command.Prepare();
                    // One affected row means the revision matched. Zero means the row was changed
                    // or deleted since data was read, or never existed; the
                    // InvalidOperationException then passes through the exception policy like any
                    // other failure, and AddActualState is skipped.
                    if (command.ExecuteNonQuery() != 1)
                    {
                        throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                    }
                }
                // Reached only after a confirmed single-row update, so only written state is
                // recorded with the session.
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Обновить данные с контролем ревизии объекта.
        /// </summary>
        /// <param name="session">Сессия к источнику данных.</param>
        public virtual async ValueTask<TachographIdentitySnapshotDtoActual> UpdateAsync(
            IMappersSession session,
            TachographIdentitySnapshotDtoChanged data,
            CancellationToken cancellationToken = default)
        {
            // Asynchronous counterpart of Update with the same statement, parameters, revision
            // handling and single-row check.
            if (session is null) throw new ArgumentNullException("session");
            if (data is null) throw new ArgumentNullException("data");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                var result = new TachographIdentitySnapshotDtoActual {
                    Id = data.Id
                    ,Revision = NewRevision()
                    ,CreateDate = data.CreateDate
                    ,ModificationDate = data.ModificationDate
                    ,EventId = data.EventId
                    ,Data = data.Data
                    ,TachographId = data.TachographId
                    ,CustomerId = data.CustomerId
                };
                var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                // The block form of await using disposes the command before AddActualState runs.
                await using (command.ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    var commandText = new StringBuilder();
                    commandText.Append(@"UPDATE th_identity_snapshot SET ");
                    commandText.AppendLine(@"Revision = @New_Revision");
                    commandText.AppendLine(@", ModificationDate = @ModificationDate");
                    var parameter_ModificationDate = new NpgsqlParameter<DateTime>(@"@ModificationDate", NpgsqlDbType.TimestampTZ) { TypedValue = result.ModificationDate };
                    command.Parameters.Add(parameter_ModificationDate);
                    commandText.AppendLine(@", EventId = @EventId");
                    var parameter_EventId = new NpgsqlParameter<long>(@"@EventId", NpgsqlDbType.Bigint) { TypedValue = result.EventId };
                    command.Parameters.Add(parameter_EventId);
                    commandText.AppendLine(@", Data = @Data");
                    if (result.Data is null)
                    {
                        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
                    }
                    commandText.Append(@" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
                    command.CommandText = commandText.ToString();
                    var parameter_Old_Revision = new NpgsqlParameter<long>(@"@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                    command.Parameters.Add(parameter_Old_Revision);
                    var parameter_New_Revision = new NpgsqlParameter<long>(@"@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                    command.Parameters.Add(parameter_New_Revision);
                    var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameter_Id);

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    // Same concurrency rule as Update: any affected-row count other than one
                    // throws before the state is recorded.
                    if (await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false) != 1)
                    {
                        throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                    }
                }
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        #endregion // Обновление данных

        #region вставка данных

        /// <summary>
        /// Быстрая вставка данных.
        /// </summary>
        /// <param name="session">Сессия к источнику данных.</param>
        /// <param name="data">Список вставляемых данных.</param>
        public virtual void BulkInsert(IMappersSession session, IEnumerable<TachographIdentitySnapshotDtoNew> data)
        {
            // Hands the whole sequence to a new BulkInsertDataReaderTachographIdentitySnapshot for
            // each call; this method assigns no revision, calls no SeedRevision and does not pass
            // the inserted rows to AddActualState.
            if (session is null) throw new ArgumentNullException("session");
            if (data is null) throw new ArgumentNullException("data");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // A fresh inserter per call means nothing is shared between concurrent bulk
                // inserts through this mapper.
                var bulkInsert = new BulkInsertDataReaderTachographIdentitySnapshot();
                bulkInsert.Insert(typedSession, data);
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Быстрая вставка данных.
        /// </summary>
        /// <param name="session">Сессия к источнику данных.</param>
        /// <param name="data">Список вставляемых данных.</param>
        public virtual async ValueTask BulkInsertAsync(
            IMappersSession session,
            IEnumerable<TachographIdentitySnapshotDtoNew> data,
            CancellationToken cancellationToken = default)
        {
            // Asynchronous counterpart of BulkInsert; the cancellation token is passed on to
            // InsertAsync.
            if (session is null) throw new ArgumentNullException("session");
            if (data is null) throw new ArgumentNullException("data");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                var bulkInsert = new BulkInsertDataReaderTachographIdentitySnapshot();
                await bulkInsert.InsertAsync(typedSession, data, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        #endregion

        #region Внесение данных

        /// <summary>
        /// Внести новые данные.
        /// </summary>
        public virtual TachographIdentitySnapshotDtoActual New(IMappersSession session, TachographIdentitySnapshotDtoNew data)
        {
            // Inserts one new snapshot with Constants.StartRevision as its revision and returns
            // the DTO describing what was written.
            if (session is null) throw new ArgumentNullException("session");
            if (data is null) throw new ArgumentNullException("data");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                // Every field except Revision is copied from data, including Id, so the caller
                // supplies the key instead of the database generating one.
                var result = new TachographIdentitySnapshotDtoActual {
                    Id = data.Id
                    ,Revision = Constants.StartRevision
                    ,CreateDate = data.CreateDate
                    ,ModificationDate = data.ModificationDate
                    ,EventId = data.EventId
                    ,Data = data.Data
                    ,TachographId = data.TachographId
                    ,CustomerId = data.CustomerId
                };

                using (var command = typedSession.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText = @"INSERT INTO th_identity_snapshot
(
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@ModificationDate,
@EventId,
@Data,
@TachographId,
@CustomerId
)";
                    // All eight columns are bound by name; the placeholder list in the INSERT text
                    // and these parameters must stay in step when columns change.
                    var parameter_CreateDate = new NpgsqlParameter<DateTime>(@"@CreateDate", NpgsqlDbType.TimestampTZ) { TypedValue = result.CreateDate };
                    command.Parameters.Add(parameter_CreateDate);
                    var parameter_ModificationDate = new NpgsqlParameter<DateTime>(@"@ModificationDate", NpgsqlDbType.TimestampTZ) { TypedValue = result.ModificationDate };
                    command.Parameters.Add(parameter_ModificationDate);
                    var parameter_EventId = new NpgsqlParameter<long>(@"@EventId", NpgsqlDbType.Bigint) { TypedValue = result.EventId };
                    command.Parameters.Add(parameter_EventId);
                    // As in Update, a null Data is sent as DBNull.Value so the column becomes SQL
                    // NULL.
                    if (result.Data is null)
                    {
                        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
                    }
                    var parameter_TachographId = new NpgsqlParameter<long>(@"@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
                    command.Parameters.Add(parameter_TachographId);
                    var parameter_CustomerId = new NpgsqlParameter<long>(@"@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
                    command.Parameters.Add(parameter_CustomerId);
                    var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameter_Id);
                    // The revision parameter uses Constants.StartRevision directly, the same value
                    // placed in result.Revision, so the returned DTO and the stored row carry the
                    // same revision.
                    var parameter_New_Revision = new NpgsqlParameter<long>(@"@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
                    command.Parameters.Add(parameter_New_Revision);

                    command.Prepare();
                    // The affected-row count is not checked; a failed insert surfaces as an
                    // exception from ExecuteNonQuery, goes through the policy and skips
                    // AddActualState.
                    command.ExecuteNonQuery();
                }

                // The DTO is recorded with the session only after the insert has executed without
                // error.
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        /// <summary>
        /// Внести новые данные.
        /// </summary>
        public virtual async ValueTask<TachographIdentitySnapshotDtoActual> NewAsync(IMappersSession session, TachographIdentitySnapshotDtoNew data, CancellationToken cancellationToken = default)
        {
            // Asynchronous counterpart of New with the same columns, revision and ordering of
            // insert before AddActualState.
            if (session is null) throw new ArgumentNullException("session");
            if (data is null) throw new ArgumentNullException("data");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                var result = new TachographIdentitySnapshotDtoActual {
                    Id = data.Id
                    ,Revision = Constants.StartRevision
                    ,CreateDate = data.CreateDate
                    ,ModificationDate = data.ModificationDate
                    ,EventId = data.EventId
                    ,Data = data.Data
                    ,TachographId = data.TachographId
                    ,CustomerId = data.CustomerId
                };

                var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                // The block form of await using disposes the command before AddActualState runs.
                await using (command.ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    command.CommandText = @"INSERT INTO th_identity_snapshot
(
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@ModificationDate,
@EventId,
@Data,
@TachographId,
@CustomerId
)";
                    var parameter_CreateDate = new NpgsqlParameter<DateTime>(@"@CreateDate", NpgsqlDbType.TimestampTZ) { TypedValue = result.CreateDate };
                    command.Parameters.Add(parameter_CreateDate);
                    var parameter_ModificationDate = new NpgsqlParameter<DateTime>(@"@ModificationDate", NpgsqlDbType.TimestampTZ) { TypedValue = result.ModificationDate };
                    command.Parameters.Add(parameter_ModificationDate);
                    var parameter_EventId = new NpgsqlParameter<long>(@"@EventId", NpgsqlDbType.Bigint) { TypedValue = result.EventId };
                    command.Parameters.Add(parameter_EventId);
                    if (result.Data is null)
                    {
                        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
                    }
                    var parameter_TachographId = new NpgsqlParameter<long>(@"@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
                    command.Parameters.Add(parameter_TachographId);
                    var parameter_CustomerId = new NpgsqlParameter<long>(@"@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
                    command.Parameters.Add(parameter_CustomerId);
                    var parameter_Id = new NpgsqlParameter<long>(@"@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameter_Id);
                    var parameter_New_Revision = new NpgsqlParameter<long>(@"@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
                    command.Parameters.Add(parameter_New_Revision);

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    // As in New, the affected-row count is ignored and only an exception marks
                    // failure.
                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }

                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }
        #endregion

        #region Выборки данных

        /// <summary>
        /// Возвратить коллекцию.
        /// </summary>
        public virtual IEnumerable<TachographIdentitySnapshotDtoActual> GetEnumerator(
            IMappersSession session,
            IMapperSelectFilter selectFilter = null)
        {
            // This is an iterator method, so nothing in it, including this null check, runs until
            // the caller starts enumerating; a null session fails on the first MoveNext, not at
            // the call.
            if (session is null) throw new ArgumentNullException("session");

            // Declared outside every try so the outer finally can dispose it, which also happens
            // when the caller stops early and disposes the enumerator.
            NpgsqlCommand command = null;
            try
            {
                // Setup, execution and each row read sit in separate try/catch blocks because C#
                // forbids yield return inside a try that has a catch; the yield itself stays
                // inside try/finally blocks, which are allowed.
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;
                    command = typedSession.CreateCommand();

                    command.CommandType = CommandType.Text;
                    command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_identity_snapshot";

                    // The filter is cast explicitly: null passes through, but a filter that is not
                    // an IPostgreSqlMapperSelectFilter throws InvalidCastException here, which the
                    // policy then handles.
                    this.ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception0)
                {
                    var newException0 = m_exceptionPolicy.Apply(exception0);
                    if (newException0 == exception0) ExceptionDispatchInfo.Capture(exception0).Throw();
                    throw newException0;
                }

                // reader stays null if Prepare or ExecuteReader throws, and the inner finally
                // still calls SilentDispose on it in that case.
                NpgsqlDataReader reader = null;
                try
                {
                    // The ordinals are declared outside the try so they remain in scope for the
                    // loop below.
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexModificationDate;
                    int indexEventId;
                    int indexData;
                    int indexTachographId;
                    int indexCustomerId;
                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        // Ordinals are looked up once per result set, before the first row, rather
                        // than on every row.
                        GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
                    }
                    catch (Exception exception1)
                    {
                        var newException1 = m_exceptionPolicy.Apply(exception1);
                        if (newException1 == exception1) ExceptionDispatchInfo.Capture(exception1).Throw();
                        throw newException1;
                    }
                    // Each pass reads, converts and seeds one row inside the guarded block and
                    // yields it outside; the break on a false Read ends enumeration and runs both
                    // finally blocks.
                    while (true)
                    {
                        TachographIdentitySnapshotDtoActual item;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            item = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);

                            SeedRevision(item.Revision);
                        }
                        catch (Exception exception2)
                        {
                            var newException2 = m_exceptionPolicy.Apply(exception2);
                            if (newException2 == exception2) ExceptionDispatchInfo.Capture(exception2).Throw();
                            throw newException2;
                        }
                        // The reader stays open across this yield until the caller finishes or
                        // disposes the enumerator; unlike GetEnumeratorPage, items here are not
                        // passed to AddActualState.
                        yield return item;
                    }
                }
                finally
                {
                    // The reader is disposed in this inner finally before the command in the outer
                    // one, keeping the reverse order of creation.
                    reader.SilentDispose();
                }
            }
            finally
            {
                command.SilentDispose();
            }
        }

        /// <summary>
        /// Возвратить коллекцию без учёта отложенных данных.
        /// </summary>
        public virtual IEnumerable<TachographIdentitySnapshotDtoActual> GetEnumeratorRaw(
            IMappersSession session,
            IMapperSelectFilter selectFilter = null)
        {
            // Same iterator structure, SQL, filter cast and disposal order as GetEnumerator, but
            // rows are read with the Raw helpers.
            if (session is null) throw new ArgumentNullException("session");

            NpgsqlCommand command = null;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;
                    command = typedSession.CreateCommand();

                    command.CommandType = CommandType.Text;
                    command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_identity_snapshot";

                    this.ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception0)
                {
                    var newException0 = m_exceptionPolicy.Apply(exception0);
                    if (newException0 == exception0) ExceptionDispatchInfo.Capture(exception0).Throw();
                    throw newException0;
                }

                NpgsqlDataReader reader = null;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexModificationDate;
                    int indexEventId;
                    int indexData;
                    int indexTachographId;
                    int indexCustomerId;
                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        // The Raw ordinal helper pairs with ReadRaw in the loop below.
                        GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
                    }
                    catch (Exception exception1)
                    {
                        var newException1 = m_exceptionPolicy.Apply(exception1);
                        if (newException1 == exception1) ExceptionDispatchInfo.Capture(exception1).Throw();
                        throw newException1;
                    }
                    while (true)
                    {
                        TachographIdentitySnapshotDtoActual item;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            item = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);

                            SeedRevision(item.Revision);
                        }
                        catch (Exception exception2)
                        {
                            var newException2 = m_exceptionPolicy.Apply(exception2);
                            if (newException2 == exception2) ExceptionDispatchInfo.Capture(exception2).Throw();
                            throw newException2;
                        }
                        yield return item;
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
        /// Возвратить коллекцию постранично.
        /// </summary>
        public virtual IEnumerable<TachographIdentitySnapshotDtoActual> GetEnumeratorPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter selectFilter = null)
        {
            // pageIndex is one-based, so 1 is the first page; as an iterator, these argument
            // checks also wait until enumeration starts.
            if (session is null) throw new ArgumentNullException("session");
            if (pageIndex <= 0) throw new ArgumentOutOfRangeException("pageIndex");
            // pageSize must lie between 1 and 1,000 inclusive; 0 or 1,001 throw
            // ArgumentOutOfRangeException on the first MoveNext.
            if ((pageSize <= 0) || (pageSize > 1_000)) throw new ArgumentOutOfRangeException("pageSize");

            NpgsqlCommand command = null;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;
                    command = typedSession.CreateCommand();

                    command.CommandType = CommandType.Text;
                    command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_identity_snapshot";
                    // Subtracting 1L makes the product a long, so large pages cannot overflow int.
                    // pageIndex 3 with pageSize 50 skips 100 rows; pageIndex 3,000,000 with
                    // pageSize 1,000 skips 2,999,999,000, beyond int.MaxValue but valid as a long.
                    var parameter__SkipCount = new NpgsqlParameter<long>(@"@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize}; 
                    command.Parameters.Add(parameter__SkipCount);
                    var parameter__PageSize = new NpgsqlParameter<int>(@"@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize }; 
                    command.Parameters.Add(parameter__PageSize);

                    // ExpandCommand receives ' Id DESC ' and the LIMIT/OFFSET text along with the
                    // filter; that text names @__PageSize and @__SkipCount, the two parameters
                    // added just above.
                    this.ExpandCommand(command, null, @" Id DESC ", @" LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception0)
                {
                    var newException0 = m_exceptionPolicy.Apply(exception0);
                    if (newException0 == exception0) ExceptionDispatchInfo.Capture(exception0).Throw();
                    throw newException0;
                }

                NpgsqlDataReader reader = null;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexModificationDate;
                    int indexEventId;
                    int indexData;
                    int indexTachographId;
                    int indexCustomerId;
                    IPostgreSqlMappersSession typedSession;
                    try
                    {
                        command.Prepare();
                        // The session is cast again because the earlier variable is scoped to the
                        // setup block, and the loop below needs it for AddActualState.
                        typedSession = (IPostgreSqlMappersSession)session;
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
                    }
                    catch (Exception exception1)
                    {
                        var newException1 = m_exceptionPolicy.Apply(exception1);
                        if (newException1 == exception1) ExceptionDispatchInfo.Capture(exception1).Throw();
                        throw newException1;
                    }
                    while (true)
                    {
                        TachographIdentitySnapshotDtoActual item;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            item = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                            SeedRevision(item.Revision);
                        }
                        catch (Exception exception2)
                        {
                            var newException2 = m_exceptionPolicy.Apply(exception2);
                            if (newException2 == exception2) ExceptionDispatchInfo.Capture(exception2).Throw();
                            throw newException2;
                        }
                        // AddActualState runs outside the guarded try, so an exception it throws
                        // reaches the caller without passing through m_exceptionPolicy; it runs
                        // before the item is yielded.
                        AddActualState(typedSession, item);
                        yield return item;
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
        /// Возвратить коллекцию идентификаторов объектов.
        /// </summary>
        public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter selectFilter = null)
        {
            // Yields only Id values, with the same paging arguments, limits and iterator behaviour
            // as GetEnumeratorPage; no DTOs are built, so neither SeedRevision nor AddActualState
            // is called.
            if (session is null) throw new ArgumentNullException("session");
            if (pageIndex <= 0) throw new ArgumentOutOfRangeException("pageIndex");
            if ((pageSize <= 0) || (pageSize > 1_000)) throw new ArgumentOutOfRangeException("pageSize"); 

            NpgsqlCommand command = null;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;
                    command = typedSession.CreateCommand();

                    command.CommandType = CommandType.Text;
                    command.CommandText = @"SELECT Id FROM th_identity_snapshot";
                    // Same skip formula as GetEnumeratorPage: pageIndex 2 with pageSize 20 skips
                    // 20 rows.
                    var parameter__SkipCount = new NpgsqlParameter<long>(@"@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize}; 
                    command.Parameters.Add(parameter__SkipCount);
                    var parameter__PageSize = new NpgsqlParameter<int>(@"@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize }; 
                    command.Parameters.Add(parameter__PageSize);

                    this.ExpandCommand(command, null, @" Id DESC ", @" LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception0)
                {
                    var newException0 = m_exceptionPolicy.Apply(exception0);
                    if (newException0 == exception0) ExceptionDispatchInfo.Capture(exception0).Throw();
                    throw newException0;
                }

                NpgsqlDataReader reader = null;
                try
                {
                    int indexId;
                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        // Only the Id column is selected, so a single ordinal lookup replaces
                        // GetColumnIndexes.
                        indexId = reader.GetOrdinal("Id");
                    }
                    catch (Exception exception1)
                    {
                        var newException1 = m_exceptionPolicy.Apply(exception1);
                        if (newException1 == exception1) ExceptionDispatchInfo.Capture(exception1).Throw();
                        throw newException1;
                    }
                    while (true)
                    {
                        long item;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            // Each id is read as a bigint while the reader stays open between
                            // yields, as in the other enumerators.
                            item = reader.GetInt64(indexId);
                        }
                        catch (Exception exception2)
                        {
                            var newException2 = m_exceptionPolicy.Apply(exception2);
                            if (newException2 == exception2) ExceptionDispatchInfo.Capture(exception2).Throw();
                            throw newException2;
                        }
                        yield return item;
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
        #endregion

        #region Количество объектов

        /// <summary>
        /// Возвратить количество сохранённых объектов.
        /// </summary>
        public virtual long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null)
        {
            // Returns the number of rows that pass the optional filter; unlike the enumerators
            // this is not an iterator, so a null session throws at the call.
            if (session is null) throw new ArgumentNullException("session");

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                using var command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                command.CommandText = "SELECT COUNT(*) FROM th_identity_snapshot";

                // Here the filter is converted with as, so a filter of another type becomes null
                // instead of throwing, unlike the explicit casts in the enumerators; a different
                // ExpandCommand overload with no paging text is called.
                this.ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);

                command.Prepare();
                // PostgreSQL's COUNT(*) yields bigint, which arrives boxed as a long, so the
                // unboxing cast matches; an empty table or a filter that matches nothing gives 0
                // rather than NULL.
                return (long) command.ExecuteScalar();
            }
            catch (Exception exception)
            {
                var newException = m_exceptionPolicy.Apply(exception);
                if (newException == exception) ExceptionDispatchInfo.Capture(exception).Throw();
                throw newException;
            }
        }

        #endregion
    }
}
