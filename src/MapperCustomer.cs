/*
 * Reads and writes rows of the PostgreSQL Customer table through Npgsql, converting them to
 * CustomerDtoActual objects and back. Each public method casts the caller's session to
 * IPostgreSqlMappersSession and builds a parameterised command. Every failure passes through
 * m_exceptionPolicy before it is rethrown. Lookups by id and the existence checks keep the base
 * class's per-id state in step with the table through TryGetFromCache, AddActualState, Remove and
 * RemoveActualState. Updates use the Revision column as an optimistic lock. Enumerators stream
 * rows lazily and dispose their reader and command when iteration ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Utils;
using SydeVia.Tachograph.Processing.Generated.Interface;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	/// <summary>
	/// Маппер данных состояния доменного объекта 'Пользователь' в БД.
	/// </summary>
	[MapperImplementation("6aa1db80-8b57-4d33-b4d6-e1289c4ce62e")]
	public class MapperCustomer:
		BasePostgreSqlMapper<CustomerDtoActual>, IMapperCustomer
	{
		/// <summary>
		/// Passes null for both the infrastructure monitor and the memory cache. When a caller
		/// gives exactly two arguments, C# picks this overload over the next one, whose extra
		/// parameters are optional.
		/// </summary>
		public MapperCustomer(
			IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory) :
			base(
				"Маппер данных состояния доменного объекта 'Пользователь' в БД",
				WellknownMappers.Customer,
				selectFilterFactory,
				exceptionPolicy,
				null,
				null)
		{}

		/// <summary>
		/// Sets up the base class the same way, but lets the caller supply a monitor and a cache of
		/// CustomerDtoActual keyed by long id. Either of them may be left null.
		/// </summary>
		public MapperCustomer(
			IMappersExceptionPolicy exceptionPolicy,
			IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
			IInfrastructureMonitorMapper infrastructureMonitor = null,
			IMemoryCache<CustomerDtoActual,long> actualDtoMemoryCache = null) :
			base(
				"Маппер данных состояния доменного объекта 'Пользователь' в БД",
				WellknownMappers.Customer,
				selectFilterFactory,
				exceptionPolicy,
				infrastructureMonitor,
				actualDtoMemoryCache)
		{}
		
		/// <summary>
		/// Reports the table name. The SQL texts in this class spell out Customer themselves and do
		/// not read this property.
		/// </summary>
		public string TableName { get { return "Customer"; } }

		/// <summary>
		/// Receives the set of mappers for wiring. The servant region is empty, so after the
		/// argument check the call sets nothing up, though it keeps the same exception-policy
		/// wrapper as every other method.
		/// </summary>
		public virtual void Initialize(IMappers mappers)
		{
			if (mappers == null)
			{
				throw new ArgumentNullException(nameof(mappers));
			}

			try
			{
				#region set domain object servants
				#endregion
			}
			catch (Exception exception)
			{
				// The policy may return the same exception or a replacement. When it returns the
				// same instance, ExceptionDispatchInfo rethrows it with its original stack trace
				// intact; writing throw exception would reset the trace to this point. A
				// replacement is thrown as is.
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				// This line runs only when the policy returned a different exception, because
				// Capture(...).Throw() above never returns normally.
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Draws one value from the Sequence_Customer sequence in the caller's session,
		/// independently of the Customer table. In PostgreSQL a value drawn from a sequence is
		/// consumed even if no row is ever inserted with it or the transaction rolls back.
		/// </summary>
		public virtual long GetNextId(IMappersSession session)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// The explicit cast throws InvalidCastException for a session of another kind.
				// That exception then goes through the exception policy below like any database
				// error.
				using (var command = ((IPostgreSqlMappersSession)session).CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT NEXTVAL('Sequence_Customer');";
					command.Prepare();
					// NEXTVAL returns bigint, which Npgsql hands back as a boxed Int64, so the
					// unboxing cast to long matches it exactly.
					return (long)command.ExecuteScalar();
				}
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}
		
		/// <summary>
		/// Fetches count new ids in a single round trip and returns them in a list. Cancellation is
		/// observed both before the query and while reading the rows.
		/// </summary>
		public virtual IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}
			// Zero and negative counts are rejected before any database work, so GENERATE_SERIES
			// always receives an upper bound of at least 1.
			if (count <= 0)
			{
				throw new ArgumentOutOfRangeException(nameof(count));
			}
			
			try
			{
				var typedSession = (IPostgreSqlMappersSession) session;		

				// Checked once before the command is created, so a call whose token is already
				// cancelled does no database work at all.
				cancellationToken.ThrowIfCancellationRequested();
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// GENERATE_SERIES(1, @count) yields count rows, and NEXTVAL is evaluated once
					// per row. So count = 3 returns three fresh ids. Other sessions drawing from
					// the same sequence at the same moment can leave gaps between those ids.
					command.CommandText = "SELECT NEXTVAL('Sequence_Customer') AS Id FROM GENERATE_SERIES(1, @count);";
					command.Parameters.Add("@count", NpgsqlTypes.NpgsqlDbType.Integer).Value = count;
					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						var indexId = reader.GetOrdinal("Id");
						// The list is pre-sized to count because the series produces exactly that
						// many rows.
						var result = new List<long>(count);
						while (reader.Read())
						{
							// Checked on every row, so a cancellation midway abandons the partly
							// filled list. The resulting OperationCanceledException goes through
							// the policy like any other failure.
							cancellationToken.ThrowIfCancellationRequested();
							var current = reader.GetInt64(indexId);
							result.Add(current);
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Asynchronous twin of GetNextId. The session supplies the command asynchronously, and the
		/// scalar execution honours cancellationToken.
		/// </summary>
		public virtual async ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				// await using disposes the command asynchronously when the method exits, including
				// when an exception is thrown.
				await using var command = await ((IPostgreSqlMappersSession) session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = "SELECT NEXTVAL('Sequence_Customer');";
				command.Prepare();
				var result = (long) await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
				return result;
			}
			catch (Exception exception)
			{
				// The asynchronous policy receives the same cancellation token. The rethrow logic
				// that follows is identical to the synchronous methods.
				var exceptionAfterPolicy = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Answers whether a Customer row with this id exists, selecting only a constant 1 rather
		/// than any column data.
		/// </summary>
		public virtual bool Exists(
			IMappersSession session,
			long id)
		{			
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession) session;		
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// LIMIT 1 stops the scan at the first match, so Read returns true exactly when
					// a row was found.
					command.CommandText = "SELECT 1 FROM Customer WHERE (Id = @Id) LIMIT 1";
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
						// Only on a miss is the id handed to Remove and then to RemoveActualState
						// for this session. A found row leaves any held state untouched.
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
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Asynchronous form of Exists, with the same query and the same calls on a missing row.
		/// Prepare, execute and read all observe cancellationToken.
		/// </summary>
		public virtual async ValueTask<bool> ExistsAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default)
		{			
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession) session;		
				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = "SELECT 1 FROM Customer WHERE (Id = @Id) LIMIT 1";
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);
				// Preparation is awaited here, whereas GetNextIdAsync prepares synchronously.
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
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
			catch (Exception exception)
			{
				var exceptionAfterPolicy = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// The body matches Exists line for line: the same query, the same result, and the same
		/// Remove and RemoveActualState calls when no row is found.
		/// </summary>
		public virtual bool ExistsRaw(
			IMappersSession session,
			long id)
		{			
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession) session;		
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT 1 FROM Customer WHERE (Id = @Id) LIMIT 1";
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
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
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Asynchronous form of ExistsRaw, identical to ExistsAsync in query and missing-row
		/// handling.
		/// </summary>
		public virtual async ValueTask<bool> ExistsRawAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default)
		{			
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession) session;		
				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = "SELECT 1 FROM Customer WHERE (Id = @Id) LIMIT 1";
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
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
			catch (Exception exception)
			{
				var exceptionAfterPolicy = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Answers whether the row with this id currently carries exactly this revision, and
		/// reconciles any cached copy with the answer.
		/// </summary>
		public virtual bool ExistsRevision(
			IMappersSession session,
			long id,
			long revision)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession) session;		
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					// Both conditions must hold, so the query returns nothing either when the row
					// is gone or when it has moved on to another revision.
					command.CommandText = "SELECT 1 FROM Customer WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					var parameterRevision = new NpgsqlParameter<long>("@Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = revision };
					command.Parameters.Add(parameterRevision);
					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						var result = reader.Read();
						// A row was found at this revision, so a cached copy with any other
						// revision is out of date. Example: the table and the caller say 7 but the
						// cache holds 6, so the id is removed. A cached 7 is left alone.
						if (result)
						{
							if (TryGetFromCache(id, out var dto) && (dto.Revision != revision))
							{
								Remove(id);
								RemoveActualState(typedSession, id);
							}
						}
						else
						{
							// No row carries this revision, so a cached copy that still claims it
							// is out of date. Example: the cache and the caller say 7 but the
							// table now holds 8, or no row at all, so the id is removed. A cached
							// 8 stays, because nothing contradicted it.
							if (TryGetFromCache(id, out var dto) && (dto.Revision == revision))
							{
								Remove(id);
								RemoveActualState(typedSession, id);
							}
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Asynchronous form of ExistsRevision, with the same query and the same four-way
		/// reconciliation of the cached copy.
		/// </summary>
		public virtual async ValueTask<bool> ExistsRevisionAsync(
			IMappersSession session,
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
				var typedSession = (IPostgreSqlMappersSession) session;		
				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = "SELECT 1 FROM Customer WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);
				var parameterRevision = new NpgsqlParameter<long>("@Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = revision };
				command.Parameters.Add(parameterRevision);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
				{
					var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);
					if (result)
					{
						if (TryGetFromCache(id, out var dto) && (dto.Revision != revision))
						{
							Remove(id);
							RemoveActualState(typedSession, id);
						}
					}
					else
					{
						if (TryGetFromCache(id, out var dto) && (dto.Revision == revision))
						{
							Remove(id);
							RemoveActualState(typedSession, id);
						}
					}
					return result;
				}
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Resolves the nine column ordinals by name once per reader, so that row reads can go by
		/// index. A column name absent from the result set makes GetOrdinal throw
		/// IndexOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexesRaw(
			NpgsqlDataReader reader,
			out int indexId,
			out int indexRevision,
			out int indexCreateDate,
			out int indexModificationDate,
			out int indexActivated,
			out int indexEnabled,
			out int indexLogin,
			out int indexPassword,
			out int indexProfile)
		{
			indexId = reader.GetOrdinal("Id");
			indexRevision = reader.GetOrdinal("Revision");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexModificationDate = reader.GetOrdinal("ModificationDate");
			indexActivated = reader.GetOrdinal("Activated");
			indexEnabled = reader.GetOrdinal("Enabled");
			indexLogin = reader.GetOrdinal("Login");
			indexPassword = reader.GetOrdinal("Password");
			indexProfile = reader.GetOrdinal("Profile");			
		}

		/// <summary>
		/// Resolves the same nine ordinals in the same way as GetColumnIndexesRaw. Get, GetAsync,
		/// GetEnumerator and GetEnumeratorPage use this version.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexes(
			NpgsqlDataReader reader,
			out int indexId,
			out int indexRevision,
			out int indexCreateDate,
			out int indexModificationDate,
			out int indexActivated,
			out int indexEnabled,
			out int indexLogin,
			out int indexPassword,
			out int indexProfile)
		{
			indexId = reader.GetOrdinal("Id");
			indexRevision = reader.GetOrdinal("Revision");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexModificationDate = reader.GetOrdinal("ModificationDate");
			indexActivated = reader.GetOrdinal("Activated");
			indexEnabled = reader.GetOrdinal("Enabled");
			indexLogin = reader.GetOrdinal("Login");
			indexPassword = reader.GetOrdinal("Password");
			indexProfile = reader.GetOrdinal("Profile");			
		}

		/// <summary>
		/// Builds a DTO from the current row. The getters run in SELECT-list order, which the
		/// SequentialAccess readers used by every caller require: reading a column that lies before
		/// one already read throws. Every column is read with a non-nullable getter, so a NULL in
		/// any of them makes the read throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static CustomerDtoActual ReadRaw(
			NpgsqlDataReader reader,
			int indexId,
			int indexRevision,
			int indexCreateDate,
			int indexModificationDate,
			int indexActivated,
			int indexEnabled,
			int indexLogin,
			int indexPassword,
			int indexProfile)
		{
			var result = new CustomerDtoActual()
			{
				Id = reader.GetInt64(indexId),
				Revision = reader.GetInt64(indexRevision),
				CreateDate = reader.GetDateTime(indexCreateDate),
				ModificationDate = reader.GetDateTime(indexModificationDate),
				Activated = reader.GetBoolean(indexActivated),
				Enabled = reader.GetBoolean(indexEnabled),
				Login = reader.GetString(indexLogin),
				Password = reader.GetString(indexPassword),
				Profile = reader.GetString(indexProfile),
			};

			return result;
		}

		/// <summary>
		/// Same mapping as ReadRaw, and the same order constraint applies. Any change to a SELECT
		/// list must keep these getters in column order.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static CustomerDtoActual Read(
			NpgsqlDataReader reader,
			int indexId,
			int indexRevision,
			int indexCreateDate,
			int indexModificationDate,
			int indexActivated,
			int indexEnabled,
			int indexLogin,
			int indexPassword,
			int indexProfile)
		{
			var result = new CustomerDtoActual()
			{
				Id = reader.GetInt64(indexId),
				Revision = reader.GetInt64(indexRevision),
				CreateDate = reader.GetDateTime(indexCreateDate),
				ModificationDate = reader.GetDateTime(indexModificationDate),
				Activated = reader.GetBoolean(indexActivated),
				Enabled = reader.GetBoolean(indexEnabled),
				Login = reader.GetString(indexLogin),
				Password = reader.GetString(indexPassword),
				Profile = reader.GetString(indexProfile),
			};

			return result;
		}

		/// <summary>
		/// Returns the DTO for id, taken from TryGetFromCache when that succeeds and otherwise read
		/// from the table. Returns null when no row exists.
		/// </summary>
		public virtual CustomerDtoActual Get(
			IHostMappersSession hostMappersSession,
			long id)
		{
			if (hostMappersSession == null)
			{
				throw new ArgumentNullException(nameof(hostMappersSession));
			}

			try
			{
				// A cache hit returns before any session is obtained. No database work happens,
				// and the cached revision is not compared against the table.
				if (TryGetFromCache(id, out var cachedResult))
				{
					return cachedResult;
				}

				// The mappers session is requested from the host only on a cache miss.
				var typedSession = (IPostgreSqlMappersSession)hostMappersSession.GetMappersSession();
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText =
					@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
Activated,
Enabled,
Login,
Password,
Profile
FROM Customer WHERE
(Id = @Id)";					
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					// SingleResult together with the Id equality means at most one row is read
					// here.
					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						if (reader.Read())
						{
							// Ordinals are resolved only inside the found-row branch, since they
							// are needed only when a row exists.
							GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexActivated, out var indexEnabled, out var indexLogin, out var indexPassword, out var indexProfile);
							var result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexActivated, indexEnabled, indexLogin, indexPassword, indexProfile);
							// The revision just read goes to SeedRevision before AddActualState
							// registers the DTO for this session.
							SeedRevision(result.Revision);
							AddActualState(typedSession, result);
							return result;
						}
					}
					// When no row exists, null is returned without any Remove calls. This differs
					// from GetRaw, which calls Remove and RemoveActualState in the same case.
					return null;
				}
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Asynchronous form of Get, following the same cache-first path. The host session is
		/// obtained through GetMappersSessionAsync only on a cache miss.
		/// </summary>
		public virtual async ValueTask<CustomerDtoActual> GetAsync(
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
				if (TryGetFromCache(id, out var cachedResult))
				{
					return cachedResult;
				}

				var typedSession = (IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false);
				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText =
				@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
Activated,
Enabled,
Login,
Password,
Profile
FROM Customer WHERE
(Id = @Id)";				
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				// The reader is disposed asynchronously at the end of this block, before the
				// command declared with await using above.
				await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
				{
					if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
					{
						GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexActivated, out var indexEnabled, out var indexLogin, out var indexPassword, out var indexProfile);
						var result = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexActivated, indexEnabled, indexLogin, indexPassword, indexProfile);
						SeedRevision(result.Revision);
						AddActualState(typedSession, result);
						return result;
					}

					return null;
				}
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Always queries the table and never consults the cache first. It takes a mappers session
		/// directly rather than a host session.
		/// </summary>
		public virtual CustomerDtoActual GetRaw(
			IMappersSession session,
			long id)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession) session;
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText =
					@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
Activated,
Enabled,
Login,
Password,
Profile
FROM Customer WHERE (Id = @Id)";					
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						if (reader.Read())
						{
							GetColumnIndexesRaw(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexActivated, out var indexEnabled, out var indexLogin, out var indexPassword, out var indexProfile);
							var result = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexActivated, indexEnabled, indexLogin, indexPassword, indexProfile);
							// The row read here feeds SeedRevision and AddActualState just as in
							// Get, so a raw read also refreshes the state held for this session.
							SeedRevision(result.Revision);
							AddActualState(typedSession, result);
							return result;
						}
						// Reached only when no row matched. The id is handed to Remove and
						// RemoveActualState before null is returned.
						Remove(id);
						RemoveActualState(typedSession, id);
					}
					return null;
				}
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Asynchronous form of GetRaw, with the same table-only read and the same calls on a
		/// missing row.
		/// </summary>
		public virtual async ValueTask<CustomerDtoActual> GetRawAsync(
			IMappersSession session,
			long id,
			CancellationToken cancellationToken = default)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession) session;
				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText =
				@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
Activated,
Enabled,
Login,
Password,
Profile
FROM Customer WHERE (Id = @Id)";				
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
				await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
				{
					if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
					{
						GetColumnIndexesRaw(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexModificationDate, out var indexActivated, out var indexEnabled, out var indexLogin, out var indexPassword, out var indexProfile);
						var result = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexActivated, indexEnabled, indexLogin, indexPassword, indexProfile);
						SeedRevision(result.Revision);
						AddActualState(typedSession, result);
						return result;
					}
					Remove(id);
					RemoveActualState(typedSession, id);
				}
				return null;
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Writes the changed fields of data to the row with data.Id, guarded by data.Revision.
		/// Returns the new actual state, carrying a fresh revision from NewRevision.
		/// </summary>
		public virtual CustomerDtoActual Update(
			IMappersSession session,
			CustomerDtoChanged data)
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
				var typedSession = (IPostgreSqlMappersSession) session;
				// The result copies Value from every tracked field, whether or not it changed, so
				// it reflects the full state the caller holds. Login is copied from data but is
				// never part of the SET list below.
				var result = new CustomerDtoActual()
				{
					Id = data.Id,
					Revision = NewRevision(),
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					Activated = data.Activated.Value,
					Enabled = data.Enabled.Value,
					Login = data.Login,
					Password = data.Password.Value,
					Profile = data.Profile.Value,
				};

				using (var command = typedSession.CreateCommand())
				{					
					command.CommandType = CommandType.Text;
					var stringBuilderSql = new StringBuilder();
					// SET always begins with Revision and ModificationDate, so each comma-prefixed
					// optional assignment has something before it. Example: with only Enabled
					// changed, the text is UPDATE Customer SET Revision = @New_Revision,
					// ModificationDate = @ModificationDate, Enabled = @Enabled WHERE (Id = @Id)
					// AND (Revision = @Old_Revision), with line breaks between the assignments.
					stringBuilderSql.Append("UPDATE Customer SET ");
					stringBuilderSql.AppendLine("Revision = @New_Revision");
					stringBuilderSql.AppendLine(", ModificationDate = @ModificationDate");
					var parameterModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(parameterModificationDate);
					// Each optional column enters the SET list, and its parameter enters the
					// command, only when IsChanged is set. Unchanged columns keep whatever the row
					// already stores.
					if (data.Activated.IsChanged)
					{
						stringBuilderSql.AppendLine(", Activated = @Activated");
						var parameterActivated = new NpgsqlParameter<bool>("@Activated", NpgsqlTypes.NpgsqlDbType.Boolean) { TypedValue = result.Activated };
						command.Parameters.Add(parameterActivated);
					}
					if (data.Enabled.IsChanged)
					{
						stringBuilderSql.AppendLine(", Enabled = @Enabled");
						var parameterEnabled = new NpgsqlParameter<bool>("@Enabled", NpgsqlTypes.NpgsqlDbType.Boolean) { TypedValue = result.Enabled };
						command.Parameters.Add(parameterEnabled);
					}
					if (data.Password.IsChanged)
					{
						stringBuilderSql.AppendLine(", Password = @Password");
						// Password is sent as varchar with a declared size of 64.
						command.Parameters.Add("@Password", NpgsqlTypes.NpgsqlDbType.Varchar, 64).Value = result.Password;
					}
					if (data.Profile.IsChanged)
					{
						stringBuilderSql.AppendLine(", Profile = @Profile");
						// Profile is typed Jsonb, so PostgreSQL parses the string as JSON and
						// rejects text that is not valid JSON.
						command.Parameters.Add("@Profile", NpgsqlTypes.NpgsqlDbType.Jsonb).Value = result.Profile;
					}
					// The old revision in WHERE acts as the optimistic lock. If another writer has
					// already moved the row to a new revision, or the row is gone, nothing
					// matches.
					stringBuilderSql.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
					command.CommandText = stringBuilderSql.ToString();
					// Parameters are matched by name, so adding these after the command text is
					// set works as well as adding them before.
					var parameterOldRevision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Revision };
					command.Parameters.Add(parameterOldRevision);
					var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.Revision };
					command.Parameters.Add(parameterNewRevision);
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(parameterId);
					command.Prepare();
					var modified = command.ExecuteNonQuery();
					// Any count other than exactly one updated row is treated as a concurrent
					// change and raised as InvalidOperationException. The catch below sends it
					// through the policy, and the later AddActualState is skipped.
					if (modified != 1)
					{
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
					}
				}
				// The new state is registered only after the write is confirmed to have hit
				// exactly one row.
				AddActualState(typedSession, result);
				return result;

			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Asynchronous form of Update, with the same conditional SET list and the same single-row
		/// check.
		/// </summary>
		public virtual async ValueTask<CustomerDtoActual> UpdateAsync(
			IMappersSession session,
			CustomerDtoChanged data,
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
				var typedSession = (IPostgreSqlMappersSession) session;
				var result = new CustomerDtoActual()
				{
					Id = data.Id,
					Revision = NewRevision(),
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					Activated = data.Activated.Value,
					Enabled = data.Enabled.Value,
					Login = data.Login,
					Password = data.Password.Value,
					Profile = data.Profile.Value,
				};

				// This await using block disposes the command before AddActualState runs.
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{					
					command.CommandType = CommandType.Text;
					var stringBuilderSql = new StringBuilder();
					stringBuilderSql.Append("UPDATE Customer SET ");
					stringBuilderSql.AppendLine("Revision = @New_Revision");
					stringBuilderSql.AppendLine(", ModificationDate = @ModificationDate");
					var parameterModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(parameterModificationDate);
					if (data.Activated.IsChanged)
					{
						stringBuilderSql.AppendLine(", Activated = @Activated");
						var parameterActivated = new NpgsqlParameter<bool>("@Activated", NpgsqlTypes.NpgsqlDbType.Boolean) { TypedValue = result.Activated };
						command.Parameters.Add(parameterActivated);
					}
					if (data.Enabled.IsChanged)
					{
						stringBuilderSql.AppendLine(", Enabled = @Enabled");
						var parameterEnabled = new NpgsqlParameter<bool>("@Enabled", NpgsqlTypes.NpgsqlDbType.Boolean) { TypedValue = result.Enabled };
						command.Parameters.Add(parameterEnabled);
					}
					if (data.Password.IsChanged)
					{
						stringBuilderSql.AppendLine(", Password = @Password");
						command.Parameters.Add("@Password", NpgsqlTypes.NpgsqlDbType.Varchar, 64).Value = result.Password;
					}
					if (data.Profile.IsChanged)
					{
						stringBuilderSql.AppendLine(", Profile = @Profile");
						command.Parameters.Add("@Profile", NpgsqlTypes.NpgsqlDbType.Jsonb).Value = result.Profile;
					}
					stringBuilderSql.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
					command.CommandText = stringBuilderSql.ToString();
					var parameterOldRevision = new NpgsqlParameter<long>("@Old_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Revision };
					command.Parameters.Add(parameterOldRevision);
					var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.Revision };
					command.Parameters.Add(parameterNewRevision);
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(parameterId);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					var modified = await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
					if (modified != 1)
					{
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
					}
				}
				AddActualState(typedSession, result);
				return result;

			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Hands the whole sequence to a new BulkInsertDataReaderCustomer for this session. Unlike
		/// New, this method itself makes no AddActualState call.
		/// </summary>
		public virtual void BulkInsert(
			IMappersSession session,
			IEnumerable<CustomerDtoNew> data)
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
				var typedSession = (IPostgreSqlMappersSession) session;
				new BulkInsertDataReaderCustomer().Insert(
					typedSession,
					data);
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Asynchronous form of BulkInsert, passing cancellationToken on to the inserter.
		/// </summary>
		public virtual async ValueTask BulkInsertAsync(
			IMappersSession session,
			IEnumerable<CustomerDtoNew> data,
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
				var typedSession = (IPostgreSqlMappersSession) session;
				await new BulkInsertDataReaderCustomer().InsertAsync(
					typedSession,
					data,
					cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Inserts one row with every column taken from data. Returns the row's state with Revision
		/// set to Constants.StartRevision.
		/// </summary>
		public virtual CustomerDtoActual New(
			IMappersSession session,
			CustomerDtoNew data)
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
				var typedSession = (IPostgreSqlMappersSession) session;
				var result = new CustomerDtoActual()
				{
					Id = data.Id,
					Revision = Constants.StartRevision,
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					Activated = data.Activated,
					Enabled = data.Enabled,
					Login = data.Login,
					Password = data.Password,
					Profile = data.Profile,
				};
				using (var command = typedSession.CreateCommand())
				{					
					command.CommandType = CommandType.Text;
					command.CommandText =
					@"INSERT INTO Customer
(
Id,
Revision,
CreateDate,
ModificationDate,
Activated,
Enabled,
Login,
Password,
Profile
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@ModificationDate,
@Activated,
@Enabled,
@Login,
@Password,
@Profile
)";
					// Both dates are sent as Timestamp parameters and read back with GetDateTime.
					var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
					command.Parameters.Add(parameterCreateDate);
					var parameterModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(parameterModificationDate);
					var parameterActivated = new NpgsqlParameter<bool>("@Activated", NpgsqlTypes.NpgsqlDbType.Boolean) { TypedValue = result.Activated };
					command.Parameters.Add(parameterActivated);
					var parameterEnabled = new NpgsqlParameter<bool>("@Enabled", NpgsqlTypes.NpgsqlDbType.Boolean) { TypedValue = result.Enabled };
					command.Parameters.Add(parameterEnabled);
					// Login goes as varchar with a declared size of 32, Password as varchar with
					// 64, and Profile as Jsonb, as in Update.
					command.Parameters.Add("@Login", NpgsqlTypes.NpgsqlDbType.Varchar, 32).Value = result.Login;
					command.Parameters.Add("@Password", NpgsqlTypes.NpgsqlDbType.Varchar, 64).Value = result.Password;
					command.Parameters.Add("@Profile", NpgsqlTypes.NpgsqlDbType.Jsonb).Value = result.Profile;
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(parameterId);
					// The stored revision comes from the same constant as result.Revision, so the
					// returned DTO and the row agree.
					var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
					command.Parameters.Add(parameterNewRevision);
					command.Prepare();
					// The affected-row count is not inspected. A failed insert surfaces only as an
					// exception from the server, which the catch sends through the policy.
					command.ExecuteNonQuery();
				}
				// Registered only after ExecuteNonQuery returns without error.
				AddActualState(typedSession, result);
				return result;
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Asynchronous form of New, with the same column values and the same start revision.
		/// </summary>
		public virtual async ValueTask<CustomerDtoActual> NewAsync(
			IMappersSession session,
			CustomerDtoNew data,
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
				var typedSession = (IPostgreSqlMappersSession) session;
				var result = new CustomerDtoActual()
				{
					Id = data.Id,
					Revision = Constants.StartRevision,
					CreateDate = data.CreateDate,
					ModificationDate = data.ModificationDate,
					Activated = data.Activated,
					Enabled = data.Enabled,
					Login = data.Login,
					Password = data.Password,
					Profile = data.Profile,
				};
				await using (var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false))
				{					
					command.CommandType = CommandType.Text;
					command.CommandText =
					@"INSERT INTO Customer
(
Id,
Revision,
CreateDate,
ModificationDate,
Activated,
Enabled,
Login,
Password,
Profile
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@ModificationDate,
@Activated,
@Enabled,
@Login,
@Password,
@Profile
)";
					var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
					command.Parameters.Add(parameterCreateDate);
					var parameterModificationDate = new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.ModificationDate };
					command.Parameters.Add(parameterModificationDate);
					var parameterActivated = new NpgsqlParameter<bool>("@Activated", NpgsqlTypes.NpgsqlDbType.Boolean) { TypedValue = result.Activated };
					command.Parameters.Add(parameterActivated);
					var parameterEnabled = new NpgsqlParameter<bool>("@Enabled", NpgsqlTypes.NpgsqlDbType.Boolean) { TypedValue = result.Enabled };
					command.Parameters.Add(parameterEnabled);
					command.Parameters.Add("@Login", NpgsqlTypes.NpgsqlDbType.Varchar, 32).Value = result.Login;
					command.Parameters.Add("@Password", NpgsqlTypes.NpgsqlDbType.Varchar, 64).Value = result.Password;
					command.Parameters.Add("@Profile", NpgsqlTypes.NpgsqlDbType.Jsonb).Value = result.Profile;
					var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
					command.Parameters.Add(parameterId);
					var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = Constants.StartRevision };
					command.Parameters.Add(parameterNewRevision);
					await command.PrepareAsync(cancellationToken).ConfigureAwait(false);
					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);
				}				
				AddActualState(typedSession, result);
				return result;
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}

		/// <summary>
		/// Streams every row matching the optional filter as DTOs. As an iterator, it runs nothing,
		/// not even the session null check, until the first MoveNext. The command and reader stay
		/// open while the caller enumerates and are disposed when the loop ends or the enumerator
		/// is disposed early.
		/// </summary>
		public virtual IEnumerable<CustomerDtoActual> GetEnumerator(
			IMappersSession session,
			IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			// Declared outside the try blocks so the outer finally can dispose whatever command
			// was created.
			NpgsqlCommand command = null;
			try
			{
				// C# forbids yield return inside a try that has a catch clause. Each failing step
				// therefore gets its own try/catch with the policy, and the yield sits outside
				// them, wrapped only by try/finally.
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
Activated,
Enabled,
Login,
Password,
Profile
FROM Customer";
					// The explicit cast throws InvalidCastException for a filter of another kind,
					// while a null filter casts to null. The three nulls stand where the page
					// methods pass their ordering and LIMIT/OFFSET text.
					base.ExpandCommand(
						command,
						null,
						null,
						null,
						(IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
					if (exceptionAfterPolicy == exception)
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}
					throw exceptionAfterPolicy;
				}

				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexRevision;
					int indexCreateDate;
					int indexModificationDate;
					int indexActivated;
					int indexEnabled;
					int indexLogin;
					int indexPassword;
					int indexProfile;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
						// Ordinals are resolved once before the loop and reused for every row.
						GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexActivated, out indexEnabled, out indexLogin, out indexPassword, out indexProfile);
					}
					catch (Exception exception)
					{
						var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
						if (exceptionAfterPolicy == exception)
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}
						throw exceptionAfterPolicy;
					}
					while (true)
					{
						CustomerDtoActual current;
						try
						{
							// Read and the mapping share one try, so a failure on any row, not
							// just the first, goes through the policy.
							if (!reader.Read())
							{
								break;
							}
							current = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexActivated, indexEnabled, indexLogin, indexPassword, indexProfile);
							// Each row's revision is passed to SeedRevision. Unlike
							// GetEnumeratorPage, rows are not registered with AddActualState here.
							SeedRevision(current.Revision);
						}
						catch (Exception exception)
						{
							var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
							if (exceptionAfterPolicy == exception)
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}
							throw exceptionAfterPolicy;
						}
						// Yielded outside the try/catch. The reader stays open between yields
						// until enumeration ends.
						yield return current;
					}
				}
				finally
				{
					// The reader is disposed before the command that produced it.
					reader.SilentDispose();
				}
			}
			finally
			{
				command.SilentDispose();
			}
		}
	
		/// <summary>
		/// Same streaming, filtering and disposal as GetEnumerator, using GetColumnIndexesRaw and
		/// ReadRaw for each row.
		/// </summary>
		public virtual IEnumerable<CustomerDtoActual> GetEnumeratorRaw(
			IMappersSession session,
			IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			NpgsqlCommand command = null;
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
Activated,
Enabled,
Login,
Password,
Profile
FROM Customer";
					base.ExpandCommand(
						command,
						null,
						null,
						null,
						(IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
					if (exceptionAfterPolicy == exception)
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}
					throw exceptionAfterPolicy;
				}
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexRevision;
					int indexCreateDate;
					int indexModificationDate;
					int indexActivated;
					int indexEnabled;
					int indexLogin;
					int indexPassword;
					int indexProfile;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
						GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexActivated, out indexEnabled, out indexLogin, out indexPassword, out indexProfile);
					}
					catch (Exception exception)
					{
						var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
						if (exceptionAfterPolicy == exception)
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}
						throw exceptionAfterPolicy;
					}
					while (true)
					{
						CustomerDtoActual current;
						try
						{
							if (!reader.Read())
							{
								break;
							}
							current = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexActivated, indexEnabled, indexLogin, indexPassword, indexProfile);
							SeedRevision(current.Revision);
						}
						catch (Exception exception)
						{
							var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
							if (exceptionAfterPolicy == exception)
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}
							throw exceptionAfterPolicy;
						}
						yield return current;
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
		/// Returns one page of rows matching the filter. Pages are counted from 1 and hold at most
		/// 1000 rows each. Because this is an iterator, the argument checks run only when
		/// enumeration starts.
		/// </summary>
		public virtual IEnumerable<CustomerDtoActual> GetEnumeratorPage(
			IMappersSession session,
			int pageIndex,
			int pageSize,
			IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (pageIndex < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			}

			// pageSize is capped at 1000, so the @__PageSize parameter stays within Integer.
			if ((pageSize < 1) || (pageSize > 1000))
			{
				throw new ArgumentOutOfRangeException(nameof(pageSize));
			}

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var typedSession = (IPostgreSqlMappersSession) session;
					command = typedSession.CreateCommand();
					command.CommandType = CommandType.Text;
					command.CommandText =
					@"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
Activated,
Enabled,
Login,
Password,
Profile
FROM Customer";
					// Computed in long so that a large page index cannot overflow int. Example:
					// pageIndex 3 with pageSize 50 skips (3 - 1) * 50 = 100 rows and returns rows
					// 101 to 150.
					var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = ((pageIndex - 1) * (long)pageSize) };
					command.Parameters.Add(parameterSkipCount);
					var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer) { TypedValue = pageSize };
					command.Parameters.Add(parameterPageSize);
					// The ' Id DESC ' text and the LIMIT/OFFSET fragment are handed to
					// ExpandCommand. Because paging uses OFFSET, rows added or removed between two
					// page requests can shift which rows a later page returns.
					base.ExpandCommand(
						command,
						null,
						@" Id DESC ",
						@" LIMIT @__PageSize OFFSET @__SkipCount ",
						(IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
					if (exceptionAfterPolicy == exception)
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}
					throw exceptionAfterPolicy;
				}
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					int indexRevision;
					int indexCreateDate;
					int indexModificationDate;
					int indexActivated;
					int indexEnabled;
					int indexLogin;
					int indexPassword;
					int indexProfile;
					IPostgreSqlMappersSession typedSession;
					try
					{
						command.Prepare();
						typedSession = (IPostgreSqlMappersSession)session;						
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
						GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexModificationDate, out indexActivated, out indexEnabled, out indexLogin, out indexPassword, out indexProfile);
					}
					catch (Exception exception)
					{
						var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
						if (exceptionAfterPolicy == exception)
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}
						throw exceptionAfterPolicy;
					}
					while (true)
					{
						CustomerDtoActual current;
						try
						{
							if (!reader.Read())
							{
								break;
							}
							current = Read(reader, indexId, indexRevision, indexCreateDate, indexModificationDate, indexActivated, indexEnabled, indexLogin, indexPassword, indexProfile);
							SeedRevision(current.Revision);
						}
						catch (Exception exception)
						{
							var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
							if (exceptionAfterPolicy == exception)
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}
							throw exceptionAfterPolicy;
						}
						// Unlike the full enumerators, each paged row is registered with
						// AddActualState before it is handed out.
						AddActualState(typedSession, current);
						yield return current;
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
		/// Same paging, argument ranges and filter handling as GetEnumeratorPage. It selects only
		/// Id and yields bare ids, with no mapping, SeedRevision or AddActualState.
		/// </summary>
		public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(
			IMappersSession session,
			int pageIndex,
			int pageSize,
			IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			if (pageIndex < 1)
			{
				throw new ArgumentOutOfRangeException(nameof(pageIndex));
			}

			if ((pageSize < 1) || (pageSize > 1000))
			{
				throw new ArgumentOutOfRangeException(nameof(pageSize));
			}

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var typedSession = (IPostgreSqlMappersSession) session;
					command = typedSession.CreateCommand();
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT Id FROM Customer";
					// Same skip arithmetic as GetEnumeratorPage: (pageIndex - 1) * pageSize,
					// computed in long.
					var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = ((pageIndex - 1) * (long)pageSize) };
					command.Parameters.Add(parameterSkipCount);
					var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer) { TypedValue = pageSize };
					command.Parameters.Add(parameterPageSize);
					base.ExpandCommand(
						command,
						null,
						@" Id DESC ",
						@" LIMIT @__PageSize OFFSET @__SkipCount ",
						(IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
					if (exceptionAfterPolicy == exception)
					{
						ExceptionDispatchInfo.Capture(exception).Throw();
					}
					throw exceptionAfterPolicy;
				}
				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					try
					{
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
						// Only one column is selected, so its ordinal is looked up directly
						// instead of through GetColumnIndexes.
						indexId = reader.GetOrdinal("Id");
					}
					catch (Exception exception)
					{
						var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
						if (exceptionAfterPolicy == exception)
						{
							ExceptionDispatchInfo.Capture(exception).Throw();
						}
						throw exceptionAfterPolicy;
					}
					while (true)
					{
						long current;
						try
						{
							if (!reader.Read())
							{
								break;
							}
							// Id is read with GetInt64, matching its Bigint parameter type
							// elsewhere in this class.
							current = reader.GetInt64(indexId);
						}
						catch (Exception exception)
						{
							var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
							if (exceptionAfterPolicy == exception)
							{
								ExceptionDispatchInfo.Capture(exception).Throw();
							}
							throw exceptionAfterPolicy;
						}
						yield return current;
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
		/// Counts the rows that match the optional filter.
		/// </summary>
		public virtual long GetCount(
			IMappersSession session,
			IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
			{
				throw new ArgumentNullException(nameof(session));
			}

			try
			{
				var typedSession = (IPostgreSqlMappersSession) session;
				using (var command = typedSession.CreateCommand())
				{
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT COUNT(*) FROM Customer";
					// Uses the three-argument ExpandCommand overload. The filter is converted with
					// as, so a filter of another kind becomes null here instead of throwing as the
					// casts in the enumerators do.
					base.ExpandCommand(
						command,
						selectFilter as IPostgreSqlMapperSelectFilter,
						null);
					command.Prepare();
					// COUNT(*) returns bigint, which comes back as a boxed Int64 for the cast to
					// long. An empty table gives 0, not null.
					return (long)command.ExecuteScalar();
				}
			}
			catch (Exception exception)
			{
				var exceptionAfterPolicy = m_exceptionPolicy.Apply(exception);
				if (exceptionAfterPolicy == exception)
				{
					ExceptionDispatchInfo.Capture(exception).Throw();
				}
				throw exceptionAfterPolicy;
			}
		}
	}
}
