/*
 * Carries out all database work for the table th_nkmidentity_event over PostgreSQL through Npgsql:
 * drawing ids from a sequence, existence checks, single-row reads, single and bulk inserts,
 * streamed and paged listing, and counting. Each method casts the incoming session to
 * IPostgreSqlMappersSession, builds and prepares a text command, and runs it. Read and ReadRaw,
 * together with the ordinal helpers, turn reader rows into TachographNkmIdentityEventDtoActual.
 * Inserts do not generate ids, so a caller takes them from GetNextId or GetNextIds and places them
 * in the DTO before New. Any exception raised inside goes through m_exceptionPolicy, which
 * rethrows it unchanged with its stack trace or throws a replacement.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using NpgsqlTypes;
using Npgsql;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using DateTime = System.DateTime;
using SydeVia.Wattle3.Mappers.Primitives;
using SydeVia.Wattle3.Json;
using SydeVia.Wattle3.Json.Primitives;
using SydeVia.Wattle3.Json.Interfaces;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Utils;
using SydeVia.Wattle3.DomainObjects;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Primitives.ComplexIdentity;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Tachograph.Common;
using SydeVia.Tachograph.Processing.Generated.Interface;

#pragma warning disable 1591

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	public partial class MapperTachographNkmIdentityEvent : BasePostgreSqlMapper<TachographNkmIdentityEventDtoActual>
	{
		/// <summary>
		/// Takes one value from the sequence Sequence_Th_Nkmidentity_Event. A sequence value is
		/// consumed even if no row is ever inserted with it.
		/// </summary>
		public virtual long GetNextId(IMappersSession session)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			try
			{
				// The cast throws InvalidCastException for a session from another backend; that
				// exception then passes through the exception policy like any other.
				var pgSession = (IPostgreSqlMappersSession)session;

				using (var command = pgSession.CreateCommand())
				{
					#region Сommand
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT NEXTVAL('Sequence_Th_Nkmidentity_Event');";
					command.Prepare();
					#endregion

					// NEXTVAL yields bigint, which Npgsql returns boxed as long, so the unboxing
					// cast matches the type exactly.
					return (long)command.ExecuteScalar();
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = m_exceptionPolicy.Apply(exception);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		public virtual IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			if (count <= 0) { throw new ArgumentOutOfRangeException(nameof(count)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				// Checked once before the command is built and again for each row. A cancellation
				// surfaces as OperationCanceledException, which also goes through the exception
				// policy.
				cancellationToken.ThrowIfCancellationRequested();

				using (var command = pgSession.CreateCommand())
				{

					#region Сommand
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT NEXTVAL('Sequence_Th_Nkmidentity_Event') AS Id FROM GENERATE_SERIES(1, @count);";
					// Bound as a 32-bit integer, which matches the int parameter.
					command.Parameters.Add("@count", NpgsqlDbType.Integer).Value = count;
					command.Prepare();
					#endregion

					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						var indexId = reader.GetOrdinal("Id");
						// Capacity is preset to count because the series produces exactly that
						// many rows.
						var items = new List<long>(count);

						while (reader.Read())
						{
							cancellationToken.ThrowIfCancellationRequested();

							var id = reader.GetInt64(indexId);
							items.Add(id);
						}

						return items;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = m_exceptionPolicy.Apply(exception);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Async form of GetNextId. The token flows to command creation, execution and the
		/// exception policy.
		/// </summary>
		public virtual async ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				await using (var command = await pgSession.CreateCommandAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
				{
					#region Сommand
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT NEXTVAL('Sequence_Th_Nkmidentity_Event');";
					command.Prepare();
					#endregion

					return (long)await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Checks for a row with this Id by selecting the constant 1 with LIMIT 1, so no column
		/// data is transferred. Read returns true only when a row came back.
		/// </summary>
		public virtual bool Exists(IMappersSession session, long id)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				using (var command = pgSession.CreateCommand())
				{
					#region Сommand
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT 1 FROM th_nkmidentity_event WHERE (Id = @Id) LIMIT 1";
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = id } );
					command.Prepare();
					#endregion

					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						return reader.Read();
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = m_exceptionPolicy.Apply(exception);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Async form of Exists with the same query and result.
		/// </summary>
		public virtual async ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				await using (var command = await pgSession.CreateCommandAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
				{
					#region Command
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT 1 FROM th_nkmidentity_event WHERE (Id = @Id) LIMIT 1";
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = id } );
					await command.PrepareAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
					#endregion

					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
					{
						return await reader.ReadAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Same query and result as Exists.
		/// </summary>
		public virtual bool ExistsRaw(IMappersSession session, long id)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				using (var command = pgSession.CreateCommand())
				{
					#region Сommand
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT 1 FROM th_nkmidentity_event WHERE (Id = @Id) LIMIT 1";
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = id } );
					command.Prepare();
					#endregion

					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						return reader.Read();
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = m_exceptionPolicy.Apply(exception);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Async form of ExistsRaw, with the same query as ExistsAsync.
		/// </summary>
		public virtual async ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				await using (var command = await pgSession.CreateCommandAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
				{
					#region Command
					command.CommandType = CommandType.Text;
					command.CommandText = "SELECT 1 FROM th_nkmidentity_event WHERE (Id = @Id) LIMIT 1";
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = id } );
					await command.PrepareAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
					#endregion

					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
					{
						return await reader.ReadAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Looks up each column's ordinal by name once per reader, so per-row reads use integer
		/// positions and do not depend on the SELECT order. A missing column makes GetOrdinal
		/// throw. This method and GetColumnIndexes look up the same five names.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexesRaw(NpgsqlDataReader reader, out int indexId, out int indexCreateDate, out int indexTachographId, out int indexCustomerId, out int indexData)
		{
			indexId = reader.GetOrdinal("Id");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexTachographId = reader.GetOrdinal("TachographId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
			indexData = reader.GetOrdinal("Data");
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static void GetColumnIndexes(NpgsqlDataReader reader, out int indexId, out int indexCreateDate, out int indexTachographId, out int indexCustomerId, out int indexData)
		{
			indexId = reader.GetOrdinal("Id");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexTachographId = reader.GetOrdinal("TachographId");
			indexCustomerId = reader.GetOrdinal("CustomerId");
			indexData = reader.GetOrdinal("Data");
		}

		/// <summary>
		/// Builds a DTO from the current row. Every reader passed here is opened with
		/// SequentialAccess, which requires columns to be read in ascending ordinal order. The
		/// assignments therefore follow the SELECT list Id, CreateDate, TachographId, CustomerId,
		/// Data, and reordering either side breaks reading. All columns are read as non-null, and
		/// Data comes from GetValue cast to byte[].
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNkmIdentityEventDtoActual ReadRaw(NpgsqlDataReader reader, int indexId, int indexCreateDate, int indexTachographId, int indexCustomerId, int indexData)
		{
			return new TachographNkmIdentityEventDtoActual()
			{
				Id = reader.GetInt64(indexId),
				CreateDate = reader.GetDateTime(indexCreateDate),
				TachographId = reader.GetInt64(indexTachographId),
				CustomerId = reader.GetInt64(indexCustomerId),
				Data = (byte[])reader.GetValue(indexData),
			};
		}

		/// <summary>
		/// Same columns in the same order as ReadRaw. Get, GetAsync, GetEnumerator and
		/// GetEnumeratorPage use this method, while the Raw methods use ReadRaw.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static TachographNkmIdentityEventDtoActual Read(NpgsqlDataReader reader, int indexId, int indexCreateDate, int indexTachographId, int indexCustomerId, int indexData)
		{
			return new TachographNkmIdentityEventDtoActual()
			{
				Id = reader.GetInt64(indexId),
				CreateDate = reader.GetDateTime(indexCreateDate),
				TachographId = reader.GetInt64(indexTachographId),
				CustomerId = reader.GetInt64(indexCustomerId),
				Data = (byte[])reader.GetValue(indexData),
			};
		}

		/// <summary>
		/// Resolves the mappers session from the host session, then loads the row with this Id.
		/// Returns null (default) when no row matches; only the first row is read.
		/// </summary>
		public virtual TachographNkmIdentityEventDtoActual Get(IHostMappersSession hostMappersSession, long id)
		{
			if (hostMappersSession == null) { throw new ArgumentNullException(nameof(hostMappersSession)); }
			try
			{
				var session = hostMappersSession.GetMappersSession();

				var pgSession = (IPostgreSqlMappersSession)session;

				using (var command = pgSession.CreateCommand())
				{
					#region Сommand
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmidentity_event WHERE
(Id = @Id)";
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = id } );
					command.Prepare();
					#endregion

					// SingleResult tells the reader to expect one result set. SequentialAccess
					// streams columns in order, which is why Read must keep the column order.
					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						// Ordinals are looked up only after a row is known to exist.
						if (reader.Read())
						{
							GetColumnIndexes(reader, out var indexId, out var indexCreateDate, out var indexTachographId, out var indexCustomerId, out var indexData);
							return Read(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						return default;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = m_exceptionPolicy.Apply(exception);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Async counterpart of Get. It resolves the session through GetMappersSessionAsync and
		/// returns null when no row matches.
		/// </summary>
		public virtual async ValueTask<TachographNkmIdentityEventDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default)
		{
			if (hostMappersSession == null) { throw new ArgumentNullException(nameof(hostMappersSession)); }
			try
			{
				var session = await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

				var pgSession = (IPostgreSqlMappersSession)session;

				await using (var command = await pgSession.CreateCommandAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
				{
					#region Command
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmidentity_event WHERE
(Id = @Id)";
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = id } );
					await command.PrepareAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
					#endregion

					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
					{
						// Set in both branches, so one return at the end covers the found and
						// not-found cases.
						TachographNkmIdentityEventDtoActual result; 
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
						{
							GetColumnIndexes(reader, out var indexId, out var indexCreateDate, out var indexTachographId, out var indexCustomerId, out var indexData);
							result = Read(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						else
						{
							result = default;
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Like Get, but it takes the mappers session directly instead of resolving it from a host
		/// session, and reads through the Raw helpers.
		/// </summary>
		public virtual TachographNkmIdentityEventDtoActual GetRaw(IMappersSession session, long id)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				using (var command = pgSession.CreateCommand())
				{
					#region Сommand
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmidentity_event WHERE (Id = @Id)";
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = id } );
					command.Prepare();
					#endregion

					using (var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess))
					{
						if (reader.Read())
						{
							GetColumnIndexesRaw(reader, out var indexId, out var indexCreateDate, out var indexTachographId, out var indexCustomerId, out var indexData);
							return ReadRaw(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						return default;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = m_exceptionPolicy.Apply(exception);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Async counterpart of GetRaw; returns null when no row matches.
		/// </summary>
		public virtual async ValueTask<TachographNkmIdentityEventDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				await using (var command = await pgSession.CreateCommandAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
				{
					#region Command
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmidentity_event WHERE (Id = @Id)";
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = id } );
					await command.PrepareAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
					#endregion

					await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
					{
						TachographNkmIdentityEventDtoActual result; 
						if (await reader.ReadAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
						{
							GetColumnIndexesRaw(reader, out var indexId, out var indexCreateDate, out var indexTachographId, out var indexCustomerId, out var indexData);
							result = ReadRaw(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						else
						{
							result = default;
						}
						return result;
					}
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Passes the whole sequence to a new BulkInsertDataReaderTachographNkmIdentityEvent
		/// created for this call. Both session and data are checked for null before any work.
		/// </summary>
		public virtual void BulkInsert(IMappersSession session, IEnumerable<TachographNkmIdentityEventDtoNew> data)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			if (data == null) { throw new ArgumentNullException(nameof(data)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				// A fresh instance per call, so no inserter state is carried between calls.
				var bulkInsert = new BulkInsertDataReaderTachographNkmIdentityEvent();
				bulkInsert.Insert(pgSession, data);
			}
			catch (Exception exception)
			{
				var exceptionApplied = m_exceptionPolicy.Apply(exception);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Async counterpart of BulkInsert; the token goes to the inserter and to the exception
		/// policy.
		/// </summary>
		public virtual async ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNkmIdentityEventDtoNew> data, CancellationToken cancellationToken = default)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			if (data == null) { throw new ArgumentNullException(nameof(data)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				var bulkInsert = new BulkInsertDataReaderTachographNkmIdentityEvent();
				await bulkInsert.InsertAsync(pgSession, data, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
}
			catch (Exception exception)
			{
				var exceptionApplied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Inserts one row and returns a DTO copied from the input. The Id is used exactly as given
		/// in data and is not drawn from the sequence here, so it must already be set, for example
		/// from GetNextId.
		/// </summary>
		public virtual TachographNkmIdentityEventDtoActual New(IMappersSession session, TachographNkmIdentityEventDtoNew data)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			if (data == null) { throw new ArgumentNullException(nameof(data)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				// Data is a byte array assigned by reference, so the returned DTO and the input
				// share one array.
				var result = new TachographNkmIdentityEventDtoActual()
				{
					Id = data.Id,
					CreateDate = data.CreateDate,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
					Data = data.Data,
				};

				using (var command = pgSession.CreateCommand())
				{
					#region Command
					command.CommandType = CommandType.Text;
					// The column list and the VALUES placeholders must stay aligned with the
					// parameter names added below.
					command.CommandText = @"INSERT INTO th_nkmidentity_event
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
					// Parameters bind by name, so the order in which they are added need not match
					// the VALUES list. CreateDate is sent as timestamp without time zone.
					command.Parameters.Add(new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp){ TypedValue = result.CreateDate });
					command.Parameters.Add(new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint){ TypedValue = result.TachographId });
					command.Parameters.Add(new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint){ TypedValue = result.CustomerId });
					// Data goes through the untyped Value property as bytea.
					command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = data.Id } );
					command.Prepare();
					#endregion

					// The affected-row count is not inspected; result is returned once the
					// statement completes without an exception.
					command.ExecuteNonQuery();

				}

				return result;
			}
			catch (Exception exception)
			{
				var exceptionApplied = m_exceptionPolicy.Apply(exception);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Async counterpart of New, with the same column binding and the same returned copy.
		/// </summary>
		public virtual async ValueTask<TachographNkmIdentityEventDtoActual> NewAsync(IMappersSession session, TachographNkmIdentityEventDtoNew data, CancellationToken cancellationToken = default)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			if (data == null) { throw new ArgumentNullException(nameof(data)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				var result = new TachographNkmIdentityEventDtoActual()
				{
					Id = data.Id,
					CreateDate = data.CreateDate,
					TachographId = data.TachographId,
					CustomerId = data.CustomerId,
					Data = data.Data,
				};

				await using (var command = await pgSession.CreateCommandAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
				{
					#region Command
					command.CommandType = CommandType.Text;
					command.CommandText = @"INSERT INTO th_nkmidentity_event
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
					command.Parameters.Add(new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp){ TypedValue = result.CreateDate });
					command.Parameters.Add(new NpgsqlParameter<long>("@TachographId", NpgsqlDbType.Bigint){ TypedValue = result.TachographId });
					command.Parameters.Add(new NpgsqlParameter<long>("@CustomerId", NpgsqlDbType.Bigint){ TypedValue = result.CustomerId });
					command.Parameters.Add("@Data", NpgsqlDbType.Bytea).Value = result.Data;
					command.Parameters.Add(new NpgsqlParameter<long>("@Id", NpgsqlDbType.Bigint){ TypedValue = data.Id } );
					await command.PrepareAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
					#endregion

					await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

				}

				return result;
			}
			catch (Exception exception)
			{
				var exceptionApplied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}

		/// <summary>
		/// Streams every row, narrowed by the optional filter. Because this is an iterator, none of
		/// the body runs until the first MoveNext, and that includes the session check. The command
		/// and reader stay open while the caller enumerates. The finally blocks release them when
		/// the loop ends or the enumerator is disposed, so callers must finish the enumeration or
		/// dispose the enumerator.
		/// </summary>
		public virtual IEnumerable<TachographNkmIdentityEventDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			// Declared outside the try so the outer finally can dispose it; it is still null there
			// if the session cast or CreateCommand failed.
			NpgsqlCommand command = null;
			try
			{
				try
				{
					#region Command
					var pgSession = (IPostgreSqlMappersSession)session;

					command = pgSession.CreateCommand();
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmidentity_event";
					// The cast throws InvalidCastException for a non-null filter that is not an
					// IPostgreSqlMapperSelectFilter; a null filter passes through.
					ExpandCommand(command, selectFilter: (IPostgreSqlMapperSelectFilter)selectFilter);
					#endregion
				}
				catch (Exception exception)
				{
					// Command setup has its own catch, so its errors are mapped by the policy
					// before any reader exists.
					var exceptionApplied = m_exceptionPolicy.Apply(exception);
					if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
					throw exceptionApplied;
				}

				// Declared outside the try so the finally can reach it. It is still unassigned
				// there if Prepare or ExecuteReader threw.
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
						var exceptionApplied = m_exceptionPolicy.Apply(exception);
						if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
						throw exceptionApplied;
					}

					while (true)
					{
						TachographNkmIdentityEventDtoActual nextValue;

						// The read happens inside a try with a catch, while yield return sits
						// outside it, because C# does not allow yield return inside a try block
						// that has a catch clause.
						try
						{
							if (!reader.Read()) { break; }

							nextValue = Read(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						catch (Exception exception)
						{
							var exceptionApplied = m_exceptionPolicy.Apply(exception);
							if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
							throw exceptionApplied;
						}
						// Control returns to the caller here while the reader and command stay
						// open on this row.
						yield return nextValue;
					}
				}
				finally
				{
					// Runs whether enumeration ended normally, threw, or was disposed early by the
					// caller.
					reader.SilentDispose();
				}
			}
			finally
			{
			command.SilentDispose();
			}
		}

		/// <summary>
		/// Same query, filter handling and disposal flow as GetEnumerator, reading rows through the
		/// Raw helpers.
		/// </summary>
		public virtual IEnumerable<TachographNkmIdentityEventDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			NpgsqlCommand command = null;
			try
			{
				try
				{
					#region Command
					var pgSession = (IPostgreSqlMappersSession)session;

					command = pgSession.CreateCommand();
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmidentity_event";
					ExpandCommand(command, selectFilter: (IPostgreSqlMapperSelectFilter)selectFilter);
					#endregion
				}
				catch (Exception exception)
				{
					var exceptionApplied = m_exceptionPolicy.Apply(exception);
					if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
					throw exceptionApplied;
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

						GetColumnIndexesRaw(reader, out indexId, out indexCreateDate, out indexTachographId, out indexCustomerId, out indexData);
					}
					catch (Exception exception)
					{
						var exceptionApplied = m_exceptionPolicy.Apply(exception);
						if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
						throw exceptionApplied;
					}

					while (true)
					{
						TachographNkmIdentityEventDtoActual nextValue;

						try
						{
							if (!reader.Read()) { break; }

							nextValue = ReadRaw(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						catch (Exception exception)
						{
							var exceptionApplied = m_exceptionPolicy.Apply(exception);
							if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
							throw exceptionApplied;
						}
						yield return nextValue;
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
		/// Returns one page of rows ordered by Id descending. pageIndex is 1-based and pageSize
		/// must be between 1 and 1000; for example, pageIndex 3 with pageSize 50 skips 100 rows and
		/// yields up to 50. As in every iterator here, the argument checks run only when
		/// enumeration starts.
		/// </summary>
		public virtual IEnumerable<TachographNkmIdentityEventDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			if (pageIndex < 1) { throw new ArgumentOutOfRangeException(nameof(pageIndex)); }
			if (pageSize < 1 || pageSize > 1000) { throw new ArgumentOutOfRangeException(nameof(pageSize)); }
			NpgsqlCommand command = null;
			try
			{
				try
				{
					#region Command
					var pgSession = (IPostgreSqlMappersSession)session;

					command = pgSession.CreateCommand();
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT
Id,
CreateDate,
TachographId,
CustomerId,
Data
FROM th_nkmidentity_event";
					// (pageIndex - 1L) forces long arithmetic, so the skip count cannot overflow
					// int. Even int.MaxValue pages of 1000 rows, about 2.1e12, fit in a long.
					command.Parameters.Add(new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint){ TypedValue = (pageIndex - 1L) * pageSize } );
					command.Parameters.Add(new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer){ TypedValue = pageSize } );
					// ExpandCommand receives the ordering and the LIMIT/OFFSET clause as text
					// along with the filter. The clause refers to the two parameters added just
					// above.
					ExpandCommand(command, orderBy: " Id DESC ", limit: " LIMIT @__PageSize OFFSET @__SkipCount ", selectFilter: (IPostgreSqlMapperSelectFilter)selectFilter);
					#endregion
				}
				catch (Exception exception)
				{
					var exceptionApplied = m_exceptionPolicy.Apply(exception);
					if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
					throw exceptionApplied;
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
						var exceptionApplied = m_exceptionPolicy.Apply(exception);
						if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
						throw exceptionApplied;
					}

					while (true)
					{
						TachographNkmIdentityEventDtoActual nextValue;

						try
						{
							if (!reader.Read()) { break; }

							nextValue = Read(reader, indexId, indexCreateDate, indexTachographId, indexCustomerId, indexData);
						}
						catch (Exception exception)
						{
							var exceptionApplied = m_exceptionPolicy.Apply(exception);
							if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
							throw exceptionApplied;
						}
						yield return nextValue;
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
		/// Paged like GetEnumeratorPage, with the same ordering and bounds, but it selects only Id
		/// and yields the ids as longs.
		/// </summary>
		public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			if (pageIndex < 1) { throw new ArgumentOutOfRangeException(nameof(pageIndex)); }
			if (pageSize < 1 || pageSize > 1000) { throw new ArgumentOutOfRangeException(nameof(pageSize)); }
			NpgsqlCommand command = null;
			try
			{
				try
				{
					#region Command
					var pgSession = (IPostgreSqlMappersSession)session;

					command = pgSession.CreateCommand();
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT Id FROM th_nkmidentity_event";
					command.Parameters.Add(new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint){ TypedValue = (pageIndex - 1L) * pageSize } );
					command.Parameters.Add(new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer){ TypedValue = pageSize } );
					ExpandCommand(command, orderBy: " Id DESC ", limit: " LIMIT @__PageSize OFFSET @__SkipCount ", selectFilter: (IPostgreSqlMapperSelectFilter)selectFilter);
					#endregion
				}
				catch (Exception exception)
				{
					var exceptionApplied = m_exceptionPolicy.Apply(exception);
					if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
					throw exceptionApplied;
				}

				NpgsqlDataReader reader = null;
				try
				{
					int indexId;

					try
					{
						command.Prepare();

						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

						// With a single column, the ordinal is looked up directly instead of
						// through a helper.
						indexId = reader.GetOrdinal("Id");
					}
					catch (Exception exception)
					{
						var exceptionApplied = m_exceptionPolicy.Apply(exception);
						if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
						throw exceptionApplied;
					}

					while (true)
					{
						long nextValue;

						try
						{
							if (!reader.Read()) { break; }

							// Id is read as non-null bigint.
							nextValue = reader.GetInt64(indexId);
						}
						catch (Exception exception)
						{
							var exceptionApplied = m_exceptionPolicy.Apply(exception);
							if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); }
							throw exceptionApplied;
						}
						yield return nextValue;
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
		/// Counts the rows that match the optional filter, or all rows when no filter is given.
		/// </summary>
		public virtual long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			if (session == null) { throw new ArgumentNullException(nameof(session)); }
			try
			{
				var pgSession = (IPostgreSqlMappersSession)session;

				using (var command = pgSession.CreateCommand())
				{
					#region Сommand
					command.CommandType = CommandType.Text;
					command.CommandText = @"SELECT COUNT(*) FROM th_nkmidentity_event";

					// Unlike the enumerators, this uses as, so a filter of another type is passed
					// on as null instead of throwing.
					ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);
					command.Prepare();
					#endregion
					// COUNT(*) is bigint in PostgreSQL and comes back boxed as long.
					return (long)command.ExecuteScalar();
				}
			}
			catch (Exception exception)
			{
				var exceptionApplied = m_exceptionPolicy.Apply(exception);
				if (object.ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return default; }
				throw exceptionApplied;
			}
		}
	}
}
