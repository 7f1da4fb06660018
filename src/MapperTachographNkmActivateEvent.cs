/*
 * Reads and writes rows of the PostgreSQL table th_nkmactivate_event for the 'НКМ activation'
 * DTOs: it draws ids from a sequence, checks whether an id exists, fetches one row, inserts one
 * row or a batch, streams rows lazily (all or paged) and counts them. Every operation follows the
 * same path: check the arguments, cast the session to IPostgreSqlMappersSession, build a
 * parameterized text command, prepare it, execute it and map the rows through the static
 * GetColumnIndexes/Read helpers. Any failure goes through m_exceptionPolicy before it reaches the
 * caller. New writes the Id carried in the DTO and never touches the sequence, so ids must be
 * obtained beforehand, for instance from GetNextId or GetNextIds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

using Npgsql;

using SydeVia.Tachograph.Processing.Generated.Interface;

using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.DomainObjects.Interfaces.ForGenerated;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Utils;

using static SydeVia.Wattle3.Utils.CommonAsserts;
using static SydeVia.Wattle3.Utils.CommonWattleExtensions;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	/// <summary>
	/// Маппер данных состояния доменного объекта 'Активация НКМ' в БД.
	/// Мапперы сгенерированы в режиме "один к одному".
	/// </summary>
	[MapperImplementation("17ac73a4-fd4c-42c7-bc63-2e8082d4e3bf")]
	public class MapperTachographNkmActivateEvent : BasePostgreSqlMapper<TachographNkmActivateEventDtoActual>, IPartitionsMapper, IMapperInitializer, IMapperTachographNkmActivateEvent
	{
		#region constructors

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="exceptionPolicy">Политика обработки исключительных ситуаций в мапперах.</param>
		/// <param name="selectFilterFactory">Фабрика фильтров выборки.</param>
		public MapperTachographNkmActivateEvent(
			IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory) :
			base("Маппер данных состояния доменного объекта 'Активация НКМ' в БД",
				WellknownMappers.TachographNkmActivateEvent,
				selectFilterFactory,
				exceptionPolicy,
				null,
				null)
		{
			// The partitions manager is keyed by the constant table name from TableName at level
			// Level2. This overload passes null for the infrastructure monitor, and the overload
			// below forwards its optional monitor instead.
			Partitions = new PartitionsManager(
				exceptionPolicy,
				TableName,
				ComplexIdentity.Level.Level2,
				false);
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="infrastructureMonitor">Монитор инфраструктуры маппера (если null, то без мониторинга).</param>
		public MapperTachographNkmActivateEvent(
			IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
			IInfrastructureMonitorMapper infrastructureMonitor = null) :
			base("Маппер данных состояния доменного объекта 'Активация НКМ' в БД",
				WellknownMappers.TachographNkmActivateEvent,
				selectFilterFactory,
				exceptionPolicy,
				infrastructureMonitor,
				null)
		{
			// Partition setup is the same as in the other overload, so Partitions is set after
			// construction whichever constructor runs.
			Partitions = new PartitionsManager(
				exceptionPolicy,
				TableName,
				ComplexIdentity.Level.Level2,
				false);
		}
		#endregion

		#region public functions

		/// <summary>
		/// Имя таблицы.
		/// </summary>
		public string TableName => "th_nkmactivate_event";

		/// <summary>
		/// Менеджер партиций.
		/// </summary>
		public IPartitionsManager Partitions { get; private set; }

		/// <summary>
		/// Инициализация (создание БД, таблиц и т.п.). Отделена от конструктора, чтобы была возможность
		/// избежать повторной инициализации маппера.
		/// Непотокобезопасно.
		/// </summary>
		/// <param name="mappers">Коллекция мапперов.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <remarks>
		/// Непотокобезопасно.
		/// </remarks>
		public virtual void Initialize(IMappers mappers)
		{
			// A null collection is rejected before the try block, so it reaches the caller as a
			// plain ArgumentNullException rather than going through the exception policy.
			if (mappers == null)
				throw new ArgumentNullException(nameof(mappers));

			try
			{
			}
			catch (Exception exception)
			{
				// The policy decides what the caller sees. If it returns the very same instance,
				// ExceptionDispatchInfo rethrows it with its original stack trace intact. If it
				// returns a different exception, that one is thrown instead. The same pattern ends
				// every catch block in this class.
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
			}
		}

		/// <summary>
		/// Функция для получения значения следующего свободного Id.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Следующее значение Id.</returns>
		public virtual Int64 GetNextId(IMappersSession session)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				// A session that does not implement IPostgreSqlMappersSession fails this cast with
				// InvalidCastException inside the try, so the error goes through the exception
				// policy like any database error.
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = CommandType.Text;
				// NEXTVAL advances the sequence on every call and the value is not given back if
				// the surrounding transaction rolls back, so ids are not reused but gaps in the
				// numbering are possible.
				command.CommandText = @"SELECT NEXTVAL('Sequence_Th_Nkmactivate_Event');";

				command.Prepare();

				// NEXTVAL yields a bigint, which Npgsql returns boxed as Int64, so the direct
				// unboxing cast matches the stored type.
				return (Int64)command.ExecuteScalar();
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Функция для получения значения следующих свободных Ids.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="count">Количество значений.</param>
		/// <param name="cancellationToken">Токен отмены.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <exception cref="OperationCanceledException">Операция отменена.</exception>
		/// <returns>Следующие значения Ids.</returns>
		public virtual IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			// Zero or a negative count is refused before any database work; with count 0 the
			// series below would be empty and the method would return an empty list.
			if (count <= 0)
				throw new ArgumentOutOfRangeException(nameof(count));

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				// An already cancelled token stops the call before a command is created or any
				// sequence value is consumed.
				cancellationToken.ThrowIfCancellationRequested();

				using var command = postgreSqlSession.CreateCommand();
				command.CommandType = CommandType.Text;
				// GENERATE_SERIES(1, @count) produces count rows and NEXTVAL is evaluated once per
				// row; for count = 3 the query returns three fresh ids in one round trip. The
				// alias Id is what GetOrdinal looks up below.
				command.CommandText = @"SELECT NEXTVAL('Sequence_Th_Nkmactivate_Event') AS Id " +
					@"FROM GENERATE_SERIES(1, @count);";

				// ReSharper disable once RedundantArgumentDefaultValue
				command.Parameters.Add("@count", NpgsqlTypes.NpgsqlDbType.Integer).Value = count;

				command.Prepare();
				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				var indexId = reader.GetOrdinal("Id");

				// The list is sized to count up front because the query returns exactly one row
				// per requested id.
				var result = new List<long>(count);
				while (reader.Read())
				{
					// Cancellation is checked between rows. Ids the query has already drawn stay
					// consumed in the sequence even if the method throws here.
					cancellationToken.ThrowIfCancellationRequested();

					var id = reader.GetInt64(indexId);
					result.Add(id);
				}

				return result;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Функция для получения значения следующего свободного Id.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <exception cref="OperationCanceledException">Операция отменена.</exception>
		/// <returns>Следующее значение Id.</returns>
		public virtual async ValueTask<Int64> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				// The command comes from the async session factory and is released with await
				// using, so it is disposed on both the success and the failure path.
				await using var command = await ((IPostgreSqlMappersSession)session)
					.CreateCommandAsync(cancellationToken)
					.ConfigureAwait(false);

				command.CommandType = CommandType.Text;
				command.CommandText = @"SELECT NEXTVAL('Sequence_Th_Nkmactivate_Event');";

				command.Prepare();

				// The token reaches the driver call, so a cancelled request surfaces as an
				// exception in the catch below and passes through the policy.
				var result = (Int64)await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);

				return result;
			}
			catch (Exception exception)
			{
				// The async variant of the policy receives the same token, so cancellation also
				// applies while the exception is being translated.
				var newException = await m_exceptionPolicy
					.ApplyAsync(exception, cancellationToken)
					.ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Проверяет есть ли объект с указанным Id.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="id">Id объекта.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Есть ли объект с указанным Id.</returns>
		public virtual bool Exists(IMappersSession session, Int64 id)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = CommandType.Text;
				// The query only asks whether a matching row exists: it selects a constant and
				// stops after the first match, so no column values are transferred.
				command.CommandText = @"SELECT 1 FROM th_nkmactivate_event WHERE (Id = @Id) LIMIT 1";
				var parameter = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = id };
				command.Parameters.Add(parameter);

				command.Prepare();
				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				// Read returns true when the result has at least one row and false for an empty
				// result; no column is read, so the result is just whether the row exists.
				return reader.Read();
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Проверяет есть ли объект с указанным Id.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="id">Id объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <exception cref="OperationCanceledException">Операция отменена.</exception>
		/// <returns>Есть ли объект с указанным Id.</returns>
		public virtual async ValueTask<bool> ExistsAsync(
			IMappersSession session,
			Int64 id,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				await using var command = await ((IPostgreSqlMappersSession)session)
					.CreateCommandAsync(cancellationToken)
					.ConfigureAwait(false);

				command.CommandType = CommandType.Text;
				// The query is the same as in the synchronous Exists, with an async prepare,
				// execute and read.
				command.CommandText = @"SELECT 1 FROM th_nkmactivate_event WHERE (Id = @Id) LIMIT 1";
				var parameter = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = id };
				command.Parameters.Add(parameter);

				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

				await using var reader = await command
					.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
					.ConfigureAwait(false);

				// ReadAsync returning false, meaning no row, yields false. A cancelled token
				// throws instead and goes through the policy.
				return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy
					.ApplyAsync(exception, cancellationToken)
					.ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Проверяет существования объекта с указанным Id.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="id">Id объекта.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Есть ли объект с указанным Id.</returns>
		public virtual bool ExistsRaw(IMappersSession session, Int64 id)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = CommandType.Text;
				// ExistsRaw runs exactly the same query and logic as Exists in this class.
				command.CommandText = @"SELECT 1 FROM th_nkmactivate_event WHERE (Id = @Id) LIMIT 1";
				var parameter = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = id };
				command.Parameters.Add(parameter);

				command.Prepare();
				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				return reader.Read();
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Проверяет существования объекта с указанным Id.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="id">Id объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <exception cref="OperationCanceledException">Операция отменена.</exception>
		/// <returns>Есть ли объект с указанным Id.</returns>
		public virtual async ValueTask<bool> ExistsRawAsync(
			IMappersSession session,
			Int64 id,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				await using var command = await ((IPostgreSqlMappersSession)session)
					.CreateCommandAsync(cancellationToken)
					.ConfigureAwait(false);

				command.CommandType = CommandType.Text;
				// The query and logic are the same as in ExistsAsync.
				command.CommandText = @"SELECT 1 FROM th_nkmactivate_event WHERE (Id = @Id) LIMIT 1";
				var parameter = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = id };
				command.Parameters.Add(parameter);

				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

				await using var reader = await command
					.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
					.ConfigureAwait(false);

				return await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy
					.ApplyAsync(exception, cancellationToken)
					.ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Получение индексов на данные для чтения данных через PostgreSQL.DataReader.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexesRaw(NpgsqlDataReader reader,
			out Int32 indexId,
			out Int32 indexCreateDate,
			out Int32 indexTachographId,
			out Int32 indexCustomerId,
			out Int32 indexData)
		{
			// Ordinals are looked up by column name, so these names must match the column names in
			// the SELECT text. A missing name makes GetOrdinal throw, which the calling method
			// routes through its exception policy.
			indexId = reader.GetOrdinal("Id");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexTachographId = reader.GetOrdinal("TachographId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
			indexData = reader.GetOrdinal("Data");
		}

		/// <summary>
		/// Получение индексов на данные для чтения данных через PostgreSQL.DataReader.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexes(NpgsqlDataReader reader,
			out Int32 indexId,
			out Int32 indexCreateDate,
			out Int32 indexTachographId,
			out Int32 indexCustomerId,
			out Int32 indexData)
		{
			// The body is the same as GetColumnIndexesRaw; the two are kept as separate entry
			// points for the Read and ReadRaw paths.
			indexId = reader.GetOrdinal("Id");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexTachographId = reader.GetOrdinal("TachographId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
			indexData = reader.GetOrdinal("Data");
		}

		/// <summary>
		/// Чтение объекта из PostgreSQL.DataReader.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNkmActivateEventDtoActual ReadRaw(
			NpgsqlDataReader reader,
			Int32 indexId,
			Int32 indexCreateDate,
			Int32 indexTachographId,
			Int32 indexCustomerId,
			Int32 indexData)
		{
			// Columns are read in ascending ordinal order (Id, CreateDate, TachographId,
			// CustomerId, Data). The readers in this class are opened with
			// CommandBehavior.SequentialAccess, which requires reading each row's columns forward,
			// so reordering these assignments or the SELECT list can break reads. Data comes
			// through GetValue and is cast to byte[].
			return new TachographNkmActivateEventDtoActual()
			{
				Id = reader.GetInt64(indexId),
				CreateDate = reader.GetDateTime(indexCreateDate),
				TachographId = reader.GetInt64(indexTachographId),
				CustomerId = reader.GetInt64(indexCustomerId),
				Data = (byte[])reader.GetValue(indexData),
			};
		}

		/// <summary>
		/// Чтение объекта из PostgreSQL.DataReader.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNkmActivateEventDtoActual Read(
			NpgsqlDataReader reader,
			Int32 indexId,
			Int32 indexCreateDate,
			Int32 indexTachographId,
			Int32 indexCustomerId,
			Int32 indexData)
		{
			// The mapping is the same as ReadRaw; it is used by Get, GetAsync, GetEnumerator and
			// GetEnumeratorPage.
			return new TachographNkmActivateEventDtoActual()
			{
				Id = reader.GetInt64(indexId),
				CreateDate = reader.GetDateTime(indexCreateDate),
				TachographId = reader.GetInt64(indexTachographId),
				CustomerId = reader.GetInt64(indexCustomerId),
				Data = (byte[])reader.GetValue(indexData),
			};
		}

		/// <summary>
		/// Функция для получения данных с указанным Id.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="hostMappersSession">Сессия хоста для работы со всеми мапперами в рамках хоста.</param>
		/// <param name="id">Id объекта.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Объект с указанным Id (или null).</returns>
		public virtual TachographNkmActivateEventDtoActual Get(
			IHostMappersSession hostMappersSession,
			Int64 id)
		{
			if (hostMappersSession == null)
				throw new ArgumentNullException(nameof(hostMappersSession));

			try
			{
				// Unlike GetRaw, this method receives a host session and first asks it for the
				// mappers session; the command comes from that session.
				using var command = ((IPostgreSqlMappersSession)hostMappersSession.GetMappersSession()).CreateCommand();

				#region command

				command.CommandType = CommandType.Text;
				// The column order here is the order Read consumes under sequential access; the
				// WHERE clause on Id returns at most the row with that id.
				command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmactivate_event WHERE
(Id = @Id)";
				var parameter = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = id };
				command.Parameters.Add(parameter);

				#endregion

				command.Prepare();
				// SingleResult tells the driver that only one result set is expected, and
				// SequentialAccess streams the row, which fits the large Data column.
				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				// Only the first row is mapped. Ordinals are resolved after Read succeeds, and
				// when no row matches the method falls through to return null.
				if (reader.Read())
				{
					// Чтение данных...
					GetColumnIndexes(
						reader,
						out Int32 indexId,
						out Int32 indexCreateDate,
						out Int32 indexTachographId,
						out Int32 indexCustomerId,
						out Int32 indexData);

					return Read(
						reader,
						indexId,
						indexCreateDate,
						indexTachographId,
						indexCustomerId,
						indexData);
				}

				// No matching id is not an error: the caller gets null rather than an exception.
				return null;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Функция для получения данных с указанным Id.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="hostMappersSession">Сессия хоста для работы со всеми мапперами в рамках хоста.</param>
		/// <param name="id">Id объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <exception cref="OperationCanceledException">Операция отменена.</exception>
		/// <returns>Объект с указанным Id (или null).</returns>
		public virtual async ValueTask<TachographNkmActivateEventDtoActual> GetAsync(
			IHostMappersSession hostMappersSession,
			Int64 id,
			CancellationToken cancellationToken = default)
		{
			if (hostMappersSession == null)
				throw new ArgumentNullException(nameof(hostMappersSession));

			try
			{
				// Two awaits in sequence: first the host session hands out the mappers session,
				// then that session creates the command, both honouring the token.
				await using var command = await ((IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false))
					.CreateCommandAsync(cancellationToken)
					.ConfigureAwait(false);

				#region command

				command.CommandType = CommandType.Text;
				command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmactivate_event WHERE
(Id = @Id)";
				var parameter = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = id };
				command.Parameters.Add(parameter);

				#endregion

				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

				await using var reader = await command
					.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
					.ConfigureAwait(false);

				// As in Get, only the first row is mapped and a missing id produces null.
				if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
				{
					// Чтение данных...
					GetColumnIndexes(
						reader,
						out Int32 indexId,
						out Int32 indexCreateDate,
						out Int32 indexTachographId,
						out Int32 indexCustomerId,
						out Int32 indexData);

					return Read(
						reader,
						indexId,
						indexCreateDate,
						indexTachographId,
						indexCustomerId,
						indexData);
				}

				return null;
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy
					.ApplyAsync(exception, cancellationToken)
					.ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Функция для получения данных с указанным Id (только сами данные без мержа).
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="id">Id объекта.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Объект с указанным Id (или null).</returns>
		public virtual TachographNkmActivateEventDtoActual GetRaw(IMappersSession session, Int64 id)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				// GetRaw takes the mappers session directly, not through a host session, and maps
				// with the Raw helpers; the SQL is the same as in Get.
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();

				#region command

				command.CommandType = CommandType.Text;
				command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmactivate_event WHERE (Id = @Id)";
				var parameter = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = id };
				command.Parameters.Add(parameter);

				#endregion

				command.Prepare();
				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				// A found row is mapped once; otherwise the method returns null below.
				if (reader.Read())
				{
					// Чтение данных...
					GetColumnIndexesRaw(
						reader,
						out Int32 indexId,
						out Int32 indexCreateDate,
						out Int32 indexTachographId,
						out Int32 indexCustomerId,
						out Int32 indexData);

					return ReadRaw(
						reader,
						indexId,
						indexCreateDate,
						indexTachographId,
						indexCustomerId,
						indexData);
				}

				return null;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Функция для получения данных с указанным Id (только сами данные без мержа).
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="id">Id объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <exception cref="OperationCanceledException">Операция отменена.</exception>
		/// <returns>Объект с указанным Id (или null).</returns>
		public virtual async ValueTask<TachographNkmActivateEventDtoActual> GetRawAsync(
			IMappersSession session,
			Int64 id,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				// The async counterpart of GetRaw; the command is disposed with await using
				// whichever way the method exits.
				await using var command = await ((IPostgreSqlMappersSession)session)
					.CreateCommandAsync(cancellationToken)
					.ConfigureAwait(false);

				#region command

				command.CommandType = CommandType.Text;
				command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmactivate_event WHERE (Id = @Id)";
				var parameter = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = id };
				command.Parameters.Add(parameter);

				#endregion

				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

				await using var reader = await command
					.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
					.ConfigureAwait(false);

				// A false ReadAsync, meaning no row with this id, leads to return null.
				if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
				{
					// Чтение данных...
					GetColumnIndexesRaw(
						reader,
						out Int32 indexId,
						out Int32 indexCreateDate,
						out Int32 indexTachographId,
						out Int32 indexCustomerId,
						out Int32 indexData);

					return ReadRaw(
						reader,
						indexId,
						indexCreateDate,
						indexTachographId,
						indexCustomerId,
						indexData);
				}

				return null;
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy
					.ApplyAsync(exception, cancellationToken)
					.ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Добавление данных методом BulkInsert с использованием DataReader-а.
		/// <strong>ВНИМАНИЕ!!!</strong>
		/// Ответственность за корректность данных в объекте data лежит на клиенте, т.е. их никак не валидируем.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="data">Добавляемые данные.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		public virtual void BulkInsert(IMappersSession session, IEnumerable<TachographNkmActivateEventDtoNew> data)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				// A new bulk reader is created on each call, so no insert state is shared between
				// calls or threads through this mapper. The batch is enumerated and written by
				// that helper, not here.
				var bulkInsertDataReader = new BulkInsertDataReaderTachographNkmActivateEvent();
				bulkInsertDataReader.Insert(
					postgreSqlSession,
					data);
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
			}
		}

		/// <summary>
		/// Добавление данных методом BulkInsert с использованием DataReader-а.
		/// <strong>ВНИМАНИЕ!!!</strong>
		/// Ответственность за корректность данных в объекте data лежит на клиенте, т.е. их никак не валидируем.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="data">Добавляемые данные.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		public virtual async ValueTask BulkInsertAsync(
			IMappersSession session,
			IEnumerable<TachographNkmActivateEventDtoNew> data,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				// As in BulkInsert, each call uses its own bulk reader; the token is passed
				// through to the insert.
				var bulkInsertDataReader = new BulkInsertDataReaderTachographNkmActivateEvent();
				await bulkInsertDataReader.InsertAsync(
						postgreSqlSession,
						data,
						cancellationToken)
					.ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy
					.ApplyAsync(exception, cancellationToken)
					.ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
			}
		}

		/// <summary>
		/// Добавление данных.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="data">Добавляемые данные.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		public virtual TachographNkmActivateEventDtoActual New(
			IMappersSession session,
			TachographNkmActivateEventDtoNew data)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				// The returned DTO is built from the input before the insert and is not read back
				// from the table. Data refers to the same array as data.Data, so later changes to
				// either array show in both.
				var result = new TachographNkmActivateEventDtoActual()
				{
					Id = data.Id,
					CreateDate = data.CreateDate,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
					Data = data.Data,
				};

				using var command = postgreSqlSession.CreateCommand();

				#region command

				command.CommandType = CommandType.Text;
				// Id is listed explicitly, so the stored id is whatever data.Id holds; the
				// sequence is not consulted on insert.
				command.CommandText = @"INSERT INTO th_nkmactivate_event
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

				// CreateDate is bound as a timestamp without time zone, and the DateTime value is
				// sent as it is.
				var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
				{ TypedValue = result.CreateDate };
				command.Parameters.Add(parameterCreateDate);
				var parameterTachographId = new NpgsqlParameter<Int64>("@TachographId", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = result.TachographId };
				command.Parameters.Add(parameterTachographId);
				var parameterCustomerId = new NpgsqlParameter<Int64>("@CustomerId", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = result.CustomerId };
				command.Parameters.Add(parameterCustomerId);
				// Data is bound as bytea through the untyped Value property, unlike the other
				// parameters, which use typed NpgsqlParameter<T>.
				command.Parameters.Add("@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = result.Data;
				// The Id parameter is added last, which is fine because parameters are matched by
				// name (@Id), not by position.
				var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = data.Id };
				command.Parameters.Add(parameterId);

				#endregion

				command.Prepare();
				// A server-side error, such as a constraint violation, is thrown here, goes
				// through the policy, and the result object is never returned.
				command.ExecuteNonQuery();

				return result;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Добавление данных.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="data">Добавляемые данные.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <exception cref="OperationCanceledException">Операция отменена.</exception>
		public virtual async ValueTask<TachographNkmActivateEventDtoActual> NewAsync(
			IMappersSession session,
			TachographNkmActivateEventDtoNew data,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				var result = new TachographNkmActivateEventDtoActual()
				{
					Id = data.Id,
					CreateDate = data.CreateDate,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
					Data = data.Data,
				};

				// The async insert builds the same result object and statement; only the command
				// creation, prepare and execute are awaited.
				await using var command = await postgreSqlSession
					.CreateCommandAsync(cancellationToken)
					.ConfigureAwait(false);

				#region command

				command.CommandType = CommandType.Text;
				command.CommandText = @"INSERT INTO th_nkmactivate_event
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

				var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
				{ TypedValue = result.CreateDate };
				command.Parameters.Add(parameterCreateDate);
				var parameterTachographId = new NpgsqlParameter<Int64>("@TachographId", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = result.TachographId };
				command.Parameters.Add(parameterTachographId);
				var parameterCustomerId = new NpgsqlParameter<Int64>("@CustomerId", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = result.CustomerId };
				command.Parameters.Add(parameterCustomerId);
				command.Parameters.Add("@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = result.Data;
				var parameterId = new NpgsqlParameter<Int64>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
				{ TypedValue = data.Id };
				command.Parameters.Add(parameterId);

				#endregion

				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				// When execution completes without an exception, the prebuilt result is returned;
				// its values are not reloaded from the row.
				await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);

				return result;
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy
					.ApplyAsync(exception, cancellationToken)
					.ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}

		/// <summary>
		/// Получение перечислителя по первичному ключу.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="selectFilter">Фильтр извлечения данных.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Перечислитель объектов.</returns>
		public virtual IEnumerable<TachographNkmActivateEventDtoActual> GetEnumerator(
			IMappersSession session,
			IMapperSelectFilter selectFilter = null)
		{
			// This is an iterator method, so the whole body, including this null check, runs only
			// when enumeration starts (first MoveNext), not when the method is called.
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			// The command is declared outside the try blocks so the outer finally can dispose it
			// on every exit, including an early stop by the consumer.
			NpgsqlCommand command = null;
			try
			{
				// The first stage only builds the command text and filter; failures here go
				// through the policy before any reader exists.
				try
				{
					var postgreSqlSession = (IPostgreSqlMappersSession)session;
					command = postgreSqlSession.CreateCommand();

					#region command

					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmactivate_event";

					#endregion

					// ExpandCommand receives the select filter cast to the PostgreSQL filter type.
					// A null filter casts to null without error; a filter of another type throws
					// InvalidCastException, which the catch below passes to the policy.
					ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					else
						throw newException;
				}

				// The reader starts as null so the inner finally can dispose whatever was created,
				// even when ExecuteReader itself failed.
				NpgsqlDataReader reader = null;
				try
				{
					Int32 indexId;
					Int32 indexCreateDate;
					Int32 indexTachographId;
					Int32 indexCustomerId;
					Int32 indexData;
					// Prepare, execute and ordinal lookup sit in a try with a catch, and no yield
					// appears inside it, because C# forbids yield return in a try block that has a
					// catch clause.
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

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
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						else
							throw newException;
						yield break; // Для устранения CS0161.
					}

					while (true)
					{
						TachographNkmActivateEventDtoActual item;
						// Each row is read into a local inside the try/catch and yielded outside
						// it, for the same language rule; a read error still goes through the
						// policy.
						try
						{
							if (!reader.Read())
								yield break;

							item = Read(
								reader,
								indexId,
								indexCreateDate,
								indexTachographId,
								indexCustomerId,
								indexData);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
								ExceptionDispatchInfo.Capture(exception).Throw();
							else
								throw newException;
							yield break; // Для устранения CS0161.
						}

						// Execution pauses here with the reader open until the consumer asks for
						// the next item, so the session's connection stays busy for as long as the
						// enumeration is in progress.
						yield return item;
					}
				}
				finally
				{
					// The reader is disposed before the command. The finally blocks run when the
					// rows run out, on an error, or when the consumer disposes the enumerator
					// early, for example by leaving a foreach.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}

		/// <summary>
		/// Получение перечислителя по первичному ключу (только сами данные без мержа).
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="selectFilter">Фильтр извлечения данных.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Перечислитель объектов.</returns>
		public virtual IEnumerable<TachographNkmActivateEventDtoActual> GetEnumeratorRaw(
			IMappersSession session,
			IMapperSelectFilter selectFilter = null)
		{
			// GetEnumeratorRaw has the same structure as GetEnumerator, including deferred
			// argument checks; it maps rows with GetColumnIndexesRaw and ReadRaw.
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var postgreSqlSession = (IPostgreSqlMappersSession)session;
					command = postgreSqlSession.CreateCommand();

					#region command

					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmactivate_event";

					#endregion

					// The filter handling is the same as in GetEnumerator: null is allowed, and a
					// filter of another type fails the cast and goes through the policy.
					ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					else
						throw newException;
				}

				NpgsqlDataReader reader = null;
				try
				{
					Int32 indexId;
					Int32 indexCreateDate;
					Int32 indexTachographId;
					Int32 indexCustomerId;
					Int32 indexData;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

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
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						else
							throw newException;
						yield break; // Для устранения CS0161.
					}

					while (true)
					{
						TachographNkmActivateEventDtoActual item;
						try
						{
							if (!reader.Read())
								yield break;

							item = ReadRaw(
								reader,
								indexId,
								indexCreateDate,
								indexTachographId,
								indexCustomerId,
								indexData);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
								ExceptionDispatchInfo.Capture(exception).Throw();
							else
								throw newException;
							yield break; // Для устранения CS0161.
						}

						// Each yielded item is a newly created DTO, and the reader stays open
						// between items, as in GetEnumerator.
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
		/// Получение перечислителя для диапазона данных.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="pageIndex">Индекс страницы (начиная с 1).</param>
		/// <param name="pageSize">Размер страницы (максимум 1000).</param>
		/// <param name="selectFilter">Фильтр извлечения данных.</param>
		/// <exception cref="ArgumentOutOfRangeException">Некорректные аргументы.</exception>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Перечислитель объектов.</returns>
		public virtual IEnumerable<TachographNkmActivateEventDtoActual> GetEnumeratorPage(
			IMappersSession session,
			Int32 pageIndex,
			Int32 pageSize,
			IMapperSelectFilter selectFilter = null)
		{
			// These checks also run only on the first MoveNext, since the method is an iterator.
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (pageIndex < 1)
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			// Page size must lie in 1..1000 inclusive; 0 or 1001 throws
			// ArgumentOutOfRangeException once enumeration starts.
			if (pageSize < 1 || pageSize > 1000)
				throw new ArgumentOutOfRangeException(nameof(pageSize));

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var postgreSqlSession = (IPostgreSqlMappersSession)session;
					command = postgreSqlSession.CreateCommand();

					#region command

					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmactivate_event";

					// Skip count is (pageIndex − 1) × pageSize. For page 3 with size 50 that is 2
					// × 50 = 100 rows skipped, so the page holds rows 101–150. The 1L forces Int64
					// arithmetic, so a large pageIndex times 1000 cannot overflow Int32.
					var parameterSkipCount = new NpgsqlParameter<Int64>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint)
					{ TypedValue = (pageIndex - 1L) * pageSize };
					command.Parameters.Add(parameterSkipCount);
					var parameterPageSize = new NpgsqlParameter<Int32>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer)
					{ TypedValue = pageSize };
					command.Parameters.Add(parameterPageSize);

					#endregion

					// The page is ordered by Id descending, so page 1 holds the highest ids. The
					// @__PageSize and @__SkipCount parameters added above appear in the SQL only
					// through the LIMIT/OFFSET fragment passed here.
					ExpandCommand(command, null, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					else
						throw newException;
				}

				NpgsqlDataReader reader = null;
				try
				{
					Int32 indexId;
					Int32 indexCreateDate;
					Int32 indexTachographId;
					Int32 indexCustomerId;
					Int32 indexData;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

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
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						else
							throw newException;
						yield break; // Для устранения CS0161.
					}

					while (true)
					{
						TachographNkmActivateEventDtoActual item;
						try
						{
							if (!reader.Read())
								yield break;

							item = Read(
								reader,
								indexId,
								indexCreateDate,
								indexTachographId,
								indexCustomerId,
								indexData);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
								ExceptionDispatchInfo.Capture(exception).Throw();
							else
								throw newException;
							yield break; // Для устранения CS0161.
						}

						// Items stream one at a time while the reader stays open; at most pageSize
						// rows arrive before Read returns false.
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
		/// Получение перечислителя для диапазона данных.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="pageIndex">Индекс страницы (начиная с 1).</param>
		/// <param name="pageSize">Размер страницы (максимум 1000).</param>
		/// <param name="selectFilter">Фильтр извлечения данных.</param>
		/// <exception cref="ArgumentOutOfRangeException">Некорректные аргументы.</exception>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Перечислитель объектов.</returns>
		public virtual IEnumerable<Int64> GetEnumeratorIdentitiesPage(
			IMappersSession session,
			Int32 pageIndex,
			Int32 pageSize,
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
					var postgreSqlSession = (IPostgreSqlMappersSession)session;
					command = postgreSqlSession.CreateCommand();

					#region command

					command.CommandType = CommandType.Text;
					// Only the Id column is selected because the caller receives bare identities,
					// not DTOs.
					command.CommandText = @"SELECT Id FROM th_nkmactivate_event";

					var parameterSkipCount = new NpgsqlParameter<Int64>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint)
					{ TypedValue = (pageIndex - 1L) * pageSize };
					command.Parameters.Add(parameterSkipCount);
					var parameterPageSize = new NpgsqlParameter<Int32>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer)
					{ TypedValue = pageSize };
					command.Parameters.Add(parameterPageSize);

					#endregion

					// The ordering and paging fragments are the same as in GetEnumeratorPage, so
					// for the same filter and page both methods cover the same rows.
					ExpandCommand(command, null, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					else
						throw newException;
				}

				NpgsqlDataReader reader = null;
				try
				{
					Int32 indexId;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

						// A single ordinal is enough here; the helper methods are not used because
						// the query has one column.
						indexId = reader.GetOrdinal("Id");
					}
					catch (Exception exception)
					{
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						else
							throw newException;
						yield break; // Для устранения CS0161.
					}

					while (true)
					{
						Int64 item;
						try
						{
							if (!reader.Read())
								yield break;

							// The id is read straight from the row as Int64 and yielded outside
							// the try/catch, following the iterator rule noted above.
							item = reader.GetInt64(indexId);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
								ExceptionDispatchInfo.Capture(exception).Throw();
							else
								throw newException;
							yield break; // Для устранения CS0161.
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
		/// Получения количества.
		/// Потокобезопасно.
		/// </summary>
		/// <param name="session">Сессия с маппером.</param>
		/// <param name="selectFilter">Фильтр извлечения данных.</param>
		/// <exception cref="MapperException">Ошибка маппера.</exception>
		/// <returns>Количество объектов.</returns>
		public virtual Int64 GetCount(
			IMappersSession session,
			IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			try
			{
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = CommandType.Text;
				// COUNT(*) counts every row that the filter added below leaves in place; with no
				// filter it counts the whole table.
				command.CommandText = @"SELECT COUNT(*) FROM th_nkmactivate_event";

				// This overload of ExpandCommand takes the filter through 'as': a filter of
				// another type becomes null instead of throwing, unlike the cast used in the
				// enumerators.
				ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);

				command.Prepare();
				// COUNT(*) returns a bigint, so the unboxing cast to Int64 matches; an empty table
				// or a filter that matches nothing gives 0, not null.
				return (Int64)command.ExecuteScalar();
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				else
					throw newException;
				throw; // Для устранения CS0161.
			}
		}
		#endregion
	}
}
