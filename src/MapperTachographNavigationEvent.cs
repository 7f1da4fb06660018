/*
 * Maps rows of the PostgreSQL table th_navigation_event to and from tachograph navigation event
 * DTOs, each carrying an Id, a creation date, a tachograph id, a customer id and a byte payload.
 * Ids come from the sequence Sequence_Th_Navigation_Event through GetNextId and GetNextIds, and
 * New writes whatever Id the caller puts in its input rather than drawing one itself. Reads go
 * through Get, Exists, GetCount and the lazy GetEnumerator family. Each of these builds an
 * NpgsqlCommand on the session cast to IPostgreSqlMappersSession, reads with SequentialAccess, and
 * turns rows into DTOs through GetColumnIndexes and Read. Every operation passes its failures to
 * the base mapper's exception policy, which either rethrows the original exception with its stack
 * trace or throws the exception the policy returns.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using NpgsqlTypes;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Tachograph.Processing.DataAccess.Mappers;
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
	/// Класс маппера данных состояния доменного объекта 'Состояние тахографа и навигация' в БД.
	/// </summary>
	[MapperImplementation("aa841bb6-24f1-4500-9fe2-2380202ad7bd")]
	public class MapperTachographNavigationEvent: BasePostgreSqlMapper<TachographNavigationEventDtoActual>, 
		IPartitionsMapper,
		IMapperInitializer,
		IMapperTachographNavigationEvent
	{
		#region Конструкторы
		/// <summary>
		/// Конструктор класса маппера.
		/// </summary>
		/// <param name="exceptionPolicy">Политика обработки исключительных ситуаций.</param>
		/// <param name="selectFilterFactory">Фабрика фильтров выбора данных.</param>
		public MapperTachographNavigationEvent(
			IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
			: base(
				description: "Маппер данных состояния доменного объекта 'Состояние тахографа и навигация' в БД",
				mapperId: WellknownMappers.TachographNavigationEvent,
				selectFilterFactory: selectFilterFactory,
				exceptionPolicy: exceptionPolicy,
				infrastructureMonitor: null)
		{
			// Both constructors build the same partitions manager for th_navigation_event, the
			// same name TableName returns, so Partitions is set before any other member can be
			// used.
			Partitions = 
				new PartitionsManager(
					exceptionPolicy,
					"th_navigation_event",
					level: Level.Second,
					onlyReadModel: false
				);
		}

		/// <summary>
		/// Конструктор класса маппера.
		/// </summary>
		/// <param name="exceptionPolicy">Политика обработки исключительных ситуаций.</param>
		/// <param name="selectFilterFactory">Фабрика фильтров выбора данных.</param>
		/// <param name="infrastructureMonitor">Сборщик метрик инфраструктуры.</param>
		public MapperTachographNavigationEvent(
			IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
			IInfrastructureMonitorMapper infrastructureMonitor = null)
			: base(
				description: "Маппер данных состояния доменного объекта 'Состояние тахографа и навигация' в БД",
				mapperId: WellknownMappers.TachographNavigationEvent,
				selectFilterFactory: selectFilterFactory,
				exceptionPolicy: exceptionPolicy,
				infrastructureMonitor: infrastructureMonitor)
		{
			// A call with only two arguments binds to the first constructor, because C# prefers
			// the candidate that needs no omitted optional parameter. This one is reached only
			// when a third argument, a monitor or an explicit null, is passed.
			Partitions = 
				new PartitionsManager(
					exceptionPolicy,
					"th_navigation_event",
					level: Level.Second,
					onlyReadModel: false
				);
		}
		#endregion

		#region Свойства
		/// <see cref="IMapper"/>
		// ReSharper disable once ConvertToAutoPropertyWhenPossible
		public string TableName
		{
			// This literal is repeated in the partitions manager and in every SQL text below, so
			// renaming the table means changing all of them together.
			get { return "th_navigation_event"; }
		}
		
		/// <see cref="IPartitionsMapper"/>
		public IPartitionsManager Partitions { get; private set; }
		#endregion

		#region  Методы
		/// <summary>
		/// Инициализация объекта на этапе разрешения зависимостей.
		/// </summary>
		/// <param name="mappers">Контейнер мапперов.</param>
		public virtual void Initialize(IMappers mappers)
		{
			if (mappers == null)
				throw new ArgumentNullException(nameof(mappers));
			
			try
			{
			}
			catch (Exception exception)
			{
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw exceptionHandled;
			}
		}
		
		/// <summary>
		/// Получение нового идентификатора.
		/// </summary>
		/// <param name="session">Сессия.</param>
		public virtual long GetNextId(IMappersSession session)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				// The cast throws InvalidCastException when the session is not a PostgreSQL
				// session. It sits inside the try, so that error also goes through the exception
				// policy.
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = System.Data.CommandType.Text;
				// NEXTVAL advances the sequence even if the surrounding transaction later rolls
				// back, so an id drawn here is used up either way.
				command.CommandText = "SELECT NEXTVAL('Sequence_Th_Navigation_Event');";
				command.Prepare();
				// NEXTVAL returns bigint, which Npgsql hands back boxed as long, so the unboxing
				// cast matches exactly.
				return (long)command.ExecuteScalar()!;
			}
			catch (Exception exception)
			{
				// The policy returns either the same exception or a replacement. The same one is
				// rethrown through ExceptionDispatchInfo to keep its original stack trace, and a
				// replacement is thrown as it is.
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				// Reached only for a replacement, because Throw on the captured info does not
				// return. The statement also gives the compiler a terminating path for this
				// non-void method.
				throw exceptionHandled;
			}
		}
		
		/// <summary>
		/// Получение набора новых идентификаторов.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="count">Количество запрашиваемых последовательных идентификаторов.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		public virtual IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			// Zero and negative counts are rejected before any database work, so GENERATE_SERIES
			// always gets an upper bound of at least 1.
			if (count <= 0)
				throw new ArgumentOutOfRangeException(nameof(count));

			try
			{
				var sessionNpgsql = (IPostgreSqlMappersSession)session;
				// Checked before the command is created, so an already cancelled call makes no
				// round trip. The OperationCanceledException raised here goes through the policy
				// like any other failure.
				cancellationToken.ThrowIfCancellationRequested();
				using var command = sessionNpgsql.CreateCommand();
				command.CommandType = System.Data.CommandType.Text;
				// GENERATE_SERIES(1, @count) yields count rows and NEXTVAL runs once per row. For
				// example, count = 3 returns three fresh sequence values in one round trip, each
				// in the column named Id.
				command.CommandText = "SELECT NEXTVAL('Sequence_Th_Navigation_Event') AS Id FROM GENERATE_SERIES(1, @count);";
				command.Parameters.Add("@count", NpgsqlDbType.Integer).Value = count;
				command.Prepare();
				// SingleResult and SequentialAccess let Npgsql stream the single result set, which
				// is fine here because the one column is read once per row.
				using var reader = command.ExecuteReader( System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
				var indexId = reader.GetOrdinal("Id");
				// Capacity is preset to count, the number of rows the series produces.
				var result = new List<long>(count);
				while(reader.Read())
				{
					// Cancellation is checked per row. Values read before the cancel have already
					// advanced the sequence and are not returned to the caller.
					cancellationToken.ThrowIfCancellationRequested();
					var id = reader.GetInt64(indexId);
					result.Add(id);
				}
				return result;
			}
			catch (Exception exception)
			{
				// Identical policy handling as GetNextId; a cancellation raised in the loop is
				// handed to the policy too.
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}

		/// <summary>
		/// Получение нового идентификатора.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		public virtual async ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				// The command is created asynchronously with the token, while Prepare below is the
				// synchronous call before the awaited ExecuteScalarAsync.
				await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = "SELECT NEXTVAL('Sequence_Th_Navigation_Event');";
				command.Prepare();
				return (long)(await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false))!;
			}
			catch (Exception exception)
			{
				// The async policy call receives the same token. Otherwise the rethrow rule
				// matches the synchronous methods: same exception keeps its trace, replacement is
				// thrown.
				var exceptionHandled = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}

		/// <summary>
		/// Проверка существования объекта.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="id">Идентификатор объекта.</param>
		public virtual bool Exists(
			IMappersSession session,
			long id)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = System.Data.CommandType.Text;
				// SELECT 1 with LIMIT 1 only tests whether a row exists. No column value is read,
				// so the answer is simply whether Read finds a row.
				command.CommandText = "SELECT 1 FROM th_navigation_event WHERE (Id = @Id) LIMIT 1";
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = id,
				};
				command.Parameters.Add(idParameter);
				command.Prepare();
				// The reader is disposed by the using declaration when the method returns, before
				// the command is disposed.
				using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
				// True when a row with this Id exists, false for any unknown Id. Any long is
				// accepted, including zero and negatives.
				return reader.Read();
			}
			catch (Exception exception)
			{
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}

		/// <summary>
		/// Проверка существования объекта.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="id">Идентификатор объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		public virtual async ValueTask<bool> ExistsAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				// Unlike GetNextIdAsync, Prepare is awaited here as well, so every database call
				// in this method honours the token.
				await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = "SELECT 1 FROM th_navigation_event WHERE (Id = @Id) LIMIT 1";
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = id,
				};
				command.Parameters.Add(idParameter);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				// ReadAsync returning true means a matching row exists, so no values are fetched
				// from it.
				return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var exceptionHandled = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}

		/// <summary>
		/// Проверка существования объекта.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="id">Идентификатор объекта.</param>
		public virtual bool ExistsRaw(
			IMappersSession session,
			long id)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = System.Data.CommandType.Text;
				// Runs the same existence query as Exists on the given session.
				command.CommandText = "SELECT 1 FROM th_navigation_event WHERE (Id = @Id) LIMIT 1";
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = id,
				};
				command.Parameters.Add(idParameter);
				command.Prepare();
				using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
				return reader.Read();
			}
			catch (Exception exception)
			{
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}

		/// <summary>
		/// Проверка существования объекта.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="id">Идентификатор объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		public virtual async ValueTask<bool> ExistsRawAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = "SELECT 1 FROM th_navigation_event WHERE (Id = @Id) LIMIT 1";
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = id,
				};
				command.Parameters.Add(idParameter);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				// Same awaited existence test as ExistsAsync; true only when the query produced a
				// row.
				return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var exceptionHandled = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}
		
		/// <summary>
		/// Получить индексы столбцов данных.
		/// </summary>
		/// <param name="reader">Объект чтения данных из БД.</param>
		/// <param name="indexId">-> Id.</param>
		/// <param name="indexCreateDate">-> CreateDate.</param>
		/// <param name="indexTachographId">-> TachographId.</param>
		/// <param name="indexCustomerId">-> CustomerId.</param>
		/// <param name="indexData">-> Data.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexesRaw(
			NpgsqlDataReader reader,
			out int indexId,
			out int indexCreateDate,
			out int indexTachographId,
			out int indexCustomerId,
			out int indexData)
		{
			// Ordinals are resolved by column name once per reader, so row loops can reuse them. A
			// missing column makes GetOrdinal throw IndexOutOfRangeException.
			indexId = reader.GetOrdinal("Id");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexTachographId = reader.GetOrdinal("TachographId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
			indexData = reader.GetOrdinal("Data");
		}

		/// <summary>
		/// Получить индексы столбцов данных.
		/// </summary>
		/// <param name="reader">Объект чтения данных из БД.</param>
		/// <param name="indexId">-> Id.</param>
		/// <param name="indexCreateDate">-> CreateDate.</param>
		/// <param name="indexTachographId">-> TachographId.</param>
		/// <param name="indexCustomerId">-> CustomerId.</param>
		/// <param name="indexData">-> Data.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexes(
			NpgsqlDataReader reader,
			out int indexId,
			out int indexCreateDate,
			out int indexTachographId,
			out int indexCustomerId,
			out int indexData)
		{
			// The returned indexes feed Read. The names must match the column list of every SELECT
			// that calls this method.
			indexId = reader.GetOrdinal("Id");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexTachographId = reader.GetOrdinal("TachographId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
			indexData = reader.GetOrdinal("Data");
		}
		
		/// <summary>
		/// Прочитать данные из БД. Данные не проходят пост-обработку.
		/// </summary>
		/// <param name="reader">Объект чтения данных из БД.</param>
		/// <param name="indexId">Id.</param>
		/// <param name="indexCreateDate">CreateDate.</param>
		/// <param name="indexTachographId">TachographId.</param>
		/// <param name="indexCustomerId">CustomerId.</param>
		/// <param name="indexData">Data.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNavigationEventDtoActual ReadRaw(
			NpgsqlDataReader reader,
			int indexId,
			int indexCreateDate,
			int indexTachographId,
			int indexCustomerId,
			int indexData)
		{
			// Under SequentialAccess columns must be read in increasing ordinal order. The
			// initializer reads Id, CreateDate, TachographId, CustomerId and Data in that order,
			// matching every SELECT list here, so reordering either side breaks reads.
			return new TachographNavigationEventDtoActual
			{
				Id = reader.GetInt64(indexId),
				CreateDate = reader.GetDateTime(indexCreateDate),
				TachographId = reader.GetInt64(indexTachographId),
				CustomerId = reader.GetInt64(indexCustomerId),
				Data = (byte[])reader.GetValue(indexData),
			};
		}
		
		/// <summary>
		/// Прочитать данные из БД.
		/// </summary>
		/// <param name="reader">Объект чтения данных из БД.</param>
		/// <param name="indexId">Id.</param>
		/// <param name="indexCreateDate">CreateDate.</param>
		/// <param name="indexTachographId">TachographId.</param>
		/// <param name="indexCustomerId">CustomerId.</param>
		/// <param name="indexData">Data.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNavigationEventDtoActual Read(
			NpgsqlDataReader reader,
			int indexId,
			int indexCreateDate,
			int indexTachographId,
			int indexCustomerId,
			int indexData)
		{
			// A NULL in Data comes back from GetValue as DBNull, so the byte[] cast throws
			// InvalidCastException. The typed getters used for the other columns also throw on
			// NULL.
			return new TachographNavigationEventDtoActual
			{
				Id = reader.GetInt64(indexId),
				CreateDate = reader.GetDateTime(indexCreateDate),
				TachographId = reader.GetInt64(indexTachographId),
				CustomerId = reader.GetInt64(indexCustomerId),
				Data = (byte[])reader.GetValue(indexData),
			};
		}	
		
		/// <summary>
		/// Загрузка данных по Id.
		/// </summary>
		/// <param name="hostMappersSession">Сессия.</param>
		/// <param name="id">Идентификатор объекта.</param>
		public virtual TachographNavigationEventDtoActual Get(
			IHostMappersSession hostMappersSession,
			long id)
		{
			if (hostMappersSession == null)
				throw new ArgumentNullException(nameof(hostMappersSession));
			
			try
			{
				// The host session supplies the mappers session. The cast sits inside the try, so
				// a wrong session type reaches the exception policy.
				using var command = ((IPostgreSqlMappersSession)hostMappersSession.GetMappersSession()).CreateCommand();
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_navigation_event WHERE
(Id = @Id)";
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = id,
				};
				command.Parameters.Add(idParameter);
				command.Prepare();
				using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
				// Column indexes are looked up only after a row exists. Only the first row read is
				// turned into a DTO.
				if (reader.Read())
				{
					GetColumnIndexes(
							reader,
							out var indexId,
							out var indexCreateDate,
							out var indexTachographId,
							out var indexCustomerId,
							out var indexData);
					// Read, not ReadRaw, builds the DTO here, from the indexes just resolved.
					return Read(
							reader,
							indexId,
							indexCreateDate,
							indexTachographId,
							indexCustomerId,
							indexData);
				}
				
				// An Id with no row yields default rather than an exception, so callers must test
				// the result.
				return default;
			}
			catch (Exception exception)
			{
				// Failures from the host session, the query or the row conversion all pass through
				// this one policy call.
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}
		
		/// <summary>
		/// Загрузка данных по Id.
		/// </summary>
		/// <param name="hostMappersSession">Сессия.</param>
		/// <param name="id">Идентификатор объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		public async virtual ValueTask<TachographNavigationEventDtoActual> GetAsync(
			IHostMappersSession hostMappersSession,
			long id,
			CancellationToken cancellationToken = default)
		{
			if (hostMappersSession == null)
				throw new ArgumentNullException(nameof(hostMappersSession));
			
			try
			{
				// Here the session is converted with as, so a session of another type becomes null
				// and the CreateCommandAsync call fails with NullReferenceException instead of
				// InvalidCastException. Both cases reach the policy.
				await using var command = await (await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false) as IPostgreSqlMappersSession)!.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_navigation_event WHERE
(Id = @Id)";
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = id,
				};
				command.Parameters.Add(idParameter);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				// The row is fetched asynchronously, and Read then converts the current row with
				// its synchronous getters.
				if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
				{
					GetColumnIndexes(
							reader,
							out var indexId,
							out var indexCreateDate,
							out var indexTachographId,
							out var indexCustomerId,
							out var indexData);
					return Read(
							reader,
							indexId,
							indexCreateDate,
							indexTachographId,
							indexCustomerId,
							indexData);
				}
				
				// As in Get, a missing Id gives default.
				return default;
			}
			catch (Exception exception)
			{
				var exceptionHandled = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}
		
		/// <summary>
		/// Загрузка данных по Id. Данные не проходят пост-обработку.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="id">Идентификатор объекта.</param>
		public virtual TachographNavigationEventDtoActual GetRaw(
			IMappersSession session,
			long id)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			
			try
			{
				// Runs the same query as Get, but takes the session directly instead of from a
				// host session, and converts rows with GetColumnIndexesRaw and ReadRaw.
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_navigation_event WHERE (Id = @Id)";
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = id,
				};
				command.Parameters.Add(idParameter);
				command.Prepare();
				using var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
				if (reader.Read())
				{
					GetColumnIndexesRaw(
							reader,
							out var indexId,
							out var indexCreateDate,
							out var indexTachographId,
							out var indexCustomerId,
							out var indexData);
					return ReadRaw(
							reader,
							indexId,
							indexCreateDate,
							indexTachographId,
							indexCustomerId,
							indexData);
				}
				
				// A missing Id gives default, as in Get.
				return default;
			}
			catch (Exception exception)
			{
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}
		
		/// <summary>
		/// Загрузка данных по Id. Данные не проходят пост-обработку.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="id">Идентификатор объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		public async virtual ValueTask<TachographNavigationEventDtoActual> GetRawAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			
			try
			{
				// The async raw load follows GetAsync step for step, except that the session is
				// cast directly and the raw helpers read the row.
				await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_navigation_event WHERE (Id = @Id)";
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = id,
				};
				command.Parameters.Add(idParameter);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
				{
					GetColumnIndexesRaw(
							reader,
							out var indexId,
							out var indexCreateDate,
							out var indexTachographId,
							out var indexCustomerId,
							out var indexData);
					return ReadRaw(
							reader,
							indexId,
							indexCreateDate,
							indexTachographId,
							indexCustomerId,
							indexData);
				}
				
				return default;
			}
			catch (Exception exception)
			{
				var exceptionHandled = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}

		/// <summary>
		/// Добавление массива данных.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="data">Добавляемые данные.</param>
		public virtual void BulkInsert(
			IMappersSession session,
			IEnumerable<TachographNavigationEventDtoNew> data)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;
				// A new bulk-insert helper is created for every call, and the rows in data are
				// handed to it unchanged.
				new BulkInsertDataReaderTachographNavigationEvent().Insert(pgSession, data);
			}
			catch (Exception exception)
			{
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				// This void method uses an else branch instead of a trailing throw, because it
				// needs no return path.
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw exceptionHandled;
			}
		}
		
		/// <summary>
		/// Добавление массива данных.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="data">Добавляемые данные.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		public virtual async ValueTask BulkInsertAsync(
			IMappersSession session,
			IEnumerable<TachographNavigationEventDtoNew> data,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;
				// The token goes both to the helper's InsertAsync and to the async policy call
				// below.
				await new BulkInsertDataReaderTachographNavigationEvent().InsertAsync(pgSession, data, cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var exceptionHandled = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw exceptionHandled;
			}
		}

		/// <summary>
		/// Добавление данных.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="data">Добавляемые данные.</param>
		public virtual TachographNavigationEventDtoActual New(
			IMappersSession session,
			TachographNavigationEventDtoNew data)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;
				// The returned DTO is built from the input before the INSERT runs and is not read
				// back from the table, so changes the database makes on insert are not reflected
				// in it.
				var result = new TachographNavigationEventDtoActual
				{
					Id = data.Id,
					CreateDate = data.CreateDate,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
					Data = data.Data,
				};
				
				using var command = pgSession.CreateCommand();
				command.CommandType = System.Data.CommandType.Text;
				// Placeholders are matched to parameters by name, so the parameters below may be
				// added in any order.
				command.CommandText = @"INSERT INTO th_navigation_event
(
Id,
CreateDate,
TachographId,
CustomerId,
Data
)
VALUES
(
@Id,
@CreateDate,
@TachographId,
@CustomerId,
@Data
)";
				// CreateDate is sent as timestamp without time zone.
				var createDateParameter = new NpgsqlParameter<System.DateTime>("@CreateDate", NpgsqlDbType.Timestamp)
				{
					TypedValue = result.CreateDate,
				};
				command.Parameters.Add(createDateParameter);
				var tachographIdParameter = new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint)
				{
					TypedValue = result.TachographId,
				};
				command.Parameters.Add(tachographIdParameter);
				var customerIdParameter = new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint)
				{
					TypedValue = result.CustomerId,
				};
				command.Parameters.Add(customerIdParameter);
				// Data uses the untyped Value property with the Bytea type, while the other
				// parameters use NpgsqlParameter<T> with TypedValue.
				command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
				// The Id comes from the input as given. The caller obtains it beforehand, for
				// example from GetNextId or GetNextIds.
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = data.Id,
				};
				command.Parameters.Add(idParameter);
				command.Prepare();
				// The affected-row count is ignored; success means only that no exception was
				// thrown.
				command.ExecuteNonQuery();
				return result;
			}
			catch (Exception exception)
			{
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}

		/// <summary>
		/// Добавление данных.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="data">Добавляемые данные.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		public virtual async ValueTask<TachographNavigationEventDtoActual> NewAsync(
			IMappersSession session,
			TachographNavigationEventDtoNew data,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;
				var result = new TachographNavigationEventDtoActual
				{
					Id = data.Id,
					CreateDate = data.CreateDate,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
					Data = data.Data,
				};
				
				await using var command = await pgSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				// Same INSERT as New. The column list and parameter names must stay in step
				// between the two methods.
				command.CommandText = @"INSERT INTO th_navigation_event
(
Id,
CreateDate,
TachographId,
CustomerId,
Data
)
VALUES
(
@Id,
@CreateDate,
@TachographId,
@CustomerId,
@Data
)";
				var createDateParameter = new NpgsqlParameter<System.DateTime>("@CreateDate", NpgsqlDbType.Timestamp)
				{
					TypedValue = result.CreateDate,
				};
				command.Parameters.Add(createDateParameter);
				var tachographIdParameter = new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint)
				{
					TypedValue = result.TachographId,
				};
				command.Parameters.Add(tachographIdParameter);
				var customerIdParameter = new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint)
				{
					TypedValue = result.CustomerId,
				};
				command.Parameters.Add(customerIdParameter);
				command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
				var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint)
				{
					TypedValue = data.Id,
				};
				command.Parameters.Add(idParameter);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				// On success the in-memory result is returned, as in New.
				await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				return result;
			}
			catch (Exception exception)
			{
				var exceptionHandled = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}

		/// <summary>
		/// Получить перечислитель объектов, соответствующих фильтру.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="selectFilter">Фильтр выбора данных.</param>
		public virtual IEnumerable<TachographNavigationEventDtoActual> GetEnumerator(
			IMappersSession session,
			IMapperSelectFilter selectFilter = null)
		{
			// As an iterator, this method runs nothing when called. The null check, command
			// building and query all happen on the first MoveNext, so a null session fails only
			// then.
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			
			// Declared outside the try blocks so the outer finally can dispose it whether
			// building, executing or reading fails.
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var pgSession = (IPostgreSqlMappersSession)session;
					// ReSharper disable once UseObjectOrCollectionInitializer
					command = pgSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					// ExpandCommand receives this base SELECT together with the filter.
					command.CommandText = 
						@"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_navigation_event";
					// The direct cast throws InvalidCastException for a filter of another type. A
					// null filter passes through the cast as null.
					ExpandCommand(command, selectFilter: (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					// Build failures go through the policy before any reader exists.
					var exceptionHandled = m_exceptionPolicy.Apply(exception);
					if (exceptionHandled == exception)
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw exceptionHandled;
				}
			
				// Stays null if Prepare or ExecuteReader throws. The inner finally still runs
				// SilentDispose on it.
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexCreateDate;
					int indexTachographId;
					int indexCustomerId;
					int indexData;
					try
					{
						// The null-forgiving operator only quiets the compiler. By this point
						// command has been assigned, or the method has already thrown.
						command!.Prepare();
						reader = command.ExecuteReader( System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexes(
							reader,
							out indexId,
							out indexCreateDate,
							out indexTachographId,
							out indexCustomerId,
							out indexData);
					}
					catch (Exception exception)
					{
						var exceptionHandled = m_exceptionPolicy.Apply(exception);
						if (exceptionHandled == exception)
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw exceptionHandled;
					}

					// Each Read and DTO build sits in its own try because C# forbids yield return
					// inside a try that has a catch clause. The yield therefore stands outside it.
					while (true)
					{
						TachographNavigationEventDtoActual result;
						try
						{
							if (!reader.Read())
								break;
							result = Read(
								reader,
								indexId,
								indexCreateDate,
								indexTachographId,
								indexCustomerId,
								indexData);
						}
						catch (Exception exception)
						{
							var exceptionHandled = m_exceptionPolicy.Apply(exception);
							if (exceptionHandled == exception)
								ExceptionDispatchInfo.Capture(exception).Throw();
							throw exceptionHandled;
						}
						// Rows stream one at a time. The reader and command stay open until the
						// consumer finishes or disposes the enumerator, which runs both finally
						// blocks.
						yield return result;
					}
				}
				finally
				{
					// Runs on normal end, on early disposal by the consumer, for example after a
					// break in foreach, and when an exception escapes.
					reader.SilentDispose();
				}
			}
			finally
			{
				// Runs after the inner finally has handled the reader, so the command outlives its
				// reader.
				command.SilentDispose();
			}
		}
		
		/// <summary>
		/// Получить перечислитель объектов, соответствующих фильтру.
		/// Данные не проходят пост-обработку.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="selectFilter">Фильтр выбора данных.</param>
		public virtual IEnumerable<TachographNavigationEventDtoActual> GetEnumeratorRaw(
			IMappersSession session,
			IMapperSelectFilter selectFilter = null)
		{
			// Same lazy pipeline as GetEnumerator, using GetColumnIndexesRaw and ReadRaw for each
			// row. The null check is likewise deferred until enumeration starts.
			if (session == null)
				throw new ArgumentNullException(nameof(session));
		
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var pgSession = (IPostgreSqlMappersSession)session;
					// ReSharper disable once UseObjectOrCollectionInitializer
					command = pgSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = 
						@"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_navigation_event";
					// Same cast rule as GetEnumerator: a filter of another type throws, null
					// passes.
					ExpandCommand(command, selectFilter: (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionHandled = m_exceptionPolicy.Apply(exception);
					if (exceptionHandled == exception)
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw exceptionHandled;
				}
			
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexCreateDate;
					int indexTachographId;
					int indexCustomerId;
					int indexData;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader( System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexesRaw(
								reader,
								out indexId,
								out indexCreateDate,
								out indexTachographId,
								out indexCustomerId,
								out indexData);
					}
					catch (Exception exception)
					{
						var exceptionHandled = m_exceptionPolicy.Apply(exception);
						if (exceptionHandled == exception)
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw exceptionHandled;
					}

					while (true)
					{
						TachographNavigationEventDtoActual result;
						try
						{
							if (!reader.Read())
								break;
							// Each streamed row is converted by ReadRaw with the indexes resolved
							// once above.
							result = ReadRaw(
									reader,
									indexId,
									indexCreateDate,
									indexTachographId,
									indexCustomerId,
									indexData);
						}
						catch (Exception exception)
						{
							var exceptionHandled = m_exceptionPolicy.Apply(exception);
							if (exceptionHandled == exception)
								ExceptionDispatchInfo.Capture(exception).Throw();
							throw exceptionHandled;
						}
						yield return result;
					}
				}
				finally
				{
					// Disposal runs on completion, early disposal or an exception, as in
					// GetEnumerator.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}
		
		/// <summary>
		/// Получить перечислитель страницы данных.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="pageIndex">Индекс страницы. Первая страница с индексом 1.</param>
		/// <param name="pageSize">Размер страницы.</param>
		/// <param name="selectFilter">Фильтр выбора данных.</param>
		public virtual IEnumerable<TachographNavigationEventDtoActual> GetEnumeratorPage(
			IMappersSession session,
			int pageIndex,
			int pageSize,
			IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			// pageIndex is 1-based, so 0 and negatives are rejected, though only once enumeration
			// starts.
			if (pageIndex < 1)
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			// Page size must be between 1 and 1000 inclusive. For example, 0 or 1001 throws before
			// any database work.
			if (pageSize < 1 || pageSize > 1000)
				throw new ArgumentOutOfRangeException(nameof(pageSize));

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var pgSession = (IPostgreSqlMappersSession)session;
					// ReSharper disable once UseObjectOrCollectionInitializer
					command = pgSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = 
						@"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_navigation_event";
					// The skip count is computed in long. pageIndex 3 with pageSize 50 gives (3 -
					// 1) * 50 = 100, so rows 101 to 150 of the ordered result are returned. The 1L
					// operand keeps large page indexes from overflowing int.
					command.Parameters.Add(new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint)
						{
							TypedValue = (pageIndex - 1L) * pageSize
						});
					// @__PageSize and @__SkipCount are referenced only by the limit text handed to
					// ExpandCommand below.
					command.Parameters.Add(new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer)
						{
							TypedValue = pageSize
						});
					// The order Id DESC is passed to ExpandCommand, so page 1 starts at the
					// largest Id. Paging with OFFSET returns consistent pages only while no rows
					// are added or removed between calls.
					ExpandCommand(
						command, 
						orderBy: " Id DESC ",
						limit: " LIMIT @__PageSize OFFSET @__SkipCount ",
						selectFilter: (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionHandled = m_exceptionPolicy.Apply(exception);
					if (exceptionHandled == exception)
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw exceptionHandled;
				}
			
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexCreateDate;
					int indexTachographId;
					int indexCustomerId;
					int indexData;
					try
					{
						// Prepare and execution failures take the same policy path as build
						// failures.
						command.Prepare();
						reader = command.ExecuteReader( System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexes(
							reader,
							out indexId,
							out indexCreateDate,
							out indexTachographId,
							out indexCustomerId,
							out indexData);
					}
					catch (Exception exception)
					{
						var exceptionHandled = m_exceptionPolicy.Apply(exception);
						if (exceptionHandled == exception)
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw exceptionHandled;
					}

					while (true)
					{
						TachographNavigationEventDtoActual result;
						try
						{
							if (!reader.Read())
								break;
							result = Read(
								reader,
								indexId,
								indexCreateDate,
								indexTachographId,
								indexCustomerId,
								indexData);
						}
						catch (Exception exception)
						{
							var exceptionHandled = m_exceptionPolicy.Apply(exception);
							if (exceptionHandled == exception)
								ExceptionDispatchInfo.Capture(exception).Throw();
							throw exceptionHandled;
						}
						// Like the other enumerators, each page row is yielded before the next one
						// is read.
						yield return result;
					}
				}
				finally
				{
					// Disposal covers completion, early disposal and exceptions, as in
					// GetEnumerator.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}

		/// <summary>
		/// Получить перечислитель идентификаторов страницы данных.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="pageIndex">Индекс страницы. Первая страница с индексом 1.</param>
		/// <param name="pageSize">Размер страницы.</param>
		/// <param name="selectFilter">Фильтр выбора данных.</param>
		public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(
			IMappersSession session,
			int pageIndex,
			int pageSize,
			IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (pageIndex < 1)
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			if (pageSize < 1 || pageSize > 1000)
				throw new ArgumentOutOfRangeException(nameof(pageSize));

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var pgSession = (IPostgreSqlMappersSession)session;
					// ReSharper disable once UseObjectOrCollectionInitializer
					command = pgSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					// Only Id is selected, so rows come back as bare long values instead of DTOs.
					command.CommandText = 
							@"SELECT Id FROM th_navigation_event";
					// Same skip arithmetic as GetEnumeratorPage: pageIndex 1 skips 0 rows, and
					// pageIndex 2 with pageSize 1000 skips 1000.
					command.Parameters.Add(new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint)
						{
							TypedValue = (pageIndex - 1L) * pageSize
						});
					command.Parameters.Add(new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer)
						{
							TypedValue = pageSize
						});
					// Uses the same Id DESC order and limit text as GetEnumeratorPage, so a page
					// of Ids lines up with the page of DTOs for the same arguments and filter.
					ExpandCommand(
						command, 
						orderBy: " Id DESC ",
						limit: " LIMIT @__PageSize OFFSET @__SkipCount ",
						selectFilter: (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionHandled = m_exceptionPolicy.Apply(exception);
					if (exceptionHandled == exception)
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw exceptionHandled;
				}
			
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader( System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						// With a single column, the ordinal is looked up directly rather than
						// through GetColumnIndexes.
						indexId = reader.GetOrdinal("Id");
					}
					catch (Exception exception)
					{
						var exceptionHandled = m_exceptionPolicy.Apply(exception);
						if (exceptionHandled == exception)
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw exceptionHandled;
					}

					while (true)
					{
						long result;
						try
						{
							if (!reader.Read())
								break;
							// Each Id is read with a typed getter; a NULL Id would throw
							// InvalidCastException here and reach the policy.
							result = reader.GetInt64(indexId);
						}
						catch (Exception exception)
						{
							var exceptionHandled = m_exceptionPolicy.Apply(exception);
							if (exceptionHandled == exception)
								ExceptionDispatchInfo.Capture(exception).Throw();
							throw exceptionHandled;
						}
						yield return result;
					}
				}
				finally
				{
					// Same disposal guarantees as the other enumerators.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}
		
		/// <summary>
		/// Получить количество объектов, соответствующих фильтру.
		/// </summary>
		/// <param name="session">Сессия.</param>
		/// <param name="selectFilter">Фильтр выбора данных.</param>
		public virtual long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
		
			try
			{
				// A direct cast, so a non-PostgreSQL session fails inside the try and reaches the
				// policy.
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = @"SELECT COUNT(*) FROM th_navigation_event";
				// Here the filter is converted with as, so a filter of another type becomes null
				// instead of throwing as in the enumerator methods. Null is passed in the third
				// position, so no ordering or limit is added.
				ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);
				command.Prepare();
				// COUNT(*) always returns one bigint row, so an empty table or a filter matching
				// nothing gives 0, never a null result.
				return (long)command.ExecuteScalar()!;
			}
			catch (Exception exception)
			{
				var exceptionHandled = m_exceptionPolicy.Apply(exception);
				if (exceptionHandled == exception)
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionHandled;
			}
		}
		#endregion
	}
}
