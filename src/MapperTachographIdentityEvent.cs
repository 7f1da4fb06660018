//------------------------------------------------------------------------------
// <автогенерируемый код>
//		Этот код создан программой.
//
//		Изменения, внесенные в этот файл, могут вызывать неверное поведение и будут потеряны в случае
//      повторной генерации кода.
// </автогенерируемый код>
//------------------------------------------------------------------------------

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
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.Caching;
using SydeVia.Wattle3.Primitives.ComplexIdentity;
using SydeVia.Wattle3.Utils;

#pragma warning disable SA1309 // имя поля не может начинаться с символа подчеркивания
#pragma warning disable SA1001 // запятые должны быть на конце строки
#pragma warning disable CS1591 // отсутствует XML-комментарий для открытого видимого типа или члена

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	/// <summary>
	/// Маппер данных состояния доменного объекта 'Идентификационные данные тахографа' (IdentityEvent) в БД (PostgreSQL).
	/// </summary>
	[MapperImplementation("1a3a3c5b-88aa-4998-9ec2-1fdbf5c0b73e")]
	public class MapperTachographIdentityEvent : BasePostgreSqlMapper<TachographIdentityEventDtoActual>, IPartitionsMapper, IMapperInitializer, IMapperTachographIdentityEvent
	{
		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public MapperTachographIdentityEvent(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
			: base("Маппер данных состояния доменного объекта 'Идентификационные данные тахографа' в БД", WellknownMappers.TachographIdentityEvent, selectFilterFactory, exceptionPolicy, null, null)
		{
			// Each constructor gives Partitions its own manager, bound to the same table name that
			// TableName returns and that every query in this class uses; the two constructors
			// differ only in the monitor argument handed to the base class.
			Partitions = new PartitionsManager(exceptionPolicy, "th_identity_event", Level.Level2, false);
		}

		/// <summary>
		/// Создает экземпляр класса.
		/// </summary>
		public MapperTachographIdentityEvent(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory, IInfrastructureMonitorMapper infrastructureMonitor = null)
			: base("Маппер данных состояния доменного объекта 'Идентификационные данные тахографа' в БД", WellknownMappers.TachographIdentityEvent, selectFilterFactory, exceptionPolicy, infrastructureMonitor, null)
		{
			// Same partition setup as the other constructor; here the optional infrastructure
			// monitor is forwarded to the base class, and leaving it null gives the same base
			// arguments as the other constructor.
			Partitions = new PartitionsManager(exceptionPolicy, "th_identity_event", Level.Level2, false);
		}

		/// <summary>
		/// Полное имя таблицы.
		/// </summary>
		public string TableName => @"th_identity_event";

		/// <summary>
		/// Менеджер партиций.
		/// </summary>
		public IPartitionsManager Partitions { get; private set; }

		/// <summary>
		/// Инициализация маппера.
		/// </summary>
		public virtual void Initialize(IMappers mappers)
		{
			// A null collection fails at once with ArgumentNullException, outside the try, so this
			// argument error never passes through the exception policy.
			if (mappers == null)
			{
				throw new ArgumentNullException(nameof(mappers));
			}

			try
			{
			}
			catch (Exception exception)
			{
				// The policy may translate the exception: when it hands back the same object,
				// ExceptionDispatchInfo rethrows it with its original stack trace intact; when it
				// returns a different object, that one is thrown instead. Every catch block in
				// this class follows this rethrow-or-replace rule.
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					// Capture(...).Throw() never returns normally, so the throw below runs only
					// when the policy produced a different exception.
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Получить следующий идентификатор.
		/// </summary>
		public virtual long GetNextId(IMappersSession session)
		{
			// The session is checked before the try, so a null session raises
			// ArgumentNullException directly instead of going through the exception policy.
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// The session is cast to the PostgreSQL session type; any other implementation
				// fails with InvalidCastException, which the catch below routes through the
				// exception policy like a database error.
				using (var command = ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) session).CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// NEXTVAL advances the sequence even if the surrounding transaction later
					// rolls back, so an id drawn here is not handed out again, but it may end up
					// never used by a row.
					command.CommandText = "SELECT NEXTVAL('Sequence_Th_Identity_Event');";
					command.Prepare();

					// NEXTVAL returns bigint, which arrives as a boxed Int64, so the unboxing cast
					// to long matches the type exactly.
					return (long) command.ExecuteScalar();
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Получить указанное кол-во следующих идентификаторов.
		/// </summary>
		public virtual IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}
			// Zero and negative counts are rejected, so a successful call always returns at least
			// one id.
			if (count <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(count));
			}

			try
			{
				var postgreSqlMappersSession = (IPostgreSqlMappersSession) session;
				// Cancellation is checked before any command is built, so an already-cancelled
				// token costs no round trip to the database.
				cancellationToken.ThrowIfCancellationRequested();
				using (var command = postgreSqlMappersSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// GENERATE_SERIES produces @count rows and NEXTVAL is evaluated once per row;
					// for count 3 the reader yields three distinct ids such as 41, 42 and 43,
					// though they need not be consecutive when other sessions draw from the
					// sequence at the same time.
					command.CommandText = "SELECT NEXTVAL('Sequence_Th_Identity_Event') AS Id FROM GENERATE_SERIES(1, @count);";
					command.Parameters.Add("@count", NpgsqlTypes.NpgsqlDbType.Integer).Value = count;
					command.Prepare();
					// SequentialAccess requires the columns of each row to be read in ascending
					// ordinal order; here only the single Id column is read, so that holds
					// trivially.
					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						// The ordinal is looked up once by name, outside the loop, and reused for
						// every row.
						var indexId = reader.GetOrdinal("Id");

						// The list is pre-sized to count because the query returns exactly that
						// many rows.
						var result = new List<long>(count);
						while (reader.Read())
						{
							// Cancellation is rechecked per row, so a large batch can be abandoned
							// midway; the OperationCanceledException then goes through the
							// exception policy like any other error, and ids already drawn from
							// the sequence stay consumed.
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
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Получить следующий идентификатор.
		/// </summary>
		public virtual async ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// await using disposes the command asynchronously; ConfigureAwait(false) on each
				// await keeps continuations off any captured synchronization context.
				await using (var command = await ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) session).CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT NEXTVAL('Sequence_Th_Identity_Event');";
					command.Prepare();

					var result = (long) await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);

					return result;
				}
			}
			catch (Exception exception)
			{
				// The async variants consult the policy through ApplyAsync with the same token,
				// then apply the same rethrow-or-replace rule as the synchronous methods.
				var exceptionNew = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Есть ли данные с указанным кодом.
		/// </summary>
		public virtual bool Exists(IMappersSession session, long id)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				using (var command = ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) session).CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// Selecting the constant 1 with LIMIT 1 checks for presence without
					// transferring any column data; the answer is simply whether the reader
					// produced a row.
					command.CommandText = @"SELECT 1 FROM th_identity_event WHERE (Id = @Id) LIMIT 1";
					// The typed NpgsqlParameter<long> sends the id as bigint; any id value is
					// accepted, and an id with no row just yields false.
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = id};
					command.Parameters.Add(paramId);
					command.Prepare();

					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						// Read returns true when a row came back and false for an empty result,
						// which is exactly the existence answer.
						var result = reader.Read();

						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Есть ли данные с указанным кодом.
		/// </summary>
		public virtual async ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				await using (var command = await ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) session).CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT 1 FROM th_identity_event WHERE (Id = @Id) LIMIT 1";
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = id};
					command.Parameters.Add(paramId);
					// The async path prepares, executes and reads with the caller's token, so
					// cancellation can interrupt each of the three round trips.
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
						.ConfigureAwait(false))
					{
						var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Есть ли данные с указанным кодом.
		/// </summary>
		public virtual bool ExistsRaw(IMappersSession session, long id)
		{
			// ExistsRaw runs the same query and returns the same answer as Exists; the two differ
			// only in name.
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				using (var command = ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) session).CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT 1 FROM th_identity_event WHERE (Id = @Id) LIMIT 1";
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = id};
					command.Parameters.Add(paramId);
					command.Prepare();

					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();

						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Есть ли данные с указанным кодом.
		/// </summary>
		public virtual async ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			// ExistsRawAsync mirrors ExistsAsync step for step, with the same query and the same
			// result.
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				await using (var command = await ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) session).CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT 1 FROM th_identity_event WHERE (Id = @Id) LIMIT 1";
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = id};
					command.Parameters.Add(paramId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
						.ConfigureAwait(false))
					{
						var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Получить индексы колонок.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexesRaw(NpgsqlDataReader reader, out int indexId, out int indexCreateDate, out int indexTachographId, out int indexCustomerId, out int indexData)
		{
			// GetOrdinal throws when the result set lacks a column of that name, so any query
			// paired with these helpers must select all five columns under exactly these names.
			indexId = reader.GetOrdinal("Id");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexTachographId = reader.GetOrdinal("TachographId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
			indexData = reader.GetOrdinal("Data");
		}

		/// <summary>
		/// Получить индексы колонок.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexes(NpgsqlDataReader reader, out int indexId, out int indexCreateDate, out int indexTachographId, out int indexCustomerId, out int indexData)
		{
			// Same lookups as GetColumnIndexesRaw; Get, GetAsync, GetEnumerator and
			// GetEnumeratorPage use this helper, while the Raw methods use the other.
			indexId = reader.GetOrdinal("Id");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexTachographId = reader.GetOrdinal("TachographId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
			indexData = reader.GetOrdinal("Data");
		}

		/// <summary>
		/// Считать состояние.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographIdentityEventDtoActual ReadRaw(NpgsqlDataReader reader, int indexId, int indexCreateDate, int indexTachographId, int indexCustomerId, int indexData)
		{
			// Fields are read in the order Id, CreateDate, TachographId, CustomerId, Data,
			// matching the SELECT column order; with SequentialAccess readers that order must be
			// kept. GetInt64 and GetDateTime throw on NULL, and a NULL Data arrives as DBNull,
			// which makes the byte[] cast throw InvalidCastException.
			var result = new TachographIdentityEventDtoActual
			{
				Id = reader.GetInt64(indexId),
				CreateDate = reader.GetDateTime(indexCreateDate),
				TachographId = reader.GetInt64(indexTachographId),
				CustomerId = reader.GetInt64(indexCustomerId),
				Data = (byte[]) reader.GetValue(indexData),
			};

			return result;

		}

		/// <summary>
		/// Считать состояние.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographIdentityEventDtoActual Read(NpgsqlDataReader reader, int indexId, int indexCreateDate, int indexTachographId, int indexCustomerId, int indexData)
		{
			// Read builds the DTO exactly like ReadRaw, with the same column order and the same
			// NULL behaviour.
			var result = new TachographIdentityEventDtoActual
			{
				Id = reader.GetInt64(indexId),
				CreateDate = reader.GetDateTime(indexCreateDate),
				TachographId = reader.GetInt64(indexTachographId),
				CustomerId = reader.GetInt64(indexCustomerId),
				Data = (byte[]) reader.GetValue(indexData),
			};

			return result;

		}

        /// <summary>
		/// Получить первое состояние с указанным кодом или 'null'.
		/// </summary>
		public virtual TachographIdentityEventDtoActual Get(IHostMappersSession hostMappersSession, long id)
		{
			// A null host session is rejected before any database access.
			if (hostMappersSession == null)
			{
				throw new ArgumentNullException(nameof(hostMappersSession));
			}

			try
			{
				// Unlike GetRaw, this method first obtains the mappers session from the host
				// session and only then casts it to the PostgreSQL type.
				using (var command = ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) hostMappersSession.GetMappersSession()).CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// The filter is on Id only and just the first row is read, so if several rows
					// shared an id the others would be ignored.
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_identity_event WHERE
(Id = @Id)";
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = id};
					command.Parameters.Add(paramId);
					command.Prepare();

					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						// No row means no record with that id, which is reported as null rather
						// than as an exception.
						if (reader.Read())
						{
							// Ordinals are resolved only after a row is confirmed, so the empty
							// case never touches them.
							GetColumnIndexes(reader, out var indexId, out var indexCreateDate, out var indexTachographId, out var indexCustomerId, out var indexData);

							var result = Read(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);

							return result;
						}

						return null;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Получить первое состояние с указанным кодом или 'null'.
		/// </summary>
		public virtual async ValueTask<TachographIdentityEventDtoActual> GetAsync(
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
				// The mappers session is obtained asynchronously from the host session before the
				// command is created, and the same token is passed to every later await.
				var databaseAccess = await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false);
				await using (var command = await ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) databaseAccess).CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_identity_event WHERE
(Id = @Id)";
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = id};
					command.Parameters.Add(paramId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
						.ConfigureAwait(false))
					{
						// As in Get, an empty result returns null and a found row is mapped with
						// the non-Raw helpers.
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
						{
							GetColumnIndexes(reader, out var indexId, out var indexCreateDate, out var indexTachographId, out var indexCustomerId, out var indexData);

							var result = Read(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);

							return result;
						}

						return null;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Получить первое состояние с указанным кодом или 'null'.
		/// </summary>
		public virtual TachographIdentityEventDtoActual GetRaw(IMappersSession session, long id)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// GetRaw takes the mappers session directly, with no host session in between.
				using (var command = ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) session).CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_identity_event WHERE (Id = @Id)";
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = id};
					command.Parameters.Add(paramId);
					command.Prepare();

					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						if (reader.Read())
						{
							// GetRaw pairs the Raw index and read helpers; the query and mapping
							// are otherwise the same as in Get.
							GetColumnIndexesRaw(reader, out var indexId, out var indexCreateDate, out var indexTachographId, out var indexCustomerId, out var indexData);

							var result = ReadRaw(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);

							return result;
						}

						return null;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Получить первое состояние с указанным кодом или 'null'.
		/// </summary>
		public virtual async ValueTask<TachographIdentityEventDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				await using (var command = await ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) session).CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_identity_event WHERE (Id = @Id)";
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = id};
					command.Parameters.Add(paramId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken)
						.ConfigureAwait(false))
					{
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
						{
							// GetRawAsync uses the Raw helpers too, reading the columns in SELECT
							// order.
							GetColumnIndexesRaw(reader, out var indexId, out var indexCreateDate, out var indexTachographId, out var indexCustomerId, out var indexData);
							var result = ReadRaw(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);

							return result;
						}

						return null;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// ВставитьBulk.
		/// </summary>
		public virtual void BulkInsert(IMappersSession session, IEnumerable<TachographIdentityEventDtoNew> data)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}
			// Only null is rejected here; an empty sequence is passed on unchanged.
			if (data == null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			try
			{
				var postgreSqlMappersSession = (IPostgreSqlMappersSession) session;

				// A fresh bulk inserter is created for each call and receives the PostgreSQL
				// session and the data; this method never enumerates data itself, so how the rows
				// are written is up to that class.
				new BulkInsertDataReaderTachographIdentityEvent().Insert(postgreSqlMappersSession, data);
			}
			catch (Exception exception)
			{
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// ВставитьBulk.
		/// </summary>
		public virtual async ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographIdentityEventDtoNew> data, CancellationToken cancellationToken = default)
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
				var postgreSqlMappersSession = (IPostgreSqlMappersSession) session;

				// The async bulk insert gets the caller's token, and its failures go through
				// ApplyAsync.
				await new BulkInsertDataReaderTachographIdentityEvent().InsertAsync(postgreSqlMappersSession, data, cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var exceptionNew = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Новый.
		/// </summary>
		public virtual TachographIdentityEventDtoActual New(IMappersSession session, TachographIdentityEventDtoNew data)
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
				var postgreSqlMappersSession = (IPostgreSqlMappersSession) session;
				// The returned DTO is filled from the input before the insert runs and the insert
				// generates no values, so the result mirrors the input; Id is not drawn here but
				// taken from the caller's data.
				var result = new TachographIdentityEventDtoActual
				{
					Id = data.Id,
					CreateDate = data.CreateDate,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
					Data = data.Data,
				};

				using (var command = postgreSqlMappersSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText = @"INSERT INTO th_identity_event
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
					// Parameters are added in a different order from the SQL text, which works
					// because Npgsql binds named parameters by name, not by position.
					var paramCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp) {TypedValue = result.CreateDate};
					command.Parameters.Add(paramCreateDate);
					var paramTachographId = new NpgsqlParameter<long>("@TachographId", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = result.TachographId};
					command.Parameters.Add(paramTachographId);
					var paramCustomerId = new NpgsqlParameter<long>("@CustomerId", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = result.CustomerId};
					command.Parameters.Add(paramCustomerId);
					// Data is set through the untyped Value property, with the bytea type given
					// explicitly.
					command.Parameters.Add("@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = result.Data;
					// Id is taken from data.Id, the same value already copied into result.Id.
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = data.Id};
					command.Parameters.Add(paramId);
					command.Prepare();

					// If the database rejects the row, ExecuteNonQuery throws and result is never
					// returned, so a returned DTO always stands for a row the statement accepted.
					command.ExecuteNonQuery();
				}

				return result;
			}
			catch (Exception exception)
			{
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Новый.
		/// </summary>
		public virtual async ValueTask<TachographIdentityEventDtoActual> NewAsync(IMappersSession session, TachographIdentityEventDtoNew data, CancellationToken cancellationToken = default)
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
				var postgreSqlMappersSession = (IPostgreSqlMappersSession) session;

				// The async variant builds the same result DTO from the input before touching the
				// database.
				var result = new TachographIdentityEventDtoActual
				{
					Id = data.Id,
					CreateDate = data.CreateDate,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
					Data = data.Data,
				};

				await using (var command = await postgreSqlMappersSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					command.CommandText = @"INSERT INTO th_identity_event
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
					var paramCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp) {TypedValue = result.CreateDate};
					command.Parameters.Add(paramCreateDate);
					var paramTachographId = new NpgsqlParameter<long>("@TachographId", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = result.TachographId};
					command.Parameters.Add(paramTachographId);
					var paramCustomerId = new NpgsqlParameter<long>("@CustomerId", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = result.CustomerId};
					command.Parameters.Add(paramCustomerId);
					command.Parameters.Add("@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = result.Data;
					var paramId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = data.Id};
					command.Parameters.Add(paramId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

					// The insert is awaited with the caller's token; cancellation or failure goes
					// through ApplyAsync and no DTO is returned.
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				}

				return result;
			}
			catch (Exception exception)
			{
				var exceptionNew = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}

		/// <summary>
		/// Перечислитель для считывания всех данных.
		/// </summary>
		public virtual IEnumerable<TachographIdentityEventDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			// Because this method is an iterator, this null check and everything after it run only
			// when enumeration starts, not when the method is called.
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			// command starts as null, so the outer finally sees either null or the command that
			// was created, even when creation failed partway.
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var postgreSqlMappersSession = (IPostgreSqlMappersSession) session;

					command = postgreSqlMappersSession.CreateCommand();

					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_identity_event";

					// The filter is cast directly, so a filter that is not a PostgreSQL select
					// filter fails with InvalidCastException; null passes the cast unchanged. No
					// ordering or limit fragments are supplied here, unlike GetEnumeratorPage.
					base.ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter) selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionNew = m_exceptionPolicy.Apply(exception);
					if (exceptionNew == exception)
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}

					throw exceptionNew;
				}

				// reader starts as null so the inner finally runs even when preparing or executing
				// the command fails.
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexCreateDate;
					int indexTachographId;
					int indexCustomerId;
					int indexData;
					// Setup is wrapped in its own try because C# forbids yield return inside a try
					// block that has a catch clause; the catch blocks therefore cover only
					// preparing, executing and reading, and the yield sits outside them.
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

						GetColumnIndexes(reader, out indexId, out indexCreateDate, out indexTachographId, out indexCustomerId, out indexData);
					}
					catch (Exception exception)
					{
						var exceptionNew = m_exceptionPolicy.Apply(exception);
						if (exceptionNew == exception)
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}

						throw exceptionNew;
					}
					// Each iteration reads and maps one row inside its own try, so a failure on
					// row n goes through the exception policy after rows 1 to n-1 were already
					// yielded to the caller.
					while (true)
					{
						TachographIdentityEventDtoActual item;
						try
						{
							if (!(reader.Read()))
							{
								break;
							}

							item = Read(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						catch (Exception exception)
						{
							var exceptionNew = m_exceptionPolicy.Apply(exception);
							if (exceptionNew == exception)
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}

							throw exceptionNew;
						}

						// While the caller works on item, the reader and command stay open; if the
						// caller stops early or throws, disposing the enumerator runs both finally
						// blocks.
						yield return item;
					}
				}
				finally
				{
					// Runs when the rows are exhausted, when reading fails, or when the consumer
					// disposes the enumerator early; the reader is released before the command
					// that produced it.
					reader.SilentDispose();
				}
			}
			finally
			{
				// The command is released last, after the reader that depends on it.
				command.SilentDispose();
			}
		}

		/// <summary>
		/// Перечислитель для считывания всех данных.
		/// </summary>
		public virtual IEnumerable<TachographIdentityEventDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			// GetEnumeratorRaw has the same structure, deferred checks and disposal order as
			// GetEnumerator and differs only in using the Raw helpers.
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var postgreSqlMappersSession = (IPostgreSqlMappersSession) session;

					command = postgreSqlMappersSession.CreateCommand();

					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_identity_event";

					base.ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter) selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionNew = m_exceptionPolicy.Apply(exception);
					if (exceptionNew == exception)
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}

					throw exceptionNew;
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
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

						// Raw ordinals are resolved once, right after execution, before any row is
						// read.
						GetColumnIndexesRaw(reader, out indexId, out indexCreateDate, out indexTachographId, out indexCustomerId, out indexData);
					}
					catch (Exception exception)
					{
						var exceptionNew = m_exceptionPolicy.Apply(exception);
						if (exceptionNew == exception)
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}

						throw exceptionNew;
					}
					while (true)
					{
						TachographIdentityEventDtoActual item;
						try
						{
							if (!(reader.Read()))
							{
								break;
							}

							// Each row is mapped with ReadRaw, in the same column order as the
							// SELECT.
							item = ReadRaw(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						catch (Exception exception)
						{
							var exceptionNew = m_exceptionPolicy.Apply(exception);
							if (exceptionNew == exception)
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}

							throw exceptionNew;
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
		/// Перечислитель для считывания страницы данных с указанным фильтром.
		/// </summary>
		public virtual IEnumerable<TachographIdentityEventDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}
			// pageIndex is 1-based: the first page is 1, and 0 or a negative value throws, though
			// only once enumeration starts.
			if (pageIndex < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			}
			// The page size must lie in 1 to 1000 inclusive; 0 and 1001 both throw.
			if (pageSize < 1 || pageSize > 1000) //не более 1000
			{
				throw new ArgumentOutOfRangeException(nameof(pageSize));
			}

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var postgreSqlMappersSession = (IPostgreSqlMappersSession) session;

					command = postgreSqlMappersSession.CreateCommand();

					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_identity_event";

					// The skip is (pageIndex - 1) * pageSize computed in long, so large page
					// numbers cannot overflow int; for pageIndex 3 and pageSize 100 the skip is
					// 200, and the page holds rows 201 to 300 of the ordering.
					var paramSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = ((pageIndex - 1L) * pageSize)};
					command.Parameters.Add(paramSkipCount);
					var paramPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer) {TypedValue = pageSize};
					command.Parameters.Add(paramPageSize);

					// The fragments passed here order by Id descending and add LIMIT and OFFSET
					// referencing the two parameters above, so page 1 holds the highest ids; rows
					// inserted or removed between calls shift the offsets of later pages.
					base.ExpandCommand(command, null, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter) selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionNew = m_exceptionPolicy.Apply(exception);
					if (exceptionNew == exception)
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}

					throw exceptionNew;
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
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

						GetColumnIndexes(reader, out indexId, out indexCreateDate, out indexTachographId, out indexCustomerId, out indexData);
					}
					catch (Exception exception)
					{
						var exceptionNew = m_exceptionPolicy.Apply(exception);
						if (exceptionNew == exception)
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}

						throw exceptionNew;
					}
					while (true)
					{
						TachographIdentityEventDtoActual item;
						try
						{
							if (!(reader.Read()))
							{
								break;
							}

							item = Read(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						catch (Exception exception)
						{
							var exceptionNew = m_exceptionPolicy.Apply(exception);
							if (exceptionNew == exception)
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}

							throw exceptionNew;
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
		/// Перечислитель для считывания страницы идентификаторов данных с указанным фильтром.
		/// </summary>
		public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}
			if (pageIndex < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			}
			if (pageSize < 1 || pageSize > 1000) //не более 1000
			{
				throw new ArgumentOutOfRangeException(nameof(pageSize));
			}

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var postgreSqlMappersSession = (IPostgreSqlMappersSession) session;

					command = postgreSqlMappersSession.CreateCommand();

					command.CommandType = CommandType.Text;
					// Only Id is selected, so this method needs no DTO mapping and reads a single
					// column per row.
					command.CommandText = @"SELECT Id FROM th_identity_event";

					// Paging is computed exactly as in GetEnumeratorPage, so page n of ids matches
					// page n of full rows for the same filter.
					var paramSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint) {TypedValue = ((pageIndex - 1L) * pageSize)};
					command.Parameters.Add(paramSkipCount);
					var paramPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer) {TypedValue = pageSize};
					command.Parameters.Add(paramPageSize);

					base.ExpandCommand(command, null, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter) selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionNew = m_exceptionPolicy.Apply(exception);
					if (exceptionNew == exception)
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}

					throw exceptionNew;
				}

				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

						// The single ordinal is resolved right after execution and reused for
						// every row.
						indexId = reader.GetOrdinal("Id");
					}
					catch (Exception exception)
					{
						var exceptionNew = m_exceptionPolicy.Apply(exception);
						if (exceptionNew == exception)
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}

						throw exceptionNew;
					}
					while (true)
					{
						long item;
						try
						{
							if (!(reader.Read()))
							{
								break;
							}

							// GetInt64 reads the id directly; a NULL Id would throw, and that
							// exception goes through the exception policy.
							item = reader.GetInt64(indexId);
						}
						catch (Exception exception)
						{
							var exceptionNew = m_exceptionPolicy.Apply(exception);
							if (exceptionNew == exception)
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}

							throw exceptionNew;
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
		/// Получить кол-во записей.
		/// </summary>
		public virtual long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				using (var command = ((global::SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession) session).CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// COUNT(*) returns bigint, which is unboxed to long below; an empty table or a
					// filter matching nothing gives 0, not null.
					command.CommandText = @"SELECT COUNT(*) FROM th_identity_event";

					// The as operator turns a filter that is not a PostgreSQL select filter into
					// null instead of throwing, unlike the enumerators' direct cast, so such a
					// filter reaches ExpandCommand as null, the same as passing no filter.
					base.ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);
					command.Prepare();

					return (long) command.ExecuteScalar();
				}
			}
			catch (Exception exception)
			{
				var exceptionNew = m_exceptionPolicy.Apply(exception);
				if (exceptionNew == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw exceptionNew;
			}
		}
	}
}

#pragma warning restore SA1309
#pragma warning restore SA1001
#pragma warning restore CS1591
