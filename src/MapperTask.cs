/*
 * Reads and writes task records in the PostgreSQL table Task, turning rows into TaskDtoActual and
 * writing TaskDtoNew and TaskDtoChanged. Ids come from the Sequence_Task sequence. Rows whose
 * Available column is false are hidden from the ordinary queries and seen only by the Raw
 * variants. Reads and writes keep base-class state in step through TryGetFromCache,
 * AddActualState, Remove, RemoveActualState, SeedRevision and NewRevision. Updates match on the
 * old revision, and every method passes failures to m_exceptionPolicy, which decides whether the
 * original exception or a replacement is thrown.
 */
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using Npgsql;
using NpgsqlTypes;
using SydeVia.Wattle3.Primitives.ComplexIdentity;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Utils;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements.Primitives;


namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <inheritdoc cref="IMapperTask"/>
    [MapperImplementation("986dd31b-b3f5-407f-b5c6-cf1fa6d5acf6")]
    public class MapperTask
        : BasePostgreSqlMapper<TaskDtoActual>,
          IMapperTask
    {
        /// <summary>
        /// Builds the mapper without an infrastructure monitor or an actual-state memory cache. It
        /// passes the same description and WellknownMappers.Task id as the other constructor, so
        /// both construction paths map the same table.
        /// </summary>
        public MapperTask(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
            : base("Маппер данных состояния доменного объекта 'Задание' в БД",
                  WellknownMappers.Task,
                  selectFilterFactory,
                  exceptionPolicy)
        {
            // Each constructor creates its own partitions manager with the table name "Task". The
            // arguments are repeated in both constructors, so a change to one must also be made in
            // the other.
            Partitions = new PartitionsManager(exceptionPolicy,
                "Task",
                Level.Level2,
                false);
        }

        /// <summary>
        /// Optional monitor and memory cache are passed straight to the base class. When both are
        /// null, the only difference from the two-argument constructor is which base constructor
        /// receives the call.
        /// </summary>
        public MapperTask(IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
            IInfrastructureMonitorMapper? infrastructureMonitor = null,
            IMemoryCache<TaskDtoActual, long>? actualDtoMemoryCache = null)
            : base("Маппер данных состояния доменного объекта 'Задание' в БД",
                WellknownMappers.Task,
                selectFilterFactory,
                exceptionPolicy,
                infrastructureMonitor,
                actualDtoMemoryCache)
        {
            Partitions = new PartitionsManager(exceptionPolicy,
                "Task",
                Level.Level2,
                false);
        }

        /// <inheritdoc/>
        public string TableName => "Task";

        /// <inheritdoc/>
        public IPartitionsManager Partitions
        {
            // Set only by the constructors through the private setter, so the manager stays the
            // same object for the mapper's whole lifetime.
            get;
            private set;
        }

        /// <inheritdoc/>
        public virtual void Initialize(IMappers mappers)
        {
            // The null check runs outside the try block, so the exception policy never sees
            // ArgumentNullException.
            if (mappers == null)
            {
                throw new ArgumentNullException(nameof(mappers));
            }

            try
            {


            }
            catch (Exception exception)
            {
                // Shared failure pattern: the policy gets the caught exception first. When it
                // returns the same object, ExceptionDispatchInfo rethrows it with its original
                // stack trace. When it returns a different object, that object is thrown instead.
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    // Capture(...).Throw() never returns. The following throw is reached only on
                    // the replacement branch, and it also satisfies the compiler's requirement
                    // that the catch block must end in a throw.
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual long GetNextId(IMappersSession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // The session must be the PostgreSQL implementation. Any other IMappersSession
                // fails this cast with InvalidCastException, which then goes through the exception
                // policy like any other failure.
                using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = "SELECT NEXTVAL('Sequence_Task');";
                command.Prepare();
                // NEXTVAL returns a PostgreSQL bigint, which Npgsql reads back as a boxed long, so
                // the unboxing cast matches. Each call uses up one sequence value, even when the
                // caller's transaction later rolls back, because sequences in PostgreSQL are not
                // transactional.
                return (long)command.ExecuteScalar()!;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // A zero or negative count is rejected before any database work. GENERATE_SERIES(1, 0)
            // would simply return no rows, so without this check an empty list would come back
            // silently.
            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;
                // Checks for cancellation before the command is created, so a request that is
                // already cancelled costs no round trip.
                cancellationToken.ThrowIfCancellationRequested();


                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // GENERATE_SERIES produces one row per number from 1 to @count, and NEXTVAL is
                // evaluated once per row. For example, with count = 3 and the sequence last at
                // 100, the reader yields 101, 102 and 103, though the query has no ORDER BY to fix
                // their order.
                command.CommandText = "SELECT NEXTVAL('Sequence_Task') AS Id FROM GENERATE_SERIES(1, @count);";
                command.Parameters.Add("@count", NpgsqlDbType.Integer).Value = count;
                command.Prepare();

                // SequentialAccess requires the columns of each row to be read in increasing
                // ordinal order. Here only one column is read, so this holds trivially.
                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);

                // The ordinal is looked up once by the alias Id, so the loop does not depend on
                // column position.
                int indexId = reader.GetOrdinal("Id");

                // Pre-sizing to count avoids list growth, because the query returns exactly count
                // rows.
                var result = new List<long>(count);
                while (reader.Read())
                {
                    // Cancellation is also checked between rows. The sequence values already taken
                    // are not returned to the sequence when this throws.
                    cancellationToken.ThrowIfCancellationRequested();
                    long id = reader.GetInt64(indexId);
                    result.Add(id);
                }

                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual async ValueTask<long> GetNextIdAsync(IMappersSession session,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // Async twin of GetNextId. Command creation, execution and disposal are awaited,
                // ConfigureAwait(false) avoids resuming on a captured context, and the token
                // reaches both creation and execution.
                await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = "SELECT NEXTVAL('Sequence_Task');";
                command.Prepare();
                // Same bigint-to-long unboxing as the synchronous version. The null-forgiving
                // operator relies on NEXTVAL always yielding a value.
                long result = (long)(await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false))!;
                return result;
            }
            catch (Exception exception)
            {
                // The async methods use ApplyAsync with the caller's token. Otherwise they rethrow
                // or replace the exception in the same way as the synchronous methods.
                Exception preparedException = await
                    m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual bool Exists(IMappersSession session,
            long id)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // Existence means a row with this id whose Available flag is true. A row marked
                // unavailable counts as absent here, unlike in ExistsRaw.
                var typedSession = (IPostgreSqlMappersSession)session;

                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // LIMIT 1 stops the scan at the first match. The method only checks whether a row
                // came back, not what it contains.
                command.CommandText = "SELECT 1 FROM Task WHERE (Id = @Id) AND (Available = @Available) LIMIT 1";
                // Parameters are bound by name, so the order in which they are added does not have
                // to match their order in the SQL text.
                var parameter1 = new NpgsqlParameter<bool>("@Available", NpgsqlDbType.Boolean) { TypedValue = true };
                command.Parameters.Add(parameter1);
                var parameter2 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter2);
                command.Prepare();

                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);

                // Read returns true exactly when a matching row exists, and this boolean is the
                // method's result.
                bool result = reader.Read();
                if (!result)
                {
                    // On a miss, the id is passed to Remove and RemoveActualState. No cached state
                    // then outlives a row that the database no longer reports as available. The
                    // cache is never consulted on a hit.
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual async ValueTask<bool> ExistsAsync(IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                await using var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                // Same query and eviction rule as Exists. The token reaches command creation,
                // PrepareAsync, ExecuteReaderAsync and ReadAsync.
                command.CommandText = "SELECT 1 FROM Task WHERE (Id = @Id) AND (Available = @Available) LIMIT 1";
                var parameter1 = new NpgsqlParameter<bool>("@Available", NpgsqlDbType.Boolean) { TypedValue = true };
                command.Parameters.Add(parameter1);
                var parameter2 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter2);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess,
                    cancellationToken).ConfigureAwait(false);

                // A miss leads to the same synchronous Remove and RemoveActualState calls as the
                // synchronous version.
                bool result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                if (!result)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = await
                    m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual bool ExistsRaw(IMappersSession session,
            long id)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // No Available condition: a row that exists but is marked unavailable still makes
                // this return true.
                command.CommandText = "SELECT 1 FROM Task WHERE (Id = @Id) LIMIT 1";
                var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter1);
                command.Prepare();

                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);

                // Only a missing row evicts here. An unavailable row returns true and leaves any
                // cached state untouched, even though Get would not return that row.
                bool result = reader.Read();
                if (!result)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual async ValueTask<bool> ExistsRawAsync(IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                await using var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = "SELECT 1 FROM Task WHERE (Id = @Id) LIMIT 1";
                var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter1);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess,
                    cancellationToken).ConfigureAwait(false);

                bool result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                if (!result)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = await
                    m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual bool ExistsRevision(IMappersSession session,
            long id,
            long revision)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // Matches only when the row is available and its stored revision equals the
                // requested one. Any other revision gives false.
                command.CommandText = "SELECT 1 FROM Task WHERE (Id = @Id) AND (Available = @Available) AND (Revision = @Revision) LIMIT 1";
                var parameter1 = new NpgsqlParameter<bool>("@Available", NpgsqlDbType.Boolean) { TypedValue = true };
                command.Parameters.Add(parameter1);
                var parameter2 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter2);
                var parameter3 = new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
                command.Parameters.Add(parameter3);
                command.Prepare();

                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);

                bool result = reader.Read();
                // Cache rule: on a match, a cached copy with a different revision is dropped. On
                // no match, a cached copy with the requested revision is dropped. Example with the
                // row at revision 8: asking for 8 while the cache holds 7 returns true and drops
                // 7. Asking for 7 while the cache holds 7 returns false and drops 7. Asking for 6
                // while the cache holds 8 returns false and keeps 8.
                if (result)
                {
                    // TryGetFromCache reads base-class state and does not touch the database, so
                    // this comparison adds no round trip.
                    if (TryGetFromCache(id, out var cachedActualDto))
                    {
                        if (cachedActualDto.Revision != revision)
                        {
                            Remove(id);
                            RemoveActualState(typedSession, id);
                        }
                    }
                }
                else
                {
                    // Only a cached copy with exactly the requested revision is known to be
                    // outdated. A cached copy with some other revision may still match the row, so
                    // it is kept.
                    if (TryGetFromCache(id, out var cachedActualDto))
                    {
                        if (cachedActualDto.Revision == revision)
                        {
                            Remove(id);
                            RemoveActualState(typedSession, id);
                        }
                    }
                }
                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual async ValueTask<bool> ExistsRevisionAsync(IMappersSession session,
            long id,
            long revision,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                await using var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                // Async twin of ExistsRevision with the same three-parameter query.
                command.CommandText = "SELECT 1 FROM Task WHERE (Id = @Id) AND (Available = @Available) AND (Revision = @Revision) LIMIT 1";
                var parameter1 = new NpgsqlParameter<bool>("@Available", NpgsqlDbType.Boolean) { TypedValue = true };
                command.Parameters.Add(parameter1);
                var parameter2 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter2);
                var parameter3 = new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
                command.Parameters.Add(parameter3);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess,
                    cancellationToken).ConfigureAwait(false);

                // The cache comparisons below are synchronous and follow the same cases as
                // ExistsRevision.
                bool result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
                if (result)
                {
                    if (TryGetFromCache(id, out var cachedActualDto))
                    {
                        if (cachedActualDto.Revision != revision)
                        {
                            Remove(id);
                            RemoveActualState(typedSession, id);
                        }
                    }
                }
                else
                {
                    if (TryGetFromCache(id, out var cachedActualDto))
                    {
                        if (cachedActualDto.Revision == revision)
                        {
                            Remove(id);
                            RemoveActualState(typedSession, id);
                        }
                    }
                }
                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = await
                    m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <summary>
        /// Resolves the ordinals for the Raw column list, which includes Available. The out
        /// parameters must be passed back to ReadRaw in this same order.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexesRaw(NpgsqlDataReader reader,
            out int indexId,
            out int indexAvailable,
            out int indexRevision,
            out int indexCreateDate,
            out int indexModificationDate,
            out int indexState,
            out int indexStateDetails,
            out int indexData,
            out int indexDetails,
            out int indexCount,
            out int indexDataType)
        {
            // Column names must match the aliases in the SELECT text exactly. An unknown name
            // makes GetOrdinal throw, and the calling method sends that through the exception
            // policy.
            indexId = reader.GetOrdinal("Id");
            indexAvailable = reader.GetOrdinal("Available");
            indexRevision = reader.GetOrdinal("Revision");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexModificationDate = reader.GetOrdinal("ModificationDate");
            indexState = reader.GetOrdinal("State");
            indexStateDetails = reader.GetOrdinal("StateDetails");
            indexData = reader.GetOrdinal("Data");
            indexDetails = reader.GetOrdinal("Details");
            indexCount = reader.GetOrdinal("Count");
            indexDataType = reader.GetOrdinal("DataType");
        }

        /// <summary>
        /// Resolves the ordinals for queries that leave Available out of the SELECT list because
        /// their WHERE clause already requires it to be true.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexes(NpgsqlDataReader reader,
            out int indexId,
            out int indexRevision,
            out int indexCreateDate,
            out int indexModificationDate,
            out int indexState,
            out int indexStateDetails,
            out int indexData,
            out int indexDetails,
            out int indexCount,
            out int indexDataType)
        {
            indexId = reader.GetOrdinal("Id");
            indexRevision = reader.GetOrdinal("Revision");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexModificationDate = reader.GetOrdinal("ModificationDate");
            indexState = reader.GetOrdinal("State");
            indexStateDetails = reader.GetOrdinal("StateDetails");
            indexData = reader.GetOrdinal("Data");
            indexDetails = reader.GetOrdinal("Details");
            indexCount = reader.GetOrdinal("Count");
            indexDataType = reader.GetOrdinal("DataType");
        }

        /// <summary>
        /// Builds a DTO from a row of a Raw query. All of the callers open their readers with
        /// SequentialAccess.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TaskDtoActual ReadRaw(NpgsqlDataReader reader,
            int indexId,
            int indexAvailable,
            int indexRevision,
            int indexCreateDate,
            int indexModificationDate,
            int indexState,
            int indexStateDetails,
            int indexData,
            int indexDetails,
            int indexCount,
            int indexDataType)
        {
            var result = new TaskDtoActual();
            // The fields are read in the same order as the columns in the Raw SELECT list. Under
            // SequentialAccess, reading an earlier column after a later one throws, so reordering
            // these lines or the SELECT text breaks the read.
            result.Id = reader.GetInt64(indexId);
            result.Available = reader.GetBoolean(indexAvailable);
            result.Revision = reader.GetInt64(indexRevision);
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.ModificationDate = reader.GetDateTime(indexModificationDate);
            result.State = reader.GetInt16(indexState);
            result.StateDetails = reader.GetInt16(indexStateDetails);
            // Data is read through GetValue and cast to byte[], so this column must come back as
            // bytea. A NULL value would arrive as DBNull and make the cast throw.
            result.Data = (byte[])reader.GetValue(indexData);
            // Details is the only column checked for NULL. Every other getter here throws if its
            // column holds NULL.
            if (reader.IsDBNull(indexDetails))
            {
                result.Details = null;
            }
            else
            {
                result.Details = reader.GetString(indexDetails);
            }
            result.Count = reader.GetInt32(indexCount);
            result.DataType = reader.GetInt32(indexDataType);
            return result;
        }

        /// <summary>
        /// Row reader for the filtered queries. The columns are again read strictly in SELECT
        /// order, matching GetColumnIndexes.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TaskDtoActual Read(NpgsqlDataReader reader,
            int indexId,
            int indexRevision,
            int indexCreateDate,
            int indexModificationDate,
            int indexState,
            int indexStateDetails,
            int indexData,
            int indexDetails,
            int indexCount,
            int indexDataType)
        {
            var result = new TaskDtoActual();
            result.Id = reader.GetInt64(indexId);
            // Available is not selected by these queries. Every query that uses Read filters on
            // Available = true, so the flag is filled in as true rather than read.
            result.Available = true;
            result.Revision = reader.GetInt64(indexRevision);
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.ModificationDate = reader.GetDateTime(indexModificationDate);
            result.State = reader.GetInt16(indexState);
            result.StateDetails = reader.GetInt16(indexStateDetails);
            result.Data = (byte[])reader.GetValue(indexData);
            if (reader.IsDBNull(indexDetails))
            {
                result.Details = null;
            }
            else
            {
                result.Details = reader.GetString(indexDetails);
            }
            result.Count = reader.GetInt32(indexCount);
            result.DataType = reader.GetInt32(indexDataType);
            return result;
        }

        /// <inheritdoc/>
        public virtual TaskDtoActual? Get(IHostMappersSession hostMappersSession,
            long id)
        {
            if (hostMappersSession == null)
            {
                throw new ArgumentNullException(nameof(hostMappersSession));
            }

            try
            {
                // A cache hit returns before a mappers session is even requested from the host. A
                // miss goes to the database.
                if (TryGetFromCache(id, out var cachedActualDto))
                {
                    return cachedActualDto;
                }

                // GetMappersSession is called only on a cache miss, so hits never need a database
                // session.
                var typedSession = (IPostgreSqlMappersSession)hostMappersSession.GetMappersSession();

                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // The query selects no Available column because the WHERE clause already requires
                // it to be true. That is why Read and GetColumnIndexes are used below instead of
                // the Raw pair.
                command.CommandText = "SELECT\r\nId,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nState,\r\nStateDetails,\r\nData,\r\nDetails,\r\nCount,\r\nDataType\r\nFROM Task WHERE\r\n(Id = @Id)\r\nAND (Available = @Old_Available)";
                var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter1);
                var parameter2 = new NpgsqlParameter<bool>("@Old_Available", NpgsqlDbType.Boolean) { TypedValue = true };
                command.Parameters.Add(parameter2);
                command.Prepare();

                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);

                // The ordinals are resolved after the first Read, so they are looked up only when
                // a row exists. At most one row is expected for an id.
                if (reader.Read())
                {
                    GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexState, out var indexStateDetails, out var indexData, out var indexDetails, out var indexCount, out var indexDataType);
                    var result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexState, indexStateDetails, indexData, indexDetails, indexCount, indexDataType);
                    SeedRevision(result.Revision);
                    AddActualState(typedSession, result);
                    return result;
                }
                // An id that is missing or unavailable returns null without evicting anything.
                // Exists and GetRaw are the calls that clear stale cached state.
                return null;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual async ValueTask<TaskDtoActual?> GetAsync(IHostMappersSession hostMappersSession,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (hostMappersSession == null)
            {
                throw new ArgumentNullException(nameof(hostMappersSession));
            }

            try
            {
                // The same cache-first rule as Get applies, and a hit completes synchronously
                // without awaiting anything.
                if (TryGetFromCache(id, out var cachedActualDto))
                {
                    return cachedActualDto;
                }

                // The mappers session is obtained asynchronously and only on a cache miss, then
                // cast to the PostgreSQL session type.
                var typedSession = (IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken)
                    .ConfigureAwait(false);

                await using var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = "SELECT\r\nId,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nState,\r\nStateDetails,\r\nData,\r\nDetails,\r\nCount,\r\nDataType\r\nFROM Task WHERE\r\n(Id = @Id)\r\nAND (Available = @Old_Available)";
                var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter1);
                var parameter2 = new NpgsqlParameter<bool>("@Old_Available", NpgsqlDbType.Boolean) { TypedValue = true };
                command.Parameters.Add(parameter2);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess,
                    cancellationToken).ConfigureAwait(false);

                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexState, out var indexStateDetails, out var indexData, out var indexDetails, out var indexCount, out var indexDataType);
                    var result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexState, indexStateDetails, indexData, indexDetails, indexCount, indexDataType);
                    SeedRevision(result.Revision);
                    AddActualState(typedSession, result);
                    return result;
                }
                return null;
            }
            catch (Exception exception)
            {
                Exception preparedException = await
                    m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual TaskDtoActual? GetRaw(IMappersSession session,
            long id)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // GetRaw never consults the cache. It always queries the table, so it can be used
                // to reload state regardless of what is cached.
                var typedSession = (IPostgreSqlMappersSession)session;

                using var command = typedSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // No Available filter: an unavailable row is returned too, with Available read
                // from the column.
                command.CommandText = "SELECT\r\nId,\r\nAvailable,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nState,\r\nStateDetails,\r\nData,\r\nDetails,\r\nCount,\r\nDataType\r\nFROM Task WHERE (Id = @Id)";
                var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter1);
                command.Prepare();

                using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);

                if (reader.Read())
                {
                    GetColumnIndexesRaw(reader, out var indexId, out var indexAvailable, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexState, out var indexStateDetails, out var indexData, out var indexDetails, out var indexCount, out var indexDataType);
                    // Ordinals come from GetColumnIndexesRaw because this SELECT list includes
                    // Available at position 1.
                    var result = ReadRaw(reader, indexId, indexAvailable, indexRevision, indexCreateDate, indexModificationDate, indexState, indexStateDetails, indexData, indexDetails, indexCount, indexDataType);
                    SeedRevision(result.Revision);
                    // Only an available row is registered as actual state. An unavailable one is
                    // returned to the caller but evicted, so that Get does not return it from the
                    // cache.
                    if (result.Available)
                    {
                        AddActualState(typedSession, result);
                    }
                    else
                    {
                        Remove(id);
                        RemoveActualState(typedSession, id);
                    }
                    return result;
                }
                else
                {
                    // A missing row evicts the id as well, and the method returns null.
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return null;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual async ValueTask<TaskDtoActual?> GetRawAsync(IMappersSession session,
            long id,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                var typedSession = (IPostgreSqlMappersSession)session;

                await using var command = await typedSession.CreateCommandAsync(cancellationToken)
                    .ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = "SELECT\r\nId,\r\nAvailable,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nState,\r\nStateDetails,\r\nData,\r\nDetails,\r\nCount,\r\nDataType\r\nFROM Task WHERE (Id = @Id)";
                var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(parameter1);
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess,
                    cancellationToken).ConfigureAwait(false);

                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    // Same reading, seeding and registration rules as GetRaw, with the reader
                    // advanced through ReadAsync.
                    GetColumnIndexesRaw(reader, out var indexId, out var indexAvailable, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexState, out var indexStateDetails, out var indexData, out var indexDetails, out var indexCount, out var indexDataType);
                    var result = ReadRaw(reader, indexId, indexAvailable, indexRevision, indexCreateDate, indexModificationDate, indexState, indexStateDetails, indexData, indexDetails, indexCount, indexDataType);
                    SeedRevision(result.Revision);
                    if (result.Available)
                    {
                        AddActualState(typedSession, result);
                    }
                    else
                    {
                        Remove(id);
                        RemoveActualState(typedSession, id);
                    }
                    return result;
                }
                else
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
                return null;
            }
            catch (Exception exception)
            {
                Exception preparedException = await
                    m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual TaskDtoActual Update(IMappersSession session,
            TaskDtoChanged data)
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
                // Update: writes the changed fields with a new revision, matching on the old
                // revision so that a concurrent change is detected.
                var typedSession = (IPostgreSqlMappersSession)session;

                // The returned DTO is assembled before any SQL runs. It takes a fresh revision
                // from NewRevision, and its Available and Details come from the wrapped values
                // even when those fields are unchanged.
                var result = new TaskDtoActual()
                {
                    Id = data.Id,
                    Available = data.Available.Value,
                    Revision = NewRevision(),
                    CreateDate = data.CreateDate,
                    ModificationDate = data.ModificationDate,
                    State = data.State,
                    StateDetails = data.StateDetails,
                    Data = data.Data,
                    Details = data.Details.Value,
                    Count = data.Count,
                    DataType = data.DataType,
                };
                // The command sits in its own using block, so it is disposed before the
                // actual-state bookkeeping below runs.
                using (var command = typedSession.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;

                    var commandText = new StringBuilder();
                    commandText.Append("UPDATE Task SET ");
                    // Revision is always written. Each later SET item starts with a comma, so the
                    // clause stays valid whichever optional items are added.
                    commandText.AppendLine("Revision = @New_Revision");
                    // Available is written only when the change-tracking wrapper reports it as
                    // changed.
                    if (data.Available.IsChanged)
                    {
                        commandText.AppendLine(", Available = @New_Available");
                        var parameter_Changed_Available = new NpgsqlParameter<bool>("@New_Available", NpgsqlDbType.Boolean) { TypedValue = result.Available };
                        command.Parameters.Add(parameter_Changed_Available);
                    }
                    // ModificationDate, State, StateDetails and Count are always written.
                    // CreateDate, Data and DataType are never written by this statement, so
                    // changes to them in data are not stored.
                    commandText.AppendLine(", ModificationDate = @ModificationDate");
                    var parameter_ModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
                    command.Parameters.Add(parameter_ModificationDate);
                    commandText.AppendLine(", State = @State");
                    var parameter_State = new NpgsqlParameter<short>("@State", NpgsqlDbType.Smallint) { TypedValue = result.State };
                    command.Parameters.Add(parameter_State);
                    commandText.AppendLine(", StateDetails = @StateDetails");
                    var parameter_StateDetails = new NpgsqlParameter<short>("@StateDetails", NpgsqlDbType.Smallint) { TypedValue = result.StateDetails };
                    command.Parameters.Add(parameter_StateDetails);
                    // Details is written only when marked as changed. A changed null value is
                    // bound as DBNull.Value, which stores SQL NULL.
                    if (data.Details.IsChanged)
                    {
                        commandText.AppendLine(", Details = @Details");
                        if (result.Details == null)
                        {
                            command.Parameters.Add("@Details", NpgsqlDbType.Varchar, 1024).Value = DBNull.Value;
                        }
                        else
                        {
                            command.Parameters.Add("@Details", NpgsqlDbType.Varchar, 1024).Value = result.Details;
                        }
                    }
                    commandText.AppendLine(", Count = @Count");
                    var parameter_Count = new NpgsqlParameter<int>("@Count", NpgsqlDbType.Integer) { TypedValue = result.Count };
                    command.Parameters.Add(parameter_Count);
                    // Optimistic concurrency check: the row must still carry the revision the
                    // caller read and must still be available. Example: the caller read revision 5
                    // and another writer has already moved the row to 6, so zero rows match.
                    commandText.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision) AND (Available = @Old_Available)");
                    command.CommandText = commandText.ToString();

                    // @Old_Revision comes from data.Revision, which is the revision the caller
                    // loaded. @New_Revision comes from the freshly generated result.Revision.
                    var parameter_Old_Revision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                    command.Parameters.Add(parameter_Old_Revision);
                    // The parameters are added after CommandText has been assigned, which is
                    // allowed because they are bound by name when the command is prepared and
                    // executed.
                    var parameter_New_Revision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                    command.Parameters.Add(parameter_New_Revision);
                    var parameter_New_Available = new NpgsqlParameter<bool>("@New_Available", NpgsqlDbType.Boolean) { TypedValue = result.Available };
                    command.Parameters.Add(parameter_New_Available);
                    var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameter1);
                    var parameter_Old_Available = new NpgsqlParameter<bool>("@Old_Available", NpgsqlDbType.Boolean) { TypedValue = true };
                    command.Parameters.Add(parameter_Old_Available);
                    command.Prepare();

                    // Any count other than one is treated as a conflict: the id is missing, the
                    // revision has moved on, or the row is already unavailable. No actual state is
                    // changed in that case.
                    if (command.ExecuteNonQuery() != 1)
                    {
                        throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                    }
                }
                // A successful update that leaves the row available registers the new state. One
                // that marks it unavailable removes the id from actual state, so later Get calls
                // miss the cache and find no row.
                if (result.Available)
                {
                    AddActualState(typedSession, result);
                }
                else
                {
                    RemoveActualState(typedSession, result.Id);
                }

                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual async ValueTask<TaskDtoActual> UpdateAsync(IMappersSession session,
            TaskDtoChanged data,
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
                var typedSession = (IPostgreSqlMappersSession)session;

                // Async twin of Update. It builds the same statement and makes the same
                // affected-row check.
                var result = new TaskDtoActual()
                {
                    Id = data.Id,
                    Available = data.Available.Value,
                    Revision = NewRevision(),
                    CreateDate = data.CreateDate,
                    ModificationDate = data.ModificationDate,
                    State = data.State,
                    StateDetails = data.StateDetails,
                    Data = data.Data,
                    Details = data.Details.Value,
                    Count = data.Count,
                    DataType = data.DataType,
                };
                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;

                    var commandText = new StringBuilder();
                    commandText.Append("UPDATE Task SET ");
                    commandText.AppendLine("Revision = @New_Revision");
                    if (data.Available.IsChanged)
                    {
                        commandText.AppendLine(", Available = @New_Available");
                        var parameter_Changed_Available = new NpgsqlParameter<bool>("@New_Available", NpgsqlDbType.Boolean) { TypedValue = result.Available };
                        command.Parameters.Add(parameter_Changed_Available);
                    }
                    commandText.AppendLine(", ModificationDate = @ModificationDate");
                    var parameter_ModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
                    command.Parameters.Add(parameter_ModificationDate);
                    commandText.AppendLine(", State = @State");
                    var parameter_State = new NpgsqlParameter<short>("@State", NpgsqlDbType.Smallint) { TypedValue = result.State };
                    command.Parameters.Add(parameter_State);
                    commandText.AppendLine(", StateDetails = @StateDetails");
                    var parameter_StateDetails = new NpgsqlParameter<short>("@StateDetails", NpgsqlDbType.Smallint) { TypedValue = result.StateDetails };
                    command.Parameters.Add(parameter_StateDetails);
                    if (data.Details.IsChanged)
                    {
                        commandText.AppendLine(", Details = @Details");
                        if (result.Details == null)
                        {
                            command.Parameters.Add("@Details", NpgsqlDbType.Varchar, 1024).Value = DBNull.Value;
                        }
                        else
                        {
                            command.Parameters.Add("@Details", NpgsqlDbType.Varchar, 1024).Value = result.Details;
                        }
                    }
                    commandText.AppendLine(", Count = @Count");
                    var parameter_Count = new NpgsqlParameter<int>("@Count", NpgsqlDbType.Integer) { TypedValue = result.Count };
                    command.Parameters.Add(parameter_Count);
                    commandText.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision) AND (Available = @Old_Available)");
                    command.CommandText = commandText.ToString();

                    var parameter_Old_Revision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                    command.Parameters.Add(parameter_Old_Revision);
                    var parameter_New_Revision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                    command.Parameters.Add(parameter_New_Revision);
                    var parameter_New_Available = new NpgsqlParameter<bool>("@New_Available", NpgsqlDbType.Boolean) { TypedValue = result.Available };
                    command.Parameters.Add(parameter_New_Available);
                    var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameter1);
                    var parameter_Old_Available = new NpgsqlParameter<bool>("@Old_Available", NpgsqlDbType.Boolean) { TypedValue = true };
                    command.Parameters.Add(parameter_Old_Available);
                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                    // The conflict check uses the awaited affected-row count, and the same
                    // InvalidOperationException is thrown as in Update.
                    if (await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false) != 1)
                    {
                        throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                    }
                }
                if (result.Available)
                {
                    AddActualState(typedSession, result);
                }
                else
                {
                    RemoveActualState(typedSession, result.Id);
                }
                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = await
                    m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual void BulkInsert(IMappersSession session,
            IEnumerable<TaskDtoNew> data)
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
                var typedSession = (IPostgreSqlMappersSession)session;

                // The whole insert is handed to BulkInsertDataReaderTask. This method does not
                // register any actual state or check revisions for the inserted rows.
                var task = new BulkInsertDataReaderTask();
                task.Insert(typedSession, data);
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual async ValueTask BulkInsertAsync(IMappersSession session,
            IEnumerable<TaskDtoNew> data,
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
                var typedSession = (IPostgreSqlMappersSession)session;

                // Async counterpart: the same task type is used, and the token is passed to
                // InsertAsync.
                var task = new BulkInsertDataReaderTask();
                await task.InsertAsync(typedSession, data, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Exception preparedException = await
                    m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual TaskDtoActual New(IMappersSession session,
            TaskDtoNew data)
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
                var typedSession = (IPostgreSqlMappersSession)session;

                // A new record always starts at Constants.StartRevision. Its id must come from the
                // caller, for example from GetNextId, because the INSERT writes @Id explicitly.
                var result = new TaskDtoActual()
                {
                    Id = data.Id,
                    Available = data.Available,
                    Revision = Constants.StartRevision,
                    CreateDate = data.CreateDate,
                    ModificationDate = data.ModificationDate,
                    State = data.State,
                    StateDetails = data.StateDetails,
                    Data = data.Data,
                    Details = data.Details,
                    Count = data.Count,
                    DataType = data.DataType,
                };
                using (var command = typedSession.CreateCommand())
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // Every column is inserted. Unlike Update, CreateDate, Data and DataType are
                    // written here.
                    command.CommandText = "INSERT INTO Task\r\n(\r\nId,\r\nAvailable,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nState,\r\nStateDetails,\r\nData,\r\nDetails,\r\nCount,\r\nDataType\r\n)\r\nVALUES\r\n(\r\n@Id,\r\n@New_Available,\r\n@New_Revision,\r\n@CreateDate,\r\n@ModificationDate,\r\n@State,\r\n@StateDetails,\r\n@Data,\r\n@Details,\r\n@Count,\r\n@DataType\r\n)";

                    var parameter_CreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
                    command.Parameters.Add(parameter_CreateDate);
                    var parameter_ModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
                    command.Parameters.Add(parameter_ModificationDate);
                    var parameter_State = new NpgsqlParameter<short>("@State", NpgsqlDbType.Smallint) { TypedValue = result.State };
                    command.Parameters.Add(parameter_State);
                    var parameter_StateDetails = new NpgsqlParameter<short>("@StateDetails", NpgsqlDbType.Smallint) { TypedValue = result.StateDetails };
                    command.Parameters.Add(parameter_StateDetails);
                    // Data is bound as bytea through the untyped Value setter, and a null array is
                    // passed on unchanged.
                    command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
                    // A null Details is bound as DBNull.Value so that SQL NULL is stored, which
                    // ReadRaw and Read handle through IsDBNull.
                    if (result.Details == null)
                    {
                        command.Parameters.Add("@Details", NpgsqlDbType.Varchar, 1024).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@Details", NpgsqlDbType.Varchar, 1024).Value = result.Details;
                    }
                    var parameter_Count = new NpgsqlParameter<int>("@Count", NpgsqlDbType.Integer) { TypedValue = result.Count };
                    command.Parameters.Add(parameter_Count);
                    var parameter_DataType = new NpgsqlParameter<int>("@DataType", NpgsqlDbType.Integer) { TypedValue = result.DataType };
                    command.Parameters.Add(parameter_DataType);

                    var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameter1);
                    var parameter_New_Available = new NpgsqlParameter<bool>("@New_Available", NpgsqlDbType.Boolean) { TypedValue = result.Available };
                    command.Parameters.Add(parameter_New_Available);
                    // Bound from Constants.StartRevision directly, which is the same value already
                    // placed in result.Revision.
                    var parameter_New_Revision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
                    command.Parameters.Add(parameter_New_Revision);
                    command.Prepare();

                    // The affected-row count is not inspected. A failed insert surfaces only as an
                    // exception from ExecuteNonQuery.
                    command.ExecuteNonQuery();
                }
                // The new state is registered even when data.Available is false. In that respect
                // this differs from Update and GetRaw.
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual async ValueTask<TaskDtoActual> NewAsync(IMappersSession session,
            TaskDtoNew data,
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
                var typedSession = (IPostgreSqlMappersSession)session;

                // Async twin of New with the same column set, parameters and actual-state
                // registration.
                var result = new TaskDtoActual()
                {
                    Id = data.Id,
                    Available = data.Available,
                    Revision = Constants.StartRevision,
                    CreateDate = data.CreateDate,
                    ModificationDate = data.ModificationDate,
                    State = data.State,
                    StateDetails = data.StateDetails,
                    Data = data.Data,
                    Details = data.Details,
                    Count = data.Count,
                    DataType = data.DataType,
                };
                await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
                {
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = "INSERT INTO Task\r\n(\r\nId,\r\nAvailable,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nState,\r\nStateDetails,\r\nData,\r\nDetails,\r\nCount,\r\nDataType\r\n)\r\nVALUES\r\n(\r\n@Id,\r\n@New_Available,\r\n@New_Revision,\r\n@CreateDate,\r\n@ModificationDate,\r\n@State,\r\n@StateDetails,\r\n@Data,\r\n@Details,\r\n@Count,\r\n@DataType\r\n)";

                    var parameter_CreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
                    command.Parameters.Add(parameter_CreateDate);
                    var parameter_ModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
                    command.Parameters.Add(parameter_ModificationDate);
                    var parameter_State = new NpgsqlParameter<short>("@State", NpgsqlDbType.Smallint) { TypedValue = result.State };
                    command.Parameters.Add(parameter_State);
                    var parameter_StateDetails = new NpgsqlParameter<short>("@StateDetails", NpgsqlDbType.Smallint) { TypedValue = result.StateDetails };
                    command.Parameters.Add(parameter_StateDetails);
                    command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
                    if (result.Details == null)
                    {
                        command.Parameters.Add("@Details", NpgsqlDbType.Varchar, 1024).Value = DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@Details", NpgsqlDbType.Varchar, 1024).Value = result.Details;
                    }
                    var parameter_Count = new NpgsqlParameter<int>("@Count", NpgsqlDbType.Integer) { TypedValue = result.Count };
                    command.Parameters.Add(parameter_Count);
                    var parameter_DataType = new NpgsqlParameter<int>("@DataType", NpgsqlDbType.Integer) { TypedValue = result.DataType };
                    command.Parameters.Add(parameter_DataType);

                    var parameter1 = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(parameter1);
                    var parameter_New_Available = new NpgsqlParameter<bool>("@New_Available", NpgsqlDbType.Boolean) { TypedValue = result.Available };
                    command.Parameters.Add(parameter_New_Available);
                    var parameter_New_Revision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
                    command.Parameters.Add(parameter_New_Revision);
                    await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                    await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
                }
                AddActualState(typedSession, result);
                return result;
            }
            catch (Exception exception)
            {
                Exception preparedException = await
                    m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }

        /// <inheritdoc/>
        public virtual IEnumerable<TaskDtoActual> GetEnumerator(IMappersSession session,
            IMapperSelectFilter? selectFilter = null)
        {
            // Because this is an iterator, the null check and everything after it run only when
            // enumeration starts with the first MoveNext, not when the method is called.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            // Declared outside the try blocks so the outer finally can dispose the command whether
            // enumeration finishes, fails or is abandoned early.
            NpgsqlCommand command = null!;
            try
            {
                // The setup, execution and per-row reads each sit in their own try/catch. C#
                // forbids yield return inside a try block that has a catch clause, so the
                // exception policy has to wrap each step separately.
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;

                    command = typedSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = "SELECT\r\nId,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nState,\r\nStateDetails,\r\nData,\r\nDetails,\r\nCount,\r\nDataType\r\nFROM Task";
                    // @Old_Available is bound to true before ExpandCommand adds the matching WHERE
                    // fragment.
                    var parameter1 = new NpgsqlParameter<bool>("@Old_Available", NpgsqlDbType.Boolean) { TypedValue = true };
                    command.Parameters.Add(parameter1);

                    // The Available condition, no ordering, no row limit and the caller's filter
                    // are passed to ExpandCommand to complete the SQL. A filter that is not an
                    // IPostgreSqlMapperSelectFilter fails this cast.
                    ExpandCommand(command, "(Available = @Old_Available)", null, null, (IPostgreSqlMapperSelectFilter?)selectFilter);

                }
                catch (Exception exception)
                {
                    Exception preparedException = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(preparedException, exception))
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }
                    throw preparedException;
                }

                // The reader is opened inside the try block guarded by the inner finally, so it is
                // disposed before the command.
                NpgsqlDataReader reader = null!;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexModificationDate;
                    int indexState;
                    int indexStateDetails;
                    int indexData;
                    int indexDetails;
                    int indexCount;
                    int indexDataType;

                    try
                    {
                        // Prepare and ExecuteReader run on the first MoveNext, so database errors
                        // appear during enumeration, not when GetEnumerator is called.
                        command.Prepare();
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
                        GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexState, out indexStateDetails, out indexData, out indexDetails, out indexCount, out indexDataType);
                    }
                    catch (Exception exception)
                    {
                        Exception preparedException = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(preparedException, exception))
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }
                        throw preparedException;
                    }

                    // Rows are streamed one at a time while the reader stays open, so the session
                    // is busy until the caller finishes or disposes the enumerator.
                    while (true)
                    {
                        TaskDtoActual result;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexState, indexStateDetails, indexData, indexDetails, indexCount, indexDataType);
                            // Each row's revision is passed to SeedRevision, but unlike
                            // GetEnumeratorPage this method does not register rows through
                            // AddActualState.
                            SeedRevision(result.Revision);
                        }
                        catch (Exception exception)
                        {
                            Exception preparedException = m_exceptionPolicy.Apply(exception);
                            if (ReferenceEquals(preparedException, exception))
                            {
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }
                            throw preparedException;
                        }
                        // The yield sits outside the try/catch, so an exception thrown by the
                        // caller's own loop body is not passed to the exception policy.
                        yield return result;
                    }
                }
                finally
                {
                    // Runs when the loop ends or the enumerator is disposed early, for example
                    // after a foreach break.
                    CommonWattleExtensions.SilentDispose(reader);
                }
            }
            finally
            {
                // The command is disposed last, after the reader that depends on it.
                CommonWattleExtensions.SilentDispose(command);
            }
        }

        /// <inheritdoc/>
        public virtual IEnumerable<TaskDtoActual> GetEnumeratorRaw(IMappersSession session,
            IMapperSelectFilter? selectFilter = null)
        {
            // Raw streaming: no Available condition and no parameters of its own, so rows in both
            // states are returned with their real flag values.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            NpgsqlCommand command = null!;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;

                    command = typedSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = "SELECT\r\nId,\r\nAvailable,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nState,\r\nStateDetails,\r\nData,\r\nDetails,\r\nCount,\r\nDataType\r\nFROM Task";

                    // No base WHERE fragment is passed, so only the caller's filter, if any,
                    // restricts the rows.
                    ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter?)selectFilter);

                }
                catch (Exception exception)
                {
                    Exception preparedException = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(preparedException, exception))
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }
                    throw preparedException;
                }

                NpgsqlDataReader reader = null!;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexAvailable;
                    int indexCreateDate;
                    int indexModificationDate;
                    int indexState;
                    int indexStateDetails;
                    int indexData;
                    int indexDetails;
                    int indexCount;
                    int indexDataType;

                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
                        GetColumnIndexesRaw(reader, out indexId, out indexAvailable, out indexRevision, out indexCreateDate, out indexModificationDate, out indexState, out indexStateDetails, out indexData, out indexDetails, out indexCount, out indexDataType);
                    }
                    catch (Exception exception)
                    {
                        Exception preparedException = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(preparedException, exception))
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }
                        throw preparedException;
                    }

                    while (true)
                    {
                        TaskDtoActual result;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            // ReadRaw is used because the SELECT list includes Available, and the
                            // ordinals come from GetColumnIndexesRaw in matching order.
                            result = ReadRaw(reader, indexId, indexAvailable, indexRevision, indexCreateDate, indexModificationDate, indexState, indexStateDetails, indexData, indexDetails, indexCount, indexDataType);
                            SeedRevision(result.Revision);
                        }
                        catch (Exception exception)
                        {
                            Exception preparedException = m_exceptionPolicy.Apply(exception);
                            if (ReferenceEquals(preparedException, exception))
                            {
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }
                            throw preparedException;
                        }
                        yield return result;
                    }
                }
                finally
                {
                    CommonWattleExtensions.SilentDispose(reader);
                }
            }
            finally
            {
                CommonWattleExtensions.SilentDispose(command);
            }
        }

        /// <inheritdoc/>
        public virtual IEnumerable<TaskDtoActual> GetEnumeratorPage(IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter? selectFilter = null)
        {
            // Paging requires a 1-based pageIndex and a pageSize from 1 to 1000. These checks run
            // on the first MoveNext because the method is an iterator.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            if (pageIndex < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            }

            // The pattern is shorthand for pageSize < 1 || pageSize > 1000.
            if (pageSize is < 1 or > 1000)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }
            NpgsqlCommand command = null!;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;

                    command = typedSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = "SELECT\r\nId,\r\nRevision,\r\nCreateDate,\r\nModificationDate,\r\nState,\r\nStateDetails,\r\nData,\r\nDetails,\r\nCount,\r\nDataType\r\nFROM Task";
                    // The offset is computed in long arithmetic because of 1L. Example: pageIndex
                    // = 3 and pageSize = 50 skip (3 - 1) * 50 = 100 rows. With pageIndex =
                    // int.MaxValue and pageSize = 1000, the product still fits in a long.
                    var parameter1 = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
                    command.Parameters.Add(parameter1);
                    var parameter2 = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
                    command.Parameters.Add(parameter2);
                    var parameter3 = new NpgsqlParameter<bool>("@Old_Available", NpgsqlDbType.Boolean) { TypedValue = true };
                    command.Parameters.Add(parameter3);

                    // Rows are ordered newest id first (Id DESC) and then limited. So page 1 of
                    // size 50 holds the 50 highest ids that satisfy the Available condition and
                    // the filter.
                    ExpandCommand(command, "(Available = @Old_Available)", " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter?)selectFilter);

                }
                catch (Exception exception)
                {
                    Exception preparedException = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(preparedException, exception))
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }
                    throw preparedException;
                }

                NpgsqlDataReader reader = null!;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexModificationDate;
                    int indexState;
                    int indexStateDetails;
                    int indexData;
                    int indexDetails;
                    int indexCount;
                    int indexDataType;
                    IPostgreSqlMappersSession typedSession;

                    try
                    {
                        command.Prepare();
                        // typedSession is cast again here because the earlier local belongs to the
                        // first try block's scope. It is needed later for AddActualState.
                        typedSession = (IPostgreSqlMappersSession)session;
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
                        GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexState, out indexStateDetails, out indexData, out indexDetails, out indexCount, out indexDataType);
                    }
                    catch (Exception exception)
                    {
                        Exception preparedException = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(preparedException, exception))
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }
                        throw preparedException;
                    }

                    while (true)
                    {
                        TaskDtoActual result;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexState, indexStateDetails, indexData, indexDetails, indexCount, indexDataType);
                            SeedRevision(result.Revision);
                        }
                        catch (Exception exception)
                        {
                            Exception preparedException = m_exceptionPolicy.Apply(exception);
                            if (ReferenceEquals(preparedException, exception))
                            {
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }
                            throw preparedException;
                        }
                        // Unlike the other enumerators, each paged row is registered as actual
                        // state before it is yielded, so Get can then return it from the cache.
                        AddActualState(typedSession, result);
                        yield return result;
                    }
                }
                finally
                {
                    CommonWattleExtensions.SilentDispose(reader);
                }
            }
            finally
            {
                CommonWattleExtensions.SilentDispose(command);
            }
        }

        /// <inheritdoc/>
        public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter? selectFilter = null)
        {
            // Same validation and paging as GetEnumeratorPage, but only ids are returned. No
            // revisions are seeded and no state is registered.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            if (pageIndex < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            }

            if (pageSize is < 1 or > 1000)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }
            NpgsqlCommand command = null!;
            try
            {
                try
                {
                    var typedSession = (IPostgreSqlMappersSession)session;

                    command = typedSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    // Selects Id alone, so the streamed values need no DTO construction. The
                    // ordering, offset and limit match GetEnumeratorPage, so the same filter and
                    // page arguments give the ids of the same rows.
                    command.CommandText = "SELECT Id FROM Task";
                    var parameter1 = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
                    command.Parameters.Add(parameter1);
                    var parameter2 = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
                    command.Parameters.Add(parameter2);
                    var parameter3 = new NpgsqlParameter<bool>("@Old_Available", NpgsqlDbType.Boolean) { TypedValue = true };
                    command.Parameters.Add(parameter3);

                    ExpandCommand(command, "(Available = @Old_Available)", " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter?)selectFilter);

                }
                catch (Exception exception)
                {
                    Exception preparedException = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(preparedException, exception))
                    {
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }
                    throw preparedException;
                }

                NpgsqlDataReader reader = null!;
                try
                {
                    int indexId;

                    try
                    {
                        command.Prepare();
                        reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
                        // Only one ordinal is needed, and it is resolved once before the loop.
                        indexId = reader.GetOrdinal("Id");
                    }
                    catch (Exception exception)
                    {
                        Exception preparedException = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(preparedException, exception))
                        {
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }
                        throw preparedException;
                    }

                    while (true)
                    {
                        long id;
                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }
                            id = reader.GetInt64(indexId);
                        }
                        catch (Exception exception)
                        {
                            Exception preparedException = m_exceptionPolicy.Apply(exception);
                            if (ReferenceEquals(preparedException, exception))
                            {
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }
                            throw preparedException;
                        }
                        // As in the other enumerators, the yield is outside the try/catch required
                        // by the C# iterator rules.
                        yield return id;
                    }
                }
                finally
                {
                    CommonWattleExtensions.SilentDispose(reader);
                }
            }
            finally
            {
                CommonWattleExtensions.SilentDispose(command);
            }
        }
        /// <inheritdoc/>
        public virtual long GetCount(IMappersSession session,
            IMapperSelectFilter? selectFilter = null)
        {
            // Not an iterator, so the null check runs immediately when the method is called.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }
            try
            {
                using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = "SELECT COUNT(*) FROM Task";
                // This overload of ExpandCommand takes the filter first and the base condition
                // second. Its parameter order differs from the one used by the enumerators, so
                // arguments must not be swapped by analogy.
                ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, "(Available = @Available)");
                // The @Available parameter is added after the SQL has been expanded. That is
                // allowed because parameters are bound by name at Prepare.
                var parameter1 = new NpgsqlParameter<bool>("@Available", NpgsqlDbType.Boolean) { TypedValue = true };
                command.Parameters.Add(parameter1);
                command.Prepare();
                // COUNT(*) returns a PostgreSQL bigint, which unboxes directly to long. With no
                // matching rows the count is 0, not null.
                return (long)command.ExecuteScalar()!;
            }
            catch (Exception exception)
            {
                Exception preparedException = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(preparedException, exception))
                {
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }
                throw preparedException;
            }
        }
    }
}
