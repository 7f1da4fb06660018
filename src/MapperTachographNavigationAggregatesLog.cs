/*
 * Reads and writes rows of the PostgreSQL table th_navigation_aggregates_log and maps them to and
 * from the log DTOs, mostly with a synchronous and an asynchronous variant of each operation.
 * Every database method casts the session it receives to IPostgreSqlMappersSession, builds and
 * prepares an NpgsqlCommand, and sends any exception through m_exceptionPolicy before it leaves
 * the method. New ids come from a database sequence through GetNextId or GetNextIds. New copies
 * the id already set on the incoming DTO and inserts a single row, while BulkInsert passes whole
 * batches to a separate bulk-insert helper. Reads look up column ordinals by name and then fill a
 * DTO column by column in SELECT order. The enumerator methods stream rows lazily and keep the
 * command and reader open until enumeration ends.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using NpgsqlTypes;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Utils;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;

/// <summary>
/// Маппер данных состояния доменного объекта 'История агрегатов - состояние тахографа и навигация' в БД
/// </summary>
[MapperImplementation("87803e5a-910e-43ce-adcb-257b8390893c")]
public class MapperTachographNavigationAggregatesLog : BasePostgreSqlMapper<TachographNavigationAggregatesLogDtoActual>, IPartitionsMapper, IMapperInitializer, IMapperTachographNavigationAggregatesLog
{
	/// <summary>
	/// .ctor
	/// </summary>
	public MapperTachographNavigationAggregatesLog(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
		: base("Маппер данных состояния доменного объекта 'История агрегатов - состояние тахографа и навигация' в БД", WellknownMappers.TachographNavigationAggregatesLog, selectFilterFactory, exceptionPolicy, null, null)
	{
		// Partitions is assigned only in the constructors and is always built for this table at
		// monthly level, so it is not null after construction even though its summary allows for
		// null.
		Partitions = new PartitionsManager(exceptionPolicy, "th_navigation_aggregates_log", ComplexIdentity.Level.Month, false);
	}

	/// <summary>
	/// .ctor
	/// </summary>
	public MapperTachographNavigationAggregatesLog(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory, IInfrastructureMonitorMapper? infrastructureMonitor = null)
		: base("Маппер данных состояния доменного объекта 'История агрегатов - состояние тахографа и навигация' в БД", WellknownMappers.TachographNavigationAggregatesLog, selectFilterFactory, exceptionPolicy, infrastructureMonitor, null)
	{
		// This constructor matches the one above except that it passes the optional infrastructure
		// monitor to the base class. Partitions is built the same way here.
		Partitions = new PartitionsManager(exceptionPolicy, "th_navigation_aggregates_log", ComplexIdentity.Level.Month, false);
	}

	/// <summary>
	/// Полное имя таблицы
	/// </summary>
	public string TableName => "th_navigation_aggregates_log";

	/// <summary>
	/// Партиции (null - партиции не поддерживаются)
	/// </summary>
	public IPartitionsManager Partitions { get; private set; }

	/// <summary>
	/// Выполнить инициализацию данных в маппере
	/// </summary>
	public virtual void Initialize(IMappers mappers)
	{
		// The argument is checked before the try block. An ArgumentNullException therefore reaches
		// the caller directly and does not go through the exception policy. Every public method in
		// this class checks its arguments this way.
		if (mappers == null)
			throw new ArgumentNullException(nameof(mappers));

		try
		{
		}
		catch (Exception exception)
		{
			// Apply returns either the same exception or a replacement. When it is the same
			// exception, ExceptionDispatchInfo rethrows it with its original stack trace. When it
			// is a replacement, the replacement is thrown with a new trace. Every catch block in
			// this class uses this pattern, and the async methods call ApplyAsync instead.
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Получить идентификатор для новой записи
	/// </summary>
	public virtual long GetNextId(IMappersSession session)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		try
		{
			// The cast runs inside the try. A session that does not implement
			// IPostgreSqlMappersSession raises InvalidCastException, and that exception also
			// passes through the policy.
			using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
			command.CommandType = CommandType.Text;
			command.CommandText =
@"SELECT NEXTVAL('Sequence_Th_Navigation_Aggregates_Log');";

			command.Prepare();
			// PostgreSQL NEXTVAL returns bigint, and Npgsql returns bigint as a boxed long, so the
			// unboxing cast works. PostgreSQL does not give back a sequence value when a
			// transaction rolls back, so gaps between stored ids are normal.
			var result = (long)command.ExecuteScalar()!;
			return result;
		}
		catch (Exception exception)
		{
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Получить набор идентификаторов для новых записей
	/// </summary>
	public virtual IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));
		// A count of zero or less is rejected instead of returning an empty list.
		if (count <= 0)
			throw new ArgumentOutOfRangeException(nameof(count));

		try
		{
			var sessionPostgreSql = (IPostgreSqlMappersSession)session;
			// Cancellation is checked once before any database work and again after each row is
			// read.
			cancellationToken.ThrowIfCancellationRequested();
			using var command = sessionPostgreSql.CreateCommand();
			command.CommandType = CommandType.Text;
			// GENERATE_SERIES(1, @count) produces count rows, and NEXTVAL is evaluated once per
			// row. For count = 3 the query returns three new sequence values in a single round
			// trip.
			command.CommandText = 
@"SELECT NEXTVAL('Sequence_Th_Navigation_Aggregates_Log') AS Id FROM GENERATE_SERIES(1, @count);";

			command.Parameters.Add("@count", NpgsqlDbType.Integer).Value = (int)count;
			command.Prepare();

			using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
			var indexId = reader.GetOrdinal("Id");
			// The list capacity is set to count because the series yields exactly count rows.
			var result = new List<long>(count);
			while (reader.Read())
			{
				// If cancellation happens partway through reading, the ids read so far are
				// discarded, but their sequence values stay consumed in the database.
				cancellationToken.ThrowIfCancellationRequested();
				var id = reader.GetInt64(indexId);
				result.Add(id);
			}
			return result;
		}
		catch (Exception exception)
		{
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Получить идентификатор для новой записи
	/// </summary>
	public virtual async ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		try
		{
			await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
			command.CommandType = CommandType.Text;
			command.CommandText =
@"SELECT NEXTVAL('Sequence_Th_Navigation_Aggregates_Log');";

			command.Prepare();
			// The async variant follows the same steps as GetNextId, with the command created and
			// the scalar fetched asynchronously. The boxed bigint result is unboxed to long.
			var result = (long)(await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false))!;
			return result;
		}
		catch (Exception exception)
		{
			var applyResult = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Проверить сущность на существование
	/// </summary>
	public virtual bool Exists(IMappersSession session, long id)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		try
		{
			using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
			command.CommandType = CommandType.Text;
			// SELECT 1 with LIMIT 1 returns at most one row and no useful columns. Existence
			// therefore depends only on whether a row comes back.
			command.CommandText =
@"SELECT 1 FROM th_navigation_aggregates_log WHERE (Id = @Id) LIMIT 1";

			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
			command.Parameters.Add(parameterId1);
			command.Prepare();

			using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
			// Read returns true when a row with this Id exists and false when none does. No column
			// value is read.
			return reader.Read();
		}
		catch (Exception exception)
		{
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Проверить сущность на существование
	/// </summary>
	public virtual async ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		try
		{
			await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
			command.CommandType = CommandType.Text;
			command.CommandText =
@"SELECT 1 FROM th_navigation_aggregates_log WHERE (Id = @Id) LIMIT 1";

			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
			command.Parameters.Add(parameterId1);
			await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

			await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
			// This is the async form of Exists. ReadAsync gives true when the LIMIT 1 query
			// returns a row.
			return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
		}
		catch (Exception exception)
		{
			var applyResult = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Проверить сущность на существование
	/// </summary>
	public virtual bool ExistsRaw(IMappersSession session, long id)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		try
		{
			using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
			command.CommandType = CommandType.Text;
			// ExistsRaw runs exactly the same query as Exists and returns the same answer.
			command.CommandText =
@"SELECT 1 FROM th_navigation_aggregates_log WHERE (Id = @Id) LIMIT 1";

			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
			command.Parameters.Add(parameterId1);
			command.Prepare();

			using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
			return reader.Read();
		}
		catch (Exception exception)
		{
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Проверить сущность на существование
	/// </summary>
	public virtual async ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		try
		{
			await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
			command.CommandType = CommandType.Text;
			command.CommandText =
@"SELECT 1 FROM th_navigation_aggregates_log WHERE (Id = @Id) LIMIT 1";

			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
			command.Parameters.Add(parameterId1);
			await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

			await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
			// This is the async form of ExistsRaw, with the same query and the same result as
			// ExistsAsync.
			return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
		}
		catch (Exception exception)
		{
			var applyResult = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Получить индексы колонок 'Id', 'CreateDate', 'TachographId', 'Data', 'CustomerId', 'CustomerProfileId', 'EventId' в MapperTachographNavigationAggregatesLog
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void GetColumnIndexesRaw(NpgsqlDataReader reader, out int indexId, out int indexCreateDate, out int indexTachographId, out int indexData, out int indexCustomerId, out int indexCustomerProfileId, out int indexEventId)
	{
		// Ordinals are looked up by column name, so the indexes do not depend on where each column
		// sits in the SELECT list. GetOrdinal throws if one of the seven names is missing from the
		// result.
		indexId = reader.GetOrdinal("Id");
		indexCreateDate = reader.GetOrdinal("CreateDate");
		indexTachographId = reader.GetOrdinal("TachographId");
		indexData = reader.GetOrdinal("Data");
		indexCustomerId = reader.GetOrdinal("CustomerId");
		indexCustomerProfileId = reader.GetOrdinal("CustomerProfileId");
		indexEventId = reader.GetOrdinal("EventId");
	}

	/// <summary>
	/// Получить индексы колонок 'Id', 'CreateDate', 'TachographId', 'Data', 'CustomerId', 'CustomerProfileId', 'EventId' в MapperTachographNavigationAggregatesLog
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void GetColumnIndexes(NpgsqlDataReader reader, out int indexId, out int indexCreateDate, out int indexTachographId, out int indexData, out int indexCustomerId, out int indexCustomerProfileId, out int indexEventId)
	{
		// The body is identical to GetColumnIndexesRaw. Get, GetEnumerator and GetEnumeratorPage
		// use this version, and the Raw readers use the other.
		indexId = reader.GetOrdinal("Id");
		indexCreateDate = reader.GetOrdinal("CreateDate");
		indexTachographId = reader.GetOrdinal("TachographId");
		indexData = reader.GetOrdinal("Data");
		indexCustomerId = reader.GetOrdinal("CustomerId");
		indexCustomerProfileId = reader.GetOrdinal("CustomerProfileId");
		indexEventId = reader.GetOrdinal("EventId");
	}

	/// <summary>
	/// Чтение данных из БД в DTO-объект
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static TachographNavigationAggregatesLogDtoActual ReadRaw(NpgsqlDataReader reader, int indexId, int indexCreateDate, int indexTachographId, int indexData, int indexCustomerId, int indexCustomerProfileId, int indexEventId) =>
		new()
		{
			Id = reader.GetInt64(indexId),
			CreateDate = reader.GetDateTime(indexCreateDate),
			TachographId = reader.GetInt64(indexTachographId),
			Data = (byte[])reader.GetValue(indexData),
			CustomerId = reader.GetInt64(indexCustomerId),
			CustomerProfileId = reader.GetInt64(indexCustomerProfileId),
			EventId = reader.GetInt64(indexEventId)
		};

	/// <summary>
	/// Чтение данных из БД в DTO-объект
	/// </summary>
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static TachographNavigationAggregatesLogDtoActual Read(NpgsqlDataReader reader, int indexId, int indexCreateDate, int indexTachographId, int indexData, int indexCustomerId, int indexCustomerProfileId, int indexEventId) =>
		new()
		{
			Id = reader.GetInt64(indexId),
			CreateDate = reader.GetDateTime(indexCreateDate),
			TachographId = reader.GetInt64(indexTachographId),
			Data = (byte[])reader.GetValue(indexData),
			CustomerId = reader.GetInt64(indexCustomerId),
			CustomerProfileId = reader.GetInt64(indexCustomerProfileId),
			EventId = reader.GetInt64(indexEventId),
	};

	/// <summary>
	/// Получить набор данных
	/// </summary>
	public virtual TachographNavigationAggregatesLogDtoActual? Get(IHostMappersSession hostMappersSession, long id)
	{
		// Unlike GetRaw, this method receives an IHostMappersSession and asks it for the mappers
		// session before it creates the command.
		if (hostMappersSession == null)
			throw new ArgumentNullException(nameof(hostMappersSession));

		try
		{
			// The session returned by GetMappersSession must be a PostgreSQL session. Otherwise
			// the cast throws inside the try.
			using var command = ((IPostgreSqlMappersSession)hostMappersSession.GetMappersSession()).CreateCommand();
			command.CommandType = CommandType.Text;
			command.CommandText =
@"SELECT
Id,
CreateDate,
TachographId,
Data,
CustomerId,
CustomerProfileId,
EventId
FROM th_navigation_aggregates_log WHERE
(Id = @Id)";

			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
			command.Parameters.Add(parameterId1);
			command.Prepare();

			using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
			// Only the first row is consumed. The method returns one DTO for the Id, or null when
			// no row matches.
			if (reader.Read())
			{
				// Ordinals are looked up only after a row has been found, so a missing row costs
				// no ordinal lookups.
				GetColumnIndexes(reader,
					out var indexId,
					out var indexCreateDate,
					out var indexTachographId,
					out var indexData,
					out var indexCustomerId,
					out var indexCustomerProfileId,
					out var indexEventId);
				// Read calls the getters in ascending ordinal order, Id first and EventId last,
				// matching the SELECT list. Because the reader uses SequentialAccess, columns must
				// be read in order and cannot be revisited, so the SELECT text and the getter
				// order have to change together. Data is cast directly to byte[], and a NULL in
				// any column makes that column's getter or cast throw.
				return Read(reader,
					indexId: indexId,
					indexCreateDate: indexCreateDate,
					indexTachographId: indexTachographId,
					indexData: indexData,
					indexCustomerId: indexCustomerId,
					indexCustomerProfileId: indexCustomerProfileId,
					indexEventId: indexEventId);
			}

			// Returns null when no row has this Id, which is different from a thrown error.
			return null;
		}
		catch (Exception exception)
		{
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Получить набор данных
	/// </summary>
	public virtual async ValueTask<TachographNavigationAggregatesLogDtoActual?> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default)
	{
		if (hostMappersSession == null)
			throw new ArgumentNullException(nameof(hostMappersSession));

		try
		{
			// The host session is resolved asynchronously, and then the command is created
			// asynchronously from it, under the same cancellation token.
			await using var command = await ((IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false)).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
			command.CommandType = CommandType.Text;
			command.CommandText =
@"SELECT
Id,
CreateDate,
TachographId,
Data,
CustomerId,
CustomerProfileId,
EventId
FROM th_navigation_aggregates_log WHERE
(Id = @Id)";

			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
			command.Parameters.Add(parameterId1);
			await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

			await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
			// This follows the same single-row logic as Get. The async read returns false when no
			// row matches, and the method then returns null.
			if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
			{
				GetColumnIndexes(reader, 
					out var indexId,
					out var indexCreateDate,
					out var indexTachographId,
					out var indexData,
					out var indexCustomerId,
					out var indexCustomerProfileId,
					out var indexEventId);
				return Read(reader,
					indexId: indexId,
					indexCreateDate: indexCreateDate,
					indexTachographId: indexTachographId,
					indexData: indexData,
					indexCustomerId: indexCustomerId,
					indexCustomerProfileId: indexCustomerProfileId,
					indexEventId: indexEventId);
			}

			return null;
		}
		catch (Exception exception)
		{
			var applyResult = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Получить набор данных
	/// </summary>
	public virtual TachographNavigationAggregatesLogDtoActual? GetRaw(IMappersSession session, long id)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		try
		{
			using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
			command.CommandType = CommandType.Text;
			// The query is the same as in Get, but the session is passed in directly instead of
			// through a host session.
			command.CommandText =
@"SELECT
Id,
CreateDate,
TachographId,
Data,
CustomerId,
CustomerProfileId,
EventId
FROM th_navigation_aggregates_log WHERE (Id = @Id)";

			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
			command.Parameters.Add(parameterId1);
			command.Prepare();

			using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
			if (reader.Read())
			{
				// The Raw ordinal lookup and reader are used here. In the code shown they behave
				// exactly like GetColumnIndexes and Read.
				GetColumnIndexesRaw(reader, 
					out var indexId,
					out var indexCreateDate,
					out var indexTachographId,
					out var indexData,
					out var indexCustomerId,
					out var indexCustomerProfileId,
					out var indexEventId);

				return ReadRaw(reader,
					indexId: indexId,
					indexCreateDate: indexCreateDate,
					indexTachographId: indexTachographId,
					indexData: indexData,
					indexCustomerId: indexCustomerId,
					indexCustomerProfileId: indexCustomerProfileId,
					indexEventId: indexEventId);
			}

			return null;
		}
		catch (Exception exception)
		{
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Получить набор данных
	/// </summary>
	public virtual async ValueTask<TachographNavigationAggregatesLogDtoActual?> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		try
		{
			await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
			command.CommandType = CommandType.Text;
			command.CommandText =
@"SELECT
Id,
CreateDate,
TachographId,
Data,
CustomerId,
CustomerProfileId,
EventId
FROM th_navigation_aggregates_log WHERE (Id = @Id)";

			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
			command.Parameters.Add(parameterId1);
			await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

			await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
			// This is the async form of GetRaw, with the same query and the same null result when
			// no row is found.
			if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
			{
				GetColumnIndexesRaw(reader, 
					out var indexId,
					out var indexCreateDate,
					out var indexTachographId,
					out var indexData,
					out var indexCustomerId,
					out var indexCustomerProfileId,
					out var indexEventId);

				return ReadRaw(reader,
					indexId: indexId,
					indexCreateDate: indexCreateDate,
					indexTachographId: indexTachographId,
					indexData: indexData,
					indexCustomerId: indexCustomerId,
					indexCustomerProfileId: indexCustomerProfileId,
					indexEventId: indexEventId);
			}

			return null;
		}
		catch (Exception exception)
		{
			var applyResult = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Вставить пакет данных
	/// </summary>
	public virtual void BulkInsert(IMappersSession session, IEnumerable<TachographNavigationAggregatesLogDtoNew> data)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));
		// Both the session and the batch are required. A null batch is rejected before any
		// database work starts.
		if (data == null)
			throw new ArgumentNullException(nameof(data));

		try
		{
			var sessionPostgreSql = (IPostgreSqlMappersSession)session;
			// A new bulk-insert helper is created for each call and receives the PostgreSQL
			// session together with the whole batch. Any exception it throws goes through the
			// exception policy.
			new BulkInsertDataReaderTachographNavigationAggregatesLog().Insert(sessionPostgreSql, data);
		}
		catch (Exception exception)
		{
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Вставить пакет данных
	/// </summary>
	public virtual async ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNavigationAggregatesLogDtoNew> data, CancellationToken cancellationToken = default)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));
		if (data == null)
			throw new ArgumentNullException(nameof(data));

		try
		{
			var sessionPostgreSql = (IPostgreSqlMappersSession)session;
			// This is the async counterpart of BulkInsert. It creates a new helper for each call
			// and passes along the cancellation token.
			await new BulkInsertDataReaderTachographNavigationAggregatesLog().InsertAsync(sessionPostgreSql, data, cancellationToken).ConfigureAwait(false);
		}
		catch (Exception exception)
		{
			var applyResult = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Добавить новый объект в хранилище
	/// </summary>
	public virtual TachographNavigationAggregatesLogDtoActual New(IMappersSession session, TachographNavigationAggregatesLogDtoNew data)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));
		if (data == null)
			throw new ArgumentNullException(nameof(data));

		try
		{
			var sessionPostgreSql = (IPostgreSqlMappersSession)session;

			// The returned DTO is built from the input before the insert, and its values are the
			// ones bound to the parameters. The row is not read back, so the result reflects what
			// was sent, not any value the database may have set. The Id is not generated here. It
			// is copied from data, for example a value previously obtained from GetNextId.
			var result = new TachographNavigationAggregatesLogDtoActual
			{
				Id = data.Id,
				CreateDate = data.CreateDate,
				TachographId = data.TachographId,
				Data = data.Data,
				CustomerId = data.CustomerId,
				CustomerProfileId = data.CustomerProfileId,
				EventId = data.EventId
			};

			using var command = sessionPostgreSql.CreateCommand();
			command.CommandType = CommandType.Text;
			command.CommandText =
@"INSERT INTO th_navigation_aggregates_log
(
Id,
CreateDate,
TachographId,
Data,
CustomerId,
CustomerProfileId,
EventId
)
VALUES
(
@Id,
@CreateDate,
@TachographId,
@Data,
@CustomerId,
@CustomerProfileId,
@EventId
)";

			// Parameters are added in a different order from the placeholders in the SQL. Npgsql
			// matches named placeholders by name, so the order in which they are added does not
			// matter.
			NpgsqlParameter<DateTime> parameterCreateDate = new("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
			command.Parameters.Add(parameterCreateDate);
			NpgsqlParameter<long> parameterTachographId = new("@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
			command.Parameters.Add(parameterTachographId);
			// Data is bound through the untyped Value property with an explicit Bytea type, while
			// the other columns use typed parameters.
			command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
			NpgsqlParameter<long> parameterCustomerId = new("@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
			command.Parameters.Add(parameterCustomerId);
			NpgsqlParameter<long> parameterCustomerProfileId = new("@CustomerProfileId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerProfileId };
			command.Parameters.Add(parameterCustomerProfileId);
			NpgsqlParameter<long> parameterEventId = new("@EventId", NpgsqlDbType.Bigint) { TypedValue = result.EventId };
			command.Parameters.Add(parameterEventId);
			// @Id takes its value from data.Id, which is the same value copied into result.Id
			// above.
			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
			command.Parameters.Add(parameterId1);

			command.Prepare();
			// The affected-row count is ignored. Any database error, such as a constraint
			// violation, reaches the caller as an exception through the policy.
			command.ExecuteNonQuery();
			return result;
		}
		catch (Exception exception)
		{
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Добавить новый объект в хранилище
	/// </summary>
	public virtual async ValueTask<TachographNavigationAggregatesLogDtoActual> NewAsync(IMappersSession session, TachographNavigationAggregatesLogDtoNew data, CancellationToken cancellationToken = default)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));
		if (data == null)
			throw new ArgumentNullException(nameof(data));

		try
		{
			var sessionPostgreSql = (IPostgreSqlMappersSession)session;
			// This is the same construction as in New. The result mirrors the input and is
			// returned without re-reading the row.
			var result = new TachographNavigationAggregatesLogDtoActual
			{
				Id = data.Id,
				CreateDate = data.CreateDate,
				TachographId = data.TachographId,
				Data = data.Data,
				CustomerId = data.CustomerId,
				CustomerProfileId = data.CustomerProfileId,
				EventId = data.EventId
			};

			await using var command = await sessionPostgreSql.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
			command.CommandType = CommandType.Text;
			command.CommandText =
@"INSERT INTO th_navigation_aggregates_log
(
Id,
CreateDate,
TachographId,
Data,
CustomerId,
CustomerProfileId,
EventId
)
VALUES
(
@Id,
@CreateDate,
@TachographId,
@Data,
@CustomerId,
@CustomerProfileId,
@EventId
)";

			NpgsqlParameter<DateTime> parameterCreateDate = new("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
			command.Parameters.Add(parameterCreateDate);
			NpgsqlParameter<long> parameterTachographId = new("@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
			command.Parameters.Add(parameterTachographId);
			command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
			NpgsqlParameter<long> parameterCustomerId = new("@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
			command.Parameters.Add(parameterCustomerId);
			NpgsqlParameter<long> parameterCustomerProfileId = new("@CustomerProfileId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerProfileId };
			command.Parameters.Add(parameterCustomerProfileId);
			NpgsqlParameter<long> parameterEventId = new("@EventId", NpgsqlDbType.Bigint) { TypedValue = result.EventId };
			command.Parameters.Add(parameterEventId);
			NpgsqlParameter<long> parameterId1 = new("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
			command.Parameters.Add(parameterId1);

			// Prepare and execute run asynchronously with the caller's cancellation token, and the
			// parameters are bound exactly as in New.
			await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
			await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
			return result;
		}
		catch (Exception exception)
		{
			var applyResult = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}

	/// <summary>
	/// Получить все экземпляры объекта из хранилища
	/// </summary>
	/// <remarks>
	/// <para>
	/// ВНИМАНИЕ! ВЫБИРАЕТ ЗАПИСИ ИЗ ВСЕХ ПАРТИЦИЙ.
	/// </para>
	/// </remarks>
	public virtual IEnumerable<TachographNavigationAggregatesLogDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = null)
	{
		// This is an iterator method, so none of its body runs when it is called, not even this
		// null check. Everything, including the query, runs on the first MoveNext, so a null
		// session only throws when enumeration starts.
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		// The command is declared outside the try blocks so that the outer finally can dispose of
		// it, whichever stage fails.
		NpgsqlCommand? command = null;
		try
		{
			// The work is split into separate try/catch blocks because C# does not allow yield
			// return inside a try block that has a catch clause. Each stage handles its own errors
			// through the policy, and the yield stays outside them.
			try
			{
				var sessionPostgreSql = (IPostgreSqlMappersSession)session;
				command = sessionPostgreSql.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText =
@"SELECT
Id,
CreateDate,
TachographId,
Data,
CustomerId,
CustomerProfileId,
EventId
FROM th_navigation_aggregates_log";

				// The filter is handed to ExpandCommand with a direct cast. A filter that is not
				// an IPostgreSqlMapperSelectFilter throws InvalidCastException, which the policy
				// then handles.
				ExpandCommand(command, selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
			}
			catch (Exception exception)
			{
				var applyResult = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(applyResult, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw applyResult;
			}

			NpgsqlDataReader? reader = null;
			try
			{
				int indexId, indexCreateDate, indexTachographId, indexData, indexCustomerId, indexCustomerProfileId, indexEventId;
				try
				{
					command.Prepare();
					// The query runs only at this point, during the first MoveNext. The reader
					// stays open until enumeration finishes or the enumerator is disposed.
					reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
					GetColumnIndexes(reader,
						out indexId,
						out indexCreateDate,
						out indexTachographId,
						out indexData,
						out indexCustomerId,
						out indexCustomerProfileId,
						out indexEventId);
				}
				catch (Exception exception)
				{
					var applyResult = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(applyResult, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw applyResult;
				}
				while (true)
				{
					TachographNavigationAggregatesLogDtoActual result;
					try
					{
						// The loop ends when Read returns false. Each row is read and mapped
						// inside the try block so that read errors pass through the policy.
						if (!reader.Read())
							break;
						result = Read(reader,
							indexId: indexId,
							indexCreateDate: indexCreateDate,
							indexTachographId: indexTachographId,
							indexData: indexData,
							indexCustomerId: indexCustomerId,
							indexCustomerProfileId: indexCustomerProfileId,
							indexEventId: indexEventId);
					}
					catch (Exception exception)
					{
						var applyResult = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(applyResult, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw applyResult;
					}
					// The row is yielded while the reader is still open. A caller that stops early
					// should dispose the enumerator, as foreach does, so that the finally blocks
					// release the reader and the command.
					yield return result;
				}
			}
			finally
			{
				// This finally runs when enumeration completes, when an exception occurs, or when
				// the enumerator is disposed early. The reader is disposed before its command.
				reader.SilentDispose();
			}
		}
		finally
		{
			// The command is disposed last, after the inner finally has released the reader.
			command.SilentDispose();
		}
	}

	/// <summary>
	/// Получить все экземпляры объекта из хранилища
	/// </summary>
	/// <remarks>
	/// <para>
	/// ВНИМАНИЕ! ВЫБИРАЕТ ЗАПИСИ ИЗ ВСЕХ ПАРТИЦИЙ.
	/// </para>
	/// </remarks>
	public virtual IEnumerable<TachographNavigationAggregatesLogDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = null)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		NpgsqlCommand? command = null;
		try
		{
			try
			{
				var sessionPostgreSql = (IPostgreSqlMappersSession)session;
				command = sessionPostgreSql.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText =
@"SELECT
Id,
CreateDate,
TachographId,
Data,
CustomerId,
CustomerProfileId,
EventId
FROM th_navigation_aggregates_log";

				// The query building matches GetEnumerator, with the same direct cast of the
				// filter.
				ExpandCommand(command, selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
			}
			catch (Exception exception)
			{
				var applyResult = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(applyResult, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw applyResult;
			}

			NpgsqlDataReader? reader = null;
			try
			{
				int indexId, indexCreateDate, indexTachographId, indexData, indexCustomerId, indexCustomerProfileId, indexEventId;
				try
				{
					command.Prepare();
					reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
					// This is the Raw ordinal lookup. Rows are then mapped with ReadRaw, in the
					// same sequential column order as Read.
					GetColumnIndexesRaw(reader,
						out indexId,
						out indexCreateDate,
						out indexTachographId,
						out indexData,
						out indexCustomerId,
						out indexCustomerProfileId,
						out indexEventId);
				}
				catch (Exception exception)
				{
					var applyResult = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(applyResult, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw applyResult;
				}
				while (true)
				{
					TachographNavigationAggregatesLogDtoActual result;
					try
					{
						if (!reader.Read())
							break;
						// ReadRaw reads the columns in SELECT order, as SequentialAccess requires.
						result = ReadRaw(reader,
							indexId: indexId,
							indexCreateDate: indexCreateDate,
							indexTachographId: indexTachographId,
							indexData: indexData,
							indexCustomerId: indexCustomerId,
							indexCustomerProfileId: indexCustomerProfileId,
							indexEventId: indexEventId);
					}
					catch (Exception exception)
					{
						var applyResult = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(applyResult, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw applyResult;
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

	/// <summary>
	/// Получить постраничный массив данных
	/// </summary>
	public virtual IEnumerable<TachographNavigationAggregatesLogDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));
		// pageIndex is one-based, so the first page is 1 and 0 or a negative value is rejected.
		if (pageIndex <= 0)
			throw new ArgumentOutOfRangeException(nameof(pageIndex));
		// pageSize must be between 1 and 1000 inclusive, which caps how many rows a single page
		// can return.
		if (pageSize <= 0 || pageSize > 1000)
			throw new ArgumentOutOfRangeException(nameof(pageSize));

		NpgsqlCommand? command = null;
		try
		{
			try
			{
				var sessionPostgreSql = (IPostgreSqlMappersSession)session;
				command = sessionPostgreSql.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText =
@"SELECT
Id,
CreateDate,
TachographId,
Data,
CustomerId,
CustomerProfileId,
EventId
FROM th_navigation_aggregates_log";
				// The skip count is (pageIndex - 1) × pageSize, computed as a long. For pageIndex
				// 3 and pageSize 100 the offset is 200, so the page returns rows 201 to 300. Using
				// 1L keeps large products, such as 3,000,000 × 1000, from overflowing int.
				NpgsqlParameter<long> parameterSkipCount = new("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
				command.Parameters.Add(parameterSkipCount);
				NpgsqlParameter<int> parameterPageSize = new("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
				command.Parameters.Add(parameterPageSize);

				// The parameters referenced by the LIMIT/OFFSET text are added before this call.
				// Ordering by Id DESC gives a fixed order for paging, so page 1 holds the highest
				// Ids.
				ExpandCommand(command,
					orderBy: " Id DESC ",
					limit: " LIMIT @__PageSize OFFSET @__SkipCount ",
					selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
			}
			catch (Exception exception)
			{
				var applyResult = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(applyResult, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw applyResult;
			}

			NpgsqlDataReader? reader = null;
			try
			{
				int indexId, indexCreateDate, indexTachographId, indexData, indexCustomerId, indexCustomerProfileId, indexEventId;
				try
				{
					// As in GetEnumerator, the paged query runs only on the first MoveNext, not
					// when the method is called.
					command.Prepare();
					reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
					GetColumnIndexes(reader,
						out indexId,
						out indexCreateDate,
						out indexTachographId,
						out indexData,
						out indexCustomerId,
						out indexCustomerProfileId,
						out indexEventId);
				}
				catch (Exception exception)
				{
					var applyResult = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(applyResult, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw applyResult;
				}
				while (true)
				{
					TachographNavigationAggregatesLogDtoActual result;
					try
					{
						if (!reader.Read())
							break;
						// Each row on the page is mapped with Read in sequential column order and
						// yielded while the reader stays open.
						result = Read(reader,
							indexId: indexId,
							indexCreateDate: indexCreateDate,
							indexTachographId: indexTachographId,
							indexData: indexData,
							indexCustomerId: indexCustomerId,
							indexCustomerProfileId: indexCustomerProfileId,
							indexEventId: indexEventId);
					}
					catch (Exception exception)
					{
						var applyResult = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(applyResult, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw applyResult;
					}
					yield return result;
				}
			}
			finally
			{
				// The reader and command are released here on normal completion, on error, or on
				// early disposal of the enumerator.
				reader.SilentDispose();
			}
		}
		finally
		{
			command.SilentDispose();
		}
	}

	/// <summary>
	/// Получить идентификаторы, на основе постраничного массива данных
	/// </summary>
	public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));
		if (pageIndex <= 0)
			throw new ArgumentOutOfRangeException(nameof(pageIndex));
		if (pageSize <= 0 || pageSize > 1000)
			throw new ArgumentOutOfRangeException(nameof(pageSize));

		NpgsqlCommand? command = null;
		try
		{
			try
			{
				var sessionPostgreSql = (IPostgreSqlMappersSession)session;
				command = sessionPostgreSql.CreateCommand();
				command.CommandType = CommandType.Text;
				// Only the Id column is selected, so this method pages through identities without
				// building DTOs.
				command.CommandText = @"SELECT Id FROM th_navigation_aggregates_log";
				// The offset is calculated the same way as in GetEnumeratorPage. For example,
				// pageIndex 2 and pageSize 50 skip 50 rows.
				NpgsqlParameter<long> parameterSkipCount = new("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
				command.Parameters.Add(parameterSkipCount);
				NpgsqlParameter<int> parameterPageSize = new("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
				command.Parameters.Add(parameterPageSize);
				// The ordering and limit match GetEnumeratorPage, so the same pageIndex and
				// pageSize return the Ids of the same rows, provided the data does not change
				// between calls.
				ExpandCommand(command,
					orderBy: " Id DESC ",
					limit: " LIMIT @__PageSize OFFSET @__SkipCount ",
					selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
			}
			catch (Exception exception)
			{
				var applyResult = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(applyResult, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw applyResult;
			}

			NpgsqlDataReader? reader = null;
			try
			{
				int indexId;
				try
				{
					command.Prepare();
					reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
					// Only one ordinal is needed, and it is looked up once before the loop.
					indexId = reader.GetOrdinal("Id");
				}
				catch (Exception exception)
				{
					var applyResult = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(applyResult, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw applyResult;
				}
				while (true)
				{
					long result;
					try
					{
						if (!reader.Read())
							break;
						// Each Id is read with GetInt64 inside the try block and yielded outside
						// it, following the same language rule as the DTO enumerators.
						result = reader.GetInt64(indexId);
					}
					catch (Exception exception)
					{
						var applyResult = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(applyResult, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw applyResult;
					}
					yield return result;
				}
			}
			finally
			{
				// This finally runs on completion, on error, or on early disposal. It closes the
				// reader before the outer finally disposes of the command.
				reader.SilentDispose();
			}
		}
		finally
		{
			command.SilentDispose();
		}
	}

	/// <summary>
	/// Получить количество объектов в хранилище
	/// </summary>
	/// <remarks>
	/// <para>
	/// ВНИМАНИЕ! ПОДСЧИТЫВАЕТ ЗАПИСИ ИЗ ВСЕХ ПАРТИЦИЙ.
	/// </para>
	/// </remarks>
	public virtual long GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = null)
	{
		if (session == null)
			throw new ArgumentNullException(nameof(session));

		try
		{
			using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
			command.CommandType = CommandType.Text;
			// COUNT(*) returns bigint in PostgreSQL, so the scalar unboxes directly to long.
			command.CommandText =
@"SELECT COUNT(*) FROM th_navigation_aggregates_log";

			// Unlike the enumerators, this method uses as instead of a cast. A filter of another
			// type becomes null instead of throwing, and the count then runs without that filter.
			ExpandCommand(command, 
				selectFilter as IPostgreSqlMapperSelectFilter, null);
			command.Prepare();
			return (long)command.ExecuteScalar()!;
		}
		catch (Exception exception)
		{
			var applyResult = m_exceptionPolicy.Apply(exception);
			if (ReferenceEquals(applyResult, exception))
				ExceptionDispatchInfo.Capture(exception).Throw();
			throw applyResult;
		}
	}
}
