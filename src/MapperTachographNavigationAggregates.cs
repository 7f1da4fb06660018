/*
 * Reads and writes rows of the PostgreSQL table th_navigation_aggregates as
 * TachographNavigationAggregatesDtoActual objects, building on BasePostgreSqlMapper. Each
 * session-taking operation casts the session to IPostgreSqlMappersSession and then builds,
 * prepares and runs a parameterized Npgsql command. BulkInsert instead hands the rows to a
 * BulkInsertDataReaderTachographNavigationAggregates. Single-row reads and the page enumerator
 * pass each DTO to SeedRevision and AddActualState, while the plain enumerators call only
 * SeedRevision. Get returns a TryGetFromCache hit before querying, and the existence checks call
 * Remove and RemoveActualState when the row they look for is absent. New stores
 * Constants.StartRevision, and Update writes a NewRevision value only where the stored revision
 * still equals the caller's, so every caught exception is passed to m_exceptionPolicy before it
 * leaves a method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Npgsql;
using NpgsqlTypes;
using System.Data;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Utils;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Caching.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Маппер данных состояния доменного объекта 'Агрегаты - состояние тахографа и навигация' в БД.
    /// Сгенерированный класс.
    /// </summary>
    [SydeVia.Wattle3.Mappers.MapperImplementationAttribute("31161274-433d-45e3-8ed5-667559e2dd0e")] // WellknownMappers.TachographNavigationAggregates
    public class MapperTachographNavigationAggregates :
        SydeVia.Wattle3.Mappers.PostgreSql.BasePostgreSqlMapper<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual>,
        SydeVia.Tachograph.Processing.Generated.Interface.IMapperTachographNavigationAggregates,
        IMapperActualDtoCache
    {
        #region Constructor, Destructor

        /// <param name="exceptionPolicy">Политика работы со всеми исключениями в текущем контексте.</param>
        /// <param name="selectFilterFactory">Фабрика объектов фильтров выборки данных.</param>
        public MapperTachographNavigationAggregates(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
            : base(
                  description: "Маппер данных состояния доменного объекта 'Агрегаты - состояние тахографа и навигация' в БД",
                  mapperId: SydeVia.Tachograph.Processing.Generated.Interface.WellknownMappers.TachographNavigationAggregates,
                  selectFilterFactory: selectFilterFactory,
                  exceptionPolicy: exceptionPolicy,
                  infrastructureMonitor: default(IInfrastructureMonitorMapper),
                  actualDtoMemoryCache: default)
        {
        }

        /// <summary>
        /// The monitor and cache parameters are optional, so a caller may pass either, both or
        /// neither. A call with only the two required arguments binds to the first constructor,
        /// because C# prefers an overload that needs no default arguments. That constructor passes
        /// default for both values, so the base class receives the same values on either path.
        /// </summary>
        public MapperTachographNavigationAggregates(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
            IInfrastructureMonitorMapper infrastructureMonitor = default,
            IMemoryCache<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual,long> actualDtoMemoryCache = default)
            : base(
                  description: "Маппер данных состояния доменного объекта 'Агрегаты - состояние тахографа и навигация' в БД",
                  mapperId: SydeVia.Tachograph.Processing.Generated.Interface.WellknownMappers.TachographNavigationAggregates,
                  selectFilterFactory: selectFilterFactory,
                  exceptionPolicy: exceptionPolicy,
                  infrastructureMonitor: infrastructureMonitor,
                  actualDtoMemoryCache: actualDtoMemoryCache)
        {
        }
        #endregion

        #region IMapperPostgreSqlTable
        /// <summary>
        /// Имя таблицы в БД.
        /// </summary>
        public string TableName => "th_navigation_aggregates";
        #endregion

        #region IMapperInitializer
        /// <summary>
        /// Выполнить инициализацию (регистрация в БД зависимых сущностей, регистрация в справочнике маппентов и другие действия).
        /// </summary>
        /// <param name="mappers">Все мапперы.</param>
        public virtual void Initialize(IMappers mappers)
        {
            // The argument check sits outside the try block, so the ArgumentNullException reaches
            // the caller directly and is never passed to the exception policy. The session and
            // data checks in the other methods follow the same rule.
            if (mappers == null) throw new ArgumentNullException(nameof(mappers));
            // The try body holds no statements, so apart from the null check above this method has
            // no observable effect. The catch only shapes exceptions in the same way as the rest
            // of the class.
            try
            {
            }
            catch (Exception exception)
            {
                // The policy may return the exception it was given or a different object. Every
                // catch block in this class ends with this same three-step sequence, using Apply
                // in synchronous methods and ApplyAsync in asynchronous ones.
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                // When the policy returns the very same object, the bare throw rethrows it and
                // keeps its original stack trace. Writing throw exceptionConverted here instead
                // would restart the trace at this line and hide where the failure began.
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                // A replacement exception is thrown as a new throw, so its stack trace starts at
                // this catch.
                throw exceptionConverted;
            }
        }
        #endregion

        #region Методы маппинга

        /// <summary>
        /// Вернуть максимальный идентификатор.
        /// </summary>
        /// <param name="session">Объект сессии мапперов.</param>
        public virtual long? GetMaxId(IMappersSession session)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
    
               // The session is cast directly rather than with as, so a session of any other
               // implementation raises InvalidCastException inside the try. The catch then hands
               // that exception to the policy like any other failure.
               using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
               {
                   command.CommandType = CommandType.Text;
                   // MAX over an empty table still returns exactly one row, with NULL in the Id
                   // column. The IsDBNull test below relies on that NULL to detect the empty case.
                   command.CommandText = @"SELECT MAX(Id) AS Id FROM th_navigation_aggregates";
                   // Prepare asks Npgsql to prepare the statement on the server before it runs.
                   // Every command this class builds is prepared in the same way before execution.
                   command.Prepare();

                   // SingleResult tells the reader to expect one result set, and SequentialAccess
                   // streams the columns. Under SequentialAccess the columns of a row must be read
                   // in ascending ordinal order. All readers in this class are opened with these
                   // two flags.
                   using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                   {
                       // The ordinal comes from the result's column metadata, so it can be looked
                       // up before the first Read.
                       var indexMaxId = reader.GetOrdinal("Id");
                       // For example, rows with Id 3 and 17 produce 17. An empty table produces a
                       // single NULL, so the method falls through to its null return.
                       if (reader.Read() && !reader.IsDBNull(indexMaxId))
                       {
                           return reader.GetInt64(indexMaxId);
                       }
                   }
               }

                // default for long? is null, so null means no Id value exists in the table.
                return default;
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Существует ли указанный объект.
        /// </summary>
        /// <param name="session">Объект сессии мапперов.</param>
        public virtual bool Exists(
            IMappersSession session,
            long id)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // The command belongs to this using block and is disposed when the method returns,
                // whether it returns true or false.
                using (var command = typedSession.CreateCommand())
                {
                   command.CommandType = CommandType.Text;
                   // SELECT 1 with LIMIT 1 only reports whether a row is present, and no columns
                   // are read. Read returns true exactly when at least one row has this Id.
                   command.CommandText = @"SELECT 1 FROM th_navigation_aggregates WHERE (Id = @Id) LIMIT 1";
                   // The id is bound through a typed Bigint parameter instead of being placed in
                   // the SQL text. This keeps the statement text the same for every call, so the
                   // prepared form can be reused.
                   var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                   command.Parameters.Add(parameterId);
                   command.Prepare();

                   using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                   {
                       var result = reader.Read();
                       // An absent row makes the method call Remove and RemoveActualState with
                       // this id before it answers false. A present row leaves both calls out.
                       if (!result)
                       {
                            Remove(id);
                            RemoveActualState(typedSession, id);
                       }

                       return result;
                   }
                }
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Существует ли указанный объект.
        /// </summary>
        /// <param name="session">Объект сессии мапперов.</param>
        public virtual async ValueTask<bool> ExistsAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // The async variant awaits every I/O step with ConfigureAwait(false), so its
                // continuations do not resume on a captured synchronization context. Its query and
                // its handling of an absent row match Exists.
                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                   command.CommandType = CommandType.Text;
                   command.CommandText = @"SELECT 1 FROM th_navigation_aggregates WHERE (Id = @Id) LIMIT 1";
                   var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                   command.Parameters.Add(parameterId);
                   await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                   await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
                   {
                       var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                       // Exists has the same branch: a failed ReadAsync leads to Remove and
                       // RemoveActualState for the id before false is returned.
                       if (!result)
                       {
                            Remove(id);
                            RemoveActualState(typedSession, id);
                       }

                       return result;
                   }
                }
            }
            catch (Exception exception)
            {
                // ApplyAsync lets the policy do asynchronous work before it decides which
                // exception to raise. The same-reference rethrow rule then applies unchanged.
                var exceptionConverted = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Существует ли указанный объект.
        /// </summary>
        /// <param name="session">Объект сессии мапперов.</param>
        public virtual bool ExistsRaw(
            IMappersSession session,
            long id)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // ExistsRaw runs the same query as Exists and calls Remove and RemoveActualState
                // on an absent row in the same way, so both return the same answer for the same
                // id.
                using (var command = typedSession.CreateCommand())
                {
                   command.CommandType = CommandType.Text;
                   command.CommandText = @"SELECT 1 FROM th_navigation_aggregates WHERE (Id = @Id) LIMIT 1";
                   var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                   command.Parameters.Add(parameterId);
                   command.Prepare();

                   using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                   {
                       var result = reader.Read();
                       // An absent row triggers both removal calls, and a present row returns true
                       // without touching them.
                       if (!result)
                       {
                            Remove(id);
                            RemoveActualState(typedSession, id);
                       }

                       return result;
                   }
                }
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Существует ли указанный объект.
        /// </summary>
        /// <param name="session">Объект сессии мапперов.</param>
        public virtual async ValueTask<bool> ExistsRawAsync(
            IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // This is the awaited form of ExistsRaw, with the same query and the same removal
                // step when the row is absent.
                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                   command.CommandType = CommandType.Text;
                   command.CommandText = @"SELECT 1 FROM th_navigation_aggregates WHERE (Id = @Id) LIMIT 1";
                   var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                   command.Parameters.Add(parameterId);
                   await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                   await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
                   {
                       var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                       if (!result)
                       {
                            Remove(id);
                            RemoveActualState(typedSession, id);
                       }

                       return result;
                   }
                }
            }
            catch (Exception exception)
            {
                var exceptionConverted = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Существует ли указанный объект.
        /// </summary>
        /// <param name="session">Объект сессии мапперов.</param>
        public virtual bool ExistsRevision(
            IMappersSession session,
            long id,
            long revision)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                using (var command = typedSession.CreateCommand())
                {
                   command.CommandType = CommandType.Text;
                   // Both Id and Revision must match, so the method answers false for an existing
                   // row whose revision has since changed.
                   command.CommandText = @"SELECT 1 FROM th_navigation_aggregates WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";
                   var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                   command.Parameters.Add(parameterId);
                   var parameterRevision = new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
                   command.Parameters.Add(parameterRevision);
                   command.Prepare();

                   using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                   {
                       var result = reader.Read();
                       // This branch runs when a row with the requested revision was found. A
                       // cached DTO for this id holding a different revision then goes to Remove
                       // and RemoveActualState. For example, the cache holds revision 5, the call
                       // asks for 7 and the table holds 7: the row matches, 5 is not 7, so both
                       // calls run.
                       if (result)
                       {
                            if (TryGetFromCache(id, out var dtoInCache) && dtoInCache.Revision != revision)
                            {
                                Remove(id);
                                RemoveActualState(typedSession, id);
                            }
                       }
                       else
                       {
                            // This branch runs when no row has this id and revision. A cached DTO
                            // holding exactly the requested revision then goes to Remove and
                            // RemoveActualState. For example, the cache holds 5, the call asks for
                            // 5 and the table now holds 6: there is no match and the cached 5
                            // equals 5, so both calls run. If the cache held 6 instead, nothing
                            // would be removed.
                            if (TryGetFromCache(id, out var dtoInCache) && dtoInCache.Revision == revision)
                            {
                                Remove(id);
                                RemoveActualState(typedSession, id);
                            }
                       }

                       // The caller's answer depends only on the table. The cache handling above
                       // does not change the returned value.
                       return result;
                   }
                }
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Существует ли указанный объект.
        /// </summary>
        /// <param name="session">Объект сессии мапперов.</param>
        public virtual async ValueTask<bool> ExistsRevisionAsync(
            IMappersSession session,
            long id,
            long revision,
            CancellationToken cancellationToken = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                   command.CommandType = CommandType.Text;
                   // The same SQL and the same two cache rules as ExistsRevision apply here, with
                   // each database step awaited and cancellable.
                   command.CommandText = @"SELECT 1 FROM th_navigation_aggregates WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";
                   var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                   command.Parameters.Add(parameterId);
                   var parameterRevision = new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
                   command.Parameters.Add(parameterRevision);
                   await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                   await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
                   {
                       var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                       // A match drops a cached DTO whose revision differs, while no match drops a
                       // cached DTO whose revision equals the one requested.
                       if (result)
                       {
                            if (TryGetFromCache(id, out var dtoInCache) && dtoInCache.Revision != revision)
                            {
                                Remove(id);
                                RemoveActualState(typedSession, id);
                            }
                       }
                       else
                       {
                            if (TryGetFromCache(id, out var dtoInCache) && dtoInCache.Revision == revision)
                            {
                                Remove(id);
                                RemoveActualState(typedSession, id);
                            }
                       }

                       return result;
                   }
                }
            }
            catch (Exception exception)
            {
                var exceptionConverted = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Получить индексы GetRaw-колонок в порядке их появления в GetRaw-запросе.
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
            // Each index is looked up by column name. ReadRaw, however, reads the fields in a
            // fixed order, and SequentialAccess requires that order to be ascending. The SELECT
            // lists used with this helper must therefore keep Id, Revision, CreateDate,
            // ModificationDate, EventId, Data, TachographId, CustomerId in this sequence. A column
            // missing from the result makes GetOrdinal throw.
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
        /// Получить индексы колонок по их названию.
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
            // This is the same name-to-ordinal lookup as GetColumnIndexesRaw. Get, GetAsync,
            // GetEnumerator and GetEnumeratorPage pair it with Read, while the Raw methods pair
            // the Raw helpers with each other.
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
        /// Прочитать объект.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual ReadRaw(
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
            // Each call creates a fresh DTO for the current row. The fields are filled strictly in
            // SELECT order, as SequentialAccess requires.
            var result = new SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual();
            result.Id = reader.GetInt64(indexId);
            result.Revision = reader.GetInt64(indexRevision);
            // The two timestamps come back as DateTime values. New and Update bind the same fields
            // as NpgsqlDbType.Timestamp.
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.ModificationDate = reader.GetDateTime(indexModificationDate);
            // EventId is the only column tested for NULL. A NULL becomes the default of the
            // property's type, and any other value is read as Int64. The test and the read happen
            // on the same column, so the sequential order is kept.
            if (reader.IsDBNull(indexEventId)) { result.EventId = default; } else { result.EventId = reader.GetInt64(indexEventId); }
            // Data is read with GetValue and cast to byte[], so rows are expected to hold a value
            // here. A NULL would come back as DBNull, which the cast rejects.
            result.Data = (byte[])reader.GetValue(indexData);
            // TachographId and CustomerId are read with GetInt64 without a NULL test, so these
            // columns must also be non-NULL for the read to succeed.
            result.TachographId = reader.GetInt64(indexTachographId);
            result.CustomerId = reader.GetInt64(indexCustomerId);

            return result;
        }

        /// <summary>
        /// Прочитать объект.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual Read(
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
            // Read applies the same field-by-field mapping and the same NULL rules as ReadRaw.
            var result = new SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual();
            result.Id = reader.GetInt64(indexId);
            result.Revision = reader.GetInt64(indexRevision);
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.ModificationDate = reader.GetDateTime(indexModificationDate);
            if (reader.IsDBNull(indexEventId)) { result.EventId = default; } else { result.EventId = reader.GetInt64(indexEventId); }
            result.Data = (byte[])reader.GetValue(indexData);
            result.TachographId = reader.GetInt64(indexTachographId);
            result.CustomerId = reader.GetInt64(indexCustomerId);

            return result;
        }

        /// <summary>
        /// Получить объект.
        /// </summary>
        public virtual SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual Get(IHostMappersSession hostMappersSession, long id)
        {
            if (hostMappersSession == null) throw new ArgumentNullException(nameof(hostMappersSession));
            try
            {
                // A cache hit returns at once. The host is not asked for a session and the table
                // is not queried.
                if (TryGetFromCache(id, out var dto)) { return dto; }

                // The mappers session is requested from the host only after the cache lookup has
                // missed.
                var typedSession = (IPostgreSqlMappersSession)hostMappersSession.GetMappersSession();
                using (var command = typedSession.CreateCommand())
                {
                   command.CommandType = CommandType.Text;
                   command.CommandText = 
                   @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_navigation_aggregates WHERE
(Id = @Id)";
                    // The id parameter is typed Bigint to match the Id column, as in every other
                    // query of this class.
                    var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                    command.Parameters.Add(parameterId);
                   command.Prepare();

                   using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                   {
                       // A missing row produces null. Unlike GetRaw, Get does not call Remove or
                       // RemoveActualState in this case.
                       if (!reader.Read()) { return null; }
                       int indexId,
                       indexRevision,
                       indexCreateDate,
                       indexModificationDate,
                       indexEventId,
                       indexData,
                       indexTachographId,
                       indexCustomerId;
                       // The ordinals are resolved after Read has confirmed that a row exists, so
                       // an empty result returns before any column lookup.
                       GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
                       var result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                       // The revision read from the table goes to SeedRevision. AddActualState is
                       // then called with the session and the DTO before the DTO is returned to
                       // the caller.
                       SeedRevision(result.Revision);
                       AddActualState(typedSession, result);
                       return result;
                   }
                }
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Получить объект.
        /// </summary>
        public virtual async ValueTask<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetAsync(
            IHostMappersSession hostMappersSession,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (hostMappersSession == null) throw new ArgumentNullException(nameof(hostMappersSession));
            try
            {
            // As in Get, the cache is consulted before GetMappersSessionAsync, so a hit completes
            // without awaiting anything.
            if (TryGetFromCache(id, out var cachedDto)) { return cachedDto; }

                var session = await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false);
                
                var typedSession = (IPostgreSqlMappersSession)session;
                
                // These await using declarations dispose the command, and later the reader, when
                // the method scope ends, which happens after the return value is produced.
                // Disposal runs in reverse order, so the reader is released first and the command
                // second.
                await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
               command.CommandType = CommandType.Text;
               command.CommandText = 
               @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_navigation_aggregates WHERE
(Id = @Id)";
                var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameterId);
               await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

               await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
               // A failed ReadAsync produces null without any cache removal, matching the
               // synchronous Get.
               if (!await reader.ReadAsync(cancellationToken).ConfigureAwait(false)) { return null; }
               int indexId,
                   indexRevision,
                   indexCreateDate,
                   indexModificationDate,
                   indexEventId,
                   indexData,
                   indexTachographId,
                   indexCustomerId;
               // The same GetColumnIndexes and Read pair as Get is used, so both methods map a row
               // in the same way.
               GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
               var result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                // The bookkeeping order matches Get: SeedRevision first, then AddActualState, and
                // only then is the DTO handed back.
                SeedRevision(result.Revision);
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var exceptionConverted = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Получить объект по его id без учета доменного объекта.
        /// </summary>
        public virtual SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual GetRaw(IMappersSession session, long id)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
                // GetRaw takes an IMappersSession directly and never calls TryGetFromCache, so
                // each call queries the table.
                var typedSession = (IPostgreSqlMappersSession)session;
                using (var command = typedSession.CreateCommand())
                {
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
FROM th_navigation_aggregates WHERE (Id = @Id)";
                    var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                    command.Parameters.Add(parameterId);
                    command.Prepare();

                    using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
                    {
                        // A found row is mapped with GetColumnIndexesRaw and ReadRaw, and then
                        // goes through SeedRevision and AddActualState, like a row read by Get.
                        if (reader.Read())
                        {
                            int indexId,
                            indexRevision,
                            indexCreateDate,
                            indexModificationDate,
                            indexEventId,
                            indexData,
                            indexTachographId,
                            indexCustomerId;
                            GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
                            var result = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                            SeedRevision(result.Revision);
                            AddActualState(typedSession, result);
                            return result;
                        }
                        else
                        {
                            // A missing row leads to Remove and RemoveActualState for the id, and
                            // the method then returns null. This is the same removal step that the
                            // existence checks use.
                            Remove(id);
                            RemoveActualState(typedSession, id);
                        }

                        return null;
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Получить объект по его id без учета доменного объекта.
        /// </summary>
        public virtual async ValueTask<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // The awaited form of GetRaw behaves the same way: no cache lookup, bookkeeping on
                // a hit, and removal on a miss.
                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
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
FROM th_navigation_aggregates WHERE (Id = @Id)";
                    var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                    command.Parameters.Add(parameterId);
                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                    await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
                    {
                        // When the row exists, the Raw ordinal and read helpers map it and the
                        // same bookkeeping follows. Otherwise the method falls into the removal
                        // branch.
                        if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                        {
                            int indexId,
                            indexRevision,
                            indexCreateDate,
                            indexModificationDate,
                            indexEventId,
                            indexData,
                            indexTachographId,
                            indexCustomerId;
                            GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
                            var result = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                            SeedRevision(result.Revision);
                            AddActualState(typedSession, result);
                            return result;
                        }
                        else
                        {
                            Remove(id);
                            RemoveActualState(typedSession, id);
                        }

                        return null;
                    }
                }
            }
            catch (Exception exception)
            {
                var exceptionConverted = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Обновить указанный объект.
        /// </summary>
        public virtual SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual Update(
            IMappersSession session,
            SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoChanged data)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            if (data == null) throw new ArgumentNullException(nameof(data));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // The returned DTO copies every field from data but takes a fresh Revision from
                // NewRevision. That revision is obtained before any SQL runs.
                var result = new SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual {
                Id = data.Id,
                Revision = NewRevision(),
                CreateDate = data.CreateDate,
                ModificationDate = data.ModificationDate,
                EventId = data.EventId,
                Data = data.Data,
                TachographId = data.TachographId,
                CustomerId = data.CustomerId };
                using (var command = typedSession.CreateCommand())
                {
                    command.CommandType = CommandType.Text;
                    // The SET clause is assembled with AppendLine, which puts one assignment on
                    // each line. The leading comma on each later assignment joins them into a
                    // valid list.
                    var sqlSb = new System.Text.StringBuilder();
                    sqlSb.Append(@"UPDATE th_navigation_aggregates SET ");
            // Only Revision, ModificationDate, EventId and Data are written. CreateDate,
            // TachographId and CustomerId keep their stored values, even though the returned DTO
            // carries the values taken from data.
            sqlSb.AppendLine(@"Revision = @New_Revision");
            sqlSb.AppendLine(@", ModificationDate = @ModificationDate");
            // ModificationDate is bound as NpgsqlDbType.Timestamp, which is timestamp without time
            // zone.
            var parameter_ModificationDate = new NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
            command.Parameters.Add(parameter_ModificationDate);
            sqlSb.AppendLine(@", EventId = @EventId");
            // A null EventId must be sent as DBNull.Value, the ADO.NET marker for SQL NULL. The
            // untyped Add overload is used here because the value may be either a number or that
            // marker.
            if (result.EventId == null)
            {
                command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
            }
            else
            {
                command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
            }
            sqlSb.AppendLine(@", Data = @Data");
            command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
                    // The WHERE clause is the concurrency guard: the row changes only if it still
                    // holds the revision the caller read. For example, data.Revision is 4 and
                    // NewRevision yields 9. If another writer has already moved the row to 5, no
                    // row matches, zero rows are affected and the check below throws.
                    sqlSb.Append(@" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
                    command.CommandText = sqlSb.ToString();

                    // The parameters are added after the text is built. Npgsql binds @-named
                    // parameters by name, so their order in the collection does not have to follow
                    // the SQL.
                    var parameterOldRevision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                    command.Parameters.Add(parameterOldRevision);
                    // @New_Revision carries the value already stored in result.Revision, so the
                    // table and the returned DTO agree once the update succeeds.
                    var parameterRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                    command.Parameters.Add(parameterRevision);
                    var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameterId);

                    command.Prepare();

                    // Any count other than exactly one affected row raises
                    // InvalidOperationException. Zero rows means either the id or the old revision
                    // did not match. The catch passes this exception to the policy like any other
                    // error.
                    if (command.ExecuteNonQuery() != 1)
                    {
                        throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                    }
                }

                // AddActualState runs only after the update has succeeded, and it receives the DTO
                // carrying the new revision.
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Обновить указанный объект.
        /// </summary>
        public virtual async ValueTask<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> UpdateAsync(
            IMappersSession session,
            SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoChanged data,
            CancellationToken cancellationToken = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            if (data == null) throw new ArgumentNullException(nameof(data));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                var result = new SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual {
                Id = data.Id,
                Revision = NewRevision(),
                CreateDate = data.CreateDate,
                ModificationDate = data.ModificationDate,
                EventId = data.EventId,
                Data = data.Data,
                TachographId = data.TachographId,
                CustomerId = data.CustomerId };
                // The statement, the parameters and the single-row check are the same as in
                // Update, with each database step awaited.
                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = CommandType.Text;
                    var sqlSb = new System.Text.StringBuilder();
                    sqlSb.Append(@"UPDATE th_navigation_aggregates SET ");
            sqlSb.AppendLine(@"Revision = @New_Revision");
            sqlSb.AppendLine(@", ModificationDate = @ModificationDate");
            var parameter_ModificationDate = new NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
            command.Parameters.Add(parameter_ModificationDate);
            sqlSb.AppendLine(@", EventId = @EventId");
            if (result.EventId == null)
            {
                command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
            }
            else
            {
                command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
            }
            sqlSb.AppendLine(@", Data = @Data");
            command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
                    sqlSb.Append(@" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
                    command.CommandText = sqlSb.ToString();

                    var parameterOldRevision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                    command.Parameters.Add(parameterOldRevision);
                    var parameterRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                    command.Parameters.Add(parameterRevision);
                    var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameterId);

                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                    // As in Update, any count other than one is treated as a concurrent change and
                    // raises InvalidOperationException.
                    if (await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false) != 1)
                    {
                        throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                    }
                }

                // The DTO with the new revision is handed to AddActualState only after the row
                // count check has passed.
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var exceptionConverted = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Добавить несколько объектов.
        /// </summary>
        public virtual void BulkInsert(IMappersSession session, IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoNew> data)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            // Only the sequence reference is checked for null here. This method does not inspect
            // the items themselves.
            if (data == null) throw new ArgumentNullException(nameof(data));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // Each call creates a new BulkInsertDataReaderTachographNavigationAggregates and
                // passes it the typed session and the sequence. This method returns nothing and
                // calls neither SeedRevision nor AddActualState.
                new BulkInsertDataReaderTachographNavigationAggregates().Insert(typedSession, data);
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Добавить несколько объектов.
        /// </summary>
        public virtual async ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoNew> data, CancellationToken cancellationToken = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            if (data == null) throw new ArgumentNullException(nameof(data));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // The awaited form delegates to InsertAsync in the same way, passing the
                // cancellation token along.
                await new BulkInsertDataReaderTachographNavigationAggregates().InsertAsync(typedSession, data, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                var exceptionConverted = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Добавить указанный объект.
        /// </summary>
        public virtual SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual New(
            IMappersSession session,
            SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoNew data)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            if (data == null) throw new ArgumentNullException(nameof(data));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // A new row always starts at Constants.StartRevision. The Id is taken from data
                // and is not generated here.
                var result = new SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual {
                Id = data.Id,
                Revision = SydeVia.Wattle3.Mappers.Constants.StartRevision,
                CreateDate = data.CreateDate,
                ModificationDate = data.ModificationDate,
                EventId = data.EventId,
                Data = data.Data,
                TachographId = data.TachographId,
                CustomerId = data.CustomerId };
                using (var command = typedSession.CreateCommand())
                {

                    command.CommandType = CommandType.Text;
                    // All eight columns are inserted, and @New_Revision supplies the value of the
                    // Revision column.
                    command.CommandText = 
                    @"INSERT INTO th_navigation_aggregates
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

        var parameter_CreateDate = new NpgsqlParameter<System.DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
        command.Parameters.Add(parameter_CreateDate);
        var parameter_ModificationDate = new NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
        command.Parameters.Add(parameter_ModificationDate);
        // A null EventId is again sent as DBNull.Value, so the inserted row stores SQL NULL in
        // that column.
        if (result.EventId == null)
        {
            command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
        }
        else
        {
            command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
        }
        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
        var parameter_TachographId = new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
        command.Parameters.Add(parameter_TachographId);
        var parameter_CustomerId = new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
        command.Parameters.Add(parameter_CustomerId);
                   var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                   command.Parameters.Add(parameterId);
                   // The revision parameter is bound from StartRevision directly rather than from
                   // result, which yields the same value as the returned DTO.
                   var parameterRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = SydeVia.Wattle3.Mappers.Constants.StartRevision };
                   command.Parameters.Add(parameterRevision);

                   command.Prepare();

                   // The affected-row count is not examined here. A failed insert shows up only as
                   // an exception from ExecuteNonQuery, which the catch handles.
                   command.ExecuteNonQuery();
                }

                // The DTO goes to AddActualState only after the insert has run.
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }

        /// <summary>
        /// Добавить указанный объект.
        /// </summary>
        public virtual async ValueTask<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> NewAsync(
            IMappersSession session,
            SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoNew data,
            CancellationToken cancellationToken = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            if (data == null) throw new ArgumentNullException(nameof(data));
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                var result = new SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual {
                Id = data.Id,
                Revision = SydeVia.Wattle3.Mappers.Constants.StartRevision,
                CreateDate = data.CreateDate,
                ModificationDate = data.ModificationDate,
                EventId = data.EventId,
                Data = data.Data,
                TachographId = data.TachographId,
                CustomerId = data.CustomerId };
                // NewAsync is the awaited counterpart of New and uses the same SQL, parameters and
                // start revision.
                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                   command.CommandType = CommandType.Text;
                   command.CommandText = 
                   @"INSERT INTO th_navigation_aggregates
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
        
        var parameter_CreateDate = new NpgsqlParameter<System.DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
        command.Parameters.Add(parameter_CreateDate);
        var parameter_ModificationDate = new NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
        command.Parameters.Add(parameter_ModificationDate);
        if (result.EventId == null)
        {
            command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
        }
        else
        {
            command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
        }
        command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
        var parameter_TachographId = new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
        command.Parameters.Add(parameter_TachographId);
        var parameter_CustomerId = new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
        command.Parameters.Add(parameter_CustomerId);
                   var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                   command.Parameters.Add(parameterId);
                   var parameterRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = SydeVia.Wattle3.Mappers.Constants.StartRevision };
                   command.Parameters.Add(parameterRevision);

                   await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                   await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }

                // As in New, AddActualState follows the completed insert.
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                var exceptionConverted = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }
        #endregion

        #region Методы доступа к данным.

        /// <summary>
        /// Получить перечисление объектов.
        /// </summary>
        public virtual IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetEnumerator(
            IMappersSession session,
            IMapperSelectFilter selectFilter = default)
        {
            // This is an iterator, so none of its body runs until the first MoveNext. A null
            // session is therefore reported when enumeration starts, not when the method is
            // called.
            if (session == null) throw new ArgumentNullException(nameof(session));
            // The command is declared outside the try blocks so that the outer finally can release
            // it whichever step failed, including before it was created.
            NpgsqlCommand command = default;
            try
            {
                try
                {
                   var typedSession = (IPostgreSqlMappersSession)session;
                   command = typedSession.CreateCommand();
                   command.CommandType = CommandType.Text;
                   command.CommandText = 
                   @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_navigation_aggregates";
                   // ExpandCommand receives no where, order or limit text from here, only the
                   // caller's filter. The explicit cast makes a filter that is not an
                   // IPostgreSqlMapperSelectFilter throw InvalidCastException, while a null filter
                   // passes through as null.
                   ExpandCommand(command, where: default, orderBy: default, limit: default, (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var exceptionConverted = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                    throw exceptionConverted;
                }

                // The reader is declared before its try block so that the matching finally can see
                // it even when ExecuteReader never assigned it.
                NpgsqlDataReader reader = default;
                try
                {
                    int indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexEventId,
                        indexData,
                        indexTachographId,
                        indexCustomerId;
                    try
                    {
                        // Prepare, execution and the ordinal lookup share one guarded block. Their
                        // errors go through the policy before any item is yielded.
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
                    }
                    catch (Exception exception)
                    {
                        var exceptionConverted = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                        throw exceptionConverted;
                    }

                    // C# does not allow yield return inside a try block that has a catch. Each row
                    // is therefore read inside its own try/catch, and the item is yielded after
                    // that block.
                    while (true)
                    {
                        SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual item;
                        try
                        {
                            if (!reader.Read()) { break; }

                            item = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                            
                            // Rows from this enumerator receive SeedRevision only, and
                            // AddActualState is not called for them.
                            SeedRevision(item.Revision);
                        }
                        catch (Exception exception)
                        {
                            var exceptionConverted = m_exceptionPolicy.Apply(exception);
                            if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                            throw exceptionConverted;
                        }

                        // The reader stays open between items, so the caller consumes the rows
                        // while the query result is still being streamed.
                        yield return item;
                    }
                }
                finally
                {
                    // The finally blocks also run when a caller stops enumerating early, because
                    // disposing the enumerator executes pending finally blocks. The reader is
                    // released before the command.
                    reader.SilentDispose();
                }
            }
            finally
            {
                command.SilentDispose();
            }
        }

        /// <summary>
        /// Получить перечисление объектов по их id без учета доменного объекта.
        /// </summary>
        public virtual IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetEnumeratorRaw(
            IMappersSession session,
            IMapperSelectFilter selectFilter = default)
        {
            // This enumerator has the same structure, validation and disposal as GetEnumerator,
            // but maps rows with GetColumnIndexesRaw and ReadRaw.
            if (session == null) throw new ArgumentNullException(nameof(session));
            NpgsqlCommand command = default;
            try
            {
                try
                {
                   var typedSession = (IPostgreSqlMappersSession)session;
                   command = typedSession.CreateCommand();
                   command.CommandType = CommandType.Text;
                   command.CommandText = 
                   @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_navigation_aggregates";
                   // The filter cast follows the same rule as in GetEnumerator: a null filter is
                   // accepted and a foreign filter type throws.
                   ExpandCommand(command, where: default, orderBy: default, limit: default, (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var exceptionConverted = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                    throw exceptionConverted;
                }

                NpgsqlDataReader reader = default;
                try
                {
                    int indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexEventId,
                        indexData,
                        indexTachographId,
                        indexCustomerId;
                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
                    }
                    catch (Exception exception)
                    {
                        var exceptionConverted = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                        throw exceptionConverted;
                    }

                    while (true)
                    {
                        SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual item;
                        try
                        {
                            // A Read that returns false ends the loop, and control passes to the
                            // finally blocks.
                            if (!reader.Read()) { break; }

                            item = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                            
                            SeedRevision(item.Revision);
                        }
                        catch (Exception exception)
                        {
                            var exceptionConverted = m_exceptionPolicy.Apply(exception);
                            if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                            throw exceptionConverted;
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
        /// Получить перечисление объектов.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Code Smell", "S3218:Inner class members should not shadow outer class \"static\" or type members", Justification = "<Ожидание>")]
        public virtual IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetEnumeratorPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter selectFilter = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            // pageIndex counts from 1, and pageSize must lie in 1 to 1000. For example, 0 or 1001
            // throws ArgumentOutOfRangeException, which happens on the first MoveNext because this
            // is an iterator.
            if (pageIndex < 1) { throw new ArgumentOutOfRangeException(nameof(pageIndex)); }
            if ((pageSize < 1) || (pageSize > 1000)) { throw new ArgumentOutOfRangeException(nameof(pageSize)); }
            NpgsqlCommand command = default;
            try
            {
                try
                {
                   var typedSession = (IPostgreSqlMappersSession)session;
                   command = typedSession.CreateCommand();
                   command.CommandType = CommandType.Text;
                   command.CommandText = 
                   @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
EventId,
Data,
TachographId,
CustomerId
FROM th_navigation_aggregates";

            // The skip count is computed in long because the 1L operand promotes the product. For
            // example, pageIndex 3,000,000 with pageSize 1000 gives 2,999,999,000, which exceeds
            // int.MaxValue but fits in a long. With pageIndex 3 and pageSize 50 the skip is 100.
            var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = ((pageIndex - 1L) * pageSize) };
            command.Parameters.Add(parameterSkipCount);
            var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
            command.Parameters.Add(parameterPageSize);
                   // ExpandCommand is given ' Id DESC ' as the order text and a LIMIT/OFFSET text
                   // naming the two parameters above. With pageIndex 3 and pageSize 50, that text
                   // reads LIMIT 50 OFFSET 100.
                   ExpandCommand(command, where: default, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var exceptionConverted = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                    throw exceptionConverted;
                }

                NpgsqlDataReader reader = default;
                try
                {
                    int indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexEventId,
                        indexData,
                        indexTachographId,
                        indexCustomerId;
                    IPostgreSqlMappersSession typedSession;
                    try
                    {
                        command.Prepare();
                        // The session is cast again here because the typedSession of the first
                        // block is scoped to that block. This variable is needed after each read,
                        // for AddActualState.
                        typedSession = (IPostgreSqlMappersSession)session;
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
                    }
                    catch (Exception exception)
                    {
                        var exceptionConverted = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                        throw exceptionConverted;
                    }

                    while (true)
                    {
                        SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual item;
                        try
                        {
                            if (!reader.Read()) { break; }

                            item = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
                            
                            SeedRevision(item.Revision);
                        }
                        catch (Exception exception)
                        {
                            var exceptionConverted = m_exceptionPolicy.Apply(exception);
                            if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                            throw exceptionConverted;
                        }

                        // Unlike GetEnumerator, each page item is passed to AddActualState before
                        // it is yielded, so the call happens even if the caller never asks for the
                        // next item.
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
        /// Получить перечисление объектов.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Minor Code Smell", "S3218:Inner class members should not shadow outer class \"static\" or type members", Justification = "<Ожидание>")]
        public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter selectFilter = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            if (pageIndex < 1) { throw new ArgumentOutOfRangeException(nameof(pageIndex)); }
            // The same paging limits as GetEnumeratorPage apply, checked when enumeration begins.
            if ((pageSize < 1) || (pageSize > 1000)) { throw new ArgumentOutOfRangeException(nameof(pageSize)); }
            NpgsqlCommand command = default;
            try
            {
                try
                {
                   var typedSession = (IPostgreSqlMappersSession)session;
                   command = typedSession.CreateCommand();
                   command.CommandType = CommandType.Text;
                   // Only Id is selected, so no DTO is built and neither SeedRevision nor
                   // AddActualState is involved.
                   command.CommandText = 
                   @"SELECT Id FROM th_navigation_aggregates";

            var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = ((pageIndex - 1L) * pageSize) };
            command.Parameters.Add(parameterSkipCount);
            var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
            command.Parameters.Add(parameterPageSize);
                   // The ordering, the order text and the LIMIT/OFFSET parameters are the same as
                   // in GetEnumeratorPage. For the same arguments, filter and table contents, both
                   // methods therefore cover the same page of rows.
                   ExpandCommand(command, where: default, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
                }
                catch (Exception exception)
                {
                    var exceptionConverted = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                    throw exceptionConverted;
                }

                NpgsqlDataReader reader = default;
                try
                {
                    int indexId;
                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
                        // Id is the only column, so its ordinal is taken directly rather than
                        // through a helper.
                        indexId = reader.GetOrdinal("Id");
                    }
                    catch (Exception exception)
                    {
                        var exceptionConverted = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                        throw exceptionConverted;
                    }

                    while (true)
                    {
                        long value;
                        try
                        {
                            if (!reader.Read()) { break; }
                            // Each row yields its Id as a long. A value is read inside the guarded
                            // block and yielded outside it, following the same C# rule on yield
                            // and catch.
                            value = reader.GetInt64(indexId);
                        }
                        catch (Exception exception)
                        {
                            var exceptionConverted = m_exceptionPolicy.Apply(exception);
                            if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                            throw exceptionConverted;
                        }
                        yield return value;
                    }
                }
                finally
                {
                    // As in the other enumerators, the reader is released first and the command is
                    // released in the outer finally, also on early exit.
                    reader.SilentDispose();
                }
            }
            finally
            {
                command.SilentDispose();
            }
        }

        /// <summary>
        /// Вернуть количество объетов.
        /// </summary>
        public virtual long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = default)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));
            try
            {
                using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
                {
                   command.CommandType = CommandType.Text;
                   // COUNT(*) returns bigint, which Npgsql reads back as a long, matching the cast
                   // below.
                   command.CommandText = @"SELECT COUNT(*) FROM th_navigation_aggregates";
                   // Here the filter is converted with as, so a filter of another type becomes
                   // null instead of throwing as it does in the enumerators. Only selectFilter and
                   // limit are named, so the other ExpandCommand arguments keep their defaults.
                   ExpandCommand(command, selectFilter: selectFilter as IPostgreSqlMapperSelectFilter, limit: default);
                   command.Prepare();

                   // ExecuteScalar returns the single count. An empty table, or a filter that
                   // matches nothing, gives 0.
                   return (long)command.ExecuteScalar();
                }
            }
            catch (Exception exception)
            {
                var exceptionConverted = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionConverted, exception)) { throw; }
                throw exceptionConverted;
            }
        }
        #endregion
    }
}
