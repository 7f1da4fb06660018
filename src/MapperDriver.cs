/*
 * Maps rows of the PostgreSQL table driver to DriverDtoActual objects and back. It offers
 * synchronous and asynchronous reads by id or identification, existence and revision checks,
 * inserts, revision-guarded updates, id allocation from a sequence, paged and filtered
 * enumeration, and counts. Each operation casts the given session to IPostgreSqlMappersSession,
 * builds and prepares a parameterised NpgsqlCommand, and maps rows through GetColumnIndexes and
 * Read or their Raw twins. Loaded or written rows go to the base class through SeedRevision and
 * AddActualState, and rows found missing trigger Remove and RemoveActualState. Every failure
 * inside the try blocks passes through m_exceptionPolicy, which may rethrow the original exception
 * or substitute another.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Utils;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;

#region СОДЕРЖИТ КМ
/*
Маппер данных состояния доменного объекта 'Водитель' в БД
Таблица          : driver
Класс            : DriverDtoActual
Интерфейс маппера: IMapperDriver
*/
#endregion

[MapperImplementation("015428e1-3027-4b3e-82bc-efb3afda74bc")]
public class MapperDriver :
    BasePostgreSqlMapper<DriverDtoActual>,
    IMapperInitializer,
    IMapperDriver
{
    #region FIND

    /// <summary>
    /// Looks a driver up by its Identification column and always goes to the database, because
    /// unlike GetAsync there is no TryGetFromCache step first. It returns null when no row matches.
    /// When several rows match, only the first row the reader yields is mapped and returned.
    /// </summary>
    public async ValueTask<DriverDtoActual?> GetByIdentificationAsync(
        IHostMappersSession hostMappersSession,
        String identification,
        CancellationToken cancellationToken = default)
    {
        // Both arguments are checked before the try block, so an ArgumentNullException reaches the
        // caller directly instead of passing through the exception policy.
        if (hostMappersSession == null)
            throw new ArgumentNullException(nameof(hostMappersSession));
        if (identification == null)
            throw new ArgumentNullException(nameof(identification));

        try
        {
            // The host session is resolved asynchronously and cast to the PostgreSQL session type;
            // a session of any other type throws InvalidCastException, which the catch below sends
            // through the exception policy.
            var typedSession = (IPostgreSqlMappersSession)await hostMappersSession
                .GetMappersSessionAsync(cancellationToken)
                .ConfigureAwait(false);
            // await using disposes the command on every exit path, including the early return of a
            // mapped row from inside the reader block.
            await using var command = await typedSession
                .CreateCommandAsync(cancellationToken)
                .ConfigureAwait(false);

            command.CommandType = CommandType.Text;
            // The column list must stay in the order Id, Revision, CreateDate, ModificationDate,
            // LastDriverCardId, LastDddFileId, Identification. The reader is opened with
            // SequentialAccess, and Read consumes the columns in exactly that order, so their
            // ordinals must rise in that order.
            command!.CommandText =
                $"SELECT" +
                $"{Environment.NewLine}Id,{Environment.NewLine}Revision,{Environment.NewLine}CreateDate,{Environment.NewLine}ModificationDate,{Environment.NewLine}" +
                $"LastDriverCardId,{Environment.NewLine}LastDddFileId,{Environment.NewLine}Identification" +
                $"{Environment.NewLine}FROM driver WHERE" +
                $"{Environment.NewLine}(Identification = @Identification)";

#pragma warning disable CA2100
            // The identification value is bound as a typed Varchar parameter rather than spliced
            // into the SQL text; the parameter name must match @Identification in the WHERE
            // clause.
            command.Parameters.Add(new NpgsqlParameter<string>("@Identification", NpgsqlTypes.NpgsqlDbType.Varchar) { TypedValue = identification });
#pragma warning restore CA2100

            // All parameters are in place before PrepareAsync, which prepares the statement with
            // their types.
            await command
                .PrepareAsync(cancellationToken)
                .ConfigureAwait(false);

            // SingleResult tells the provider that only one result set is expected;
            // SequentialAccess streams each row's columns, which is why they must be read in
            // ascending ordinal order.
            await using (var reader = await command
                .ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
                .ConfigureAwait(false))
            {
                // Only the first row is consumed; returning from inside the block disposes the
                // reader and then the command.
                if (await reader
                    .ReadAsync(cancellationToken)
                    .ConfigureAwait(false))
                {
                    // Ordinals are looked up by column name after the first Read, so they follow
                    // whatever order the SELECT produced.
                    GetColumnIndexes(
                        reader,
                        out var indexId,
                        out var indexRevision,
                        out var indexCreateDate,
                        out var indexModificationDate,
                        out var indexLastDriverCardId,
                        out var indexLastDddFileId,
                        out var indexIdentification);

                    // Read maps the current row into a new DriverDtoActual. The typed getters
                    // throw if a column holds NULL, and that error is routed through the exception
                    // policy.
                    var result = Read(
                        reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexLastDriverCardId,
                        indexLastDddFileId,
                        indexIdentification);

                    // The loaded revision goes to SeedRevision before the DTO is registered with
                    // the session through AddActualState, the same order every single-row reader
                    // in this class uses.
                    SeedRevision(result.Revision);
                    AddActualState(typedSession, result);

                    return result;
                }
            }

            // Reached when the query returns no rows; unlike GetRaw, nothing is removed here.
            return null;
        }
        catch (Exception exception)
        {
            // Every caught exception, including cancellations and cast failures, is offered to the
            // exception policy, which returns either the same instance or a replacement.
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            // When the policy hands back the same instance, ExceptionDispatchInfo rethrows it with
            // its original stack trace intact; otherwise the replacement returned by the policy is
            // thrown on the next line.
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #endregion

    /// <summary>
    /// Creates the mapper without an infrastructure monitor or memory cache, passing null for both
    /// to the base constructor. A call with only the two required arguments binds to this overload,
    /// because C# prefers a candidate that needs no default arguments.
    /// </summary>
    public MapperDriver(
        IMappersExceptionPolicy exceptionPolicy,
        IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
        : base("Маппер данных состояния доменного объекта 'Водитель' в БД", WellknownMappers.Driver, selectFilterFactory, exceptionPolicy, null, null)
    {
    }

    /// <summary>
    /// Same base setup as the constructor above, but also hands an optional infrastructure monitor
    /// and an optional IMemoryCache of DriverDtoActual keyed by Int64 to the base class.
    /// </summary>
    public MapperDriver(
        IMappersExceptionPolicy exceptionPolicy,
        IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
        IInfrastructureMonitorMapper? infrastructureMonitor = null,
        IMemoryCache<DriverDtoActual, Int64>? actualDtoMemoryCache = null)
        : base("Маппер данных состояния доменного объекта 'Водитель' в БД", WellknownMappers.Driver, selectFilterFactory, exceptionPolicy, infrastructureMonitor, actualDtoMemoryCache)
    {
    }

    /// <summary>
    /// Returns the same table name that is written literally into every SQL statement below;
    /// changing one without the others makes them disagree.
    /// </summary>
    public String TableName
    {
        get => "driver";
    }

    #region METHODS

    /// <summary>
    /// Rejects a null mappers argument with ArgumentNullException before anything else runs.
    /// </summary>
    public virtual void Initialize(IMappers mappers)
    {
        if (mappers == null)
            throw new ArgumentNullException(nameof(mappers));

        try
        {
            // Do Nothing
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Draws one new id from the PostgreSQL sequence Sequence_Driver. NEXTVAL returns bigint, so
    /// the boxed scalar is cast straight to Int64. In PostgreSQL a value drawn from a sequence is
    /// not given back if the surrounding transaction rolls back.
    /// </summary>
    public virtual Int64 GetNextId(IMappersSession session)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            // The session is cast directly; a non-PostgreSQL session fails here and the
            // InvalidCastException goes through the exception policy.
            using var command = ((IPostgreSqlMappersSession)session!)
                .CreateCommand();
            command.CommandType = CommandType.Text;
            command!.CommandText = $"SELECT NEXTVAL('Sequence_Driver');";
            command.Prepare();
            return (Int64)command.ExecuteScalar()!;
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    public virtual IList<Int64> GetNextIds(
        IMappersSession session,
        Int32 count,
        CancellationToken cancellationToken)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        // Zero or negative counts are rejected up front, so the list capacity below is always
        // positive.
        if (count <= 0)
            throw new ArgumentOutOfRangeException(nameof(count));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;

            // Cancellation is checked before the command is created and again for every row read.
            // The query itself starts with the synchronous ExecuteReader, which takes no token.
            cancellationToken.ThrowIfCancellationRequested();
            using var command = typedSession.CreateCommand();
            command.CommandType = CommandType.Text;
            command!.CommandText = $"SELECT NEXTVAL('Sequence_Driver') AS Id FROM GENERATE_SERIES(1, @count);";
            // The count is bound as an Integer parameter named @count, matching the placeholder in
            // GENERATE_SERIES.
            command.Parameters.Add("@count", NpgsqlTypes.NpgsqlDbType.Integer).Value = count;
            command.Prepare();

            using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
            {
                // The ordinal is resolved once from the column alias Id and reused for each row.
                var ordinalId = reader.GetOrdinal("Id");
                var result = new List<Int64>(count);
                while (reader.Read())
                {
                    // A cancellation between rows throws OperationCanceledException, which the
                    // catch passes to the exception policy; ids already drawn from the sequence
                    // are not handed back.
                    cancellationToken.ThrowIfCancellationRequested();
                    var id = reader.GetInt64(ordinalId);
                    result.Add(id);
                }
                return result;
            }
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Asynchronous counterpart of GetNextId: the command is created and executed asynchronously
    /// with the token, while Prepare itself runs synchronously.
    /// </summary>
    public virtual async ValueTask<Int64> GetNextIdAsync(
        IMappersSession session,
        CancellationToken cancellationToken = default)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            await using var command = await ((IPostgreSqlMappersSession)session!)
                .CreateCommandAsync(cancellationToken)
                .ConfigureAwait(false);
            command.CommandType = CommandType.Text;
            command!.CommandText = $"SELECT NEXTVAL('Sequence_Driver');";
            command.Prepare();
            // ExecuteScalarAsync yields the boxed bigint from NEXTVAL, which is cast to Int64
            // after the await.
            return (Int64)(await command
                .ExecuteScalarAsync(cancellationToken)
                .ConfigureAwait(false))!;
        }
        catch (Exception exception)
        {
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #region EXISTS

    /// <summary>
    /// Checks whether a row with the given id exists, using SELECT 1 with LIMIT 1 so at most one
    /// row is read. When none exists, the mapper calls Remove and RemoveActualState for that id
    /// before returning false.
    /// </summary>
    public virtual Boolean Exists(
        IMappersSession session,
        Int64 id)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;

            using var command = typedSession
                .CreateCommand();
            command.CommandType = CommandType.Text;
            command!.CommandText = "SELECT 1 FROM driver WHERE (Id = @Id) LIMIT 1";

            // The id is bound as a typed Bigint parameter, matching the Int64 Id column read
            // elsewhere with GetInt64.
            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);

            command.Prepare();
            using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
            // Read returns true exactly when the query produced a row, which is the existence
            // answer.
            var result = reader.Read();

            // A present row leaves all state untouched; only a miss triggers the removal calls.
            if (!result)
            {
                Remove(id);
                RemoveActualState(typedSession, id);
            }

            return result;
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Asynchronous form of Exists, with the same query and the same miss handling, and with the
    /// cancellation token passed to every database call.
    /// </summary>
    public virtual async ValueTask<Boolean> ExistsAsync(
        IMappersSession session,
        Int64 id,
        CancellationToken cancellationToken = default)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;

            await using var command = await typedSession
                .CreateCommandAsync(cancellationToken)
                .ConfigureAwait(false);
            command.CommandType = CommandType.Text;
            command!.CommandText = "SELECT 1 FROM driver WHERE (Id = @Id) LIMIT 1";

            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);

            await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
            await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
            var result = await reader
                .ReadAsync(cancellationToken)
                .ConfigureAwait(false);

            if (!result)
            {
                Remove(id);
                RemoveActualState(typedSession, id);
            }

            return result;
        }
        catch (Exception exception)
        {
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Runs the same query and the same miss handling as Exists, with identical results for the
    /// same id.
    /// </summary>
    public virtual Boolean ExistsRaw(
        IMappersSession session,
        Int64 id)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session!;

            using var command = typedSession
                .CreateCommand();
            command.CommandType = CommandType.Text;
            command!.CommandText = "SELECT 1 FROM driver WHERE (Id = @Id) LIMIT 1";

            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);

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
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Asynchronous form of ExistsRaw, with query and miss handling identical to ExistsAsync.
    /// </summary>
    public virtual async ValueTask<Boolean> ExistsRawAsync(
        IMappersSession session,
        Int64 id,
        CancellationToken cancellationToken = default)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;

            await using var command = await typedSession
                .CreateCommandAsync(cancellationToken)
                .ConfigureAwait(false);
            command.CommandType = CommandType.Text;
            command!.CommandText = "SELECT 1 FROM driver WHERE (Id = @Id) LIMIT 1";

            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);

            await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
            await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
            var result = await reader
                .ReadAsync(cancellationToken)
                .ConfigureAwait(false);

            if (!result)
            {
                Remove(id);
                RemoveActualState(typedSession, id);
            }

            return result;
        }
        catch (Exception exception)
        {
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Checks whether the row with the given id currently carries exactly the given revision, and
    /// reconciles the cached DTO with the answer. The query matches on both Id and Revision, so a
    /// false result covers both a missing row and a row at another revision.
    /// </summary>
    public virtual Boolean ExistsRevision(
        IMappersSession session,
        Int64 id,
        Int64 revision)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session!;

            using var command = typedSession
                .CreateCommand();
            command.CommandType = CommandType.Text;
            command!.CommandText = "SELECT 1 FROM driver WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

#pragma warning disable CA2100
            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);
            var parRevision = new NpgsqlParameter<Int64>("@Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = revision };
            command.Parameters.Add(parRevision);
#pragma warning restore CA2100

            command.Prepare();
            using var reader = command.ExecuteReader(
                CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
            var result = reader.Read();
            // A row was found at the queried revision, so a cached DTO with a different revision
            // is out of date and is removed. Example: the cache holds revision 5, while the
            // database row and the argument are both 7; the query finds the row, 5 != 7, so Remove
            // and RemoveActualState run.
            if (result)
            {
                if (TryGetFromCache(id, out var dto) &&
                    (dto!.Revision != revision))
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
            }
            else
            {
                // No row has that revision, so if the cache still holds exactly that revision it
                // no longer matches the table and is removed. Example: the argument is 5, the
                // cache holds 5, and the database has moved on to 7; the query finds nothing, so
                // the cached revision 5 is dropped. A cached DTO at any other revision is left
                // alone.
                if (TryGetFromCache(id, out var dto) &&
                    (dto!.Revision == revision))
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
            }
            return result;
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Asynchronous form of ExistsRevision, with the same two-branch cache reconciliation.
    /// </summary>
    public virtual async ValueTask<Boolean> ExistsRevisionAsync(
        IMappersSession session,
        Int64 id,
        Int64 revision,
        CancellationToken cancellationToken = default)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;

            await using var command = await typedSession
                .CreateCommandAsync(cancellationToken)
                .ConfigureAwait(false);
            command.CommandType = CommandType.Text;
            command!.CommandText = "SELECT 1 FROM driver WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

#pragma warning disable CA2100
            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);
            var parRevision = new NpgsqlParameter<Int64>("@Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = revision };
            command.Parameters.Add(parRevision);
#pragma warning restore CA2100

            await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
            await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
            var result = await reader
                .ReadAsync(cancellationToken)
                .ConfigureAwait(false);

            // On a hit, a cached DTO at another revision is dropped; on a miss, a cached DTO at
            // the queried revision is dropped.
            if (result)
            {
                if (TryGetFromCache(id, out var dto) &&
                    (dto!.Revision != revision))
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
            }
            else
            {
                if (TryGetFromCache(id, out var dto) &&
                    (dto!.Revision == revision))
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
            }

            return result;
        }
        catch (Exception exception)
        {
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #endregion

    #region GET

    /// <summary>
    /// Resolves the ordinals of the seven driver columns by name for use with ReadRaw; GetOrdinal
    /// throws IndexOutOfRangeException if any column is absent from the result.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void GetColumnIndexesRaw(
        NpgsqlDataReader reader,
        out Int32 indexId,
        out Int32 indexRevision,
        out Int32 indexCreateDate,
        out Int32 indexModificationDate,
        out Int32 indexLastDriverCardId,
        out Int32 indexLastDddFileId,
        out Int32 indexIdentification)
    {
        indexId = reader.GetOrdinal("Id");
        indexRevision = reader.GetOrdinal("Revision");
        indexCreateDate = reader.GetOrdinal("CreateDate");
        indexModificationDate = reader.GetOrdinal("ModificationDate");
        indexLastDriverCardId = reader.GetOrdinal("LastDriverCardId");
        indexLastDddFileId = reader.GetOrdinal("LastDddFileId");
        indexIdentification = reader.GetOrdinal("Identification");
    }

    /// <summary>
    /// Performs the same seven ordinal lookups as GetColumnIndexesRaw and is paired with Read.
    /// Callers run it once per reader and reuse the ordinals for every row.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void GetColumnIndexes(
        NpgsqlDataReader reader,
        out Int32 indexId,
        out Int32 indexRevision,
        out Int32 indexCreateDate,
        out Int32 indexModificationDate,
        out Int32 indexLastDriverCardId,
        out Int32 indexLastDddFileId,
        out Int32 indexIdentification)
    {
        indexId = reader.GetOrdinal("Id");
        indexRevision = reader.GetOrdinal("Revision");
        indexCreateDate = reader.GetOrdinal("CreateDate");
        indexModificationDate = reader.GetOrdinal("ModificationDate");
        indexLastDriverCardId = reader.GetOrdinal("LastDriverCardId");
        indexLastDddFileId = reader.GetOrdinal("LastDddFileId");
        indexIdentification = reader.GetOrdinal("Identification");
    }

    /// <summary>
    /// Builds a DriverDtoActual from the current row. The object initializer runs in written order,
    /// which keeps the column reads ascending as SequentialAccess requires, provided the SELECT
    /// lists the columns in the same order. A NULL in any column makes the typed getter throw.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DriverDtoActual ReadRaw(
        NpgsqlDataReader reader,
        Int32 indexId,
        Int32 indexRevision,
        Int32 indexCreateDate,
        Int32 indexModificationDate,
        Int32 indexLastDriverCardId,
        Int32 indexLastDddFileId,
        Int32 indexIdentification)
    {
        return new DriverDtoActual()
        {
            Id = reader.GetInt64(indexId),
            Revision = reader.GetInt64(indexRevision),
            CreateDate = reader.GetDateTime(indexCreateDate),
            ModificationDate = reader.GetDateTime(indexModificationDate),
            LastDriverCardId = reader.GetInt64(indexLastDriverCardId),
            LastDddFileId = reader.GetInt64(indexLastDddFileId),
            Identification = reader.GetString(indexIdentification)
        };
    }

    /// <summary>
    /// Performs the same mapping as ReadRaw and produces an identical DTO from the same row.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static DriverDtoActual Read(
        NpgsqlDataReader reader,
        Int32 indexId,
        Int32 indexRevision,
        Int32 indexCreateDate,
        Int32 indexModificationDate,
        Int32 indexLastDriverCardId,
        Int32 indexLastDddFileId,
        Int32 indexIdentification)
    {
        return new DriverDtoActual()
        {
            Id = reader.GetInt64(indexId),
            Revision = reader.GetInt64(indexRevision),
            CreateDate = reader.GetDateTime(indexCreateDate),
            ModificationDate = reader.GetDateTime(indexModificationDate),
            LastDriverCardId = reader.GetInt64(indexLastDriverCardId),
            LastDddFileId = reader.GetInt64(indexLastDddFileId),
            Identification = reader.GetString(indexIdentification)
        };
    }

    #region GET

    /// <summary>
    /// Returns the driver with the given id and consults TryGetFromCache first. On a miss the row
    /// is loaded, seeded and registered; if no row exists, the method returns null.
    /// </summary>
    public virtual DriverDtoActual? Get(
        IHostMappersSession hostMappersSession,
        Int64 id)
    {
        if (hostMappersSession == null)
            throw new ArgumentNullException(nameof(hostMappersSession));

        try
        {
            // The cache check happens before the host session is resolved, so a cache hit never
            // calls GetMappersSession or touches the database.
            if (TryGetFromCache(id, out var dto))
                return dto;

            var typedSession = (IPostgreSqlMappersSession)hostMappersSession.GetMappersSession();

            using var command = typedSession
                .CreateCommand();
            command.CommandType = CommandType.Text;
            command!.CommandText =
        $"SELECT{Environment.NewLine}Id,{Environment.NewLine}Revision,{Environment.NewLine}CreateDate,{Environment.NewLine}ModificationDate,{Environment.NewLine}" +
        $"LastDriverCardId,{Environment.NewLine}LastDddFileId,{Environment.NewLine}Identification" +
        $"{Environment.NewLine}FROM driver WHERE{Environment.NewLine}(Id = @Id)";

            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);

            command.Prepare();
            using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
            {
                if (reader.Read())
                {
                    GetColumnIndexes(
                        reader,
                        out var indexId,
                        out var indexRevision,
                        out var indexCreateDate,
                        out var indexModificationDate,
                        out var indexLastDriverCardId,
                        out var indexLastDddFileId,
                        out var indexIdentification);

                    var result = Read(
                        reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexLastDriverCardId,
                        indexLastDddFileId,
                        indexIdentification);

                    SeedRevision(result.Revision);
                    AddActualState(typedSession, result);

                    return result;
                }
            }
            // A missing row returns null without calling Remove, unlike GetRaw, so any state held
            // for this id is left as it was.
            return null;
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #endregion

    #region GET

    /// <summary>
    /// Asynchronous form of Get. The cache is checked synchronously first, and only on a miss are
    /// the session, command, preparation, reader and read awaited with the token.
    /// </summary>
    public virtual async ValueTask<DriverDtoActual?> GetAsync(
        IHostMappersSession hostMappersSession,
        Int64 id,
        CancellationToken cancellationToken = default)
    {
        if (hostMappersSession == null)
            throw new ArgumentNullException(nameof(hostMappersSession));

        try
        {
            if (TryGetFromCache(id, out var dto))
                return dto;

            var typedSession = (IPostgreSqlMappersSession)await hostMappersSession
                .GetMappersSessionAsync(cancellationToken)
                .ConfigureAwait(false);
            await using var command = await typedSession
                .CreateCommandAsync(cancellationToken)
                .ConfigureAwait(false);

            command.CommandType = CommandType.Text;
            command!.CommandText =
                $"SELECT" +
                $"{Environment.NewLine}Id,{Environment.NewLine}Revision,{Environment.NewLine}CreateDate,{Environment.NewLine}ModificationDate,{Environment.NewLine}" +
                $"LastDriverCardId,{Environment.NewLine}LastDddFileId,{Environment.NewLine}Identification" +
                $"{Environment.NewLine}FROM driver WHERE" +
                $"{Environment.NewLine}(Id = @Id)";

            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);

            await command
                .PrepareAsync(cancellationToken)
                .ConfigureAwait(false);

            await using (var reader = await command
                .ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
                .ConfigureAwait(false))
            {
                if (await reader
                    .ReadAsync(cancellationToken)
                    .ConfigureAwait(false))
                {
                    GetColumnIndexes(
                        reader,
                        out var indexId,
                        out var indexRevision,
                        out var indexCreateDate,
                        out var indexModificationDate,
                        out var indexLastDriverCardId,
                        out var indexLastDddFileId,
                        out var indexIdentification);

                    var result = Read(
                        reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexLastDriverCardId,
                        indexLastDddFileId,
                        indexIdentification);

                    SeedRevision(result.Revision);
                    AddActualState(typedSession, result);

                    return result;
                }
            }

            return null;
        }
        catch (Exception exception)
        {
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #endregion

    #region GET

    // Получение объекта
    public virtual DriverDtoActual? GetRaw(
        IMappersSession session,
        Int64 id)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            // Always queries the database and skips TryGetFromCache. On a hit the DTO is seeded
            // and registered; on a miss, Remove and RemoveActualState run for the id before null
            // is returned.
            var typedSession = (IPostgreSqlMappersSession)session;

            using var command = typedSession
                .CreateCommand();
            command.CommandType = CommandType.Text;
            command!.CommandText =
                $"SELECT{Environment.NewLine}Id,{Environment.NewLine}Revision,{Environment.NewLine}CreateDate,{Environment.NewLine}ModificationDate,{Environment.NewLine}" +
                $"LastDriverCardId,{Environment.NewLine}LastDddFileId,{Environment.NewLine}Identification" +
                $"{Environment.NewLine}FROM driver WHERE (Id = @Id)";

            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);

            command.Prepare();
            using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
            {
                // Запись найдена
                if (reader.Read())
                {
                    GetColumnIndexesRaw(
                        reader,
                        out var indexId,
                        out var indexRevision,
                        out var indexCreateDate,
                        out var indexModificationDate,
                        out var indexLastDriverCardId,
                        out var indexLastDddFileId,
                        out var indexIdentification);

                    var result = ReadRaw(
                        reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexLastDriverCardId,
                        indexLastDddFileId,
                        indexIdentification);

                    SeedRevision(result.Revision);
                    AddActualState(typedSession, result);

                    return result;
                }
                // Запись не найдена
                else
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
            }

            return null;
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #endregion

    #region GET

    // Получение объекта
    public virtual async ValueTask<DriverDtoActual?> GetRawAsync(
        IMappersSession session,
        Int64 id,
        CancellationToken cancellationToken = default)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            // Asynchronous form of GetRaw: there is no cache lookup, every database step is
            // awaited with the token, and the same removal calls run when the row is missing.
            var typedSession = (IPostgreSqlMappersSession)session;

            await using var command = await typedSession
                .CreateCommandAsync(cancellationToken)
                .ConfigureAwait(false);
            command.CommandType = CommandType.Text;
            command!.CommandText =
                $"SELECT" +
                $"{Environment.NewLine}Id,{Environment.NewLine}Revision,{Environment.NewLine}CreateDate,{Environment.NewLine}ModificationDate,{Environment.NewLine}" +
                $"LastDriverCardId,{Environment.NewLine}LastDddFileId,{Environment.NewLine}Identification" +
                $"{Environment.NewLine}FROM driver WHERE (Id = @Id)";

            var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
            command.Parameters.Add(parId);

            await command
                .PrepareAsync(cancellationToken)
                .ConfigureAwait(false);

            await using (var reader = await command
                .ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
                .ConfigureAwait(false))
            {
                // Запись найдена
                if (await reader
                    .ReadAsync(cancellationToken)
                    .ConfigureAwait(false))
                {
                    GetColumnIndexesRaw(
                        reader,
                        out var indexId,
                        out var indexRevision,
                        out var indexCreateDate,
                        out var indexModificationDate,
                        out var indexLastDriverCardId,
                        out var indexLastDddFileId,
                        out var indexIdentification);

                    var result = ReadRaw(
                        reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexLastDriverCardId,
                        indexLastDddFileId,
                        indexIdentification);

                    SeedRevision(result.Revision);
                    AddActualState(typedSession, result);

                    return result;
                }
                // Запись не найдена
                else
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }
            }

            return null;
        }
        catch (Exception exception)
        {
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #endregion

    #endregion

    #region UPDATE

    /// <summary>
    /// Writes a changed driver back under optimistic concurrency. The UPDATE matches both the Id
    /// and the revision the caller read, and sets a fresh revision from NewRevision. If the stored
    /// revision has moved on, no row matches and the method throws instead of overwriting.
    /// </summary>
    public virtual DriverDtoActual Update(
        IMappersSession session,
        DriverDtoChanged data)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;

            #region Map

            // The returned DTO takes its values from data, using the unwrapped Value of each
            // change-tracked field whether or not that field changed; only the revision is new.
            var result = new DriverDtoActual()
            {
                Id = data.Id,
                Revision = NewRevision(),
                CreateDate = data.CreateDate,
                ModificationDate = data.ModificationDate,
                LastDriverCardId = data.LastDriverCardId.Value,
                LastDddFileId = data.LastDddFileId.Value,

                Identification = data.Identification
            };

            #endregion

            // The command is disposed when this block ends, before the new state is registered.
            using (var command = typedSession.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // The SET list is assembled line by line: Revision and ModificationDate are always
                // written, and each change-tracked column is appended only when its IsChanged flag
                // is set. Example: with only LastDddFileId changed, the text reads UPDATE driver
                // SET Revision = @New_Revision, then ModificationDate = @ModificationDate, then
                // LastDddFileId = @LastDddFileId, each on its own line, followed by the WHERE
                // clause.
                var commandText = new StringBuilder();
                commandText.Append("UPDATE driver SET ");
                commandText.AppendLine("Revision = @New_Revision");
                commandText.AppendLine(", ModificationDate = @ModificationDate");
                // ModificationDate is written on every update as a Timestamp parameter, even when
                // no tracked column changed.
                var parModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
                command.Parameters.Add(parModificationDate);
                // A parameter is added only for a column that appears in the SET text, so the
                // parameter list always matches the placeholders.
                if (data.LastDriverCardId.IsChanged)
                {
                    commandText.AppendLine(", LastDriverCardId = @LastDriverCardId");
                    var parLastDriverCardId = new NpgsqlParameter<Int64>("@LastDriverCardId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.LastDriverCardId };
                    command.Parameters.Add(parLastDriverCardId);
                }
                if (data.LastDddFileId.IsChanged)
                {
                    commandText.AppendLine(", LastDddFileId = @LastDddFileId");
                    var parLastDddFileId = new NpgsqlParameter<Int64>("@LastDddFileId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.LastDddFileId };
                    command.Parameters.Add(parLastDddFileId);
                }
                // The WHERE clause pairs Id with @Old_Revision, the revision carried in data,
                // which is what makes a concurrent write detectable.
                commandText.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
                command!.CommandText = commandText.ToString();

                // The identity and revision parameters are added after CommandText is set; their
                // position in the collection does not matter because they are matched by name.
                var parOldRevision = new NpgsqlParameter<Int64>("@Old_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                command.Parameters.Add(parOldRevision);
                var parNewRevision = new NpgsqlParameter<Int64>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                command.Parameters.Add(parNewRevision);
                var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
                command.Parameters.Add(parId);

                command.Prepare();
                // Exactly one affected row means the revision matched. Example: data.Revision is 4
                // but another writer has already stored revision 9; the WHERE clause finds no row,
                // ExecuteNonQuery returns 0, and InvalidOperationException is thrown, which then
                // passes through the exception policy like any other failure.
                if (command.ExecuteNonQuery() != 1)
                    throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
            }

            // The new state is registered only after the write succeeded; any exception above
            // skips this call, so this method leaves the session's state unchanged.
            AddActualState(typedSession, result);
            return result;
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Asynchronous form of Update, with the same SET-list assembly, revision guard and
    /// registration order.
    /// </summary>
    public virtual async ValueTask<DriverDtoActual> UpdateAsync(
        IMappersSession session,
        DriverDtoChanged data,
        CancellationToken cancellationToken = default)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;

            #region Map

            var result = new DriverDtoActual()
            {
                Id = data.Id,
                Revision = NewRevision(),
                CreateDate = data.CreateDate,
                ModificationDate = data.ModificationDate,
                LastDriverCardId = data.LastDriverCardId.Value,
                LastDddFileId = data.LastDddFileId.Value,

                Identification = data.Identification
            };

            #endregion

            await using (var command = await typedSession
                .CreateCommandAsync(cancellationToken)
                .ConfigureAwait(false))
            {
                command.CommandType = CommandType.Text;
                var commandText = new StringBuilder();
                commandText.Append("UPDATE driver SET ");
                commandText.AppendLine("Revision = @New_Revision");
                commandText.AppendLine(", ModificationDate = @ModificationDate");
                var parModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
                command.Parameters.Add(parModificationDate);
                if (data.LastDriverCardId.IsChanged)
                {
                    commandText.AppendLine(", LastDriverCardId = @LastDriverCardId");
                    var parLastDriverCardId = new NpgsqlParameter<Int64>("@LastDriverCardId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.LastDriverCardId };
                    command.Parameters.Add(parLastDriverCardId);
                }
                if (data.LastDddFileId.IsChanged)
                {
                    commandText.AppendLine(", LastDddFileId = @LastDddFileId");
                    var parLastDddFileId = new NpgsqlParameter<Int64>("@LastDddFileId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.LastDddFileId };
                    command.Parameters.Add(parLastDddFileId);
                }
                commandText.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
                command!.CommandText = commandText.ToString();

                var parOldRevision = new NpgsqlParameter<Int64>("@Old_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                command.Parameters.Add(parOldRevision);
                var parNewRevision = new NpgsqlParameter<Int64>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                command.Parameters.Add(parNewRevision);
                var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
                command.Parameters.Add(parId);

                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                // Any affected-row count other than one raises the same concurrency error as
                // Update.
                if (await command
                        .ExecuteNonQueryAsync(cancellationToken)
                        .ConfigureAwait(false) != 1)
                    throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
            }

            AddActualState(typedSession, result);
            return result;
        }
        catch (Exception exception)
        {
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #endregion

    #region INSERT

    /// <summary>
    /// Hands the whole sequence to a new BulkInsertDataReaderDriver on the PostgreSQL session.
    /// Unlike New, it neither builds DTOs nor calls AddActualState, so nothing is registered for
    /// the inserted rows here.
    /// </summary>
    public virtual void BulkInsert(
        IMappersSession session,
        IEnumerable<DriverDtoNew> data)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;
            // A fresh bulker is created for each call and is not kept by the mapper.
            var bulker = new BulkInsertDataReaderDriver();
            bulker.Insert(typedSession, data);
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Asynchronous form of BulkInsert, awaiting InsertAsync with the token; as there, no state is
    /// registered for the inserted rows.
    /// </summary>
    public virtual async ValueTask BulkInsertAsync(
        IMappersSession session,
        IEnumerable<DriverDtoNew> data,
        CancellationToken cancellationToken = default)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;
            var bulker = new BulkInsertDataReaderDriver();
            await bulker
                .InsertAsync(typedSession, data, cancellationToken)
                .ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Inserts one new driver row at Constants.StartRevision and returns the matching DTO. The id
    /// comes from data; the INSERT does not generate one.
    /// </summary>
    public virtual DriverDtoActual New(
        IMappersSession session,
        DriverDtoNew data)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;

            #region Map

            // The DTO is built before the write with the starting revision, so the returned object
            // and the inserted row carry the same values.
            var result = new DriverDtoActual()
            {
                Id = data.Id,
                Revision = Constants.StartRevision,
                CreateDate = data.CreateDate,
                ModificationDate = data.ModificationDate,
                LastDriverCardId = data.LastDriverCardId,
                LastDddFileId = data.LastDddFileId,

                Identification = data.Identification
            };

            #endregion

            using (var command = typedSession.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // The column list and the placeholder list must stay aligned one to one; the
                // values themselves are bound by name below.
                command!.CommandText =
                    $"INSERT INTO driver" +
                    $"{Environment.NewLine}(" +
                    $"{Environment.NewLine}Id," +
                    $"{Environment.NewLine}Revision," +
                    $"{Environment.NewLine}CreateDate," +
                    $"{Environment.NewLine}ModificationDate," +
                    $"{Environment.NewLine}LastDriverCardId," +
                    $"{Environment.NewLine}LastDddFileId," +
                    $"{Environment.NewLine}Identification" +
                    $"{Environment.NewLine})" +
                    $"{Environment.NewLine}VALUES" +
                    $"{Environment.NewLine}(" +
                    $"{Environment.NewLine}@Id," +
                    $"{Environment.NewLine}@New_Revision," +
                    $"{Environment.NewLine}@CreateDate," +
                    $"{Environment.NewLine}@ModificationDate," +
                    $"{Environment.NewLine}@LastDriverCardId," +
                    $"{Environment.NewLine}@LastDddFileId," +
                    $"{Environment.NewLine}@Identification" +
                    $"{Environment.NewLine})";

                var parCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
                command.Parameters.Add(parCreateDate);
                var parModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
                command.Parameters.Add(parModificationDate);
                var parLastDriverCardId = new NpgsqlParameter<Int64>("@LastDriverCardId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.LastDriverCardId };
                command.Parameters.Add(parLastDriverCardId);
                var parLastDddFileId = new NpgsqlParameter<Int64>("@LastDddFileId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.LastDddFileId };
                command.Parameters.Add(parLastDddFileId);
                // Identification is bound as Text through the untyped Value property, whereas the
                // other values use typed generic parameters.
                command.Parameters.Add("@Identification", NpgsqlTypes.NpgsqlDbType.Text).Value = result.Identification;

                var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
                command.Parameters.Add(parId);
                // @New_Revision is bound directly to Constants.StartRevision, the same constant
                // given to result.Revision above.
                var parNewRevision = new NpgsqlParameter<Int64>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
                command.Parameters.Add(parNewRevision);

                command.Prepare();
                // The affected-row count is not inspected; a failed insert surfaces only as an
                // exception from ExecuteNonQuery, which the catch routes through the exception
                // policy.
                command.ExecuteNonQuery();
            }

            // Registration happens only after the insert returned, so a failed insert leaves no
            // state for the id.
            AddActualState(typedSession, result);
            return result;
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    /// <summary>
    /// Asynchronous form of New, with the same column mapping, starting revision and registration
    /// after the write.
    /// </summary>
    public virtual async ValueTask<DriverDtoActual> NewAsync(
        IMappersSession session,
        DriverDtoNew data,
        CancellationToken cancellationToken = default)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        if (data == null)
            throw new ArgumentNullException(nameof(data));

        try
        {
            var typedSession = (IPostgreSqlMappersSession)session;

            #region Map

            var result = new DriverDtoActual()
            {
                Id = data.Id,
                Revision = Constants.StartRevision,
                CreateDate = data.CreateDate,
                ModificationDate = data.ModificationDate,
                LastDriverCardId = data.LastDriverCardId,
                LastDddFileId = data.LastDddFileId,

                Identification = data.Identification
            };

            #endregion

            await using (var command = await typedSession
                .CreateCommandAsync(cancellationToken)
                .ConfigureAwait(false))
            {
                command.CommandType = CommandType.Text;
                command!.CommandText =
                    $"INSERT INTO driver" +
                    $"{Environment.NewLine}(" +
                    $"{Environment.NewLine}Id," +
                    $"{Environment.NewLine}Revision," +
                    $"{Environment.NewLine}CreateDate," +
                    $"{Environment.NewLine}ModificationDate," +
                    $"{Environment.NewLine}LastDriverCardId," +
                    $"{Environment.NewLine}LastDddFileId," +
                    $"{Environment.NewLine}Identification" +
                    $"{Environment.NewLine})" +
                    $"{Environment.NewLine}VALUES" +
                    $"{Environment.NewLine}(" +
                    $"{Environment.NewLine}@Id," +
                    $"{Environment.NewLine}@New_Revision," +
                    $"{Environment.NewLine}@CreateDate," +
                    $"{Environment.NewLine}@ModificationDate," +
                    $"{Environment.NewLine}@LastDriverCardId," +
                    $"{Environment.NewLine}@LastDddFileId," +
                    $"{Environment.NewLine}@Identification" +
                    $"{Environment.NewLine})";

                var parCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
                command.Parameters.Add(parCreateDate);
                var parModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
                command.Parameters.Add(parModificationDate);
                var parLastDriverCardId = new NpgsqlParameter<Int64>("@LastDriverCardId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.LastDriverCardId };
                command.Parameters.Add(parLastDriverCardId);
                var parLastDddFileId = new NpgsqlParameter<Int64>("@LastDddFileId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.LastDddFileId };
                command.Parameters.Add(parLastDddFileId);
                command.Parameters.Add("@Identification", NpgsqlTypes.NpgsqlDbType.Text).Value = result.Identification;

                var parId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
                command.Parameters.Add(parId);
                var parNewRevision = new NpgsqlParameter<Int64>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
                command.Parameters.Add(parNewRevision);

                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
                await command
                    .ExecuteNonQueryAsync(cancellationToken)
                    .ConfigureAwait(false);
            }

            AddActualState(typedSession, result);
            return result;
        }
        catch (Exception exception)
        {
            var exceptionNew = await m_exceptionPolicy
                .ApplyAsync(exception, cancellationToken)
                .ConfigureAwait(false);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #endregion

    #region GET ENUMERATOR

    /// <summary>
    /// Streams every driver row, optionally narrowed by a select filter passed to ExpandCommand.
    /// The method uses yield return, so none of its body, including the null check on session, runs
    /// until the caller starts enumerating; building the enumerable alone never throws.
    /// </summary>
    public virtual IEnumerable<DriverDtoActual> GetEnumerator(
        IMappersSession session,
        IMapperSelectFilter? selectFilter = null)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        // The command is declared outside the try blocks so the outer finally can dispose it
        // whether setup, reading or an early exit by the caller ends the enumeration.
        NpgsqlCommand? command = null;
        try
        {
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session!;
                command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                command!.CommandText =
                    $"SELECT" +
                    $"{Environment.NewLine}Id,{Environment.NewLine}Revision,{Environment.NewLine}CreateDate,{Environment.NewLine}ModificationDate,{Environment.NewLine}" +
                    $"LastDriverCardId,{Environment.NewLine}LastDddFileId,{Environment.NewLine}Identification" +
                    $"{Environment.NewLine}FROM driver";

                // The filter is hard-cast to the PostgreSQL filter interface, so another
                // implementation throws InvalidCastException here, which goes through the
                // exception policy; a null filter passes through as null.
                ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter?)selectFilter);
            }
            catch (Exception exception)
            {
                var exceptionNew = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionNew, exception))
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw exceptionNew;
            }

            // The reader is disposed in the inner finally before the command in the outer one, so
            // they are released in reverse order of creation.
            NpgsqlDataReader? reader = null;
            try
            {
                // The ordinals are declared outside the try because C# forbids yield return inside
                // a try block that has a catch clause. Setup and each row read therefore sit in
                // their own try/catch, and the yield happens outside them.
                Int32 indexId;
                Int32 indexRevision;
                Int32 indexCreateDate;
                Int32 indexModificationDate;
                Int32 indexLastDriverCardId;
                Int32 indexLastDddFileId;
                Int32 indexIdentification;
                try
                {
                    // Prepare, execution and the ordinal lookup all happen on the first MoveNext;
                    // the ordinals are then reused for every row.
                    command.Prepare();
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                    GetColumnIndexes(
                        reader,
                        out indexId,
                        out indexRevision,
                        out indexCreateDate,
                        out indexModificationDate,
                        out indexLastDriverCardId,
                        out indexLastDddFileId,
                        out indexIdentification);
                }
                catch (Exception exception)
                {
                    var exceptionNew = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(exceptionNew, exception))
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    throw exceptionNew;
                }

                while (true)
                {
                    DriverDtoActual result;

                    try
                    {
                        // Read returning false ends the loop and the enumeration, after which the
                        // finally blocks dispose the reader and the command.
                        if (!reader.Read())
                            break;

                        result = Read(
                            reader,
                            indexId,
                            indexRevision,
                            indexCreateDate,
                            indexModificationDate,
                            indexLastDriverCardId,
                            indexLastDddFileId,
                            indexIdentification);
                        // Each row's revision goes to SeedRevision, but unlike in
                        // GetEnumeratorPage the rows are not registered through AddActualState.
                        SeedRevision(result.Revision);
                    }
                    catch (Exception exception)
                    {
                        var exceptionNew = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(exceptionNew, exception))
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        throw exceptionNew;
                    }

                    // The reader stays open between yields, so the row is mapped completely before
                    // control returns to the caller.
                    yield return result;
                }
            }
            finally
            {
                // Runs when the loop ends, when setup fails, or when the caller disposes the
                // enumerator early.
                reader.SilentDispose();
            }
        }
        finally
        {
            command.SilentDispose();
        }
    }

    #endregion

    #region GET ENUMERATOR

    /// <summary>
    /// Same streaming query and lifetime handling as GetEnumerator, but rows are mapped with
    /// GetColumnIndexesRaw and ReadRaw; they are seeded but not registered.
    /// </summary>
    public virtual IEnumerable<DriverDtoActual> GetEnumeratorRaw(
        IMappersSession session,
        IMapperSelectFilter? selectFilter = null)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        NpgsqlCommand? command = null;
        try
        {
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session!;
                command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                command!.CommandText =
                    $"SELECT" +
                    $"{Environment.NewLine}Id,{Environment.NewLine}Revision,{Environment.NewLine}CreateDate,{Environment.NewLine}ModificationDate,{Environment.NewLine}" +
                    $"LastDriverCardId,{Environment.NewLine}LastDddFileId,{Environment.NewLine}Identification" +
                    $"{Environment.NewLine}FROM driver";

                ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter?)selectFilter);
            }
            catch (Exception exception)
            {
                var exceptionNew = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionNew, exception))
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw exceptionNew;
            }

            NpgsqlDataReader? reader = null;
            try
            {
                Int32 indexId;
                Int32 indexRevision;
                Int32 indexCreateDate;
                Int32 indexModificationDate;
                Int32 indexLastDriverCardId;
                Int32 indexLastDddFileId;
                Int32 indexIdentification;
                try
                {
                    command.Prepare();
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                    // Ordinals are resolved right after ExecuteReader and before any Read, so they
                    // are available even when the result is empty.
                    GetColumnIndexesRaw(
                        reader,
                        out indexId,
                        out indexRevision,
                        out indexCreateDate,
                        out indexModificationDate,
                        out indexLastDriverCardId,
                        out indexLastDddFileId,
                        out indexIdentification);
                }
                catch (Exception exception)
                {
                    var exceptionNew = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(exceptionNew, exception))
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    throw exceptionNew;
                }

                while (true)
                {
                    DriverDtoActual result;

                    try
                    {
                        if (!reader.Read())
                            break;

                        result = ReadRaw(
                            reader,
                            indexId,
                            indexRevision,
                            indexCreateDate,
                            indexModificationDate,
                            indexLastDriverCardId,
                            indexLastDddFileId,
                            indexIdentification);
                        SeedRevision(result.Revision);
                    }
                    catch (Exception exception)
                    {
                        var exceptionNew = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(exceptionNew, exception))
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        throw exceptionNew;
                    }

                    yield return result;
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

    #region GET ENUMERATOR PAGE

    /// <summary>
    /// Streams one page of drivers. Page numbers start at 1 and the page size must be between 1 and
    /// 1000; as with every iterator here, these checks run only once enumeration begins.
    /// </summary>
    public virtual IEnumerable<DriverDtoActual> GetEnumeratorPage(
        IMappersSession session,
        Int32 pageIndex,
        Int32 pageSize,
        IMapperSelectFilter? selectFilter = null)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        if (pageIndex < 1L)
            throw new ArgumentOutOfRangeException(nameof(pageIndex));
        if ((pageSize < 1) || (pageSize > 1000))
            throw new ArgumentOutOfRangeException(nameof(pageSize));

        NpgsqlCommand? command = null;
        try
        {
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session!;
                command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                command!.CommandText =
                    $"SELECT" +
                    $"{Environment.NewLine}Id,{Environment.NewLine}Revision,{Environment.NewLine}CreateDate,{Environment.NewLine}ModificationDate,{Environment.NewLine}" +
                    $"LastDriverCardId,{Environment.NewLine}LastDddFileId,{Environment.NewLine}Identification" +
                    $"{Environment.NewLine}FROM driver";

                // The skip count is computed in Int64 by widening pageIndex before the multiply,
                // so large page numbers cannot overflow Int32. Example: pageIndex 3 and pageSize
                // 50 give (3 - 1) * 50 = 100 skipped rows.
                var parSkipCount = new NpgsqlParameter<Int64>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
                command.Parameters.Add(parSkipCount);
                var parPageSize = new NpgsqlParameter<Int32>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer) { TypedValue = pageSize };
                command.Parameters.Add(parPageSize);
                // The ordering text Id DESC and the LIMIT/OFFSET text are passed to ExpandCommand
                // together with the filter. The LIMIT text refers to @__PageSize and @__SkipCount,
                // which must match the parameter names added just above.
                ExpandCommand(command, null, $" Id DESC ", $" LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter?)selectFilter);
            }
            catch (Exception exception)
            {
                var exceptionNew = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionNew, exception))
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw exceptionNew;
            }

            NpgsqlDataReader? reader = null;
            try
            {
                Int32 indexId;
                Int32 indexRevision;
                Int32 indexCreateDate;
                Int32 indexModificationDate;
                Int32 indexLastDriverCardId;
                Int32 indexLastDddFileId;
                Int32 indexIdentification;
                IPostgreSqlMappersSession typedSession;
                try
                {
                    command.Prepare();
                    // The session is cast again here because the variable from the setup block is
                    // out of scope; this copy is needed for AddActualState in the loop.
                    typedSession = (IPostgreSqlMappersSession)session!;
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                    GetColumnIndexes(
                        reader,
                        out indexId,
                        out indexRevision,
                        out indexCreateDate,
                        out indexModificationDate,
                        out indexLastDriverCardId,
                        out indexLastDddFileId,
                        out indexIdentification);
                }
                catch (Exception exception)
                {
                    var exceptionNew = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(exceptionNew, exception))
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    throw exceptionNew;
                }

                while (true)
                {
                    DriverDtoActual result;

                    try
                    {
                        if (!reader.Read())
                            break;

                        result = Read(
                        reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexLastDriverCardId,
                        indexLastDddFileId,
                        indexIdentification);
                        SeedRevision(result.Revision);
                    }
                    catch (Exception exception)
                    {
                        var exceptionNew = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(exceptionNew, exception))
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        throw exceptionNew;
                    }

                    // Unlike in GetEnumerator, each page row is registered with AddActualState
                    // after SeedRevision and before it is yielded.
                    AddActualState(typedSession, result);

                    yield return result;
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

    #region GET ENUMERATOR IDENTITIES PAGE

    /// <summary>
    /// Streams only the ids of one page, with the same page validation, ordering text and
    /// LIMIT/OFFSET binding as GetEnumeratorPage; nothing is seeded or registered.
    /// </summary>
    public virtual IEnumerable<Int64> GetEnumeratorIdentitiesPage(
        IMappersSession session,
        Int32 pageIndex,
        Int32 pageSize,
        IMapperSelectFilter? selectFilter = null)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));
        if (pageIndex < 1L)
            throw new ArgumentOutOfRangeException(nameof(pageIndex));
        if ((pageSize < 1) || (pageSize > 1000))
            throw new ArgumentOutOfRangeException(nameof(pageSize));

        NpgsqlCommand? command = null;
        try
        {
            try
            {
                var typedSession = (IPostgreSqlMappersSession)session!;
                command = typedSession.CreateCommand();
                command.CommandType = CommandType.Text;
                command!.CommandText =
                    $"SELECT Id FROM driver";

                var parSkipCount = new NpgsqlParameter<Int64>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
                command.Parameters.Add(parSkipCount);
                var parPageSize = new NpgsqlParameter<Int32>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer) { TypedValue = pageSize };
                command.Parameters.Add(parPageSize);
                ExpandCommand(command, null, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter?)selectFilter);
            }
            catch (Exception exception)
            {
                var exceptionNew = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionNew, exception))
                    ExceptionDispatchInfo.Capture(exception).Throw();
                throw exceptionNew;
            }

            NpgsqlDataReader? reader = null;
            try
            {
                Int32 indexId;
                try
                {
                    command.Prepare();
                    reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

                    // Only the Id column is selected, so a single ordinal is resolved.
                    indexId = reader.GetOrdinal("Id");
                }
                catch (Exception exception)
                {
                    var exceptionNew = m_exceptionPolicy.Apply(exception);
                    if (ReferenceEquals(exceptionNew, exception))
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    throw exceptionNew;
                }

                while (true)
                {
                    Int64 result;
                    try
                    {
                        if (!reader.Read())
                            break;

                        // Each yielded value is the Int64 id itself; no DTO is built for it.
                        result = reader.GetInt64(indexId);
                    }
                    catch (Exception exception)
                    {
                        var exceptionNew = m_exceptionPolicy.Apply(exception);
                        if (ReferenceEquals(exceptionNew, exception))
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        throw exceptionNew;
                    }
                    yield return result;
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
    #region GET COUNT

    /// <summary>
    /// Counts the driver rows that match the optional filter. COUNT(*) in PostgreSQL yields bigint,
    /// so the scalar is cast directly to Int64, and an empty table gives 0.
    /// </summary>
    public virtual Int64 GetCount(
        IMappersSession session,
        IMapperSelectFilter? selectFilter = null)
    {
        if (session == null)
            throw new ArgumentNullException(nameof(session));

        try
        {
            using var command = ((IPostgreSqlMappersSession)session!)
                .CreateCommand();
            command.CommandType = CommandType.Text;
            command!.CommandText = $"SELECT COUNT(*) FROM driver";
            // The filter is converted with as, so a filter of another type becomes null here
            // rather than throwing, in contrast to the hard casts in the enumerators.
            ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);

            command.Prepare();
            return (Int64)command.ExecuteScalar()!;
        }
        catch (Exception exception)
        {
            var exceptionNew = m_exceptionPolicy.Apply(exception);
            if (ReferenceEquals(exceptionNew, exception))
                ExceptionDispatchInfo.Capture(exception).Throw();
            throw exceptionNew;
        }
    }

    #endregion

    #endregion
}

#nullable restore
