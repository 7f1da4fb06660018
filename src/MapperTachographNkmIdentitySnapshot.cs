/*
 * Maps snapshot DTOs to and from the PostgreSQL table th_nkmidentity_snapshot using explicit
 * Npgsql commands, mostly in synchronous and asynchronous pairs. Reads resolve column ordinals
 * with GetColumnIndexes or GetColumnIndexesRaw, then build a DTO per row with Read or ReadRaw.
 * Writes fill named parameters. Every method that touches the database wraps its work in the same
 * catch block, which hands exceptions to m_exceptionPolicy. Besides the table, the methods keep
 * the base mapper's cache and the session's actual state in line: the Exists and GetRaw families
 * evict entries for missing or out-of-date rows, and loads, inserts and updates register results
 * with AddActualState. Update uses the Revision column as an optimistic lock. The enumerators
 * stream rows lazily and keep their command and reader open until enumeration ends.
 */
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	#region Usings

	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Data;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;
	using System.Runtime.ExceptionServices;
	using System.Text;
	using System.Threading;
	using System.Threading.Tasks;
	using Npgsql;
	using NpgsqlTypes;
	using SydeVia.Wattle3.DomainObjects.Interfaces;
	using SydeVia.Wattle3.Mappers;
	using SydeVia.Wattle3.Mappers.Interfaces;
	using SydeVia.Wattle3.Mappers.Interfaces.NotExtract;
	using SydeVia.Wattle3.Mappers.PostgreSql;
	using SydeVia.Wattle3.Utils;
	using SydeVia.Tachograph.Processing.Generated.Interface;

	#endregion Usings


	/// <summary>
	/// Маппер данных состояния доменного объекта 'Снимок - идентификационные данные НКМ' в БД.
	/// </summary>
	[MapperImplementation("a7fcf85f-f14e-46d1-a203-c021db0d7021")]
	public class MapperTachographNkmIdentitySnapshot : BasePostgreSqlMapper<TachographNkmIdentitySnapshotDtoActual>, IMapperTachographNkmIdentitySnapshot
	{
		#region Constructor and destructor

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="exceptionPolicy">Политика обработки исключительных ситуаций.</param>
		/// <param name="selectFilterFactory">Фабрика фильтров запросов выборки данных.</param>
		public MapperTachographNkmIdentitySnapshot(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
			: base(description: "Маппер данных состояния доменного объекта 'Снимок - идентификационные данные НКМ' в БД", mapperId: WellknownMappers.TachographNkmIdentitySnapshot, selectFilterFactory: selectFilterFactory, exceptionPolicy: exceptionPolicy)
		{
		}

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="exceptionPolicy">Политика обработки исключительных ситуаций.</param>
		/// <param name="selectFilterFactory">Фабрика фильтров запросов выборки данных.</param>
		/// <param name="infrastructureMonitor">Монитор инфраструктурных событий маппера.</param>
		/// <param name="actualDtoMemoryCache">Кэш актуальных DTO в памяти.</param>
		public MapperTachographNkmIdentitySnapshot(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory, SydeVia.Wattle3.Infrastructures.Interfaces.Monitors.IInfrastructureMonitorMapper? infrastructureMonitor = null, SydeVia.Wattle3.Caching.Interfaces.IMemoryCache<TachographNkmIdentitySnapshotDtoActual, long>? actualDtoMemoryCache = null)
			: base(description: "Маппер данных состояния доменного объекта 'Снимок - идентификационные данные НКМ' в БД", mapperId: WellknownMappers.TachographNkmIdentitySnapshot, selectFilterFactory: selectFilterFactory, exceptionPolicy: exceptionPolicy, infrastructureMonitor:infrastructureMonitor, actualDtoMemoryCache:actualDtoMemoryCache)
		{
		}

		#endregion Constructor and destructor


		#region Public properties

		/// <summary>
		/// Наименование таблицы БД.
		/// </summary>
		public string TableName { get; } = @"th_nkmidentity_snapshot";

		#endregion Public properties


		#region Public methods

		/// <summary>
		/// Инициализировать маппер.
		/// </summary>
		/// <param name="mappers">Все мапперы.</param>
		public virtual void Initialize(IMappers mappers)
		{
			// The check sits outside the try block, so a null argument surfaces as a plain
			// ArgumentNullException and never reaches the exception policy; the other public
			// methods place their argument checks the same way.
			if (mappers is null)
			{
				throw new ArgumentNullException(nameof(mappers));
			}

			try
			{
			}
			catch (Exception exception)
			{
				// Every catch block in this class follows this pattern. The policy receives the
				// caught exception and returns either that same instance or a replacement; which
				// one it chooses decides how the error leaves the method.
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				// Reference equality, not type equality, selects the branch: only the very same
				// object counts as "unchanged", so a policy that returns a new exception of the
				// same type still goes down the replacement path.
				if (ReferenceEquals(transformedException, exception))
				{
					// ExceptionDispatchInfo rethrows the original exception with its original
					// stack trace preserved; a plain "throw exception;" would restart the trace
					// here. Because Throw never returns, the statement after the if is only
					// reached on the replacement path.
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				// A replacement exception from the policy is thrown in place of the original; any
				// link back to the original exists only if the policy put it there, for example as
				// an inner exception.
				throw transformedException;
			}
		}

		#pragma warning disable 1998

		/// <summary>
		/// Получить наибольший идентификатор объектов.
		/// </summary>
		/// <remarks>Необходимо для периодического сброса кэша.</remarks>
		/// <param name="session">Сессия работы с БД.</param>
		/// <returns>Наибольший идентификатор объектов или null, если записи отутствуют.</returns>
		public virtual long? GetMaxId(IMappersSession session)
		{
			// Validated before the try block, so a null session is reported directly as
			// ArgumentNullException instead of being routed through the exception policy.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// The cast assumes a PostgreSQL-backed session. Any other IMappersSession
				// implementation raises InvalidCastException here, and that exception then passes
				// through the policy like any database error.
				var typedSession = (IPostgreSqlMappersSession)session;

				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// The table name is written into the SQL literally, not taken from the
					// TableName property, so renaming the table means editing each query string in
					// this class.
					command.CommandText =
@"SELECT MAX(Id) AS Id FROM th_nkmidentity_snapshot";

					// Prepare asks Npgsql to prepare the statement on the server before execution;
					// the same pattern is used before every command in this class.
					command.Prepare();
					// SingleResult states that only one result set is expected. SequentialAccess
					// makes columns readable only in increasing ordinal order; here there is a
					// single column, so the order rule cannot be violated.
					using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult))
					{
						// The ordinal is looked up by the alias given in the SELECT; renaming the
						// alias in the query without changing this string makes GetOrdinal throw.
						int indexId = reader.GetOrdinal(@"Id");
						while (reader.Read())
						{
							// MAX without GROUP BY yields exactly one row, and the method returns
							// on it. Example: ids 3, 8 and 15 give 15; an empty table gives a
							// single row holding NULL, so the result is null rather than 0.
							return !reader.IsDBNull(indexId) ? reader.GetInt64(indexId) : null;
						}
					}
				}

				// Reached only when the reader produced no row at all, which the aggregate query
				// is not expected to do; the result is null, the same as for an empty table.
				return null;
			}
			catch (Exception exception)
			{
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Вернуть признак, что объект с заданным идентификатором есть в БД.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <returns>Признак, что объект с заданным идентификатором есть в БД.</returns>
		public virtual bool Exists(IMappersSession session, long id)
		{
			// The null check runs before any database access or cache change, so a null session
			// leaves the cache untouched.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// The session must be a PostgreSQL session; otherwise the cast fails inside the
				// try block and the policy handles the InvalidCastException.
				var typedSession = (IPostgreSqlMappersSession)session;

				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// The query only tests for presence: it returns the constant 1, reads no
					// columns, and stops after the first match because of LIMIT 1.
					command.CommandText =
@"SELECT 1 FROM th_nkmidentity_snapshot WHERE (Id = @Id) LIMIT 1";

					// The generic NpgsqlParameter<long> carries the value as a typed field instead
					// of a boxed object, and the explicit Bigint type matches a 64-bit id column.
					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);

					// Preparing a statement with a single parameter lets repeated calls reuse the
					// same server-side plan when Npgsql reuses the connection.
					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult))
					{
						// Read returns true exactly when at least one row matched; no column is
						// read afterwards, so the access mode does not matter here.
						bool exists = reader.Read();
						// A missing row makes any cached copy of this id stale. Remove drops the
						// mapper's own entry and RemoveActualState drops the session's entry. When
						// the row is present, both stay untouched, even if they hold an older
						// revision.
						if(!exists)
						{
							this.Remove(id);
							RemoveActualState(typedSession, id);
						}

						// The database answer is returned regardless of what the cache held. The
						// cache is never consulted beforehand, so every call costs one round trip.
						return exists;
					}
				}
			}
			catch (Exception exception)
			{
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Вернуть признак, что объект с заданным идентификатором есть в БД.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <param name="cancellationToken">Токен для отмены операции.</param>
		/// <returns>Признак, что объект с заданным идентификатором есть в БД.</returns>
		public virtual async ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			// As in the synchronous version, argument validation comes before any await, so the
			// ValueTask completes with ArgumentNullException without touching the database.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// await using disposes the command asynchronously even if preparation or execution
				// throws or the token is cancelled.
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					command.CommandText =
@"SELECT 1 FROM th_nkmidentity_snapshot WHERE (Id = @Id) LIMIT 1";

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);

					// The same cancellation token flows into command creation, preparation,
					// execution, reading and the policy call, so cancellation can interrupt any of
					// these steps.
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult, cancellationToken).ConfigureAwait(false))
					{
						// ReadAsync reports whether a row matched; the cache handling after it is
						// identical to Exists.
						bool exists = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
						if(!exists)
						{
							// Cache eviction stays synchronous even in the async path; only the
							// database work awaits.
							this.Remove(id);
							RemoveActualState(typedSession, id);
						}

						return exists;
					}
				}
			}
			catch (Exception exception)
			{
				// The asynchronous path consults the policy through ApplyAsync with the caller's
				// token; the rethrow-or-replace decision afterwards works as in the synchronous
				// methods.
				Exception transformedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Вернуть признак, что объект с заданным идентификатором есть в БД.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <returns>Признак, что объект с заданным идентификатором есть в БД.</returns>
		public virtual bool ExistsRaw(IMappersSession session, long id)
		{
			// Same contract as Exists: the session is required and is checked first.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// The body matches Exists exactly: the same query, the same eviction of both cache
				// levels when the row is missing, and the same result.
				var typedSession = (IPostgreSqlMappersSession)session;

				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// Identical presence query; any change to the existence test has to be made in
					// all four Exists variants to keep them consistent.
					command.CommandText =
@"SELECT 1 FROM th_nkmidentity_snapshot WHERE (Id = @Id) LIMIT 1";

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);

					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult))
					{
						// Row present means the id exists; cached state is left as it is in that
						// case.
						bool exists = reader.Read();
						if(!exists)
						{
							// A missing row evicts the id from both the mapper cache and the
							// session state, the same as in Exists.
							this.Remove(id);
							RemoveActualState(typedSession, id);
						}

						// Returns the database answer; the cache is neither read nor consulted
						// beforehand.
						return exists;
					}
				}
			}
			catch (Exception exception)
			{
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Вернуть признак, что объект с заданным идентификатором есть в БД.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <param name="cancellationToken">Токен для отмены операции.</param>
		/// <returns>Признак, что объект с заданным идентификатором есть в БД.</returns>
		public virtual async ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			// Validation precedes the first await, so a null session fails fast.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// The command is created and later disposed asynchronously with the caller's
				// token.
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					command.CommandText =
@"SELECT 1 FROM th_nkmidentity_snapshot WHERE (Id = @Id) LIMIT 1";

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);

					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult, cancellationToken).ConfigureAwait(false))
					{
						// Reading with the caller's token lets cancellation stop the wait for the
						// first row.
						bool exists = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
						if(!exists)
						{
							// On a missing row both cache levels are cleared, matching the
							// synchronous ExistsRaw.
							this.Remove(id);
							RemoveActualState(typedSession, id);
						}

						return exists;
					}
				}
			}
			catch (Exception exception)
			{
				// Policy handling goes through ApplyAsync, as in every async method of this class.
				Exception transformedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Вернуть признак, что объект с заданным идентификатором есть в БД.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <param name="revision">Ревизия.</param>
		/// <returns>Признак, что объект с заданным идентификатором есть в БД.</returns>
		public virtual bool ExistsRevision(IMappersSession session, long id, long revision)
		{
			// Session validation is the only argument check; negative ids or revisions are passed
			// on to the query unchanged.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText =
@"SELECT 1 FROM th_nkmidentity_snapshot WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);
					// Despite its name, this parameter binds the revision the caller asked about,
					// not the revision held by any cached copy.
					var actualRevisionParameter = new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
					command.Parameters.Add(actualRevisionParameter);

					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult))
					{
						// The outcome is combined with the cached revision below to decide whether
						// the cached copy is still the current one.
						bool exists = reader.Read();
						if(exists)
						{
							// Row found at the requested revision: a cached copy with another
							// revision is stale. Example: the table and the caller both say 6 but
							// the cache holds 4, so the entry is evicted.
							if(TryGetFromCache(id, out var existing))
							{
								// Equal revisions mean the cache already matches the table and is
								// kept.
								if(existing.Revision != revision)
								{
									this.Remove(id);
									RemoveActualState(typedSession, id);
								}
							}
						}
						else
						{
							// No row at the requested revision: if the cache holds exactly that
							// revision, the table has moved on or the row is gone. Example: the
							// cache holds 4, the caller asks about 4, the table holds 6; nothing
							// matches, so the entry is evicted.
							if(TryGetFromCache(id, out var existing))
							{
								// A cached copy at some other revision is left alone here, because
								// the query said nothing about that revision.
								if(existing.Revision == revision)
								{
									this.Remove(id);
									RemoveActualState(typedSession, id);
								}
							}
						}

						// The boolean reflects the table only; cache eviction is a side effect and
						// does not change the result.
						return exists;
					}
				}
			}
			catch (Exception exception)
			{
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Вернуть признак, что объект с заданным идентификатором есть в БД.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <param name="revision">Ревизия.</param>
		/// <param name="cancellationToken">Токен для отмены операции.</param>
		/// <returns>Признак, что объект с заданным идентификатором есть в БД.</returns>
		public virtual async ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default)
		{
			// As in the synchronous overload, the null check happens before any await.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// The command is disposed asynchronously at the end of the block, including on
				// error or cancellation.
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					command.CommandText =
@"SELECT 1 FROM th_nkmidentity_snapshot WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);
					var actualRevisionParameter = new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
					command.Parameters.Add(actualRevisionParameter);

					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult, cancellationToken).ConfigureAwait(false))
					{
						// The cache rules below mirror the synchronous method case by case.
						bool exists = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
						if(exists)
						{
							// Row present, cached revision different: the cached copy is stale and
							// both cache levels drop it.
							if(TryGetFromCache(id, out var existing))
							{
								if(existing.Revision != revision)
								{
									this.Remove(id);
									RemoveActualState(typedSession, id);
								}
							}
						}
						else
						{
							// Row absent, cached revision equal to the one asked about: that
							// cached copy no longer matches the table and is evicted.
							if(TryGetFromCache(id, out var existing))
							{
								if(existing.Revision == revision)
								{
									this.Remove(id);
									RemoveActualState(typedSession, id);
								}
							}
						}

						return exists;
					}
				}
			}
			catch (Exception exception)
			{
				// The async variant asks the policy through ApplyAsync, passing the same token.
				Exception transformedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Получить индексы колонок данных.
		/// </summary>
		/// <param name="reader">Читатель данных из БД.</param>
		/// <param name="indexId">Индекс колонки 'Идентификатор'.</param>
		/// <param name="indexRevision">Индекс колонки 'Ревизия'.</param>
		/// <param name="indexCreateDate">Индекс колонки 'Дата создания'.</param>
		/// <param name="indexModificationDate">Индекс колонки 'Дата модификации'.</param>
		/// <param name="indexEventId">Индекс колонки 'Идентификатор связанного события'.</param>
		/// <param name="indexData">Индекс колонки 'Данные'.</param>
		/// <param name="indexTachographId">Индекс колонки 'Цифровой тахограф'.</param>
		/// <param name="indexCustomerId">Индекс колонки 'Компания-заказчик НКМИ'.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexesRaw(NpgsqlDataReader reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexModificationDate, out int indexEventId, out int indexData, out int indexTachographId, out int indexCustomerId)
		{
			// PostgreSQL reports unquoted column names in lower case, so these mixed-case lookups
			// rely on Npgsql's GetOrdinal also matching names regardless of case. A name absent
			// from the SELECT makes GetOrdinal throw.
			indexId = reader.GetOrdinal(@"Id");
			indexRevision = reader.GetOrdinal(@"Revision");
			indexCreateDate = reader.GetOrdinal(@"CreateDate");
			indexModificationDate = reader.GetOrdinal(@"ModificationDate");
			indexEventId = reader.GetOrdinal(@"EventId");
			indexData = reader.GetOrdinal(@"Data");
			indexTachographId = reader.GetOrdinal(@"TachographId");
			// Ordinals depend only on the query text, so callers resolve them once per reader and
			// reuse them for every row.
			indexCustomerId = reader.GetOrdinal(@"CustomerId");
		}

		/// <summary>
		/// Получить индексы колонок данных.
		/// </summary>
		/// <param name="reader">Читатель данных из БД.</param>
		/// <param name="indexId">Индекс колонки 'Идентификатор'.</param>
		/// <param name="indexRevision">Индекс колонки 'Ревизия'.</param>
		/// <param name="indexCreateDate">Индекс колонки 'Дата создания'.</param>
		/// <param name="indexModificationDate">Индекс колонки 'Дата модификации'.</param>
		/// <param name="indexEventId">Индекс колонки 'Идентификатор связанного события'.</param>
		/// <param name="indexData">Индекс колонки 'Данные'.</param>
		/// <param name="indexTachographId">Индекс колонки 'Цифровой тахограф'.</param>
		/// <param name="indexCustomerId">Индекс колонки 'Компания-заказчик НКМИ'.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexes(NpgsqlDataReader reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexModificationDate, out int indexEventId, out int indexData, out int indexTachographId, out int indexCustomerId)
		{
			// These lookups are identical to GetColumnIndexesRaw; Get, GetAsync, GetEnumerator and
			// GetEnumeratorPage use this method, and the Raw methods use the other one.
			indexId = reader.GetOrdinal(@"Id");
			indexRevision = reader.GetOrdinal(@"Revision");
			indexCreateDate = reader.GetOrdinal(@"CreateDate");
			indexModificationDate = reader.GetOrdinal(@"ModificationDate");
			indexEventId = reader.GetOrdinal(@"EventId");
			indexData = reader.GetOrdinal(@"Data");
			indexTachographId = reader.GetOrdinal(@"TachographId");
			// The out parameters are always all assigned when no exception occurs, which lets
			// callers declare them without initial values.
			indexCustomerId = reader.GetOrdinal(@"CustomerId");
		}

		/// <summary>
		/// Прочитать значения колонок в текущей позиции читателя данных.
		/// </summary>
		/// <remarks>Метод работает быстее, чем чтение по именам колонок (на ~20% в рамках бенчмарка).</remarks>
		/// <param name="reader">Читатель данных из БД.</param>
		/// <param name="indexId">Индекс колонки 'Идентификатор'.</param>
		/// <param name="indexRevision">Индекс колонки 'Ревизия'.</param>
		/// <param name="indexCreateDate">Индекс колонки 'Дата создания'.</param>
		/// <param name="indexModificationDate">Индекс колонки 'Дата модификации'.</param>
		/// <param name="indexEventId">Индекс колонки 'Идентификатор связанного события'.</param>
		/// <param name="indexData">Индекс колонки 'Данные'.</param>
		/// <param name="indexTachographId">Индекс колонки 'Цифровой тахограф'.</param>
		/// <param name="indexCustomerId">Индекс колонки 'Компания-заказчик НКМИ'.</param>
		[SuppressMessage("Minor Code Smell", "S1121:Выполните присваивания отдельно от выражений", Justification = "<Ожидание>")]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNkmIdentitySnapshotDtoActual ReadRaw(NpgsqlDataReader reader, int indexId, int indexRevision, int indexCreateDate, int indexModificationDate, int indexEventId, int indexData, int indexTachographId, int indexCustomerId)
		{
			// Fields are read strictly in SELECT order (Id through CustomerId) because the readers
			// are opened with SequentialAccess, where going back to an earlier column throws.
			// Reordering these reads or the SELECT lists means changing both together.
			var dtoResult = new TachographNkmIdentitySnapshotDtoActual();
			// GetInt64 and GetDateTime throw on SQL NULL, so Id, Revision, CreateDate,
			// ModificationDate, TachographId and CustomerId are treated as never null in the
			// table.
			dtoResult.Id = reader.GetInt64(indexId);
			dtoResult.Revision = reader.GetInt64(indexRevision);
			dtoResult.CreateDate = reader.GetDateTime(indexCreateDate);
			dtoResult.ModificationDate = reader.GetDateTime(indexModificationDate);
			// IsDBNull followed by a read of the same column is allowed under sequential access,
			// since it does not move back to an earlier column.
			if(reader.IsDBNull(indexEventId))
			{
				dtoResult.EventId = null;
			}
			else
			{
				dtoResult.EventId = reader.GetInt64(indexEventId);
			}

			if(reader.IsDBNull(indexData))
			{
				dtoResult.Data = null;
			}
			else
			{
				// Npgsql returns bytea as byte[], which GetValue hands back boxed. An empty bytea
				// yields an empty array, not null; only SQL NULL leads to a null Data.
				dtoResult.Data = (byte[])reader.GetValue(indexData);
			}

			// TachographId and CustomerId come after Data in the column order, so they must be
			// read only after the Data column is finished.
			dtoResult.TachographId = reader.GetInt64(indexTachographId);
			dtoResult.CustomerId = reader.GetInt64(indexCustomerId);
			return dtoResult;
		}

		/// <summary>
		/// Прочитать значения колонок в текущей позиции читателя данных.
		/// </summary>
		/// <remarks>Метод работает быстее, чем чтение по именам колонок (на ~20% в рамках бенчмарка).</remarks>
		/// <param name="reader">Читатель данных из БД.</param>
		/// <param name="indexId">Индекс колонки 'Идентификатор'.</param>
		/// <param name="indexRevision">Индекс колонки 'Ревизия'.</param>
		/// <param name="indexCreateDate">Индекс колонки 'Дата создания'.</param>
		/// <param name="indexModificationDate">Индекс колонки 'Дата модификации'.</param>
		/// <param name="indexEventId">Индекс колонки 'Идентификатор связанного события'.</param>
		/// <param name="indexData">Индекс колонки 'Данные'.</param>
		/// <param name="indexTachographId">Индекс колонки 'Цифровой тахограф'.</param>
		/// <param name="indexCustomerId">Индекс колонки 'Компания-заказчик НКМИ'.</param>
		[SuppressMessage("Minor Code Smell", "S1121:Выполните присваивания отдельно от выражений", Justification = "<Ожидание>")]
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNkmIdentitySnapshotDtoActual Read(NpgsqlDataReader reader, int indexId, int indexRevision, int indexCreateDate, int indexModificationDate, int indexEventId, int indexData, int indexTachographId, int indexCustomerId)
		{
			// The body matches ReadRaw field for field; the same column order and null rules
			// apply.
			var dtoResult = new TachographNkmIdentitySnapshotDtoActual();
			dtoResult.Id = reader.GetInt64(indexId);
			dtoResult.Revision = reader.GetInt64(indexRevision);
			dtoResult.CreateDate = reader.GetDateTime(indexCreateDate);
			dtoResult.ModificationDate = reader.GetDateTime(indexModificationDate);
			// A NULL EventId becomes a null nullable long; any stored value, including 0, is kept
			// as is.
			if(reader.IsDBNull(indexEventId))
			{
				dtoResult.EventId = null;
			}
			else
			{
				dtoResult.EventId = reader.GetInt64(indexEventId);
			}

			if(reader.IsDBNull(indexData))
			{
				dtoResult.Data = null;
			}
			else
			{
				// The cast to byte[] assumes the column is bytea; any other type stored in Data
				// would throw InvalidCastException here.
				dtoResult.Data = (byte[])reader.GetValue(indexData);
			}

			dtoResult.TachographId = reader.GetInt64(indexTachographId);
			// The DTO is newly allocated per row, so every row yielded by an enumerator is a
			// separate object.
			dtoResult.CustomerId = reader.GetInt64(indexCustomerId);
			return dtoResult;
		}

		/// <summary>
		/// Загрузить данные.
		/// </summary>
		/// <param name="hostMappersSession">Хост сессии работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <returns>Данные снимка или null, если объект не был найден.</returns>
		public virtual TachographNkmIdentitySnapshotDtoActual? Get(IHostMappersSession hostMappersSession, long id)
		{
			// The host is checked first; its session is obtained only when the cache cannot
			// answer.
			if (hostMappersSession is null)
			{
				throw new ArgumentNullException(nameof(hostMappersSession));
			}

			try
			{
				// A cache hit returns immediately: no session is obtained and no query runs, so
				// the result reflects whatever the cache holds, even if the table has changed
				// since.
				if(TryGetFromCache(id, out var fromCache))
				{
					return fromCache;
				}

				// The host provides the session only on a cache miss, and the session must be a
				// PostgreSQL session for the cast to succeed.
				var typedSession = (IPostgreSqlMappersSession)hostMappersSession.GetMappersSession();

				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// The column list must stay in the order Read expects, because the reader uses
					// sequential access.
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
FROM th_nkmidentity_snapshot WHERE
(Id = @Id)";

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);

					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult))
					{
						// At most one row is read; if several rows shared the id, only the first
						// returned would be used.
						if (reader.Read())
						{
							// Ordinals are resolved only after Read confirms a row exists, so an
							// empty result costs no lookups.
							GetColumnIndexes(reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexModificationDate, out int indexEventId, out int indexData, out int indexTachographId, out int indexCustomerId);

							var dtoResult = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							// Every revision loaded from the table is passed to SeedRevision
							// before the DTO is registered or returned.
							SeedRevision(dtoResult.Revision);
							// The loaded DTO is registered in the session's actual state before it
							// reaches the caller.
							AddActualState(typedSession, dtoResult);
							return dtoResult;
						}
					}

					// A miss only returns null; unlike GetRaw, it does not evict the id from
					// either cache level.
					return null;
				}
			}
			catch (Exception exception)
			{
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Загрузить данные.
		/// </summary>
		/// <param name="hostMappersSession">Хост сессии работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <param name="cancellationToken">Токен для отмены операции.</param>
		/// <returns>Данные снимка или null, если объект не был найден.</returns>
		public virtual async ValueTask<TachographNkmIdentitySnapshotDtoActual?> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default)
		{
			// The null check precedes the cache lookup, so a null host fails even for a cached id.
			if (hostMappersSession is null)
			{
				throw new ArgumentNullException(nameof(hostMappersSession));
			}

			try
			{
				// The cache lookup is synchronous; only a miss leads to awaited database work.
				if(TryGetFromCache(id, out var fromCache))
				{
					return fromCache;
				}

				// The session is obtained asynchronously, and only after the cache misses.
				var typedSession = (IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false);

				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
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
FROM th_nkmidentity_snapshot WHERE
(Id = @Id)";

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);

					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult, cancellationToken).ConfigureAwait(false))
					{
						// The single-row read and the following steps match Get: ordinals, Read,
						// SeedRevision, AddActualState.
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
						{
							GetColumnIndexes(reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexModificationDate, out int indexEventId, out int indexData, out int indexTachographId, out int indexCustomerId);

							// The row is mapped with the same Read used by the synchronous Get,
							// under the same column-order rule.
							var dtoResult = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							SeedRevision(dtoResult.Revision);
							AddActualState(typedSession, dtoResult);
							return dtoResult;
						}
					}

					// As in Get, no eviction takes place on a miss.
					return null;
				}
			}
			catch (Exception exception)
			{
				Exception transformedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Получить необработанные данные.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <returns>Данные снимка или null, если объект не был найден.</returns>
		public virtual TachographNkmIdentitySnapshotDtoActual? GetRaw(IMappersSession session, long id)
		{
			// Takes a session directly rather than a host, because it always goes to the database.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// The cache is never consulted: every call queries the table, even when a cached
				// copy exists.
				var typedSession = (IPostgreSqlMappersSession)session;

				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// Same columns and order as Get; ReadRaw depends on this order because the
					// reader uses sequential access.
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
FROM th_nkmidentity_snapshot WHERE (Id = @Id)";

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);

					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult))
					{
						// Found rows are mapped with the Raw helpers and then registered exactly
						// like Get: SeedRevision, then AddActualState.
						if (reader.Read())
						{
							GetColumnIndexesRaw(reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexModificationDate, out int indexEventId, out int indexData, out int indexTachographId, out int indexCustomerId);

							var dtoResult = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							SeedRevision(dtoResult.Revision);
							// Even though the cache is bypassed on lookup, the loaded state is
							// still recorded in the session.
							AddActualState(typedSession, dtoResult);
							return dtoResult;
						}

						// A missing row evicts the id from the mapper cache and from the session
						// state, so later calls to Get cannot be answered from a stale entry.
						Remove(id);
						RemoveActualState(typedSession, id);
					}

					// Null is returned only after the eviction above has run.
					return null;
				}
			}
			catch (Exception exception)
			{
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Получить необработанные данные.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="id">Идентификатор загружаемых объектов.</param>
		/// <param name="cancellationToken">Токен для отмены операции.</param>
		/// <returns>Данные снимка или null, если объект не был найден.</returns>
		public virtual async ValueTask<TachographNkmIdentitySnapshotDtoActual?> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// The session is cast directly; the cache is not consulted at any point on the way
				// to the query.
				var typedSession = (IPostgreSqlMappersSession)session;

				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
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
FROM th_nkmidentity_snapshot WHERE (Id = @Id)";

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(idParameter);

					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult, cancellationToken).ConfigureAwait(false))
					{
						// The found-row path mirrors GetRaw: ReadRaw, SeedRevision,
						// AddActualState.
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
						{
							GetColumnIndexesRaw(reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexModificationDate, out int indexEventId, out int indexData, out int indexTachographId, out int indexCustomerId);

							var dtoResult = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							SeedRevision(dtoResult.Revision);
							AddActualState(typedSession, dtoResult);
							return dtoResult;
						}

						// As in GetRaw, a miss clears both cache levels before null is returned.
						Remove(id);
						RemoveActualState(typedSession, id);
					}

					return null;
				}
			}
			catch (Exception exception)
			{
				Exception transformedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Обновить данные.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="data">Данные обновляемого объекта.</param>
		/// <returns>Обновлённое состояние.</returns>
		public virtual TachographNkmIdentitySnapshotDtoActual Update(IMappersSession session, TachographNkmIdentitySnapshotDtoChanged data)
		{
			// Both arguments are required; a null data object is rejected before any revision is
			// drawn.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (data is null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// The new state is built before touching the table: the revision comes from
				// NewRevision and all other fields are copied from data. The object is returned
				// only if the update hits exactly one row.
				var result = new TachographNkmIdentitySnapshotDtoActual
				{
					Id = data.Id,
					Revision = NewRevision(),
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					EventId = data.EventId,
					Data = data.Data,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId
				};

				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;

					// The SET list is assembled piece by piece; AppendLine puts line breaks
					// between the assignments, which PostgreSQL treats as whitespace.
					var commandText = new StringBuilder();
					commandText.Append(@"UPDATE th_nkmidentity_snapshot SET ");
					// Only Revision, ModificationDate, EventId and Data are written. CreateDate,
					// TachographId and CustomerId are copied into the returned DTO but never sent
					// to the table.
					commandText.AppendLine(@"Revision = @New_Revision");
					commandText.AppendLine(@", ModificationDate = @ModificationDate");
					// NpgsqlDbType.Timestamp maps to PostgreSQL's timestamp without time zone; the
					// DateTime is sent as it is, without conversion.
					var modificationDateParameter = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(modificationDateParameter);

					commandText.AppendLine(@", EventId = @EventId");
					// A missing EventId is sent as DBNull.Value, which Npgsql writes as SQL NULL;
					// the parameter is added in both branches, so @EventId is always bound.
					if (!result.EventId.HasValue)
					{
						command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
					}

					commandText.AppendLine(@", Data = @Data");
					// A null Data array becomes SQL NULL; an empty array is written as an empty
					// bytea, which later reads back as an empty array, not null.
					if (result.Data is null)
					{
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
					}

					// The WHERE clause is the optimistic lock: the row is changed only if it still
					// holds the revision the caller started from.
					commandText.Append(@" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
					command.CommandText = commandText.ToString();

					// data.Revision is the revision the caller last saw; it is bound as
					// @Old_Revision and compared in the WHERE clause.
					var actualRevisionParameter = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
					command.Parameters.Add(actualRevisionParameter);

					// The revision drawn for result is written as the row's new Revision, so the
					// row and the returned DTO carry the same value.
					var newRevisionParameter = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
					command.Parameters.Add(newRevisionParameter);

					// The id comes from data, the same value copied into result.Id.
					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(idParameter);

					command.Prepare();
					// ExecuteNonQuery returns the number of rows changed. Example: data.Revision
					// is 5 but another writer already moved the row to 7, so zero rows match and
					// the InvalidOperationException below is thrown; a deleted row also gives
					// zero.
					int updateCount = command.ExecuteNonQuery();
					if(updateCount != 1)
					{
						// The message carries the id and MapperId; this exception then passes
						// through the exception policy in the catch block below.
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{this.MapperId}'.");
					}
				}

				// The new state is registered only after exactly one row was updated; a failed
				// update leaves the session state as it was.
				AddActualState(typedSession, result);
				return result;
			}
			catch (Exception exception)
			{
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Обновить данные.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="data">Данные обновляемого объекта.</param>
		/// <param name="cancellationToken">Токен для отмены операции.</param>
		/// <returns>Обновлённое состояние.</returns>
		public virtual async ValueTask<TachographNkmIdentitySnapshotDtoActual> UpdateAsync(IMappersSession session, TachographNkmIdentitySnapshotDtoChanged data, CancellationToken cancellationToken = default)
		{
			// The same two argument checks as Update, performed before any await.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (data is null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// As in Update, the returned state takes its revision from NewRevision and all
				// other fields from data, whether or not they are written.
				var result = new TachographNkmIdentitySnapshotDtoActual
				{
					Id = data.Id,
					Revision = NewRevision(),
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					EventId = data.EventId,
					Data = data.Data,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId
				};

				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;

					var commandText = new StringBuilder();
					// The SET list is the same as in Update: Revision, ModificationDate, EventId
					// and Data only.
					commandText.Append(@"UPDATE th_nkmidentity_snapshot SET ");
					commandText.AppendLine(@"Revision = @New_Revision");
					commandText.AppendLine(@", ModificationDate = @ModificationDate");
					var modificationDateParameter = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(modificationDateParameter);

					commandText.AppendLine(@", EventId = @EventId");
					if (!result.EventId.HasValue)
					{
						command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
					}

					commandText.AppendLine(@", Data = @Data");
					if (result.Data is null)
					{
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
					}

					// The same optimistic-lock predicate on Id and the old revision as the
					// synchronous Update.
					commandText.Append(@" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
					command.CommandText = commandText.ToString();

					var actualRevisionParameter = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
					command.Parameters.Add(actualRevisionParameter);

					var newRevisionParameter = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
					command.Parameters.Add(newRevisionParameter);

					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(idParameter);

					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					// A count other than one, for example zero after a concurrent change, throws
					// the same contention exception as Update.
					int updateCount = await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
					if(updateCount != 1)
					{
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{this.MapperId}'.");
					}
				}

				// Registered only after the update succeeded, as in Update.
				AddActualState(typedSession, result);
				return result;
			}
			catch (Exception exception)
			{
				Exception transformedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}
		/// <summary>
		/// Вставить коллекцию объектов в БД.
		/// </summary>
		/// <remarks>Используется механизм bulk копирования от 0 до ~4% быстрее (в зависимости от длины записи, длины записи чем короче тем медленнее) чем множественосная вставка объектов маппером. Для одной записи bulk копирование в 2 раза медленнее.</remarks>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="data">Данные загружаемых объектов.</param>
		public virtual void BulkInsert(IMappersSession session, IEnumerable<TachographNkmIdentitySnapshotDtoNew> data)
		{
			// data must be non-null; an empty sequence is passed on to the bulk helper as it is.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (data is null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			try
			{
				// The session cast happens inside the try block, so a wrong session type goes
				// through the exception policy.
				var typedSession = (IPostgreSqlMappersSession)session;

				 // A new helper instance is created for every call and does all of the copying.
				 // This method assigns no revision and makes no AddActualState call, so inserted
				 // rows are not registered in the session state here, unlike New.
				 var insert = new BulkInsertDataReaderTachographNkmIdentitySnapshot();
				 // Insert receives the enumerable unchanged; the helper decides how it is
				 // enumerated.
				 insert.Insert(typedSession, data);
			}
			catch (Exception exception)
			{
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Вставить коллекцию объектов в БД.
		/// </summary>
		/// <remarks>Используется механизм bulk копирования от 0 до ~4% быстрее (в зависимости от длины записи, длины записи чем короче тем медленнее) чем множественосная вставка объектов маппером. Для одной записи bulk копирование в 2 раза медленнее.</remarks>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="data">Данные загружаемых объектов.</param>
		/// <param name="cancellationToken">Токен для отмены операции.</param>
		public virtual async ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNkmIdentitySnapshotDtoNew> data, CancellationToken cancellationToken = default)
		{
			// The same argument checks as BulkInsert, done before any await.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (data is null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				 var insert = new BulkInsertDataReaderTachographNkmIdentitySnapshot();
				 // The asynchronous helper receives the token; as in BulkInsert, nothing is
				 // registered in the session state.
				 await insert.InsertAsync(typedSession, data, cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				Exception transformedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Создать объект.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="data">Данные создаваемого объекта.</param>
		/// <returns>Созданный объект.</returns>
		public virtual TachographNkmIdentitySnapshotDtoActual New(IMappersSession session, TachographNkmIdentitySnapshotDtoNew data)
		{
			// session and data are both required and are checked before the DTO is built.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (data is null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			try
			{
				// A non-PostgreSQL session fails this cast inside the try block, so the policy
				// sees the error.
				var typedSession = (IPostgreSqlMappersSession)session;

				// Every new row starts at Constants.StartRevision; the caller supplies the id and
				// all other fields.
				var result = new TachographNkmIdentitySnapshotDtoActual
				{
					Id = data.Id,
					Revision = Constants.StartRevision,
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					EventId = data.EventId,
					Data = data.Data,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId
				};

				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// All eight columns are written, including the caller-supplied Id.
					command.CommandText =
@"INSERT INTO th_nkmidentity_snapshot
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

					// Npgsql binds these parameters by name, so the order in which they are added
					// need not match the order of the VALUES list.
					var createDateParameter = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
					command.Parameters.Add(createDateParameter);
					var modificationDateParameter = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(modificationDateParameter);
					// A null EventId becomes SQL NULL via DBNull.Value; otherwise the boxed long
					// is sent as bigint.
					if (!result.EventId.HasValue)
					{
						command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
					}

					// A null Data array is stored as NULL; any array, including an empty one, is
					// stored as bytea.
					if (result.Data is null)
					{
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
					}

					var tachographIdParameter = new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
					command.Parameters.Add(tachographIdParameter);
					var customerIdParameter = new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
					command.Parameters.Add(customerIdParameter);
					// The id comes from data, the same value copied into result.
					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(idParameter);
					// Bound separately from result but to the same constant, so the inserted row
					// and the returned DTO agree on the starting revision.
					var newRevisionParameter = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
					command.Parameters.Add(newRevisionParameter);

					command.Prepare();
					// The returned row count is not checked; a failing insert surfaces as a
					// database exception and goes through the policy.
					command.ExecuteNonQuery();
				}

				// The new state is registered only after the insert ran without an exception.
				AddActualState(typedSession, result);

				return result;
			}
			catch (Exception exception)
			{
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Создать объект.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="data">Данные создаваемого объекта.</param>
		/// <param name="cancellationToken">Токен для отмены операции.</param>
		/// <returns>Созданный объект.</returns>
		public virtual async ValueTask<TachographNkmIdentitySnapshotDtoActual> NewAsync(IMappersSession session, TachographNkmIdentitySnapshotDtoNew data, CancellationToken cancellationToken = default)
		{
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (data is null)
			{
				throw new ArgumentNullException(nameof(data));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// Built exactly as in New, with Constants.StartRevision as the revision.
				var result = new TachographNkmIdentitySnapshotDtoActual
				{
					Id = data.Id,
					Revision = Constants.StartRevision,
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					EventId = data.EventId,
					Data = data.Data,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId
				};

				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = CommandType.Text;
					// Same column list as New; keep the two in step when the table changes.
					command.CommandText =
@"INSERT INTO th_nkmidentity_snapshot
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

					var createDateParameter = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
					command.Parameters.Add(createDateParameter);
					var modificationDateParameter = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(modificationDateParameter);
					// Nullable fields are bound with DBNull.Value for null, as in New.
					if (!result.EventId.HasValue)
					{
						command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
					}

					if (result.Data is null)
					{
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
					}

					var tachographIdParameter = new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
					command.Parameters.Add(tachographIdParameter);
					var customerIdParameter = new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
					command.Parameters.Add(customerIdParameter);
					var idParameter = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(idParameter);
					var newRevisionParameter = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
					command.Parameters.Add(newRevisionParameter);

					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					// As in New, the row count is ignored; database errors arrive as exceptions.
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				}

				// Registered in the session state only after the insert completed.
				AddActualState(typedSession, result);

				return result;
			}
			catch (Exception exception)
			{
				Exception transformedException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}

		/// <summary>
		/// Перечислить объекты.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="selectFilter">Фильтр запроса выборки данных.</param>
		/// <returns>Перечисленные объекты.</returns>
		public virtual IEnumerable<TachographNkmIdentitySnapshotDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = null)
		{
			// This is an iterator method, so nothing in its body runs at call time: even this null
			// check fires only on the first MoveNext, for example when a foreach starts.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			// The command is declared outside the try blocks so the outer finally can dispose it
			// however the enumeration ends.
			NpgsqlCommand? command = null;
			try
			{
				// Setup failures go through the policy in the inner catch; the outer finally still
				// disposes whatever command was created.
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
FROM th_nkmidentity_snapshot";

					// No extra clauses besides the filter are supplied. A filter that is not an
					// IPostgreSqlMapperSelectFilter fails this explicit cast with
					// InvalidCastException, while a null filter passes through as null.
					this.ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter?)selectFilter);
				}
				catch (Exception exception)
				{
					Exception transformedException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(transformedException, exception))
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}

					throw transformedException;
				}

				// The reader is declared before its try block so the finally below can dispose it;
				// it is still null if preparing or executing the command threw.
				NpgsqlDataReader? reader = null;
				try
				{
					// The ordinals are declared outside the try block so the loop can use them
					// afterwards; the compiler accepts this because the catch block always throws.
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
						// The query runs when enumeration starts, and the reader stays open across
						// every yield until the finally blocks run.
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult);
						GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
					}
					catch (Exception exception)
					{
						Exception transformedException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(transformedException, exception))
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}

						throw transformedException;
					}

					// C# forbids yield return inside a try block that has a catch clause, so each
					// row is read and mapped inside its own try/catch and yielded after it.
					while (true)
					{
						TachographNkmIdentitySnapshotDtoActual dtoResult;
						try
						{
							// The end of the result set ends the loop normally, which lets both
							// finally blocks dispose the reader and the command.
							if (!reader.Read())
							{
								break;
							}

							// Rows are mapped and their revisions passed to SeedRevision, but this
							// enumerator neither reads from the cache nor calls AddActualState,
							// unlike GetEnumeratorPage.
							dtoResult = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							SeedRevision(dtoResult.Revision);
						}
						catch (Exception exception)
						{
							Exception transformedException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(transformedException, exception))
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}

							throw transformedException;
						}

						// Each row is handed out while the reader is positioned on it; the
						// caller's loop body runs before the next row is read.
						yield return dtoResult;
					}
				}
				finally
				{
					// Runs when the loop ends, when an exception escapes, or when the caller
					// disposes the enumerator early (foreach does this on break); an abandoned
					// enumerator that is never disposed keeps the reader open.
					reader.SilentDispose();
				}
			}
			finally
			{
				// Disposed after the reader, in the outer finally, so the command outlives every
				// read made through it.
				command.SilentDispose();
			}
		}

		/// <summary>
		/// Перечислить объекты.
		/// </summary>
		/// <remarks>Не использовать кэш маппера, не обновлять кэш.</remarks>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="selectFilter">Фильтр запроса выборки данных.</param>
		/// <returns>Перечисленные объекты.</returns>
		public virtual IEnumerable<TachographNkmIdentitySnapshotDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = null)
		{
			// As an iterator, this method also defers the null check until the first MoveNext.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			NpgsqlCommand? command = null;
			try
			{
				try
				{
					// The setup matches GetEnumerator; errors while building the command pass
					// through the policy.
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
FROM th_nkmidentity_snapshot";

					// The filter is cast explicitly, so a filter of another implementation type
					// throws InvalidCastException during setup.
					this.ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter?)selectFilter);
				}
				catch (Exception exception)
				{
					Exception transformedException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(transformedException, exception))
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}

					throw transformedException;
				}

				NpgsqlDataReader? reader = null;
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
						reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult);
						// Uses the Raw ordinal lookup, which resolves the same names as the
						// non-Raw one.
						GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
					}
					catch (Exception exception)
					{
						Exception transformedException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(transformedException, exception))
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}

						throw transformedException;
					}

					while (true)
					{
						TachographNkmIdentitySnapshotDtoActual dtoResult;
						try
						{
							if (!reader.Read())
							{
								break;
							}

							// ReadRaw produces the same fields as Read. Revisions still go to
							// SeedRevision, but no row is added to the session state or cache.
							dtoResult = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							SeedRevision(dtoResult.Revision);
						}
						catch (Exception exception)
						{
							Exception transformedException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(transformedException, exception))
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}

							throw transformedException;
						}

						// The yield stays outside the try/catch for the same language reason as in
						// GetEnumerator.
						yield return dtoResult;
					}
				}
				finally
				{
					// The reader is released when enumeration completes, fails or is disposed
					// early.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}

		/// <summary>
		/// Перечислить объекты страницы.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="pageIndex">Номер страницы (с единицы).</param>
		/// <param name="pageSize">Размер страницы.</param>
		/// <param name="selectFilter">Фильтр запроса выборки данных.</param>
		/// <returns>Перечисленные объекты.</returns>
		public virtual IEnumerable<TachographNkmIdentitySnapshotDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null)
		{
			// Like the other enumerators, this iterator checks its arguments only once enumeration
			// begins, not when the method is called.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			// Pages are numbered from one; zero or a negative index is rejected.
			if (pageIndex < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			}

			// The page size must lie between 1 and 1000 inclusive; for example 0 and 1001 both
			// throw ArgumentOutOfRangeException.
			if (pageSize is < 1 or > 1000)
			{
				throw new ArgumentOutOfRangeException(nameof(pageSize));
			}

			NpgsqlCommand? command = null;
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
FROM th_nkmidentity_snapshot";

					// The offset is computed in long arithmetic (1L) to avoid int overflow on deep
					// pages. Example: pageIndex 3 with pageSize 50 skips (3 - 1) * 50 = 100 rows
					// and returns rows 101 to 150.
					var skipCountParameter = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
					command.Parameters.Add(skipCountParameter);
					// The page size is bound as an int parameter, matching the validated range.
					var sizeParameter = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
					command.Parameters.Add(sizeParameter);

					// ExpandCommand receives an ordering by Id descending and a LIMIT/OFFSET
					// clause referring to the two parameters bound above, together with the
					// filter; without a fixed order, OFFSET paging could skip or repeat rows
					// between pages.
					this.ExpandCommand(command, null, @" Id DESC ", @" LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter?)selectFilter);
				}
				catch (Exception exception)
				{
					Exception transformedException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(transformedException, exception))
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}

					throw transformedException;
				}

				NpgsqlDataReader? reader = null;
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
					// The session is cast again here because the variable from the setup block is
					// out of scope; it is needed for AddActualState in the loop.
					var typedSession = (IPostgreSqlMappersSession)session;

					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult);
						// Ordinals are resolved once, right after execution, and reused for every
						// row of the page.
						GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
					}
					catch (Exception exception)
					{
						Exception transformedException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(transformedException, exception))
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}

						throw transformedException;
					}

					while (true)
					{
						TachographNkmIdentitySnapshotDtoActual dtoResult;
						try
						{
							if (!reader.Read())
							{
								break;
							}

							// Rows are mapped with Read and their revisions go to SeedRevision, as
							// in GetEnumerator.
							dtoResult = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							SeedRevision(dtoResult.Revision);
						}
						catch (Exception exception)
						{
							Exception transformedException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(transformedException, exception))
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}

							throw transformedException;
						}

						// Unlike GetEnumerator, each row is registered in the session state before
						// it is yielded; a caller that stops after k rows has registered exactly
						// those k.
						AddActualState(typedSession, dtoResult);
						yield return dtoResult;
					}
				}
				finally
				{
					// The reader is released when the page ends or the enumerator is disposed.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}

		/// <summary>
		/// Перечислить идентификаторы объектов страницы.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="pageIndex">Номер страницы (с единицы).</param>
		/// <param name="pageSize">Размер страницы.</param>
		/// <param name="selectFilter">Фильтр запроса выборки данных.</param>
		/// <returns>Перечисленные идентификаторы объектов.</returns>
		public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null)
		{
			// This iterator defers all three argument checks until the first MoveNext.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (pageIndex < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			}

			// Same page-size limit of 1 to 1000 as GetEnumeratorPage.
			if (pageSize is < 1 or > 1000)
			{
				throw new ArgumentOutOfRangeException(nameof(pageSize));
			}

			NpgsqlCommand? command = null;
			try
			{
				try
				{
					var typedSession = (IPostgreSqlMappersSession)session;

					command = typedSession.CreateCommand();
					command.CommandType = CommandType.Text;
					// Only the Id column is selected, so no DTOs are built and no other columns
					// are transferred.
					command.CommandText =
@"SELECT Id FROM th_nkmidentity_snapshot";

					// The same offset arithmetic as GetEnumeratorPage: page 2 of size 10 skips 10
					// ids.
					var skipCountParameter = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
					command.Parameters.Add(skipCountParameter);
					var sizeParameter = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
					command.Parameters.Add(sizeParameter);

					// The ordering and limit clauses match GetEnumeratorPage, so the same filter
					// and page arguments select the same ids as that method's rows.
					this.ExpandCommand(command, null, @" Id DESC ", @" LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter?)selectFilter);
				}
				catch (Exception exception)
				{
					Exception transformedException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(transformedException, exception))
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}

					throw transformedException;
				}

				NpgsqlDataReader? reader = null;
				try
				{
					int indexId;

					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SequentialAccess | CommandBehavior.SingleResult);
						// A single ordinal lookup replaces the full GetColumnIndexes call.
						indexId = reader.GetOrdinal(@"Id");
					}
					catch (Exception exception)
					{
						Exception transformedException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(transformedException, exception))
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}

						throw transformedException;
					}

					while (true)
					{
						long dtoResult;
						try
						{
							if (!reader.Read())
							{
								break;
							}

							// Ids are read directly; this method makes no SeedRevision, cache or
							// session-state calls.
							dtoResult = reader.GetInt64(indexId);
						}
						catch (Exception exception)
						{
							Exception transformedException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(transformedException, exception))
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}

							throw transformedException;
						}

						// Each id is yielded outside the try/catch, as C# requires for iterators
						// with catch clauses.
						yield return dtoResult;
					}
				}
				finally
				{
					// The reader is released however enumeration ends, provided the enumerator is
					// disposed or runs to completion.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}
		#pragma warning restore 1998

		/// <summary>
		/// Получить количество объектов.
		/// </summary>
		/// <param name="session">Сессия работы с БД.</param>
		/// <param name="selectFilter">Фильтр запроса выборки данных.</param>
		/// <returns>Количество объектов.</returns>
		public virtual long GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = null)
		{
			// The filter is optional; a null filter counts every row in the table.
			if (session is null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// COUNT(*) returns exactly one row, even for an empty table, where it gives 0.
					command.CommandText =
@"SELECT COUNT(*) FROM th_nkmidentity_snapshot";

					// This three-argument ExpandCommand overload takes no ordering or paging. The
					// filter is converted with "as", so a filter that is not a PostgreSQL filter
					// becomes null and counts every row, instead of throwing as the explicit casts
					// in the enumerators do.
					this.ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);
					command.Prepare();
					// PostgreSQL's COUNT(*) yields bigint, which Npgsql returns as a boxed long,
					// so the unboxing cast matches the type exactly.
					long result = (long)command.ExecuteScalar();
					return result;
				}
			}
			catch (Exception exception)
			{
				// Any failure here, including a mismatched filter or an SQL error from the
				// expanded command, goes through the exception policy like the other methods.
				Exception transformedException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(transformedException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}

				throw transformedException;
			}
		}
		#endregion Public methods
	}
}
