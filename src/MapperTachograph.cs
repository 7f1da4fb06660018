/*
 * Maps the PostgreSQL table Tachograph to TachographDtoActual objects through Npgsql commands
 * created on the caller's session. It draws ids from a sequence, checks whether rows or revisions
 * exist, reads single rows, pages or whole result sets, inserts new rows and updates existing
 * ones. Updates use the Revision column for optimistic concurrency: the old revision must still be
 * stored, and a new revision replaces it. Reads and writes report loaded or written rows through
 * SeedRevision and AddActualState, and misses through Remove and RemoveActualState; cached state
 * is consulted before a query only in Get and GetAsync. Each method that takes a session checks
 * its arguments outside its try blocks, then sends any later exception through m_exceptionPolicy.
 */
using System;
using System.Collections.Generic;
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
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Utils;
using SydeVia.Tachograph.Processing.Generated.Interface;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	/// <summary>
	/// Маппер данных состояния доменного объекта 'Тахограф' в БД.
	/// </summary>
	[MapperImplementation("8941dab4-cd94-4853-96c0-efcc4bc0a35d")]
	public class MapperTachograph : 
		BasePostgreSqlMapper<TachographDtoActual>, 
		IMapperTachograph
	{
		/// <summary>
		/// With only these two arguments, C# overload resolution picks this constructor over the
		/// one below, because that one would need its optional parameters filled in; the base
		/// therefore gets no infrastructure monitor and no memory cache.
		/// </summary>
		public MapperTachograph(IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
			: base("Маппер данных состояния доменного объекта 'Тахограф' в БД", 
				  WellknownMappers.Tachograph, 
				  selectFilterFactory, 
				  exceptionPolicy)
		{
		}
		
		/// <summary>
		/// Lets a host pass an infrastructure monitor and a memory cache typed on
		/// TachographDtoActual and long, or leave either as default; both go to the base unchanged,
		/// after the same description and WellknownMappers.Tachograph key as the other constructor.
		/// </summary>
		public MapperTachograph(
			IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
			Wattle3.Infrastructures.Interfaces.Monitors.IInfrastructureMonitorMapper infrastructureMonitor = default,
			Wattle3.Caching.Interfaces.IMemoryCache<
				TachographDtoActual,
				long
				> actualDtoMemoryCache = default)
			: base("Маппер данных состояния доменного объекта 'Тахограф' в БД", 
				  WellknownMappers.Tachograph, 
				  selectFilterFactory, 
				  exceptionPolicy, 
				  infrastructureMonitor,
				  actualDtoMemoryCache)
		{
		}

		#region Properties

		/// <summary>
		/// Наименование таблицы в БД.
		/// </summary>
		public string TableName
		{
			get
			{
				// The SQL texts in this class write the table name inline and do not read this
				// property, so renaming the table means changing this value and every statement
				// below.
				return "Tachograph";
			}
		}

		#endregion

		#region Public methods

		public virtual void Initialize(IMappers mappers)
		{
			// This check sits outside the try block, so the ArgumentNullException reaches the
			// caller directly and never passes through the exception policy; every other method in
			// this class handles its argument checks the same way.
			if (mappers == null)
			{
				throw new ArgumentNullException("mappers");
			}

			try
			{
			}
			catch (Exception exception)
			{
				// The policy may return the same exception or a replacement for it; the same
				// handling is repeated in every catch block of this class.
				var newException = m_exceptionPolicy.Apply(exception);
				// Reference equality, not Equals: returning the very same object is how the policy
				// says the original should be kept.
				if (ReferenceEquals(newException, exception))
				{
					// ExceptionDispatchInfo rethrows the original with its stack trace intact,
					// whereas a plain 'throw exception;' would restart the trace at this frame;
					// Throw does not return, so the line below is not reached in this case.
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				// Reached only when the policy produced a different exception, which is thrown in
				// place of the original.
				throw newException;
			}
		}

		/// <summary>
		/// Получить очередной уникальный идентификатор БД.
		/// </summary>
		public virtual long GetNextId(IMappersSession session)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				// The cast throws InvalidCastException for a session that is not a PostgreSQL
				// mappers session; because it sits inside the try, that exception goes through the
				// policy like any query failure.
				var postgreSqlMappersSession = (IPostgreSqlMappersSession)session;

				using (var command = postgreSqlMappersSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					// NEXTVAL advances the sequence even when the surrounding transaction later
					// rolls back, so ids handed out here may leave gaps in the table but are not
					// returned twice by the sequence.
					command.CommandText = "SELECT NEXTVAL('Sequence_Tachograph');";

					// Prepare makes Npgsql create a server-side prepared statement for this text
					// before it runs; the query methods below prepare the same way.
					command.Prepare();

					// NEXTVAL returns bigint, which Npgsql boxes as long, so the unboxing cast
					// matches exactly.
					return (long)command.ExecuteScalar();
				}
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Draws count ids in one round trip instead of count calls to GetNextId.
		/// </summary>
		public virtual IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			// Zero or negative counts are rejected before any query runs; count also sets the
			// list's initial capacity below.
			if (count <= 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}

			try
			{
				var postgreSqlMappersSession = (IPostgreSqlMappersSession)session;
				// Cancellation is checked here, before the command is created, and again for each
				// row read; ExecuteReader itself receives no token.
				cancellationToken.ThrowIfCancellationRequested();

				using (var command = postgreSqlMappersSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
						"SELECT NEXTVAL('Sequence_Tachograph') AS Id FROM GENERATE_SERIES(1, @count);";
					// Sent as integer to match the int parameter of GENERATE_SERIES.
					command.Parameters.Add("@count", NpgsqlDbType.Integer).Value = count;
					command.Prepare();
					using (var reader =
					       command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						// Resolves the ordinal of the Id alias given in the SELECT text.
						var indexId = reader.GetOrdinal("Id");

						List<long> id = new List<long>(count);
						while (reader.Read())
						{
							// A cancellation here discards the ids read so far, but they are
							// already taken from the sequence and will not be handed out again.
							cancellationToken.ThrowIfCancellationRequested();
							var idNew = reader.GetInt64(indexId);
							id.Add(idNew);
						}

						// Holds exactly one id per row returned by the reader, normally count of
						// them.
						return id;
					}
				}
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Получить очередной уникальный идентификатор БД.
		/// </summary>
		public virtual async ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				var postgreSqlMappersSession = (IPostgreSqlMappersSession)session;

				// Same query as GetNextId, but the command is created and disposed asynchronously;
				// ConfigureAwait(false) keeps continuations off the caller's synchronization
				// context.
				var command = await postgreSqlMappersSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				await using (command.ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText = "SELECT NEXTVAL('Sequence_Tachograph');";

					command.Prepare();

					// ExecuteScalarAsync gets the caller's token, so a cancellation during the
					// query surfaces as an exception that passes through ApplyAsync below.
					var id = (long)await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
					return id;
				}
			}
			catch (Exception exception)
			{
				// The async variant of the policy receives the same token as the query.
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Проверить наличие данных в БД с идентификатором.
		/// </summary>
		public virtual bool Exists(
			IMappersSession session,
			long id
			)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				using (var command = postgreSqlSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					// SELECT 1 with LIMIT 1 only tests presence; no column values are transferred.
					command.CommandText =
@"SELECT 1 FROM Tachograph WHERE (Id = @Id) LIMIT 1";

					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						// True exactly when a row with this id is stored.
						var result = reader.Read();
						if (!result)
						{
							// For a missing row the id is passed to Remove and RemoveActualState,
							// the same calls GetRaw makes on a miss; when the row is found,
							// nothing is changed.
							Remove(id);
							RemoveActualState(postgreSqlSession, id);
						}
						// Returned after the miss handling so callers see the result only once
						// those calls have finished.
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Проверить наличие данных в БД с идентификатором.
		/// </summary>
		public virtual async ValueTask<bool> ExistsAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default
			)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// Same query and miss handling as Exists, with every database step awaited and
				// given the caller's token.
				var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				await using (command.ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT 1 FROM Tachograph WHERE (Id = @Id) LIMIT 1";

					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					// PrepareAsync lets the preparation round trip be cancelled as well.
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					var reader = await command.ExecuteReaderAsync(
						System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
					await using (reader.ConfigureAwait(false))
					{
						// ReadAsync returns false on an empty result, which triggers the same miss
						// handling as the synchronous path.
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
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Проверить наличие данных в БД с идентификатором.
		/// </summary>
		public virtual bool ExistsRaw(
			IMappersSession session,
			long id
			)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				// Runs the same query as Exists and handles a miss the same way; the two methods
				// share one body.
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				using (var command = postgreSqlSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT 1 FROM Tachograph WHERE (Id = @Id) LIMIT 1";

					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
						if (!result)
						{
							Remove(id);
							RemoveActualState(postgreSqlSession, id);
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Проверить наличие данных в БД с идентификатором.
		/// </summary>
		public virtual async ValueTask<bool> ExistsRawAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default
			)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// Async twin of ExistsRaw, matching ExistsAsync step for step.
				var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				await using (command.ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT 1 FROM Tachograph WHERE (Id = @Id) LIMIT 1";

					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					var reader = await command.ExecuteReaderAsync(
						       System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
					await using (reader.ConfigureAwait(false))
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
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Проверить наличие ревизии данных в БД с идентификатором.
		/// </summary>
		public virtual bool ExistsRevision(
			IMappersSession session,
			long id,
			long revision
			)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				using (var command = postgreSqlSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					// True only when the stored row has both this id and this exact revision; a
					// row with the id but a different revision counts as not found.
					command.CommandText =
@"SELECT 1 FROM Tachograph WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					var parameterRevision =
						new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
					command.Parameters.Add(parameterRevision);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
						if (result)
						{
							// Row found with the asked revision but the cache holds another one:
							// for example, cached revision 7 and asked revision 8 found in the
							// table, so the cached state is older than the row and is dropped
							// through Remove and RemoveActualState.
							if (TryGetFromCache(id, out var cachedState)) // data is newer then cached one (cached is obsolete) then reset
							{
								if (cachedState.Revision != revision)
								{
									Remove(id);
									RemoveActualState(postgreSqlSession, id);
								}
							}
						}
						else
						{
							// No row with this id and revision: if the cache still holds exactly
							// that revision, the cache refers to a version that is no longer
							// stored and is dropped.
							if (TryGetFromCache(id, out var cachedState)) // data is stale then reset
							{
								// Only a cached revision equal to the one asked for is reset; a
								// cache holding some other revision is left alone because this
								// query says nothing about it.
								if (cachedState.Revision == revision)
								{
									Remove(id);
									RemoveActualState(postgreSqlSession, id);
								}
							}
						}
						// The return value reflects only the database, never the cache contents.
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Проверить наличие ревизии данных в БД с идентификатором.
		/// </summary>
		public virtual async ValueTask<bool> ExistsRevisionAsync(
			IMappersSession session,
			long id,
			long revision,
			CancellationToken cancellationToken = default
			)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				await using (command.ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT 1 FROM Tachograph WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";

					// Same two parameters and the same cache handling as ExistsRevision, awaited
					// with the caller's token.
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					var parameterRevision =
						new NpgsqlParameter<long>("@Revision", NpgsqlDbType.Bigint) { TypedValue = revision };
					command.Parameters.Add(parameterRevision);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					var reader = await command.ExecuteReaderAsync(
						        System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
					await using (reader.ConfigureAwait(false))
					{
						var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
						if (result)
						{
							// Same rule as the synchronous method: the row exists at this
							// revision, so a cached state with a different revision is dropped.
							if (TryGetFromCache(id, out var cachedState)) // data is newer then cached one (cached is obsolete) then reset
							{
								if (cachedState.Revision != revision)
								{
									Remove(id);
									RemoveActualState(typedSession, id);
								}
							}
						}
						else
						{
							// Same rule as the synchronous method: the row is missing at this
							// revision, so a cache still holding that revision is dropped.
							if (TryGetFromCache(id, out var cachedState)) // data is stale then reset
							{
								if (cachedState.Revision == revision)
								{
									Remove(id);
									RemoveActualState(typedSession, id);
								}
							}
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Looks up each column ordinal by name once per reader, so every row is then read by
		/// integer index; a column missing from the SELECT makes GetOrdinal throw before any row is
		/// built.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexesRaw(
			NpgsqlDataReader reader,
			out int indexId,
			out int indexRevision,
			out int indexCreateDate,
			out int indexModificationDate,
			out int indexSerialNumber,
			out int indexSerialDisplayNumber1,
			out int indexSerialDisplayNumber2,
			out int indexCustomerProfileId,
			out int indexCustomerId
			)
		{
			// Names match the select lists of GetRaw and GetEnumeratorRaw; a column renamed in
			// those queries must be renamed here too.
			indexId = reader.GetOrdinal("Id");
			indexRevision = reader.GetOrdinal("Revision");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexModificationDate = reader.GetOrdinal("ModificationDate");
			indexSerialNumber = reader.GetOrdinal("SerialNumber");
			indexSerialDisplayNumber1 = reader.GetOrdinal("SerialDisplayNumber1");
			indexSerialDisplayNumber2 = reader.GetOrdinal("SerialDisplayNumber2");
			indexCustomerProfileId = reader.GetOrdinal("CustomerProfileId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
		}

		/// <summary>
		/// Body identical to GetColumnIndexesRaw; Get, GetAsync, GetEnumerator and
		/// GetEnumeratorPage use this one, while GetRaw, GetRawAsync and GetEnumeratorRaw use the
		/// Raw one.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexes(
			NpgsqlDataReader reader,
			out int indexId,
			out int indexRevision,
			out int indexCreateDate,
			out int indexModificationDate,
			out int indexSerialNumber,
			out int indexSerialDisplayNumber1,
			out int indexSerialDisplayNumber2,
			out int indexCustomerProfileId,
			out int indexCustomerId
			)
		{
			indexId = reader.GetOrdinal("Id");
			indexRevision = reader.GetOrdinal("Revision");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexModificationDate = reader.GetOrdinal("ModificationDate");
			indexSerialNumber = reader.GetOrdinal("SerialNumber");
			indexSerialDisplayNumber1 = reader.GetOrdinal("SerialDisplayNumber1");
			indexSerialDisplayNumber2 = reader.GetOrdinal("SerialDisplayNumber2");
			indexCustomerProfileId = reader.GetOrdinal("CustomerProfileId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
		}

		/// <summary>
		/// Builds a new DTO from the reader's current row. Every caller opens its reader with
		/// CommandBehavior.SequentialAccess, under which Npgsql only allows columns to be read in
		/// increasing ordinal order, so the reads here follow the select-list order; reordering
		/// them would make reading fail.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographDtoActual ReadRaw(
			NpgsqlDataReader reader,
			int indexId,
			int indexRevision,
			int indexCreateDate,
			int indexModificationDate,
			int indexSerialNumber,
			int indexSerialDisplayNumber1,
			int indexSerialDisplayNumber2,
			int indexCustomerProfileId,
			int indexCustomerId
			)
		{
			var data = new TachographDtoActual();
			data.Id = reader.GetInt64(indexId);
			data.Revision = reader.GetInt64(indexRevision);
			// The timestamptz columns are written as TimestampTz by New and Update and read back
			// here as DateTime.
			data.CreateDate = reader.GetDateTime(indexCreateDate);
			data.ModificationDate = reader.GetDateTime(indexModificationDate);
			data.SerialNumber = reader.GetInt64(indexSerialNumber);
			// GetString throws on a NULL value, so both display-number columns are read as if they
			// are never NULL.
			data.SerialDisplayNumber1 = reader.GetString(indexSerialDisplayNumber1);
			data.SerialDisplayNumber2 = reader.GetString(indexSerialDisplayNumber2);
			// Only the two customer columns accept NULL; a NULL becomes default, which is a null
			// nullable long, and Update and New turn that back into DBNull.Value when writing.
			if (reader.IsDBNull(indexCustomerProfileId))
			{
				data.CustomerProfileId = default;
			}
			else
			{
				data.CustomerProfileId = reader.GetInt64(indexCustomerProfileId);
			}
			if (reader.IsDBNull(indexCustomerId))
			{
				data.CustomerId = default;
			}
			else
			{
				data.CustomerId = reader.GetInt64(indexCustomerId);
			}
			return data;
		}

		/// <summary>
		/// Same body as ReadRaw; which of the two a caller uses follows the pairing described at
		/// GetColumnIndexes.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographDtoActual Read(
			NpgsqlDataReader reader,
			int indexId,
			int indexRevision,
			int indexCreateDate,
			int indexModificationDate,
			int indexSerialNumber,
			int indexSerialDisplayNumber1,
			int indexSerialDisplayNumber2,
			int indexCustomerProfileId,
			int indexCustomerId
			)
		{
			var data = new TachographDtoActual();
			data.Id = reader.GetInt64(indexId);
			data.Revision = reader.GetInt64(indexRevision);
			data.CreateDate = reader.GetDateTime(indexCreateDate);
			data.ModificationDate = reader.GetDateTime(indexModificationDate);
			data.SerialNumber = reader.GetInt64(indexSerialNumber);
			data.SerialDisplayNumber1 = reader.GetString(indexSerialDisplayNumber1);
			data.SerialDisplayNumber2 = reader.GetString(indexSerialDisplayNumber2);
			if (reader.IsDBNull(indexCustomerProfileId))
			{
				data.CustomerProfileId = default;
			}
			else
			{
				data.CustomerProfileId = reader.GetInt64(indexCustomerProfileId);
			}
			if (reader.IsDBNull(indexCustomerId))
			{
				data.CustomerId = default;
			}
			else
			{
				data.CustomerId = reader.GetInt64(indexCustomerId);
			}
			return data;
		}

		/// <summary>
		/// Получить данные из БД по идентификатору.
		/// </summary>
		public virtual TachographDtoActual Get(IHostMappersSession hostMappersSession, long id)
		{
			// Takes a host session rather than a mappers session; the mappers session is fetched
			// from it only after the cache lookup misses.
			if (hostMappersSession == null)
			{
				throw new ArgumentNullException("hostMappersSession");
			}

			try
			{
				// A hit from TryGetFromCache is returned as is, with no database round trip and no
				// revision check against the table.
				if (TryGetFromCache(id, out var cachedState))
				{
					return cachedState;
				}
				
				// GetMappersSession is called only on a cache miss, so a hit never touches the
				// connection.
				var postgreSqlSession = (IPostgreSqlMappersSession)hostMappersSession.GetMappersSession();

				using (var command = postgreSqlSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
SerialNumber,
SerialDisplayNumber1,
SerialDisplayNumber2,
CustomerProfileId,
CustomerId
FROM Tachograph WHERE
(Id = @Id)";

					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						// Column ordinals are resolved only after the first Read succeeds; an
						// empty result never needs them.
						if (reader.Read())
						{
							GetColumnIndexes(reader, 
								out var indexId,
								out var indexRevision,
								out var indexCreateDate,
								out var indexModificationDate,
								out var indexSerialNumber,
								out var indexSerialDisplayNumber1,
								out var indexSerialDisplayNumber2,
								out var indexCustomerProfileId,
								out var indexCustomerId
								);
							var state = Read(reader, 
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexSerialNumber,
								indexSerialDisplayNumber1,
								indexSerialDisplayNumber2,
								indexCustomerProfileId,
								indexCustomerId
								);
							// SeedRevision is given the revision just loaded, and AddActualState
							// the loaded state, before the state is returned.
							SeedRevision(state.Revision);
							AddActualState(postgreSqlSession, state);
							return state;
						}
						else
						{
							// Unlike GetRaw, a miss here returns null without calling Remove or
							// RemoveActualState.
							return null;
						}
					}
				}
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}
		
		/// <summary>
		/// Получить данные из БД по идентификатору.
		/// </summary>
		public virtual async ValueTask<TachographDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default)
		{
			if (hostMappersSession == null)
			{
				throw new ArgumentNullException("hostMappersSession");
			}

			try
			{
				// Same cache-first flow as Get; a hit returns without awaiting anything.
				if (TryGetFromCache(id, out var cachedState))
				{
					return cachedState;
				}
				
				// The mappers session is obtained asynchronously, and only on a cache miss.
				var typedSession = (IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false);

				var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				await using (command.ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
SerialNumber,
SerialDisplayNumber1,
SerialDisplayNumber2,
CustomerProfileId,
CustomerId
FROM Tachograph WHERE
(Id = @Id)";

					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					var reader = await command.ExecuteReaderAsync(
						       System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
					await using (reader.ConfigureAwait(false))
					{
						// Same row handling as Get, with the read awaited under the caller's
						// token.
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
						{
							GetColumnIndexes(reader, 
								out var indexId,
								out var indexRevision,
								out var indexCreateDate,
								out var indexModificationDate,
								out var indexSerialNumber,
								out var indexSerialDisplayNumber1,
								out var indexSerialDisplayNumber2,
								out var indexCustomerProfileId,
								out var indexCustomerId
								);
							var state = Read(reader, 
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexSerialNumber,
								indexSerialDisplayNumber1,
								indexSerialDisplayNumber2,
								indexCustomerProfileId,
								indexCustomerId
								);
							SeedRevision(state.Revision);
							AddActualState(typedSession, state);
							return state;
						}
						else
						{
							// A miss returns null and, as in Get, leaves the cache untouched.
							return null;
						}
					}
				}
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Получить данные из БД по идентификатору.
		/// </summary>
		public virtual TachographDtoActual GetRaw(IMappersSession session, long id)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				// Unlike Get, this method skips TryGetFromCache and always queries the database.
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				using (var command = postgreSqlSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
SerialNumber,
SerialDisplayNumber1,
SerialDisplayNumber2,
CustomerProfileId,
CustomerId
FROM Tachograph WHERE (Id = @Id)";

					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
					{
						if (reader.Read())
						{
							GetColumnIndexesRaw(reader, 
								out var indexId,
								out var indexRevision,
								out var indexCreateDate,
								out var indexModificationDate,
								out var indexSerialNumber,
								out var indexSerialDisplayNumber1,
								out var indexSerialDisplayNumber2,
								out var indexCustomerProfileId,
								out var indexCustomerId
								);
							var state = ReadRaw(reader, 
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexSerialNumber,
								indexSerialDisplayNumber1,
								indexSerialDisplayNumber2,
								indexCustomerProfileId,
								indexCustomerId
								);
							// A loaded row is passed to SeedRevision and AddActualState, exactly
							// as in Get.
							SeedRevision(state.Revision);
							AddActualState(postgreSqlSession, state);
							return state;
						}
						else
						{
							// A missing row calls Remove and RemoveActualState before returning
							// null, so any state kept for the id is dropped as in Exists.
							Remove(id);
							RemoveActualState(postgreSqlSession, id);
							return null;
						}
					}
				}
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}
		
		/// <summary>
		/// Получить данные из БД по идентификатору.
		/// </summary>
		public virtual async ValueTask<TachographDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				// Async twin of GetRaw: no cache lookup, every database step awaited.
				var typedSession = (IPostgreSqlMappersSession)session;

				var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				await using (command.ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
SerialNumber,
SerialDisplayNumber1,
SerialDisplayNumber2,
CustomerProfileId,
CustomerId
FROM Tachograph WHERE (Id = @Id)";

					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					var reader = await command.ExecuteReaderAsync(
						       System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
					await using (reader.ConfigureAwait(false))
					{
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
						{
							GetColumnIndexesRaw(reader, 
								out var indexId,
								out var indexRevision,
								out var indexCreateDate,
								out var indexModificationDate,
								out var indexSerialNumber,
								out var indexSerialDisplayNumber1,
								out var indexSerialDisplayNumber2,
								out var indexCustomerProfileId,
								out var indexCustomerId
								);
							var state = ReadRaw(reader, 
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexSerialNumber,
								indexSerialDisplayNumber1,
								indexSerialDisplayNumber2,
								indexCustomerProfileId,
								indexCustomerId
								);
							SeedRevision(state.Revision);
							AddActualState(typedSession, state);
							return state;
						}
						else
						{
							// Same miss handling as GetRaw: Remove and RemoveActualState, then
							// null.
							Remove(id);
							RemoveActualState(typedSession, id);
							return null;
						}
					}
				}
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Обновить данные.
		/// </summary>
		public virtual TachographDtoActual Update(IMappersSession session, TachographDtoChanged data)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				// The returned DTO gets a fresh revision from NewRevision and copies the other
				// fields from data. CreateDate, SerialNumber and the two display numbers are not
				// written by the UPDATE below, so the values returned for them are the caller's,
				// not re-read from the row.
				var result = new TachographDtoActual
				{
					Id = data.Id,
					Revision = NewRevision(),// new revision,
					CreateDate = data.CreateDate,// not changed
					ModificationDate = data.ModificationDate,
					SerialNumber = data.SerialNumber,// not changed
					SerialDisplayNumber1 = data.SerialDisplayNumber1,// not changed
					SerialDisplayNumber2 = data.SerialDisplayNumber2,// not changed
					CustomerProfileId = data.CustomerProfileId,
					CustomerId = data.CustomerId
				};

				using (var command = postgreSqlSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					var stringBuilder = new StringBuilder();
					// For example, the finished text reads: UPDATE Tachograph SET Revision =
					// @New_Revision, then ModificationDate, CustomerProfileId and CustomerId on
					// separate lines, then WHERE (Id = @Id) AND (Revision = @Old_Revision).
					stringBuilder.Append("UPDATE Tachograph SET ");
					stringBuilder.AppendLine("Revision = @New_Revision");
					stringBuilder.AppendLine(", ModificationDate = @ModificationDate");
					// Stored as timestamptz, matching how New writes the column.
					var parameterModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.TimestampTz) { TypedValue = result.ModificationDate };
					command.Parameters.Add(parameterModificationDate);
					stringBuilder.AppendLine(", CustomerProfileId = @CustomerProfileId");
					// A null nullable long is sent as DBNull.Value, which Npgsql writes as SQL
					// NULL; the else branch sends the boxed value.
					if (!result.CustomerProfileId.HasValue)
					{
						command.Parameters.Add("@CustomerProfileId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@CustomerProfileId", NpgsqlDbType.Bigint).Value = result.CustomerProfileId;
					}
					stringBuilder.AppendLine(", CustomerId = @CustomerId");
					if (!result.CustomerId.HasValue)
					{
						command.Parameters.Add("@CustomerId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@CustomerId", NpgsqlDbType.Bigint).Value = result.CustomerId;
					}
					// The Revision condition is the concurrency guard: the row is changed only if
					// it still holds the revision the caller read.
					stringBuilder.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
					command.CommandText = stringBuilder.ToString();
					// Old revision comes from the caller's data and the new one from result, so
					// these two values always differ in role even if a caller passes stale data.
					var parameterOldRevision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
					command.Parameters.Add(parameterOldRevision);
					var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
					command.Parameters.Add(parameterNewRevision);
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					// Example: data.Revision is 5. If the row still has revision 5, one row
					// changes and the method goes on. If another writer already moved it to a
					// different revision, or the row is gone, zero rows change and an
					// InvalidOperationException naming the id and MapperId is thrown, then passed
					// through the policy.
					if (command.ExecuteNonQuery() != 1)
					{
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
					}
				}
				// AddActualState is reached only after exactly one row was updated, so a failed
				// update never records the new revision.
				AddActualState(postgreSqlSession, result);
				return result;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Обновить данные.
		/// </summary>
		public virtual async ValueTask<TachographDtoActual> UpdateAsync(IMappersSession session, TachographDtoChanged data, CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// Same DTO construction as Update: new revision from NewRevision, other fields
				// copied from data.
				var result = new TachographDtoActual
				{
					Id = data.Id,
					Revision = NewRevision(),// new revision,
					CreateDate = data.CreateDate,// not changed
					ModificationDate = data.ModificationDate,
					SerialNumber = data.SerialNumber,// not changed
					SerialDisplayNumber1 = data.SerialDisplayNumber1,// not changed
					SerialDisplayNumber2 = data.SerialDisplayNumber2,// not changed
					CustomerProfileId = data.CustomerProfileId,
					CustomerId = data.CustomerId
				};

				var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				await using (command.ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					var stringBuilder = new StringBuilder();
					stringBuilder.Append("UPDATE Tachograph SET ");
					stringBuilder.AppendLine("Revision = @New_Revision");
					stringBuilder.AppendLine(", ModificationDate = @ModificationDate");
					var parameterModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.TimestampTz) { TypedValue = result.ModificationDate };
					command.Parameters.Add(parameterModificationDate);
					stringBuilder.AppendLine(", CustomerProfileId = @CustomerProfileId");
					if (!result.CustomerProfileId.HasValue)
					{
						command.Parameters.Add("@CustomerProfileId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@CustomerProfileId", NpgsqlDbType.Bigint).Value = result.CustomerProfileId;
					}
					stringBuilder.AppendLine(", CustomerId = @CustomerId");
					if (!result.CustomerId.HasValue)
					{
						command.Parameters.Add("@CustomerId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@CustomerId", NpgsqlDbType.Bigint).Value = result.CustomerId;
					}
					stringBuilder.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
					command.CommandText = stringBuilder.ToString();
					var parameterOldRevision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlDbType.Bigint) { TypedValue = data.Revision };
					command.Parameters.Add(parameterOldRevision);
					var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = result.Revision };
					command.Parameters.Add(parameterNewRevision);
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(parameterId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					// Same one-row check as Update, with the statement run asynchronously under
					// the caller's token.
					if (await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false) != 1)
					{
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
					}
				}
				// Reached only after the row-count check passed.
				AddActualState(typedSession, result);
				return result;
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Passes the whole sequence to a new BulkInsertDataReaderTachograph. Nothing here calls
		/// AddActualState or SeedRevision for the inserted rows, unlike New.
		/// </summary>
		public virtual void BulkInsert(IMappersSession session, IEnumerable<TachographDtoNew> data)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				var bulkInsertDataReader = new BulkInsertDataReaderTachograph();
				// The data sequence is not enumerated or checked here; that is left to the insert
				// call.
				bulkInsertDataReader.Insert(typedSession, data);
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Async twin of BulkInsert with the same hand-off and the same lack of state calls.
		/// </summary>
		public virtual async ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographDtoNew> data,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				var bulkInsertDataReader = new BulkInsertDataReaderTachograph();
				await bulkInsertDataReader.InsertAsync(typedSession, data, cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Сохранить данные.
		/// </summary>
		public virtual TachographDtoActual New(IMappersSession session, TachographDtoNew data)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				// A new row always starts at Constants.StartRevision; later Update calls replace
				// it with values from NewRevision.
				var result = new TachographDtoActual
				{
					Id = data.Id,
					Revision = Constants.StartRevision,// start revision,
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					SerialNumber = data.SerialNumber,
					SerialDisplayNumber1 = data.SerialDisplayNumber1,
					SerialDisplayNumber2 = data.SerialDisplayNumber2,
					CustomerProfileId = data.CustomerProfileId,
					CustomerId = data.CustomerId
				};
				
				using (var command = postgreSqlSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"INSERT INTO Tachograph
(
Id,
Revision,
CreateDate,
ModificationDate,
SerialNumber,
SerialDisplayNumber1,
SerialDisplayNumber2,
CustomerProfileId,
CustomerId
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@ModificationDate,
@SerialNumber,
@SerialDisplayNumber1,
@SerialDisplayNumber2,
@CustomerProfileId,
@CustomerId
)";
					// Dates go as TimestampTz and the serial number as Bigint through typed
					// parameters; the text and nullable columns use untyped Value assignment.
					var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.TimestampTz) { TypedValue = result.CreateDate };
					command.Parameters.Add(parameterCreateDate);
					var parameterModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.TimestampTz) { TypedValue = result.ModificationDate };
					command.Parameters.Add(parameterModificationDate);
					var parameterSerialNumber = new NpgsqlParameter<long>("@SerialNumber", NpgsqlDbType.Bigint) { TypedValue = result.SerialNumber };
					command.Parameters.Add(parameterSerialNumber);
					command.Parameters.Add("@SerialDisplayNumber1", NpgsqlDbType.Text).Value = result.SerialDisplayNumber1;
					command.Parameters.Add("@SerialDisplayNumber2", NpgsqlDbType.Text).Value = result.SerialDisplayNumber2;
					// Same null-to-DBNull.Value mapping for the two customer columns as in Update.
					if (!result.CustomerProfileId.HasValue )
					{
						command.Parameters.Add("@CustomerProfileId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@CustomerProfileId", NpgsqlDbType.Bigint).Value = result.CustomerProfileId;
					}
					if (!result.CustomerId.HasValue )
					{
						command.Parameters.Add("@CustomerId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@CustomerId", NpgsqlDbType.Bigint).Value = result.CustomerId;
					}
					// Id is taken from data as is; the INSERT does not draw one from
					// Sequence_Tachograph, so the caller supplies it, for example from GetNextId
					// or GetNextIds.
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(parameterId);
					// @New_Revision uses the same StartRevision as result.Revision, so the stored
					// row and the returned DTO agree.
					var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
					command.Parameters.Add(parameterNewRevision);
					command.Prepare();
					// The affected-row count is not inspected; a failed insert is detected only
					// through the exception ExecuteNonQuery raises, which then goes through the
					// policy.
					command.ExecuteNonQuery();
				}
				// Reached only after the insert completed, so a failed insert never reaches
				// AddActualState.
				AddActualState(postgreSqlSession, result);
				return result;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}
		
		/// <summary>
		/// Сохранить данные.
		/// </summary>
		public virtual async ValueTask<TachographDtoActual> NewAsync(IMappersSession session, TachographDtoNew data, CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// Same DTO and parameter set as New, with preparation and execution awaited.
				var result = new TachographDtoActual
				{
					Id = data.Id,
					Revision = Constants.StartRevision,// start revision,
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					SerialNumber = data.SerialNumber,
					SerialDisplayNumber1 = data.SerialDisplayNumber1,
					SerialDisplayNumber2 = data.SerialDisplayNumber2,
					CustomerProfileId = data.CustomerProfileId,
					CustomerId = data.CustomerId
				};
				
				var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				await using (command.ConfigureAwait(false))
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"INSERT INTO Tachograph
(
Id,
Revision,
CreateDate,
ModificationDate,
SerialNumber,
SerialDisplayNumber1,
SerialDisplayNumber2,
CustomerProfileId,
CustomerId
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@ModificationDate,
@SerialNumber,
@SerialDisplayNumber1,
@SerialDisplayNumber2,
@CustomerProfileId,
@CustomerId
)";
					var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.TimestampTz) { TypedValue = result.CreateDate };
					command.Parameters.Add(parameterCreateDate);
					var parameterModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.TimestampTz) { TypedValue = result.ModificationDate };
					command.Parameters.Add(parameterModificationDate);
					var parameterSerialNumber = new NpgsqlParameter<long>("@SerialNumber", NpgsqlDbType.Bigint) { TypedValue = result.SerialNumber };
					command.Parameters.Add(parameterSerialNumber);
					command.Parameters.Add("@SerialDisplayNumber1", NpgsqlDbType.Text).Value = result.SerialDisplayNumber1;
					command.Parameters.Add("@SerialDisplayNumber2", NpgsqlDbType.Text).Value = result.SerialDisplayNumber2;
					if (!result.CustomerProfileId.HasValue )
					{
						command.Parameters.Add("@CustomerProfileId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@CustomerProfileId", NpgsqlDbType.Bigint).Value = result.CustomerProfileId;
					}
					if (!result.CustomerId.HasValue )
					{
						command.Parameters.Add("@CustomerId", NpgsqlDbType.Bigint).Value = DBNull.Value;
					}
					else
					{
						command.Parameters.Add("@CustomerId", NpgsqlDbType.Bigint).Value = result.CustomerId;
					}
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(parameterId);
					var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
					command.Parameters.Add(parameterNewRevision);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				}
				// As in New, AddActualState runs only after the insert returned.
				AddActualState(typedSession, result);
				return result;
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		/// <summary>
		/// Iterator method: nothing here, not even the null check, runs until the first MoveNext.
		/// The command and reader stay open between yields and are disposed by the finally blocks
		/// when the loop ends or the enumerator is disposed, so callers should enumerate fully or
		/// dispose the enumerator.
		/// </summary>
		public virtual IEnumerable<TachographDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			// Declared outside the try so the outer finally can dispose it whatever step failed.
			NpgsqlCommand command = null;
			try
			{
				// Each phase has its own try/catch because C# forbids yield return inside a try
				// block that has a catch clause; the outer try blocks have only finally clauses.
				try
				{
					var postgreSqlSession = (IPostgreSqlMappersSession)session;

					command = postgreSqlSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
SerialNumber,
SerialDisplayNumber1,
SerialDisplayNumber2,
CustomerProfileId,
CustomerId
FROM Tachograph";
					// ExpandCommand receives the filter cast to IPostgreSqlMapperSelectFilter; a
					// filter of another type throws InvalidCastException here, inside the
					// policy-wrapped block, while a null filter casts to null.
					ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}
					throw newException;
				}

				// Assigned only once ExecuteReader succeeds; the finally below runs SilentDispose
				// on it either way.
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexRevision;
					int indexCreateDate;
					int indexModificationDate;
					int indexSerialNumber;
					int indexSerialDisplayNumber1;
					int indexSerialDisplayNumber2;
					int indexCustomerProfileId;
					int indexCustomerId;
					try
					{
						// Preparation, execution and ordinal lookup share one catch, so a failure
						// in any of them goes through the policy before the first row is yielded.
						command.Prepare();
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexes(reader, 
							out indexId,
							out indexRevision,
							out indexCreateDate,
							out indexModificationDate,
							out indexSerialNumber,
							out indexSerialDisplayNumber1,
							out indexSerialDisplayNumber2,
							out indexCustomerProfileId,
							out indexCustomerId
							);
					}
					catch (Exception exception)
					{
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}
						throw newException;
					}

					// Each row is read inside a try/catch and stored in result, which is then
					// yielded outside that block to satisfy the yield rule above.
					while (true)
					{
						TachographDtoActual result;
						try
						{
							// The loop ends when Read returns false, after which both finally
							// blocks dispose the reader and then the command.
							if (!reader.Read())
							{
								break;
							}
							result = Read(reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexSerialNumber,
								indexSerialDisplayNumber1,
								indexSerialDisplayNumber2,
								indexCustomerProfileId,
								indexCustomerId
								);
							// SeedRevision runs for every row, but unlike GetEnumeratorPage no
							// AddActualState is called.
							SeedRevision(result.Revision);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}
							throw newException;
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
				// Runs after the reader's finally, so the reader is always disposed before its
				// command.
				command.SilentDispose();
			}
		}

		
		/// <summary>
		/// Same streaming pattern as GetEnumerator, built on GetColumnIndexesRaw and ReadRaw.
		/// </summary>
		public virtual IEnumerable<TachographDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var postgreSqlSession = (IPostgreSqlMappersSession)session;

					command = postgreSqlSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
SerialNumber,
SerialDisplayNumber1,
SerialDisplayNumber2,
CustomerProfileId,
CustomerId
FROM Tachograph";
					// Same ExpandCommand call as GetEnumerator, with no ordering or limit clause.
					ExpandCommand(command, null, null, null, (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}
					throw newException;
				}

				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexRevision;
					int indexCreateDate;
					int indexModificationDate;
					int indexSerialNumber;
					int indexSerialDisplayNumber1;
					int indexSerialDisplayNumber2;
					int indexCustomerProfileId;
					int indexCustomerId;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexesRaw(reader, 
							out indexId,
							out indexRevision,
							out indexCreateDate,
							out indexModificationDate,
							out indexSerialNumber,
							out indexSerialDisplayNumber1,
							out indexSerialDisplayNumber2,
							out indexCustomerProfileId,
							out indexCustomerId
							);
					}
					catch (Exception exception)
					{
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}
						throw newException;
					}

					while (true)
					{
						TachographDtoActual result;
						try
						{
							if (!reader.Read())
							{
								break;
							}
							result = ReadRaw(reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexSerialNumber,
								indexSerialDisplayNumber1,
								indexSerialDisplayNumber2,
								indexCustomerProfileId,
								indexCustomerId
								);
							// Each row seeds its revision and, as in GetEnumerator, no state is
							// added.
							SeedRevision(result.Revision);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}
							throw newException;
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
		/// Pages are 1-based and ordered by Id descending, so page 1 holds the highest ids; each
		/// row is also passed to AddActualState.
		/// </summary>
		public virtual IEnumerable<TachographDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (pageIndex < 1)
			{
				throw new ArgumentOutOfRangeException("pageIndex");
			}
			// Page size is limited to 1 through 1000, so one page never streams more than 1000
			// rows.
			if (pageSize < 1 || pageSize > 1000)
			{
				throw new ArgumentOutOfRangeException("pageSize");
			}
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var postgreSqlSession = (IPostgreSqlMappersSession)session;

					command = postgreSqlSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
SerialNumber,
SerialDisplayNumber1,
SerialDisplayNumber2,
CustomerProfileId,
CustomerId
FROM Tachograph";
					// (pageIndex - 1L) promotes the product to long so a large page index cannot
					// overflow int; for pageIndex 3 and pageSize 50, 100 rows are skipped and the
					// next 50 returned.
					var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
					command.Parameters.Add(parameterSkipCount);
					var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
					command.Parameters.Add(parameterPageSize);
					// ExpandCommand receives the ordering and the LIMIT/OFFSET clause built on the
					// two parameters above, along with the caller's filter.
					ExpandCommand(command, null, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}
					throw newException;
				}

				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexRevision;
					int indexCreateDate;
					int indexModificationDate;
					int indexSerialNumber;
					int indexSerialDisplayNumber1;
					int indexSerialDisplayNumber2;
					int indexCustomerProfileId;
					int indexCustomerId;
					IPostgreSqlMappersSession typedSession;
					try
					{
						command.Prepare();
						// The session is cast again here so it is available for the AddActualState
						// calls in the loop.
						typedSession = (IPostgreSqlMappersSession)session;
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						GetColumnIndexes(reader, 
							out indexId,
							out indexRevision,
							out indexCreateDate,
							out indexModificationDate,
							out indexSerialNumber,
							out indexSerialDisplayNumber1,
							out indexSerialDisplayNumber2,
							out indexCustomerProfileId,
							out indexCustomerId
							);
					}
					catch (Exception exception)
					{
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}
						throw newException;
					}

					while (true)
					{
						TachographDtoActual result;
						try
						{
							if (!reader.Read())
							{
								break;
							}
							result = Read(reader,
								indexId,
								indexRevision,
								indexCreateDate,
								indexModificationDate,
								indexSerialNumber,
								indexSerialDisplayNumber1,
								indexSerialDisplayNumber2,
								indexCustomerProfileId,
								indexCustomerId
								);
							SeedRevision(result.Revision);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}
							throw newException;
						}
						// AddActualState sits outside the try/catch, so an exception from it is
						// not passed through the exception policy.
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
		
		/// <summary>
		/// Same paging, ordering and limits as GetEnumeratorPage, but only ids are streamed; no
		/// revision is seeded and no state is added.
		/// </summary>
		public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}
			if (pageIndex < 1)
			{
				throw new ArgumentOutOfRangeException("pageIndex");
			}

			if (pageSize < 1 || pageSize > 1000)
			{
				throw new ArgumentOutOfRangeException("pageSize");
			}

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var postgreSqlSession = (IPostgreSqlMappersSession)session;
					command = postgreSqlSession.CreateCommand();
					command.CommandType = System.Data.CommandType.Text;
					// Only the Id column is selected; the SQL does not append ORDER BY or LIMIT,
					// since ExpandCommand adds them from the arguments below.
					command.CommandText =
@"SELECT Id FROM Tachograph";
					// Same offset arithmetic as GetEnumeratorPage: page 2 of size 20 skips 20 ids.
					var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
					command.Parameters.Add(parameterSkipCount);
					var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer) { TypedValue = pageSize };
					command.Parameters.Add(parameterPageSize);
					ExpandCommand(command, null, " Id DESC ", " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}
					throw newException;
				}

				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess);
						// With a single column, the ordinal is looked up directly instead of
						// through GetColumnIndexes.
						indexId = reader.GetOrdinal("Id");
					}
					catch (Exception exception)
					{
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}
						throw newException;
					}

					while (true)
					{
						long result;
						try
						{
							if (!reader.Read())
							{
								break;
							}
							// Id is read as a non-null bigint for each row.
							result = reader.GetInt64(indexId);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}
							throw newException;
						}
						
						// Yielded outside the try/catch, as in the other enumerators.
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
		/// Получить количество объектов в хранилище.
		/// </summary>
		public virtual long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException("session");
			}

			try
			{
				var postgreSqlSession = (IPostgreSqlMappersSession)session;

				using (var command = postgreSqlSession.CreateCommand())
				{
					command.CommandType = System.Data.CommandType.Text;
					command.CommandText =
@"SELECT COUNT(*) FROM Tachograph";
					// Uses a different ExpandCommand overload, and the filter is converted with
					// 'as', so a filter of another type becomes null here instead of throwing as
					// it does in the enumerators.
					ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);
					command.Prepare();
					// COUNT(*) returns bigint, which Npgsql boxes as long; an empty table or
					// filter gives 0, not NULL.
					var result = (long)command.ExecuteScalar();
					return result;
				}
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw newException;
			}
		}

		#endregion
	}
}
