using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Utils;
using SydeVia.Tachograph.Processing.Generated.Interface;

#pragma warning disable CS1591
#nullable enable

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	/// <summary>
	/// Маппер данных состояния доменного объекта 'Снимок - активация НКМ' в БД.
	/// </summary>
	[MapperImplementation("d460e70a-58b6-4db2-9e18-c1f4a43cfa16")]
	public class MapperTachographNkmActivateSnapshot : BasePostgreSqlMapper<TachographNkmActivateSnapshotDtoActual>, IMapperInitializer, IMapperTachographNkmActivateSnapshot
	{
		#region Конструкторы

		public MapperTachographNkmActivateSnapshot(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
			:base("Маппер данных состояния доменного объекта 'Снимок - активация НКМ' в БД",
				  WellknownMappers.TachographNkmActivateSnapshot,
				  selectFilterFactory,
				  exceptionPolicy,
				  null,
				  null)
		{}
		
		/// <summary>
		/// Both optional dependencies may be null. The shorter constructor passes null for both.
		/// </summary>
		public MapperTachographNkmActivateSnapshot(
			IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
			SydeVia.Wattle3.Infrastructures.Interfaces.Monitors.IInfrastructureMonitorMapper? infrastructureMonitor = null,
			SydeVia.Wattle3.Caching.Interfaces.IMemoryCache<TachographNkmActivateSnapshotDtoActual, long>? actualDtoMemoryCache = null)
			:base("Маппер данных состояния доменного объекта 'Снимок - активация НКМ' в БД",
				  WellknownMappers.TachographNkmActivateSnapshot,
				  selectFilterFactory,
				  exceptionPolicy,
				  infrastructureMonitor,
				  actualDtoMemoryCache)
		{}

		#endregion

		#region Публичные константы

		/// <summary>
		/// Таблица в БД.
		/// </summary>
		public string TableName => "th_nkmactivate_snapshot";

		#endregion

		#region IMapperInitializer

		public virtual void Initialize(IMappers mappers)
		{
			if (mappers == null) throw new ArgumentNullException(nameof(mappers));
			// The try block is empty, so the catch block cannot run today. The mappers argument is
			// only checked for null.
			try
			{}
			catch (Exception exception)
			{
				// When the policy returns the same exception, ExceptionDispatchInfo rethrows it
				// with its original stack trace kept. Otherwise the replacement exception from the
				// policy is thrown.
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}

		#endregion

		#region Get

		/// <summary>
		/// Прочитать максимальный идентификатор.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <returns>Максимальный идентификатор. Или null, если записи в
		/// таблице нет.</returns>
		public virtual long? GetMaxId(IMappersSession session)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					// TableName is a fixed constant, so concatenating it into the SQL adds no
					// caller-supplied text. The id and revision values always go in as typed
					// Bigint parameters.
					command.CommandText = "SELECT MAX(Id) AS Id FROM " + TableName;
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
															  System.Data.CommandBehavior.SequentialAccess))
					{
						// MAX over an empty table still returns one row, but its value is NULL.
						// That case falls through to return null.
						var ordId = reader.GetOrdinal("Id");
						if (reader.Read() == true)
						{
							if (!reader.IsDBNull(ordId)) return (long)(reader.GetInt64(ordId));
						}

						return null;
					}
				}
			}
			catch (Exception exception)
			{
				// When the policy returns the same exception, ExceptionDispatchInfo rethrows it
				// with its original stack trace kept. Otherwise the replacement exception from the
				// policy is thrown.
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}

		/// <summary>
		/// Проверить наличие объекта в хранилище.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="id">Идентификатор.</param>
		/// <returns>Если значение true, то объект существует, иначе - не существует.
		/// </returns>
		public virtual bool Exists(IMappersSession session, long id)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					// LIMIT 1 stops the scan at the first match. Only the presence of a row is
					// read, never its content.
					command.CommandText = "SELECT 1 FROM " + TableName +
											" WHERE (Id = @Id) LIMIT 1";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
															  System.Data.CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
						// A missing row evicts the id from both the local cache and the
						// actual-state cache. Later Get calls then go to the table instead of
						// returning a stale object.
						if (result == false)
						{
							// Удалить объект гарантированно из локального кэша. Объекта в БД нет.
							Remove(id);
							// Смарт-кэш.
							RemoveActualState(typedSession, id);
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}

		/// <summary>
		/// Асинхронно проверить наличие объекта в хранилище.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="cancellationToken">Маркер отмены задачи.</param>
		/// <returns>Если значение true, то объект существует, иначе - не существует.
		/// </returns>
		public virtual async ValueTask<bool> ExistsAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = "SELECT 1 FROM " + TableName +
											" WHERE (Id = @Id) LIMIT 1";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult |
															  				   System.Data.CommandBehavior.SequentialAccess,
																			   cancellationToken).ConfigureAwait(false))
					{
						var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
						// A missing row evicts the id from both the local cache and the
						// actual-state cache. Later Get calls then go to the table instead of
						// returning a stale object.
						if (result == false)
						{
							// Удалить объект гарантированно из локального кэша. Объекта в БД нет.
							Remove(id);
							// Смарт-кэш.
							RemoveActualState(typedSession, id);
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				// The asynchronous policy is awaited inside the catch block. A matching result is
				// rethrown with its original stack trace kept.
				Exception wrapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
															.ConfigureAwait(false);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		
		/// <summary>
		/// Проверить наличие объекта в хранилище. Идентификатор предполагается существующим.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="id">Идентификатор.</param>
		/// <returns>Если значение true, то объект существует, иначе - не существует.
		/// </returns>
		public virtual bool ExistsRaw(IMappersSession session, long id)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = "SELECT 1 FROM " + TableName +
											" WHERE (Id = @Id) LIMIT 1";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
															  System.Data.CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
						// A missing row evicts the id from both caches, the same as in Exists.
						if (result == false)
						{
							// Удалить объект гарантированно из локального кэша. Объекта в БД нет.
							Remove(id);
							// Смарт-кэш.
							RemoveActualState(typedSession, id);
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}

		/// <summary>
		/// Асинхронно проверить наличие объекта в хранилище. Идентификатор предполагается существующим.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="cancellationToken">Маркер отмены задачи.</param>
		/// <returns>Если значение true, то объект существует, иначе - не существует.
		/// </returns>
		public virtual async ValueTask<bool> ExistsRawAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = "SELECT 1 FROM " + TableName +
											" WHERE (Id = @Id) LIMIT 1";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult |
															  				   System.Data.CommandBehavior.SequentialAccess,
																			   cancellationToken).ConfigureAwait(false))
					{
						var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
						// A missing row evicts the id from both caches, the same as in
						// ExistsAsync.
						if (result == false)
						{
							// Удалить объект гарантированно из локального кэша. Объекта в БД нет.
							Remove(id);
							// Смарт-кэш.
							RemoveActualState(typedSession, id);
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
															.ConfigureAwait(false);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		
		/// <summary>
		/// Проверить наличие объекта в хранилище (сопоставляется якорная модификация сущности).
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="revision">Анкорная модификация.</param>
		/// <returns>Если значение true, то объект существует, иначе - не существует.
		/// </returns>
		public virtual bool ExistsRevision(IMappersSession session, long id, long revision)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = "SELECT 1 FROM " + TableName +
											" WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					var paramRevision = 
					new Npgsql.NpgsqlParameter<long>("@Revision", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = revision
					};
					command.Parameters.Add(paramRevision);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
															  System.Data.CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
						// A row exists with exactly this id and revision. If the cache holds the
						// same id at a different revision, that cached copy disagrees with the
						// table and is dropped from both caches.
						if (result)
						{
							// Не обновлять в кэше, если в кэше last write и версия объекта в кэше больше
							// версии объекта, полученного в команде.
							if (TryGetFromCache(id, out var dto) == true && dto!.Revision != revision)
							{
								Remove(id);
								// Смарт-кэш.
								RemoveActualState(typedSession, id);
							}
						}
						else
						{
							// Не обновлять в кэше, если в кэше last write и версия объекта в кэше больше
							// версии объекта, полученного в команде.
							if (TryGetFromCache(id, out var dto) == true && dto!.Revision == revision)
							{
								Remove(id);
								// Смарт-кэш.
								RemoveActualState(typedSession, id);
							}
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		
		/// <summary>
		/// Асинхронно проверить наличие объекта в хранилище (сопоставляется якорная модификация сущности).
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="revision">Анкорная модификация.</param>
		/// <param name="cancellationToken">Маркер отмены задачи.</param>
		/// <returns>Если значение true, то объект существует, иначе - не существует.
		/// </returns>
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
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = "SELECT 1 FROM " + TableName +
											" WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					var paramRevision = 
					new Npgsql.NpgsqlParameter<long>("@Revision", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = revision
					};
					command.Parameters.Add(paramRevision);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult |
															  				   System.Data.CommandBehavior.SequentialAccess,
																			   cancellationToken).ConfigureAwait(false))
					{
						var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
						// A row exists with exactly this id and revision. If the cache holds the
						// same id at a different revision, that cached copy disagrees with the
						// table and is dropped from both caches.
						if (result)
						{
							// Не обновлять в кэше, если в кэше last write и версия объекта в кэше больше
							// версии объекта, полученного в команде.
							if (TryGetFromCache(id, out var dto) == true && dto!.Revision != revision)
							{
								Remove(id);
								// Смарт-кэш.
								RemoveActualState(typedSession, id);
							}
						}
						else
						{
							// Не обновлять в кэше, если в кэше last write и версия объекта в кэше больше
							// версии объекта, полученного в команде.
							if (TryGetFromCache(id, out var dto) == true && dto!.Revision == revision)
							{
								Remove(id);
								// Смарт-кэш.
								RemoveActualState(typedSession, id);
							}
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
															.ConfigureAwait(false);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		
		/// <summary>
		/// Получить локальные индексы колонок по читателю данных.
		/// </summary>
		/// <param name="reader">Читатель данных.</param>
		/// <param name="indexId">Локальный индекс колонки 'Идентификатор'.</param>
		/// <param name="indexRevision">Локальный индекс колонки 'Модификация'.</param>
		/// <param name="indexCreateDate">Локальный индекс колонки 'Дата создания'.</param>
		/// <param name="indexModificationDate">Локальный индекс колонки 'Дата модификации'.</param>
		/// <param name="indexEventId">Локальный индекс колонки 'Событие'.</param>
		/// <param name="indexData">Локальный индекс колонки 'Данные Snapshot'.</param>
		/// <param name="indexTachographId">Локальный индекс колонки 'Тахограф'.</param>
		/// <param name="indexCustomerId">Локальный индекс колонки 'Клиент'.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexesRaw(
			Npgsql.NpgsqlDataReader reader,
			out int indexId,
			out int indexRevision,
			out int indexCreateDate,
			out int indexModificationDate,
			out int indexEventId,
			out int indexData,
			out int indexTachographId,
			out int indexCustomerId)
		{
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
		/// Получить локальные индексы колонок по читателю данных.
		/// </summary>
		/// <param name="reader">Читатель данных.</param>
		/// <param name="indexId">Локальный индекс колонки 'Идентификатор'.</param>
		/// <param name="indexRevision">Локальный индекс колонки 'Модификация'.</param>
		/// <param name="indexCreateDate">Локальный индекс колонки 'Дата создания'.</param>
		/// <param name="indexModificationDate">Локальный индекс колонки 'Дата модификации'.</param>
		/// <param name="indexEventId">Локальный индекс колонки 'Событие'.</param>
		/// <param name="indexData">Локальный индекс колонки 'Данные Snapshot'.</param>
		/// <param name="indexTachographId">Локальный индекс колонки 'Тахограф'.</param>
		/// <param name="indexCustomerId">Локальный индекс колонки 'Клиент'.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexes(
			Npgsql.NpgsqlDataReader reader,
			out int indexId,
			out int indexRevision,
			out int indexCreateDate,
			out int indexModificationDate,
			out int indexEventId,
			out int indexData,
			out int indexTachographId,
			out int indexCustomerId)
		{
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
		/// Прочитать объект по данным читателя без NULL данных из хранилища по значениям локальных индексов колонок.
		/// </summary>
		/// <param name="reader">Читатель данных.</param>
		/// <param name="indexId">Локальный индекс колонки 'Идентификатор'.</param>
		/// <param name="indexRevision">Локальный индекс колонки 'Модификация'.</param>
		/// <param name="indexCreateDate">Локальный индекс колонки 'Дата создания'.</param>
		/// <param name="indexModificationDate">Локальный индекс колонки 'Дата модификации'.</param>
		/// <param name="indexEventId">Локальный индекс колонки 'Событие'.</param>
		/// <param name="indexData">Локальный индекс колонки 'Данные Snapshot'.</param>
		/// <param name="indexTachographId">Локальный индекс колонки 'Тахограф'.</param>
		/// <param name="indexCustomerId">Локальный индекс колонки 'Клиент'.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNkmActivateSnapshotDtoActual ReadRaw(
			Npgsql.NpgsqlDataReader reader,
			int indexId,
			int indexRevision,
			int indexCreateDate,
			int indexModificationDate,
			int indexEventId,
			int indexData,
			int indexTachographId,
			int indexCustomerId)
		{
			// The reader is opened with SequentialAccess, so columns must be read in increasing
			// ordinal order. The assignments below follow the SELECT list order: Id, Revision,
			// CreateDate, ModificationDate, EventId, Data, TachographId, CustomerId. Reordering
			// them, or reordering the SELECT lists, breaks reading.
			var result = new TachographNkmActivateSnapshotDtoActual();
			result.Id = reader.GetInt64(indexId);
			result.Revision = reader.GetInt64(indexRevision);
			result.CreateDate = reader.GetDateTime(indexCreateDate);
			result.ModificationDate = reader.GetDateTime(indexModificationDate);
			// EventId and Data are the only nullable columns here. The other getters assume
			// non-NULL values.
			if (!reader.IsDBNull(indexEventId))
			{
				result.EventId = reader.GetInt64(indexEventId);
			}
			else
			{
				result.EventId = default(long?);
			}
			if (!reader.IsDBNull(indexData))
			{
 				// The bytea value is taken through GetValue and cast to byte[]. A NULL column
 				// leaves Data as null, not as an empty array.
 				result.Data = (byte[])reader.GetValue(indexData);
			}
			else
			{
				result.Data = default(byte[]?);
			}
			result.TachographId = reader.GetInt64(indexTachographId);
			result.CustomerId = reader.GetInt64(indexCustomerId);
			return result;
		}
		
		/// <summary>
		/// Прочитать объект по данным читателя из хранилища по значениям локальных индексов колонок.
		/// </summary>
		/// <param name="reader">Читатель данных.</param>
		/// <param name="indexId">Локальный индекс колонки 'Идентификатор'.</param>
		/// <param name="indexRevision">Локальный индекс колонки 'Модификация'.</param>
		/// <param name="indexCreateDate">Локальный индекс колонки 'Дата создания'.</param>
		/// <param name="indexModificationDate">Локальный индекс колонки 'Дата модификации'.</param>
		/// <param name="indexEventId">Локальный индекс колонки 'Событие'.</param>
		/// <param name="indexData">Локальный индекс колонки 'Данные Snapshot'.</param>
		/// <param name="indexTachographId">Локальный индекс колонки 'Тахограф'.</param>
		/// <param name="indexCustomerId">Локальный индекс колонки 'Клиент'.</param>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNkmActivateSnapshotDtoActual Read(
			Npgsql.NpgsqlDataReader reader,
			int indexId,
			int indexRevision,
			int indexCreateDate,
			int indexModificationDate,
			int indexEventId,
			int indexData,
			int indexTachographId,
			int indexCustomerId)
		{
			// The reader is opened with SequentialAccess, so columns must be read in increasing
			// ordinal order. The assignments below follow the SELECT list order. Reordering them,
			// or reordering the SELECT lists, breaks reading.
			var result = new TachographNkmActivateSnapshotDtoActual();
			result.Id = reader.GetInt64(indexId);
			result.Revision = reader.GetInt64(indexRevision);
			result.CreateDate = reader.GetDateTime(indexCreateDate);
			result.ModificationDate = reader.GetDateTime(indexModificationDate);
			// EventId and Data are the only nullable columns here. The other getters assume
			// non-NULL values.
			if (!reader.IsDBNull(indexEventId))
			{
				result.EventId = reader.GetInt64(indexEventId);
			}
			else
			{
				result.EventId = default(long?);
			}
			if (!reader.IsDBNull(indexData))
			{
 				// The bytea value is taken through GetValue and cast to byte[]. A NULL column
 				// leaves Data as null, not as an empty array.
 				result.Data = (byte[])reader.GetValue(indexData);
			}
			else
			{
				result.Data = default(byte[]?);
			}
			result.TachographId = reader.GetInt64(indexTachographId);
			result.CustomerId = reader.GetInt64(indexCustomerId);
			return result;
		}

		/// <summary>
		/// Получить значение объекта из хранилища.
		/// </summary>
		/// <param name="hostMappersSession">Хост-сессия доступа.</param>
		/// <param name="id">Идентификатор.</param>
		/// <returns>Значение, полученного из хранилища или null, если значения нет.
		/// </returns>
		public virtual TachographNkmActivateSnapshotDtoActual? Get(
			IHostMappersSession hostMappersSession,
			long id)
		{
			if (hostMappersSession == null) throw new ArgumentNullException(nameof(hostMappersSession));
			try
			{
				// Попробовать вернуть значение из кэша.
				if (TryGetFromCache(id, out var dto) == true) return dto;
				var session = hostMappersSession.GetMappersSession();
				var typedSession = (IPostgreSqlMappersSession)session;
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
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
FROM " + TableName + @" WHERE
(Id = @Id)";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
															  System.Data.CommandBehavior.SequentialAccess))
					{
						if (reader.Read() == true)
						{
							GetColumnIndexes(
								reader,
								out int indexId,
								out int indexRevision,
								out int indexCreateDate,
								out int indexModificationDate,
								out int indexEventId,
								out int indexData,
								out int indexTachographId,
								out int indexCustomerId);
							var dtoFromDb = Read(
								reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexEventId,
								indexData,
								indexTachographId,
								indexCustomerId);
							// Обновить счётчик в соответствии с актуальным состоянием.
							SeedRevision(dtoFromDb.Revision);
							// Внесение смарт-кэш.
							AddActualState(typedSession, dtoFromDb);
							return dtoFromDb;
						}
					}
					return null;
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}

		/// <summary>
		/// Асинхронно получить значение объекта из хранилища.
		/// </summary>
		/// <param name="hostMappersSession">Хост-сессия доступа.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="cancellationToken">Маркер отмены задачи.</param>
		/// <returns>Задача на получение значения объекта из хранилища. В задаче - объект из хранилища
		/// или null, если значения нет.
		/// </returns>
		public virtual async ValueTask<TachographNkmActivateSnapshotDtoActual?> GetAsync(
			IHostMappersSession hostMappersSession,
			long id,
			CancellationToken cancellationToken = default)
		{
			if (hostMappersSession == null) throw new ArgumentNullException(nameof(hostMappersSession));
			try
			{
				// Попробовать вернуть значение из кэша.
				if (TryGetFromCache(id, out var dto) == true) return dto;
				var session = await hostMappersSession.GetMappersSessionAsync(cancellationToken)
																	.ConfigureAwait(false);
				var typedSession = (IPostgreSqlMappersSession)session;
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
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
FROM " + TableName + @" WHERE
(Id = @Id)";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult |
															  				   System.Data.CommandBehavior.SequentialAccess,
																			   cancellationToken).ConfigureAwait(false))
					{
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false) == true)
						{
							GetColumnIndexes(
								reader,
								out int indexId,
								out int indexRevision,
								out int indexCreateDate,
								out int indexModificationDate,
								out int indexEventId,
								out int indexData,
								out int indexTachographId,
								out int indexCustomerId);
							var dtoFromDb = Read(
								reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexEventId,
								indexData,
								indexTachographId,
								indexCustomerId);
							// Обновить счётчик в соответствии с актуальным состоянием.
							SeedRevision(dtoFromDb.Revision);
							// Внесение смарт-кэш.
							AddActualState(typedSession, dtoFromDb);
							return dtoFromDb;
						}
					}
					return null;
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
															.ConfigureAwait(false);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}

		/// <summary>
		/// Получить значение объекта из хранилища. Идентификатор предполагается действительным.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="id">Идентификатор.</param>
		/// <returns>Значение, полученного из хранилища или null, если значения нет.
		/// </returns>
		public virtual TachographNkmActivateSnapshotDtoActual? GetRaw(
			IMappersSession session,
			long id)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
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
FROM " + TableName + @" WHERE (Id = @Id)";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
															  System.Data.CommandBehavior.SequentialAccess))
					{
						if (reader.Read() == true)
						{
							GetColumnIndexesRaw(
								reader,
								out int indexId,
								out int indexRevision,
								out int indexCreateDate,
								out int indexModificationDate,
								out int indexEventId,
								out int indexData,
								out int indexTachographId,
								out int indexCustomerId);
							var dtoFromDb = ReadRaw(
								reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexEventId,
								indexData,
								indexTachographId,
								indexCustomerId);
							// Обновить счётчик в соответствии с актуальным состоянием.
							SeedRevision(dtoFromDb.Revision);
							// Внесение смарт-кэш.
							AddActualState(typedSession, dtoFromDb);
							return dtoFromDb;
						}
						// Удалить объект гарантированно из локального кэша. Объекта в БД нет.
						Remove(id);
						// Смарт-кэш.
						RemoveActualState(typedSession, id);
					}
					return null;
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}

		/// <summary>
		/// Асинхронно получить значение объекта из хранилища. Идентификатор предполагается действительным.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="id">Идентификатор.</param>
		/// <param name="cancellationToken">Маркер отмены задачи.</param>
		/// <returns>Задача на получение значения объекта из хранилища. В задаче - объект из хранилища
		/// или null, если значения нет.
		/// </returns>
		public virtual async ValueTask<TachographNkmActivateSnapshotDtoActual?> GetRawAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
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
FROM " + TableName + @" WHERE (Id = @Id)";
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = id
					};
					command.Parameters.Add(paramId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await using (var reader = await command.ExecuteReaderAsync(System.Data.CommandBehavior.SingleResult |
															  				   System.Data.CommandBehavior.SequentialAccess,
																			   cancellationToken).ConfigureAwait(false))
					{
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false) == true)
						{
							GetColumnIndexesRaw(
								reader,
								out int indexId,
								out int indexRevision,
								out int indexCreateDate,
								out int indexModificationDate,
								out int indexEventId,
								out int indexData,
								out int indexTachographId,
								out int indexCustomerId);
							var dtoFromDb = ReadRaw(
								reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexEventId,
								indexData,
								indexTachographId,
								indexCustomerId);
							// Обновить счётчик в соответствии с актуальным состоянием.
							SeedRevision(dtoFromDb.Revision);
							// Внесение смарт-кэш.
							AddActualState(typedSession, dtoFromDb);
							return dtoFromDb;
						}
						// Удалить объект гарантированно из локального кэша. Объекта в БД нет.
						Remove(id);
						// Смарт-кэш.
						RemoveActualState(typedSession, id);
					}
					return null;
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
															.ConfigureAwait(false);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}

		#endregion

		#region Update

		/// <summary>
		/// Обновить объект в хранилище.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="data">Данные для нового значения объекта.</param>
		public virtual TachographNkmActivateSnapshotDtoActual Update(
			IMappersSession session,
			TachographNkmActivateSnapshotDtoChanged data)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// The new revision is taken before any SQL runs and goes into both the SET clause
				// and the returned object. Only Revision, ModificationDate, EventId and Data are
				// written. CreateDate, TachographId and CustomerId in the returned object are
				// copied from data as given.
				var dataToBase = new TachographNkmActivateSnapshotDtoActual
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
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					var commandText = new StringBuilder();
					commandText.Append("UPDATE ").Append(TableName).Append(" SET ");
					commandText.AppendLine("Revision = @New_Revision");
					commandText.AppendLine(", ModificationDate = @ModificationDate");
					var paramModificationDate = 
					new Npgsql.NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
					{
						TypedValue = dataToBase.ModificationDate
					};
					command.Parameters.Add(paramModificationDate);
					commandText.AppendLine(", EventId = @EventId");
					// A null EventId must be sent as DBNull.Value so the column is set to SQL
					// NULL.
					if (dataToBase.EventId.HasValue == false)
					{
						command.Parameters.Add(@"@EventId", NpgsqlTypes.NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add(@"@EventId", NpgsqlTypes.NpgsqlDbType.Bigint).Value = dataToBase.EventId;
					}
					commandText.AppendLine(", Data = @Data");
					// A null byte array is sent as DBNull.Value, so the column becomes NULL. An
					// empty array is sent as is.
					if (dataToBase.Data == null)
					{
						command.Parameters.Add(@"@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add(@"@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = dataToBase.Data;
					}
					// Both Id and the old revision must match. This is what makes the update
					// conditional on the caller having seen the latest state.
					commandText.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
					command.CommandText = commandText.ToString();
					// The old revision comes from the caller's data, not from dataToBase.
					// dataToBase already carries the new value.
					var paramOldRevision = 
					new Npgsql.NpgsqlParameter<long>("@Old_Revision", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = data.Revision
					};
					command.Parameters.Add(paramOldRevision);
					var paramNewRevision = 
					new Npgsql.NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = dataToBase.Revision
					};
					command.Parameters.Add(paramNewRevision);
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = data.Id
					};
					command.Parameters.Add(paramId);
					command.Prepare();
					// Optimistic concurrency check. The WHERE clause matches only the row whose
					// stored Revision still equals data.Revision. If another writer has already
					// moved the revision on, or the row is gone, zero rows change and this throws.
					// The cache is then left untouched, because AddActualState below is never
					// reached.
					if (command.ExecuteNonQuery() != 1)
					{
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{dataToBase.Id}' маппером '{MapperId}'.");
					}
				}
				// Смарт-кэш.
				AddActualState(typedSession, dataToBase);
				return dataToBase;
			}
			catch (Exception exception)
			{
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		
		/// <summary>
		/// Асинхронно обновить объект в хранилище.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="data">Данные для нового значения объекта.</param>
		/// <param name="cancellationToken">Маркер отмены задачи.</param>
		/// <returns>Значение объекта из хранилища.</returns>
		public virtual async ValueTask<TachographNkmActivateSnapshotDtoActual> UpdateAsync(
			IMappersSession session,
			TachographNkmActivateSnapshotDtoChanged data,
			CancellationToken cancellationToken = default)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// The new revision is taken before any SQL runs and goes into both the SET clause
				// and the returned object. Only Revision, ModificationDate, EventId and Data are
				// written. CreateDate, TachographId and CustomerId in the returned object are
				// copied from data as given.
				var dataToBase = new TachographNkmActivateSnapshotDtoActual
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
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					var commandText = new StringBuilder();
					commandText.Append("UPDATE ").Append(TableName).Append(" SET ");
					commandText.AppendLine("Revision = @New_Revision");
					commandText.AppendLine(", ModificationDate = @ModificationDate");
					var paramModificationDate = 
					new Npgsql.NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
					{
						TypedValue = dataToBase.ModificationDate
					};
					command.Parameters.Add(paramModificationDate);
					commandText.AppendLine(", EventId = @EventId");
					// A null EventId must be sent as DBNull.Value so the column is set to SQL
					// NULL.
					if (dataToBase.EventId.HasValue == false)
					{
						command.Parameters.Add(@"@EventId", NpgsqlTypes.NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add(@"@EventId", NpgsqlTypes.NpgsqlDbType.Bigint).Value = dataToBase.EventId;
					}
					commandText.AppendLine(", Data = @Data");
					// A null byte array is sent as DBNull.Value, so the column becomes NULL. An
					// empty array is sent as is.
					if (dataToBase.Data == null)
					{
						command.Parameters.Add(@"@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add(@"@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = dataToBase.Data;
					}
					// Both Id and the old revision must match. This is what makes the update
					// conditional on the caller having seen the latest state.
					commandText.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
					command.CommandText = commandText.ToString();
					// The old revision comes from the caller's data, not from dataToBase.
					// dataToBase already carries the new value.
					var paramOldRevision = 
					new Npgsql.NpgsqlParameter<long>("@Old_Revision", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = data.Revision
					};
					command.Parameters.Add(paramOldRevision);
					var paramNewRevision = 
					new Npgsql.NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = dataToBase.Revision
					};
					command.Parameters.Add(paramNewRevision);
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = data.Id
					};
					command.Parameters.Add(paramId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					// Optimistic concurrency check. Any row count other than 1 means the stored
					// revision no longer equals data.Revision, or the row does not exist. The
					// throw skips the cache update below, so the cache never holds a state the
					// table rejected.
					if (await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false) != 1)
					{
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{dataToBase.Id}' маппером '{MapperId}'.");
					}
				}
				// Смарт-кэш.
				AddActualState(typedSession, dataToBase);
				return dataToBase;
			}
			catch (Exception exception)
			{
				Exception wrapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
															.ConfigureAwait(false);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}

		#endregion

		#region Insert

		/// <summary>
		/// Добавить коллекцию объектов в хранилище данных.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="data">Данные для новых объектов.</param>
		public virtual void BulkInsert(
			IMappersSession session,
			IEnumerable<TachographNkmActivateSnapshotDtoNew> data)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// The whole collection is handed to a new
				// BulkInsertDataReaderTachographNkmActivateSnapshot. Unlike New, this path adds
				// nothing to the actual-state cache.
				var reader = new BulkInsertDataReaderTachographNkmActivateSnapshot();
				reader.Insert(typedSession, data);
			}
			catch (Exception exception)
			{
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		
		/// <summary>
		/// Асинхронно добавить коллекцию объектов в хранилище данных.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="data">Данные для новых объектов.</param>
		/// <param name="cancellationToken">Маркер отмены задачи.</param>
		public virtual async ValueTask BulkInsertAsync(
			IMappersSession session,
			IEnumerable<TachographNkmActivateSnapshotDtoNew> data,
			CancellationToken cancellationToken = default)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// The whole collection is handed to a new
				// BulkInsertDataReaderTachographNkmActivateSnapshot. Unlike NewAsync, this path
				// adds nothing to the actual-state cache.
				var reader = new BulkInsertDataReaderTachographNkmActivateSnapshot();
				await reader.InsertAsync(typedSession, data, cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				Exception wrapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
															.ConfigureAwait(false);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		
		/// <summary>
		/// Вставить данные в таблицу в хранилище. Идентификатор должен обеспечиваться выше.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="data">Данные для добавляемой в таблицу строки.</param>
		/// <returns>Идентификационные данные добавленной в таблицу строки.</returns>
		/// <exception cref="ArgumentNullException">Если session и/или data равно null.</exception>
		public virtual TachographNkmActivateSnapshotDtoActual New(
			IMappersSession session,
			TachographNkmActivateSnapshotDtoNew data)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// A new row always starts at Constants.StartRevision. The id is taken from the
				// caller and is not generated here.
				var dataToBase = new TachographNkmActivateSnapshotDtoActual
				{
					Id = data.Id,
					Revision = Constants.StartRevision,
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					EventId = data.EventId,
					Data = data.Data,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
				};
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = 
					@"INSERT INTO " + TableName + @"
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
					var paramCreateDate = 
					new Npgsql.NpgsqlParameter<System.DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
					{
						TypedValue = dataToBase.CreateDate
					};
					command.Parameters.Add(paramCreateDate);
					var paramModificationDate = 
					new Npgsql.NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
					{
						TypedValue = dataToBase.ModificationDate
					};
					command.Parameters.Add(paramModificationDate);
					if (dataToBase.EventId.HasValue == false)
					{
						command.Parameters.Add(@"@EventId", NpgsqlTypes.NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add(@"@EventId", NpgsqlTypes.NpgsqlDbType.Bigint).Value = dataToBase.EventId;
					}
					if (dataToBase.Data == null)
					{
						command.Parameters.Add(@"@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add(@"@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = dataToBase.Data;
					}
					var paramTachographId = 
					new Npgsql.NpgsqlParameter<long>("@TachographId", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = dataToBase.TachographId
					};
					command.Parameters.Add(paramTachographId);
					var paramCustomerId = 
					new Npgsql.NpgsqlParameter<long>("@CustomerId", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = dataToBase.CustomerId
					};
					command.Parameters.Add(paramCustomerId);
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = data.Id
					};
					command.Parameters.Add(paramId);
					var paramRevision = 
					new Npgsql.NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = Constants.StartRevision
					};
					command.Parameters.Add(paramRevision);
					command.Prepare();
					// The affected row count is not checked. Any failure reaches the caller only
					// as an exception routed through the exception policy. The cache is updated
					// only after the insert has executed.
					command.ExecuteNonQuery();
				}
				// Смарт-кэш.
				AddActualState(typedSession, dataToBase);
				return dataToBase;
			}
			catch (Exception exception)
			{
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		
		/// <summary>
		/// Асинхронно вставить данные в таблицу в хранилище. Идентификатор должен обеспечиваться выше.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="data">Данные для добавляемой в таблицу строки.</param>
		/// <param name="cancellationToken">Маркер отмены задачи.</param>
		/// <returns>Идентификационные данные добавленной в таблицу строки.</returns>
		/// <exception cref="ArgumentNullException">Если session и/или data равно null.</exception>
		public virtual async ValueTask<TachographNkmActivateSnapshotDtoActual> NewAsync(
			IMappersSession session,
			TachographNkmActivateSnapshotDtoNew data,
			CancellationToken cancellationToken = default)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (data == null) throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// A new row always starts at Constants.StartRevision. The id is taken from the
				// caller and is not generated here.
				var dataToBase = new TachographNkmActivateSnapshotDtoActual
				{
					Id = data.Id,
					Revision = Constants.StartRevision,
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					EventId = data.EventId,
					Data = data.Data,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
				};
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = 
					@"INSERT INTO " + TableName + @"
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
					var paramCreateDate = 
					new Npgsql.NpgsqlParameter<System.DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
					{
						TypedValue = dataToBase.CreateDate
					};
					command.Parameters.Add(paramCreateDate);
					var paramModificationDate = 
					new Npgsql.NpgsqlParameter<System.DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp)
					{
						TypedValue = dataToBase.ModificationDate
					};
					command.Parameters.Add(paramModificationDate);
					if (dataToBase.EventId.HasValue == false)
					{
						command.Parameters.Add(@"@EventId", NpgsqlTypes.NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add(@"@EventId", NpgsqlTypes.NpgsqlDbType.Bigint).Value = dataToBase.EventId;
					}
					if (dataToBase.Data == null)
					{
						command.Parameters.Add(@"@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add(@"@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = dataToBase.Data;
					}
					var paramTachographId = 
					new Npgsql.NpgsqlParameter<long>("@TachographId", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = dataToBase.TachographId
					};
					command.Parameters.Add(paramTachographId);
					var paramCustomerId = 
					new Npgsql.NpgsqlParameter<long>("@CustomerId", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = dataToBase.CustomerId
					};
					command.Parameters.Add(paramCustomerId);
					var paramId = 
					new Npgsql.NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = data.Id
					};
					command.Parameters.Add(paramId);
					var paramRevision = 
					new Npgsql.NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = Constants.StartRevision
					};
					command.Parameters.Add(paramRevision);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					// The affected row count is not checked. Any failure reaches the caller only
					// as an exception routed through the exception policy. The cache is updated
					// only after the insert has executed.
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				}
				// Смарт-кэш.
				AddActualState(typedSession, dataToBase);
				return dataToBase;
			}
			catch (Exception exception)
			{
				Exception wrapped = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
															.ConfigureAwait(false);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		#endregion

		#region Select

		/// <summary>
		/// Получить перечислитель операций 'Снимок - активация НКМ' по всем значениям.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="selectFilter">Фильтр выбора объектов из хранилища или null, если контекст
		/// не предполагает фильтрации.</param>
		/// <returns>Перечислитель по значениям 'Снимок - активация НКМ'.</returns>
		/// <remarks>Закрывайте перечислитель, как только закончили с ним работу.</remarks>
		public virtual IEnumerable<TachographNkmActivateSnapshotDtoActual> GetEnumerator(
			IMappersSession session,
			SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null)
		{
			// This method is an iterator. The null check and the query run on the first MoveNext,
			// not when the method is called.
			if (session == null) throw new ArgumentNullException(nameof(session));
			Npgsql.NpgsqlCommand? command = null;
			try
			{
				try
				{
					var typedSession = (IPostgreSqlMappersSession)session;
					command = typedSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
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
FROM " + TableName;
					// ExpandCommand appends the optional filter to the base SELECT. A filter that
					// is not an IPostgreSqlMapperSelectFilter becomes null through the "as" cast.
					ExpandCommand(command, null, null, null, selectFilter as IPostgreSqlMapperSelectFilter);
				}
				catch (Exception exception)
				{
					Exception wrapped = m_exceptionPolicy.Apply(exception);
					if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
					throw wrapped;
				}
				// The reader is declared outside the try so that the finally block can reach it,
				// even if the command fails before the reader is created.
				Npgsql.NpgsqlDataReader? reader = null;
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
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
													   System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexes(
							reader,
							out indexId,
							out indexRevision,
							out indexCreateDate,
							out indexModificationDate,
							out indexEventId,
							out indexData,
							out indexTachographId,
							out indexCustomerId);
					}
					catch (Exception exception)
					{
						Exception wrapped = m_exceptionPolicy.Apply(exception);
						if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
						throw wrapped;
					}
					while (true)
					{
						TachographNkmActivateSnapshotDtoActual arg0;
						try
						{
							if (reader.Read() == false) break;
							arg0 = Read(
								reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexEventId,
								indexData,
								indexTachographId,
								indexCustomerId);
							// Обновить счётчик в соответствии с актуальным состоянием.
							SeedRevision(arg0.Revision);
						}
						catch (Exception exception)
						{
							Exception wrapped = m_exceptionPolicy.Apply(exception);
							if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
							throw wrapped;
						}
						// The yield sits outside the try/catch, because C# forbids yield return
						// inside a try block that has a catch clause. The reader and the command
						// stay open between items. They are released by the finally blocks when
						// enumeration ends or the enumerator is disposed.
						yield return arg0;
					}
				}
				finally
				{
					// The finally blocks release the reader before the command, in the reverse
					// order of creation.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}
		
		/// <summary>
		/// Получить перечислитель операций 'Снимок - активация НКМ' по всем значениям. Идентификатор предполагается действительным.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="selectFilter">Фильтр выбора объектов из хранилища или null, если контекст
		/// не предполагает фильтрации.</param>
		/// <returns>Перечислитель по значениям 'Снимок - активация НКМ'.</returns>
		/// <remarks>Закрывайте перечислитель, как только закончили с ним работу.</remarks>
		public virtual IEnumerable<TachographNkmActivateSnapshotDtoActual> GetEnumeratorRaw(
			IMappersSession session,
			SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null)
		{
			// This method is an iterator. The null check and the query run on the first MoveNext,
			// not when the method is called.
			if (session == null) throw new ArgumentNullException(nameof(session));
			Npgsql.NpgsqlCommand? command = null;
			try
			{
				try
				{
					var typedSession = (IPostgreSqlMappersSession)session;
					command = typedSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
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
FROM " + TableName;
					// ExpandCommand appends the optional filter to the base SELECT. A filter that
					// is not an IPostgreSqlMapperSelectFilter becomes null through the "as" cast.
					ExpandCommand(command, null, null, null, selectFilter as IPostgreSqlMapperSelectFilter);
				}
				catch (Exception exception)
				{
					Exception wrapped = m_exceptionPolicy.Apply(exception);
					if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
					throw wrapped;
				}
				Npgsql.NpgsqlDataReader? reader = null;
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
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
													   System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexesRaw(
							reader,
							out indexId,
							out indexRevision,
							out indexCreateDate,
							out indexModificationDate,
							out indexEventId,
							out indexData,
							out indexTachographId,
							out indexCustomerId);
					}
					catch (Exception exception)
					{
						Exception wrapped = m_exceptionPolicy.Apply(exception);
						if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
						throw wrapped;
					}
					while (true)
					{
						TachographNkmActivateSnapshotDtoActual arg0;
						try
						{
							if (reader.Read() == false) break;
							arg0 = ReadRaw(
								reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexEventId,
								indexData,
								indexTachographId,
								indexCustomerId);
							// Обновить счётчик в соответствии с актуальным состоянием.
							SeedRevision(arg0.Revision);
						}
						catch (Exception exception)
						{
							Exception wrapped = m_exceptionPolicy.Apply(exception);
							if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
							throw wrapped;
						}
						// The yield sits outside the try/catch, because C# forbids yield return
						// inside a try block that has a catch clause. The reader and command stay
						// open until the enumerator finishes or is disposed.
						yield return arg0;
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
		/// Получить перечислитель операций 'Снимок - активация НКМ'.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="pageIndex">Индекс страницы, начиная с 1. Если меньше 1, то
		/// исключение ArgumentOutOfRangeException.</param>
		/// <param name="pageSize">Размер страницы или произвольный размер. Если меньше 1
		/// или больше 1000, то исключение ArgumentOutOfRangeException.</param>
		/// <param name="selectFilter">Фильтр выбора объектов из хранилища или null, если контекст
		/// не предполагает фильтрации.</param>
		/// <returns>Перечислитель по значениям 'Снимок - активация НКМ'.</returns>
		/// <remarks>Закрывайте перечислитель, как только закончили с ним работу.</remarks>
		public virtual IEnumerable<TachographNkmActivateSnapshotDtoActual> GetEnumeratorPage(
			IMappersSession session,
			int pageIndex,
			int pageSize,
			SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null)
		{
			// This method is an iterator. These argument checks and all the SQL run only when
			// enumeration starts, not when the method is called.
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (pageIndex < 1) throw new ArgumentOutOfRangeException(nameof(pageIndex));
			if (pageSize < 1 || pageSize > 1000) throw new ArgumentOutOfRangeException(nameof(pageSize));
			Npgsql.NpgsqlCommand? command = null;
			try
			{
				try
				{
					var typedSession = (IPostgreSqlMappersSession)session;
					command = typedSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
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
FROM " + TableName;
					var paramSkipCount = 
					new Npgsql.NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = (pageIndex - 1L) * pageSize
					};
					command.Parameters.Add(paramSkipCount);
					var paramPageSize = 
					new Npgsql.NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer)
					{
						TypedValue = pageSize
					};
					command.Parameters.Add(paramPageSize);
					// Pages are ordered by Id descending, so page 1 holds the highest ids. The
					// LIMIT and OFFSET text refers to the two parameters added just above.
					ExpandCommand(
						command,
						null,
						@" Id DESC ",
						@" LIMIT @__PageSize OFFSET @__SkipCount ",
						selectFilter as IPostgreSqlMapperSelectFilter);
				}
				catch (Exception exception)
				{
					Exception wrapped = m_exceptionPolicy.Apply(exception);
					if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
					throw wrapped;
				}
				Npgsql.NpgsqlDataReader? reader = null;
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
						// The session is cast again here, because the typedSession from the
						// earlier block is out of scope. The cast is needed by AddActualState
						// inside the loop.
						typedSession = (IPostgreSqlMappersSession)session;
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
													   System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexes(
							reader,
							out indexId,
							out indexRevision,
							out indexCreateDate,
							out indexModificationDate,
							out indexEventId,
							out indexData,
							out indexTachographId,
							out indexCustomerId);
					}
					catch (Exception exception)
					{
						Exception wrapped = m_exceptionPolicy.Apply(exception);
						if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
						throw wrapped;
					}
					while (true)
					{
						TachographNkmActivateSnapshotDtoActual arg0;
						try
						{
							if (reader.Read() == false) break;
							arg0 = Read(
								reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexEventId,
								indexData,
								indexTachographId,
								indexCustomerId);
							// Обновить счётчик в соответствии с актуальным состоянием.
							SeedRevision(arg0.Revision);
						}
						catch (Exception exception)
						{
							Exception wrapped = m_exceptionPolicy.Apply(exception);
							if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
							throw wrapped;
						}
						// Смарт-кэш.
						AddActualState(typedSession, arg0);
						// The yield sits outside the try/catch, because C# forbids yield return
						// inside a try block that has a catch clause. The reader and command stay
						// open until the enumerator finishes or is disposed.
						yield return arg0;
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
		/// Получить перечислитель идентификаторов операций 'Снимок - активация НКМ'.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="pageIndex">Индекс страницы, начиная с 1. Если меньше 1, то
		/// исключение ArgumentOutOfRangeException.</param>
		/// <param name="pageSize">Размер страницы или произвольный размер. Если меньше 1
		/// или больше 1000, то исключение ArgumentOutOfRangeException.</param>
		/// <param name="selectFilter">Фильтр выбора объектов из хранилища или null, если контекст
		/// не предполагает фильтрации.</param>
		/// <returns>Перечислитель по значениям 'Снимок - активация НКМ'.</returns>
		/// <remarks>Закрывайте перечислитель, как только закончили с ним работу.</remarks>
		public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(
			IMappersSession session,
			int pageIndex,
			int pageSize,
			SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null)
		{
			// This method is an iterator. These argument checks and all the SQL run only when
			// enumeration starts, not when the method is called.
			if (session == null) throw new ArgumentNullException(nameof(session));
			if (pageIndex < 1) throw new ArgumentOutOfRangeException(nameof(pageIndex));
			if (pageSize < 1 || pageSize > 1000) throw new ArgumentOutOfRangeException(nameof(pageSize));
			Npgsql.NpgsqlCommand? command = null;
			try
			{
				try
				{
					var typedSession = (IPostgreSqlMappersSession)session;
					command = typedSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = "SELECT Id FROM " + TableName;
					var paramSkipCount = 
					new Npgsql.NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint)
					{
						TypedValue = (pageIndex - 1L) * pageSize
					};
					command.Parameters.Add(paramSkipCount);
					var paramPageSize = 
					new Npgsql.NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer)
					{
						TypedValue = pageSize
					};
					command.Parameters.Add(paramPageSize);
					// Pages are ordered by Id descending, so page 1 holds the highest ids. The
					// LIMIT and OFFSET text refers to the two parameters added just above.
					ExpandCommand(
						command,
						null,
						@" Id DESC ",
						@" LIMIT @__PageSize OFFSET @__SkipCount ",
						selectFilter as IPostgreSqlMapperSelectFilter);
				}
				catch (Exception exception)
				{
					Exception wrapped = m_exceptionPolicy.Apply(exception);
					if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
					throw wrapped;
				}
				Npgsql.NpgsqlDataReader? reader = null;
				try
				{
					int indexId;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult |
													   System.Data.CommandBehavior.SequentialAccess);
						// Only the Id column is selected, so a single ordinal is enough.
						indexId = reader.GetOrdinal("Id");
					}
					catch (Exception exception)
					{
						Exception wrapped = m_exceptionPolicy.Apply(exception);
						if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
						throw wrapped;
					}
					while (true)
					{
						long arg0;
						try
						{
							if (reader.Read() == false) break;
							// No caching or revision seeding happens here. Only identifiers are
							// returned.
							arg0 = (long)(reader.GetInt64(indexId));
						}
						catch (Exception exception)
						{
							Exception wrapped = m_exceptionPolicy.Apply(exception);
							if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
							throw wrapped;
						}
						// The yield sits outside the try/catch, because C# forbids yield return
						// inside a try block that has a catch clause.
						yield return arg0;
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
		/// Получить количество строк операции 'Снимок - активация НКМ'.
		/// </summary>
		/// <param name="session">Сессия доступа к данным маппера.</param>
		/// <param name="selectFilter">Фильтр выбора объектов из хранилища или null, если контекст
		/// не предполагает фильтрации.</param>
		/// <returns>Значение свойства.</returns>
		public virtual long GetCount(
			IMappersSession session,
			SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null)
		{
			if (session == null) throw new ArgumentNullException(nameof(session));
			try
			{
				using (var command = ((SydeVia.Wattle3.Mappers.PostgreSql.IPostgreSqlMappersSession)session).CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = "SELECT COUNT(*) FROM " + TableName;
					// Only the filter is applied. Counting needs no ordering and no paging.
					ExpandCommand(
						command,
						selectFilter as IPostgreSqlMapperSelectFilter,
						null);
					command.Prepare();
					// COUNT(*) is returned by PostgreSQL as bigint, which is why the scalar can be
					// unboxed straight to long.
					return (long)(command.ExecuteScalar());
				}
			}
			catch (Exception exception)
			{
				Exception wrapped = m_exceptionPolicy.Apply(exception);
				if (wrapped == exception) ExceptionDispatchInfo.Capture(exception).Throw();
				throw wrapped;
			}
		}
		#endregion
	}
}
