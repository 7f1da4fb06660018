/*
 * Maps rows of the PostgreSQL table th_navigation_snapshot to and from
 * TachographNavigationSnapshotDtoActual through Npgsql commands created on a session that every
 * method casts to IPostgreSqlMappersSession. Reads can check a row by Id (optionally with a
 * Revision), load one row, stream all or filtered rows, page rows or ids in Id DESC order, count
 * rows and take the maximum Id. Writes insert one row at the start revision, bulk insert through a
 * separate reader class, or update a row only if its stored Revision still equals the caller's.
 * After a read or write, the methods call base members such as AddActualState, RemoveActualState,
 * Remove and SeedRevision so held state follows what the database returned. Every method passes
 * failures inside its try blocks through m_exceptionPolicy, and most synchronous methods have an
 * async twin that follows the same steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Json;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Utils;
using SydeVia.Tachograph.Processing.Common.Convert;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;
using Npgsql;
using NpgsqlTypes;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	/// <summary>
	/// Маппер данных состояния доменного объекта "Снимок - состояние тахографа и навигация" в БД
	/// </summary>
    [MapperImplementation("4385d775-12d1-4781-89e2-5dce968d5d68")]
	public class MapperTachographNavigationSnapshot:
		BasePostgreSqlMapper<TachographNavigationSnapshotDtoActual>, 
		IMapperInitializer,
		IMapperTachographNavigationSnapshot
	{
		#region Constructor and destructor.

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="exceptionPolicy">Политика исключений.</param>
		/// <param name="selectFilterFactory">Фабрика фильтров выборки.</param>
		public MapperTachographNavigationSnapshot(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory):
			base(
				"Маппер данных состояния доменного объекта 'Снимок - состояние тахографа и навигация' в БД",
				WellknownMappers.TachographNavigationSnapshot,
				selectFilterFactory,
				exceptionPolicy)
		{
		}
        
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="exceptionPolicy">Политика исключений.</param>
		/// <param name="infrastructureMonitor">Монитор инфраструктуры.</param>
		/// <param name="actualDtoMemoryCache">Кэш актуального дто в памяти.</param>
		/// <param name="selectFilterFactory">Фабрика фильтров выборки.</param>
		public MapperTachographNavigationSnapshot(
			IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
			SydeVia.Wattle3.Infrastructures.Interfaces.Monitors.IInfrastructureMonitorMapper infrastructureMonitor = null,
			IMemoryCache<TachographNavigationSnapshotDtoActual, long> actualDtoMemoryCache = null)
			: base(
				"Маппер данных состояния доменного объекта 'Снимок - состояние тахографа и навигация' в БД",
				WellknownMappers.TachographNavigationSnapshot,
				selectFilterFactory,
				exceptionPolicy,
				infrastructureMonitor,
				actualDtoMemoryCache)
		{
		}
#endregion

		#region Properties.

		/// <summary>
		/// Имя таблицы доменного объекта.
		/// </summary>
		public string TableName => @"th_navigation_snapshot";

		#endregion

		#region IMapperInitializer Members.

		/// <summary>
		/// Провести инициализацию маппера после создания всех мапперов.
		/// </summary>
		/// <param name="mappers">Мапперы приложения.</param>
		public virtual void Initialize(IMappers mappers)
		{
			// The null check sits outside the try block, so an ArgumentNullException for a missing
			// argument goes straight to the caller and never passes through m_exceptionPolicy; the
			// same layout holds for every argument check in this class.
			if (mappers == null) throw new ArgumentNullException(nameof(mappers));
			try
			{
			}
			catch (Exception exception)
			{
				// Apply either returns the caught exception itself or a replacement. For the same
				// instance, ExceptionDispatchInfo rethrows it with its original stack trace;
				// Capture(...).Throw() never returns, so the plain throw on the next line runs
				// only when the policy supplied a different exception object.
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}
		#endregion

		#region IMapperTachographNavigationSnapshot Members.

		/// <summary>
		/// Получить максимальный идентификатор.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		public virtual long? GetMaxId(IMappersSession session)
		{
			// Like Initialize, the argument check runs before the try, so only failures from the
			// cast, command creation or query reach the exception policy.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				// The session must really be an IPostgreSqlMappersSession; any other
				// IMappersSession fails this cast with InvalidCastException, which is inside the
				// try and therefore goes through the exception policy.
				var mappersSession = ((IPostgreSqlMappersSession) session);
				using (var command = mappersSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					// MAX over an empty table still yields one row whose value is NULL, so the
					// code cannot rely on Read alone and also checks IsDBNull before reading the
					// number.
					command.CommandText =
						"SELECT MAX(Id) AS Id FROM th_navigation_snapshot";
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						// The ordinal is looked up once the reader is open, before Read, because
						// column metadata is available as soon as the result set starts. Example:
						// ids 5, 9 and 12 give 12; an empty table gives one NULL row, so null is
						// returned.
						int index = reader.GetOrdinal("Id");
						if (reader.Read() && reader.IsDBNull(index) == false) return reader.GetInt64(index);
					}
				}
				// Reached when the row was NULL or absent; the using blocks have already closed
				// the reader and disposed the command at this point.
				return null;
			}
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}
		#endregion

		#region IMapper Members.

		/// <summary>
		/// Проверить наличие объекта в источнике данных.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <returns>Признак существования.</returns>
		public virtual bool Exists(IMappersSession session, long id)
		{
			// Exists only reports whether a row with this Id is in the table; it does not look up
			// held state first and never loads the row's columns.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				using (var command = mappersSession.CreateCommand())
				{
	                command.CommandType = System.Data.CommandType.Text;
	                // SELECT 1 with LIMIT 1 returns at most one tiny row, so the answer comes from
	                // whether Read finds a row and no column is ever read.
	                command.CommandText = "SELECT 1 FROM th_navigation_snapshot WHERE (Id = @Id) LIMIT 1";
	                // The id goes in as a typed bigint parameter rather than being put into the
	                // SQL text, so Prepare can reuse one server-side statement for every id value.
	                var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
	                command.Parameters.Add(Id);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						// Read returns true exactly when a row with this Id exists, and that
						// boolean is the method's result.
						var result = reader.Read();
						if (result == false)
						{
							// A missing row makes the method drop whatever is held for this id,
							// both through Remove and through RemoveActualState on this session,
							// before it returns false. A row that exists leaves held state
							// untouched.
							Remove(id);
							RemoveActualState(mappersSession, id);
							return result;
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Проверить наличие объекта в источнике данных.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <returns>Признак существования.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual async ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = new CancellationToken())
		{
			// Follows Exists step for step, but each database call is awaited with the token, and
			// cancellation or I/O failures pass through ApplyAsync instead of Apply.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				// The await using declarations live until the end of the try block; the reader,
				// declared later, is disposed before the command, and both are disposed
				// asynchronously even when an exception leaves the block.
				await using var command = await mappersSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = "SELECT 1 FROM th_navigation_snapshot WHERE (Id = @Id) LIMIT 1";
                var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(Id);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
				if (result == false)
				{
					Remove(id);
					RemoveActualState(mappersSession, id);
					return result;
				}
				return result;
			}
			catch (Exception exception)
			{
				// The policy call is awaited with the same token; a cancelled token can therefore
				// also stop the policy step itself. The rethrow rule matches the synchronous
				// methods.
				var exceptionReplace = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Проверить наличие объекта в источнике данных.
		/// Без проверки по кэшу актуального дто.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <returns>Признак существования.</returns>
		public virtual bool ExistsRaw(IMappersSession session, long id)
		{
			// Runs the same presence query as Exists and, like it, drops held state for the id
			// when no row is found; neither path calls TryGetFromCache.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				using (var command = mappersSession.CreateCommand())
				{
		            command.CommandType = System.Data.CommandType.Text;
		            command.CommandText = "SELECT 1 FROM th_navigation_snapshot WHERE (Id = @Id) LIMIT 1";
		            var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
		            command.Parameters.Add(Id);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
						if (result == false)
						{
							Remove(id);
							RemoveActualState(mappersSession, id);
							return result;
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Проверить наличие объекта в источнике данных.
		/// Без проверки по кэшу актуального дто.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <returns>Признак существования.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual async ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = new CancellationToken())
		{
			// Async twin of ExistsRaw, with the same SQL and the same Remove and RemoveActualState
			// calls on a miss.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				await using var command = await mappersSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = "SELECT 1 FROM th_navigation_snapshot WHERE (Id = @Id) LIMIT 1";
                var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(Id);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
				if (result == false)
				{
					Remove(id);
					RemoveActualState(mappersSession, id);
					return result;
				}
				return result;
			}
			catch (Exception exception)
			{
				var exceptionReplace = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Проверить наличие объекта в источнике данных с заданной версией.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="revision">Версия.</param>
		/// <returns>
		/// Признак что запись есть и её версия совпадает с заданной.
		/// </returns>
		public virtual bool ExistsRevision(IMappersSession session, long id, long revision)
		{
			// The answer is true only when a row has both this Id and exactly this Revision; the
			// result is then used to bring held state for the id back in line with the database.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				using (var command = mappersSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					// Both conditions are in one WHERE clause, so a row with the right Id but
					// another Revision counts as not found, just like a missing row.
					command.CommandText =
						"SELECT 1 FROM th_navigation_snapshot WHERE (Id = @Id) AND (Revision = @Revision)" +
						" LIMIT 1";
                    var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                    command.Parameters.Add(Id);
                    var Revision = new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
                    command.Parameters.Add(Revision);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
						// Row found with the asked revision: if a copy is held with a different
						// revision, that copy is out of date and is dropped. Example: held
						// revision 7, asked 9, table has 9, so the method returns true and drops
						// revision 7.
						if (result)
						{
							TachographNavigationSnapshotDtoActual existingDto;
							if (TryGetFromCache(id, out existingDto) && existingDto.Revision != revision)
							{
								Remove(id);
								RemoveActualState(mappersSession, id);
							}
						}
						else
						{
							// No match: a held copy carrying the asked revision no longer agrees
							// with the table, so it is dropped. Example: held 9, asked 9, table
							// has 10 or no row, so it returns false and drops. A held 8 with an
							// asked 9 is kept.
							TachographNavigationSnapshotDtoActual existingDto;
							if (TryGetFromCache(id, out existingDto) && (existingDto.Revision == revision))
							{
								Remove(id);
								RemoveActualState(mappersSession, id);
							}
						}
						// The returned value always comes from the database query; the held-state
						// checks above only decide whether to drop the held copy, never what is
						// returned.
						return result;
					}					
				}
			}				
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Проверить наличие объекта в источнике данных с заданной версией.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="revision">Версия.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <returns>
		/// Признак что запись есть и её версия совпадает с заданной.
		/// </returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual async ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = new CancellationToken())
		{
			// Same branching as ExistsRevision, with awaited database calls and ApplyAsync for
			// failures.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				await using var command = await mappersSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText =
					"SELECT 1 FROM th_navigation_snapshot WHERE (Id = @Id) AND (Revision = @Revision)" +
					" LIMIT 1";
                var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(Id);
                var Revision = new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
                command.Parameters.Add(Revision);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
				if (result)
				{
					TachographNavigationSnapshotDtoActual existingDto;
					// Same stale-copy rule as the synchronous version: the row matched, but the
					// held revision differs from the one asked for.
					if (TryGetFromCache(id, out existingDto) && existingDto.Revision != revision)
					{
						Remove(id);
						RemoveActualState(mappersSession, id);
					}
				}
				else
				{
					TachographNavigationSnapshotDtoActual existingDto;
					// Same rule as the synchronous version: no row matched, and the held copy has
					// exactly the revision that the table no longer has.
					if (TryGetFromCache(id, out existingDto) && (existingDto.Revision == revision))
					{
						Remove(id);
						RemoveActualState(mappersSession, id);
					}
				}
				return result;
			}				
			catch (Exception exception)
			{
				var exceptionReplace = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}
		/// <summary>
		/// Получить индексы колонок ридера.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexesRaw(NpgsqlDataReader reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexModificationDate, out int indexEventId, out int indexData, out int indexTachographId, out int indexCustomerId)
		{
			// Resolves each column position by name once per reader, so the per-row read uses
			// integer indexes. Each name must appear in the command's SELECT list, or GetOrdinal
			// fails before any row is read.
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
		/// Получить индексы колонок ридера.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexes(NpgsqlDataReader reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexModificationDate, out int indexEventId, out int indexData, out int indexTachographId, out int indexCustomerId)
		{
			// Same lookups as GetColumnIndexesRaw; the Read-based methods use this one and the Raw
			// methods use the other.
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
		/// Прочитать объект из ридера используя полученные ранее индексы колонок.
		/// </summary>
		/// <param name="reader">Ридер.</param>
		/// <param name="indexId">Индекс колонки.</param>
		/// <param name="indexRevision">Индекс колонки.</param>
		/// <param name="indexCreateDate">Индекс колонки.</param>
		/// <param name="indexModificationDate">Индекс колонки.</param>
		/// <param name="indexEventId">Индекс колонки.</param>
		/// <param name="indexData">Индекс колонки.</param>
		/// <param name="indexTachographId">Индекс колонки.</param>
		/// <param name="indexCustomerId">Индекс колонки.</param>
		/// <returns>Десериализованный объект.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNavigationSnapshotDtoActual ReadRaw(NpgsqlDataReader reader, int indexId, int indexRevision, int indexCreateDate, int indexModificationDate, int indexEventId, int indexData, int indexTachographId, int indexCustomerId)
		{
			// Columns are read in ascending position order, Id through CustomerId, matching the
			// SELECT lists in this class. The commands open readers with SequentialAccess, which
			// needs that order, so changing the order of these reads or of the SELECT columns
			// would break reading.
			var result = new TachographNavigationSnapshotDtoActual();
			result.Id = reader.GetInt64(indexId);
			result.Revision = reader.GetInt64(indexRevision);
			result.CreateDate = reader.GetDateTime(indexCreateDate);
			result.ModificationDate = reader.GetDateTime(indexModificationDate);
				// EventId is the only column read with a null check; a NULL becomes a null long?.
				// Every other column is read directly, so a NULL in any of them makes this read
				// throw.
				result.EventId = reader.IsDBNull(indexEventId) ? (long?)null : reader.GetInt64(indexEventId);
			// GetValue on a bytea column gives a byte array, which is cast here and stored in Data
			// as it is.
			result.Data = (byte[])reader.GetValue(indexData);
			result.TachographId = reader.GetInt64(indexTachographId);
			result.CustomerId = reader.GetInt64(indexCustomerId);
			return result;
		}

		/// <summary>
		/// Прочитать объект из ридера используя полученные ранее индексы колонок.
		/// </summary>
		/// <param name="reader">Ридер.</param>
		/// <param name="indexId">Индекс колонки.</param>
		/// <param name="indexRevision">Индекс колонки.</param>
		/// <param name="indexCreateDate">Индекс колонки.</param>
		/// <param name="indexModificationDate">Индекс колонки.</param>
		/// <param name="indexEventId">Индекс колонки.</param>
		/// <param name="indexData">Индекс колонки.</param>
		/// <param name="indexTachographId">Индекс колонки.</param>
		/// <param name="indexCustomerId">Индекс колонки.</param>
		/// <returns>Десериализованный объект.</returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNavigationSnapshotDtoActual Read(NpgsqlDataReader reader, int indexId, int indexRevision, int indexCreateDate, int indexModificationDate, int indexEventId, int indexData, int indexTachographId, int indexCustomerId)
		{
			// Same mapping as ReadRaw, in the same column order and with the same NULL handling
			// for EventId.
			var result = new TachographNavigationSnapshotDtoActual();
			result.Id = reader.GetInt64(indexId);
			result.Revision = reader.GetInt64(indexRevision);
			result.CreateDate = reader.GetDateTime(indexCreateDate);
			result.ModificationDate = reader.GetDateTime(indexModificationDate);
				result.EventId = reader.IsDBNull(indexEventId) ? (long?)null : reader.GetInt64(indexEventId);
			result.Data = (byte[])reader.GetValue(indexData);
			result.TachographId = reader.GetInt64(indexTachographId);
			result.CustomerId = reader.GetInt64(indexCustomerId);
			return result;
		}

		/// <summary>
		/// Получить объект по идентификатору.
		/// </summary>
		/// <param name="hostMappersSession">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <returns>Объект.</returns>
		public virtual TachographNavigationSnapshotDtoActual Get(IHostMappersSession hostMappersSession, long id)
		{
			// Get prefers held state: a hit from TryGetFromCache returns right away, without
			// asking the host for a session or touching the database.
			if (hostMappersSession == null) throw new ArgumentNullException(nameof(hostMappersSession));
			try
			{
				TachographNavigationSnapshotDtoActual result;
				if (TryGetFromCache(id, out result)) return result;
				// The mappers session is taken from the host only after the held-state lookup
				// misses, so a hit never opens a session.
				var mappersSession = ((IPostgreSqlMappersSession)hostMappersSession.GetMappersSession());
				using (var command = mappersSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
						"SELECT\r\n" +
						"Id,\r\n" +
						"Revision,\r\n" +
						"CreateDate,\r\n" +
						"ModificationDate,\r\n" +
						"EventId,\r\n" +
						"Data,\r\n" +
						"TachographId,\r\n" +
						"CustomerId\r\n" +
						"FROM th_navigation_snapshot WHERE\r\n" +
						"(Id = @Id)";
					var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(Id);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						// The Id condition gives at most one row. Column indexes are resolved
						// after Read succeeds, and the row is mapped only in that case.
						if (reader.Read())
						{
							GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexEventId, out var indexData, out var indexTachographId, out var indexCustomerId);
							result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							// The loaded revision goes to SeedRevision, and the loaded object is
							// then registered through AddActualState on this session before it is
							// returned, so a later Get for the same id can find it through
							// TryGetFromCache.
							SeedRevision(result.Revision);
							AddActualState(mappersSession, result);
							return result;
						}
					}
				}
				// A missing row returns null here without calling Remove or RemoveActualState,
				// unlike GetRaw, which drops held state on a miss.
				return null;
			}				
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Получить объект по идентификатору.
		/// </summary>
		/// <param name="hostMappersSession">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <returns>Объект.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual async ValueTask<TachographNavigationSnapshotDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = new CancellationToken())
		{
			// Async twin of Get: it checks held state first, then awaits GetMappersSessionAsync
			// only on a miss.
			if (hostMappersSession == null) throw new ArgumentNullException(nameof(hostMappersSession));
			try
			{
				TachographNavigationSnapshotDtoActual result;
				if (TryGetFromCache(id, out result)) return result;
			    // The session is fetched asynchronously and only after TryGetFromCache has missed,
			    // keeping the same lazy order as Get.
			    var session = await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false);
				var mappersSession = ((IPostgreSqlMappersSession)session);
				await using var command = await mappersSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText =
					"SELECT\r\n" +
					"Id,\r\n" +
					"Revision,\r\n" +
					"CreateDate,\r\n" +
					"ModificationDate,\r\n" +
					"EventId,\r\n" +
					"Data,\r\n" +
					"TachographId,\r\n" +
					"CustomerId\r\n" +
					"FROM th_navigation_snapshot WHERE\r\n" +
					"(Id = @Id)";
                var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(Id);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
				{
					GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexEventId, out var indexData, out var indexTachographId, out var indexCustomerId);
					result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
					SeedRevision(result.Revision);
					AddActualState(mappersSession, result);
					return result;
				}
				return null;
			}				
			catch (Exception exception)
			{
				var exceptionReplace = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}
		/// <summary>
		/// Получить объект по идентификатору.
		/// Без проверки по кэшу актуального дто.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <returns>Объект.</returns>
		public virtual TachographNavigationSnapshotDtoActual GetRaw(IMappersSession session, long id)
		{
			// GetRaw never looks up held state first: it always queries the table, registers a
			// found row, and drops held state for the id when the row is missing.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				using (var command = mappersSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
						"SELECT\r\n" +
						"Id,\r\n" +
						"Revision,\r\n" +
						"CreateDate,\r\n" +
						"ModificationDate,\r\n" +
						"EventId,\r\n" +
						"Data,\r\n" +
						"TachographId,\r\n" +
						"CustomerId\r\n" +
						"FROM th_navigation_snapshot WHERE (Id = @Id)";
					var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(Id);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						if (reader.Read())
						{
							// Uses the Raw index lookup and mapper, which cover the same eight
							// columns as the non-Raw pair.
							GetColumnIndexesRaw(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexEventId, out var indexData, out var indexTachographId, out var indexCustomerId);
							var result = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							SeedRevision(result.Revision);
							AddActualState(mappersSession, result);
							return result;
						}
						else
						{
							// No row with this Id: held state for the id is dropped both through
							// Remove and through RemoveActualState before null is returned below.
							Remove(id);
							RemoveActualState(mappersSession, id);
						}
					}
				}
				return null;
			}
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}
		
		/// <summary>
		/// Получить объект по идентификатору.
		/// Без проверки по кэшу актуального дто.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <returns>Объект.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual async ValueTask<TachographNavigationSnapshotDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = new CancellationToken())
		{
			// Async twin of GetRaw with the same register-on-hit and drop-on-miss behaviour.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				await using var command = await mappersSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText =
					"SELECT\r\n" +
					"Id,\r\n" +
					"Revision,\r\n" +
					"CreateDate,\r\n" +
					"ModificationDate,\r\n" +
					"EventId,\r\n" +
					"Data,\r\n" +
					"TachographId,\r\n" +
					"CustomerId\r\n" +
					"FROM th_navigation_snapshot WHERE (Id = @Id)";
                var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
                command.Parameters.Add(Id);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
				{
					GetColumnIndexesRaw(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexEventId, out var indexData, out var indexTachographId, out var indexCustomerId);
					var result = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
					SeedRevision(result.Revision);
					AddActualState(mappersSession, result);
					return result;
				}
				else
				{
					Remove(id);
					RemoveActualState(mappersSession, id);
				}
				return null;
			}
			catch (Exception exception)
			{
				var exceptionReplace = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}
		/// <summary>
		/// Обновить объект.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="data">Данные объекта.</param>
		/// <returns>Объект убирается из мутабельной области.</returns>
		public virtual TachographNavigationSnapshotDtoActual Update(IMappersSession session, TachographNavigationSnapshotDtoChanged data)
		{
			// Update writes a changed object under optimistic concurrency: the stored Revision
			// must still equal data.Revision, and the row gets a fresh revision from NewRevision.
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				// The result object is built before any SQL runs. It carries the new revision and
				// copies every field from data, and it is registered only if the update later
				// succeeds.
				var result = new TachographNavigationSnapshotDtoActual()
				{
					Id = data.Id,
					Revision = NewRevision(),
						CreateDate = data.CreateDate,
						ModificationDate = data.ModificationDate,
						EventId = data.EventId,
						Data = data.Data,
						TachographId = data.TachographId,
						CustomerId = data.CustomerId,
				};
				using (var command = mappersSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					var queryBuilder = new System.Text.StringBuilder();
					// The SET clause writes only Revision, ModificationDate, EventId and Data.
					// CreateDate, TachographId and CustomerId in the table are left as they are,
					// although result carries data's values for them.
					queryBuilder.Append("UPDATE th_navigation_snapshot SET ");
					queryBuilder.AppendLine("Revision = @New_Revision");
						queryBuilder.AppendLine(", ModificationDate = @ModificationDate");
						var ModificationDate = new NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
						command.Parameters.Add(ModificationDate);
						queryBuilder.AppendLine(", EventId = @EventId");
						// A null EventId is sent as DBNull so the column becomes NULL; otherwise
						// the boxed long is bound as bigint.
						if(result.EventId.HasValue == false) command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
						else command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
						queryBuilder.AppendLine(", Data = @Data");
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
					// Matching on the old revision makes concurrent writers exclusive. Example:
					// two callers read revision 7; the first moves the row to its new revision, so
					// the second's WHERE Revision = 7 matches no row.
					queryBuilder.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
					command.CommandText = queryBuilder.ToString();
                    var OldRevision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                    command.Parameters.Add(OldRevision);
                    var NewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                    command.Parameters.Add(NewRevision);
                    var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(Id);
					command.Prepare();
					// Anything other than exactly one affected row means the row was missing or
					// its revision had moved. That becomes an InvalidOperationException, which the
					// catch below passes through the exception policy, and AddActualState is
					// skipped.
					if(command.ExecuteNonQuery() != 1)
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
				}
				// The new state is registered only after the database accepted the update, so a
				// failed update leaves the held state as it was.
				AddActualState(mappersSession, result);
				return result;
			}				
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Обновить объект.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="data">Данные объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <returns>Объект убирается из мутабельной области.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual async ValueTask<TachographNavigationSnapshotDtoActual> UpdateAsync(IMappersSession session, TachographNavigationSnapshotDtoChanged data, CancellationToken cancellationToken = new CancellationToken())
		{
			// Async twin of Update with the same SET list, the same concurrency check and the same
			// order of steps.
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				var result = new TachographNavigationSnapshotDtoActual()
				{
					Id = data.Id,
					Revision = NewRevision(),
						CreateDate = data.CreateDate,
						ModificationDate = data.ModificationDate,
						EventId = data.EventId,
						Data = data.Data,
						TachographId = data.TachographId,
						CustomerId = data.CustomerId,
				};
				await using var command = await mappersSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				var queryBuilder = new System.Text.StringBuilder();
				queryBuilder.Append("UPDATE th_navigation_snapshot SET ");
				queryBuilder.AppendLine("Revision = @New_Revision");
					queryBuilder.AppendLine(", ModificationDate = @ModificationDate");
					var ModificationDate = new NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(ModificationDate);
					queryBuilder.AppendLine(", EventId = @EventId");
					if(result.EventId.HasValue == false) command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					else command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
					queryBuilder.AppendLine(", Data = @Data");
					command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
				queryBuilder.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
				command.CommandText = queryBuilder.ToString();
                var OldRevision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
                command.Parameters.Add(OldRevision);
                // Unlike the synchronous version, this local lives in the same block as the
                // NewRevision() call above. A local named NewRevision would take that name across
                // the whole block and make the earlier call fail to compile, so this one is
                // lowercase.
                var newRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
                command.Parameters.Add(newRevision);
                var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                command.Parameters.Add(Id);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				if(await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false) != 1)
					throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
				AddActualState(mappersSession, result);
				return result;
			}				
			catch (Exception exception)
			{
				var exceptionReplace = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}
		/// <summary>
		/// Вставить несколько объектов через движок Postgres COPY.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="data">Данные объектов.</param>
		public virtual void BulkInsert(IMappersSession session, IEnumerable<TachographNavigationSnapshotDtoNew> data)
		{
			// Bulk insertion is handed to a fresh BulkInsertDataReaderTachographNavigationSnapshot
			// for each call. This method calls neither AddActualState nor SeedRevision for the
			// inserted objects, unlike New.
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession) session);
				// A new helper instance is created per call, so no helper state carries over
				// between bulk inserts on this mapper.
				new BulkInsertDataReaderTachographNavigationSnapshot().Insert(mappersSession, data);
			}				
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Вставить несколько объектов через движок Postgres COPY.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="data">Данные объектов.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual async ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNavigationSnapshotDtoNew> data, CancellationToken cancellationToken = new CancellationToken())
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession) session);
				// The async bulk path awaits the helper with the caller's token, and its failures
				// go through ApplyAsync.
				await new BulkInsertDataReaderTachographNavigationSnapshot().InsertAsync(mappersSession, data, cancellationToken).ConfigureAwait(false);
			}				
			catch (Exception exception)
			{
				var exceptionReplace = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Вставить объект.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="data">Данные объекта.</param>
		/// <returns>Объект уже хранится в мутабельной области.</returns>
		public virtual TachographNavigationSnapshotDtoActual New(IMappersSession session, TachographNavigationSnapshotDtoNew data)
		{
			// New inserts one row at Wattle3.Mappers.Constants.StartRevision, and then registers
			// the returned object through AddActualState.
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				var result = new TachographNavigationSnapshotDtoActual()
				{
					Id = data.Id,
					Revision = Wattle3.Mappers.Constants.StartRevision,
						CreateDate = data.CreateDate,
						ModificationDate = data.ModificationDate,
						EventId = data.EventId,
						Data = data.Data,
						TachographId = data.TachographId,
						CustomerId = data.CustomerId,
				};
				using (var command = mappersSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					// The INSERT writes all eight columns. Parameters are bound by name, so the
					// order in which they are added below does not need to match the column list.
					command.CommandText =
						"INSERT INTO th_navigation_snapshot\r\n(\r\n" +
						"Id,\r\n" +
						"Revision,\r\n" +
						"CreateDate,\r\n" +
						"ModificationDate,\r\n" +
						"EventId,\r\n" +
						"Data,\r\n" +
						"TachographId,\r\n" +
						"CustomerId\r\n)" +
						"\r\nVALUES\r\n(\r\n" +
						"@Id,\r\n" +
						"@New_Revision,\r\n" +
						"@CreateDate,\r\n" +
						"@ModificationDate,\r\n" +
						"@EventId,\r\n" +
						"@Data,\r\n" +
						"@TachographId,\r\n" +
						"@CustomerId\r\n)";
						var CreateDate = new NpgsqlParameter<System.DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
						command.Parameters.Add(CreateDate);
						var ModificationDate = new NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
						command.Parameters.Add(ModificationDate);
						if(result.EventId.HasValue == false) command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
						else command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
						command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
						var TachographId = new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
						command.Parameters.Add(TachographId);
						var CustomerId = new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
						command.Parameters.Add(CustomerId);
                    var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                    command.Parameters.Add(Id);
                    var NewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Wattle3.Mappers.Constants.StartRevision };
                    command.Parameters.Add(NewRevision);
					command.Prepare();
					// The affected row count is not checked here. A failure in the statement comes
					// out of ExecuteNonQuery as an exception and passes through the exception
					// policy.
					command.ExecuteNonQuery();
				}
				// Registration happens only after the INSERT ran without an exception.
				AddActualState(mappersSession, result);
				return result;
			}				
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Вставить объект.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="data">Данные объекта.</param>
		/// <param name="cancellationToken">Токен отмены задачи.</param>
		/// <returns>Объект уже хранится в мутабельной области.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual async ValueTask<TachographNavigationSnapshotDtoActual> NewAsync(IMappersSession session, TachographNavigationSnapshotDtoNew data, CancellationToken cancellationToken = new CancellationToken())
		{
			// Async twin of New with the same columns, the same StartRevision and registration
			// after the awaited INSERT.
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var mappersSession = ((IPostgreSqlMappersSession)session);
				var result = new TachographNavigationSnapshotDtoActual()
				{
					Id = data.Id,
					Revision = Wattle3.Mappers.Constants.StartRevision,
						CreateDate = data.CreateDate,
						ModificationDate = data.ModificationDate,
						EventId = data.EventId,
						Data = data.Data,
						TachographId = data.TachographId,
						CustomerId = data.CustomerId,
				};
				await using var command = await mappersSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText =
					"INSERT INTO th_navigation_snapshot\r\n(\r\n" +
					"Id,\r\n" +
					"Revision,\r\n" +
					"CreateDate,\r\n" +
					"ModificationDate,\r\n" +
					"EventId,\r\n" +
					"Data,\r\n" +
					"TachographId,\r\n" +
					"CustomerId\r\n)" +
					"\r\nVALUES\r\n(\r\n" +
					"@Id,\r\n" +
					"@New_Revision,\r\n" +
					"@CreateDate,\r\n" +
					"@ModificationDate,\r\n" +
					"@EventId,\r\n" +
					"@Data,\r\n" +
					"@TachographId,\r\n" +
					"@CustomerId\r\n)";
					var CreateDate = new NpgsqlParameter<System.DateTime>("@CreateDate", NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
					command.Parameters.Add(CreateDate);
					var ModificationDate = new NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(ModificationDate);
					if(result.EventId.HasValue == false) command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					else command.Parameters.Add("@EventId", NpgsqlDbType.Bigint).Value = result.EventId;
					command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
					var TachographId = new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint) { TypedValue = result.TachographId };
					command.Parameters.Add(TachographId);
					var CustomerId = new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint) { TypedValue = result.CustomerId };
					command.Parameters.Add(CustomerId);
                var Id = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
                command.Parameters.Add(Id);
                var NewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Wattle3.Mappers.Constants.StartRevision };
                command.Parameters.Add(NewRevision);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				AddActualState(mappersSession, result);
				return result;
			}				
			catch (Exception exception)
			{
				var exceptionReplace = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}

		/// <summary>
		/// Получить перечислитель по объектам.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="selectFilter">Фильтр выборки.</param>
		/// <returns>Перечислитель.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual IEnumerable<TachographNavigationSnapshotDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			// This is an iterator method, so nothing here runs, including this null check, until
			// the caller first calls MoveNext; an invalid session is reported on first iteration,
			// not when the method is called.
			if (session == null) throw new ArgumentNullException(nameof(session));
			// Command and reader are declared outside the try blocks so the finally blocks can
			// dispose them whether the enumeration ends normally, fails, or is abandoned early by
			// the consumer.
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var mappersSession = ((IPostgreSqlMappersSession)session);
					command = mappersSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = 
						"SELECT\r\n" +
							"Id,\r\n" +
							"Revision,\r\n" +
							"CreateDate,\r\n" +
							"ModificationDate,\r\n" +
							"EventId,\r\n" +
							"Data,\r\n" +
							"TachographId,\r\n" +
							"CustomerId\r\n" +
						"FROM th_navigation_snapshot";
					// ExpandCommand gets only the filter here, with no ordering and no limit, so
					// the row order is whatever the database returns for the filter.
					ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter) selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionReplace = m_exceptionPolicy.Apply(exception);
					if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
					throw exceptionReplace;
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
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						// Column indexes are resolved once, right after the reader opens, and
						// reused for every row of the loop.
						GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
					}
					catch (Exception exception)
					{
						var exceptionReplace = m_exceptionPolicy.Apply(exception);
						if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
						throw exceptionReplace;
					}
					// Each step reads and maps one row inside its own try, so database and mapping
					// failures go through the policy. The yield return stays outside, because C#
					// does not allow yield return in a try block that has a catch clause.
					while(true)
					{
						TachographNavigationSnapshotDtoActual result;
						try
						{
							if (reader.Read() == false) break;
							result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							// Every streamed row feeds its revision to SeedRevision, but unlike
							// GetEnumeratorPage no row is registered through AddActualState.
							SeedRevision(result.Revision);
						}
						catch (Exception exception)
						{
							var exceptionReplace = m_exceptionPolicy.Apply(exception);
							if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
							throw exceptionReplace;
						}
						// Rows are produced lazily: the reader and command stay open until the
						// consumer reaches the end or disposes the enumerator, which runs the
						// finally blocks.
						yield return result;
					}
				}
				finally
				{
					// The reader is disposed first, and then the outer finally disposes the
					// command it came from.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}
		/// <summary>
		/// Получить перечислитель по объектам без проверки по кэшу актуального дто.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="selectFilter">Фильтр выборки.</param>
		/// <returns>Перечислитель.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual IEnumerable<TachographNavigationSnapshotDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			// Same structure as GetEnumerator, using the Raw index lookup and mapper; it also
			// seeds revisions without registering rows.
			if (session == null) throw new ArgumentNullException(nameof(session));
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var mappersSession = ((IPostgreSqlMappersSession)session);
					command = mappersSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = 
						"SELECT\r\n" +
							"Id,\r\n" +
							"Revision,\r\n" +
							"CreateDate,\r\n" +
							"ModificationDate,\r\n" +
							"EventId,\r\n" +
							"Data,\r\n" +
							"TachographId,\r\n" +
							"CustomerId\r\n" +
						"FROM th_navigation_snapshot";
					ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter) selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionReplace = m_exceptionPolicy.Apply(exception);
					if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
					throw exceptionReplace;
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
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
					}
					catch (Exception exception)
					{
						var exceptionReplace = m_exceptionPolicy.Apply(exception);
						if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
						throw exceptionReplace;
					}
					while(true)
					{
						TachographNavigationSnapshotDtoActual result;
						try
						{
							if (reader.Read() == false) break;
							result = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							SeedRevision(result.Revision);
						}
						catch (Exception exception)
						{
							var exceptionReplace = m_exceptionPolicy.Apply(exception);
							if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
							throw exceptionReplace;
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
		/// Получить пейджированный перечислитель по объектам.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="pageIndex">Индекс страницы выборки. Начинается с 1.</param>
		/// <param name="pageSize">Размер страницу выборки. От 1 до 1000.</param>
		/// <param name="selectFilter">Фильтр выборки.</param>
		/// <returns>Перечислитель.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual IEnumerable<TachographNavigationSnapshotDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null)
		{
			// The range checks below also run only when enumeration starts, because this is an
			// iterator; pageIndex starts at 1 and pageSize must lie between 1 and 1000.
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (pageIndex < 1) throw new ArgumentOutOfRangeException(nameof(pageIndex));
			if (pageSize < 1 || pageSize > 1000) throw new ArgumentOutOfRangeException(nameof(pageSize));
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var mappersSession = ((IPostgreSqlMappersSession)session);
					command = mappersSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
						"SELECT\r\n" +
							"Id,\r\n" +
							"Revision,\r\n" +
							"CreateDate,\r\n" +
							"ModificationDate,\r\n" +
							"EventId,\r\n" +
							"Data,\r\n" +
							"TachographId,\r\n" +
							"CustomerId\r\n" +
						"FROM th_navigation_snapshot";
					// Rows to skip are (pageIndex - 1) * pageSize. The cast to long happens before
					// multiplying so a large page index cannot overflow int. Example: pageIndex 3
					// with pageSize 50 skips 100 rows and returns rows 101 to 150.
					var __skipCount = new Npgsql.NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1) * (long)pageSize };
					command.Parameters.Add(__skipCount);
					var __pageSize = new Npgsql.NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
					command.Parameters.Add(__pageSize);
					// The parameters are added first, then ExpandCommand receives the filter,
					// ordering by Id DESC and the LIMIT/OFFSET clause that uses them, so pages
					// follow from the highest Id downward.
					ExpandCommand(command, null, " Id DESC " , " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter) selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionReplace = m_exceptionPolicy.Apply(exception);
					if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
					throw exceptionReplace;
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
					IPostgreSqlMappersSession mappersSession;
					try
					{
						command.Prepare();
						// The session is cast again here because the variable from the earlier try
						// is out of scope; this one is needed to register rows inside the loop.
						mappersSession = ((IPostgreSqlMappersSession)session);
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexEventId, out indexData, out indexTachographId, out indexCustomerId);
					}
					catch (Exception exception)
					{
						var exceptionReplace = m_exceptionPolicy.Apply(exception);
						if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
						throw exceptionReplace;
					}
					while(true)
					{
						TachographNavigationSnapshotDtoActual result;
						try
						{
							if (reader.Read() == false) break;
							result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexEventId, indexData, indexTachographId, indexCustomerId);
							SeedRevision(result.Revision);
						}
						catch (Exception exception)
						{
							var exceptionReplace = m_exceptionPolicy.Apply(exception);
							if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
							throw exceptionReplace;
						}
						// Each paged row is registered through AddActualState just before it is
						// handed to the consumer, so paging also refreshes held state.
						AddActualState(mappersSession, result);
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
		/// Получить пейджированный перечислитель по идентификаторам объектов.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="pageIndex">Индекс страницы выборки. Начинается с 1.</param>
		/// <param name="pageSize">Размер страницу выборки. От 1 до 1000.</param>
		/// <param name="selectFilter">Фильтр выборки.</param>
		/// <returns>Перечислитель.</returns>
		[SuppressMessage("ReSharper", "PossibleNullReferenceException")]
		public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null)
		{
			// Same paging rules as GetEnumeratorPage, but only the Id column is selected and
			// nothing is seeded or registered.
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (pageIndex < 1) throw new ArgumentOutOfRangeException(nameof(pageIndex));
			if (pageSize < 1 || pageSize > 1000) throw new ArgumentOutOfRangeException(nameof(pageSize));
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var mappersSession = ((IPostgreSqlMappersSession)session);
					command = mappersSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					// Selecting only Id keeps each row small; ordering, filtering and LIMIT/OFFSET
					// come from ExpandCommand below, as in GetEnumeratorPage.
					command.CommandText = "SELECT Id FROM th_navigation_snapshot";
					var __skipCount = new Npgsql.NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1) * (long)pageSize };
					command.Parameters.Add(__skipCount);
					var __pageSize = new Npgsql.NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
					command.Parameters.Add(__pageSize);
					ExpandCommand(command, null, " Id DESC " , " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter) selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionReplace = m_exceptionPolicy.Apply(exception);
					if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
					throw exceptionReplace;
				}
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						// With a single column there is no column-index helper; the one ordinal is
						// looked up directly.
						indexId = reader.GetOrdinal("Id");
					}
					catch (Exception exception)
					{
						var exceptionReplace = m_exceptionPolicy.Apply(exception);
						if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
						throw exceptionReplace;
					}
					while(true)
					{
						long result;
						try
						{
							if (reader.Read() == false) break;
							result = reader.GetInt64(indexId);
						}
						catch (Exception exception)
						{
							var exceptionReplace = m_exceptionPolicy.Apply(exception);
							if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
							throw exceptionReplace;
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
		/// Получить количество объектов.
		/// </summary>
		/// <param name="session">Сессия работы с мапперами.</param>
		/// <param name="selectFilter">Фильтр выборки.</param>
		/// <returns>Количество объектов.</returns>
		public virtual long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			// Counts the rows that match the optional filter. A filter that is not an
			// IPostgreSqlMapperSelectFilter becomes null through the as cast instead of throwing.
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				using (var command = ((IPostgreSqlMappersSession) session).CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
						"SELECT COUNT(*) FROM th_navigation_snapshot";
					// This ExpandCommand overload takes only the filter and no ordering or paging,
					// which a count does not need.
					ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);
					command.Prepare();
					// PostgreSQL COUNT(*) returns bigint, which arrives as a boxed long, so the
					// unboxing cast matches; an empty table or a filter that matches nothing gives
					// 0.
					return (long)command.ExecuteScalar();
				}
			}				
			catch (Exception exception)
			{
				var exceptionReplace = m_exceptionPolicy.Apply(exception);
				if (exceptionReplace == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw exceptionReplace;
			}
		}
		#endregion
	}
}
