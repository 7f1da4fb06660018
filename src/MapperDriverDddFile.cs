/*
 * Maps the driver_ddd_file PostgreSQL table to and from DriverDddFileDtoActual records, using
 * Npgsql commands created on the caller's mappers session. Ids are drawn from the
 * Sequence_Driver_Ddd_File sequence and supplied by the caller to New. Rows can be inserted one at
 * a time or in bulk, read by Id, enumerated whole or by page with an optional filter, and counted.
 * An update only advances the Revision column under an optimistic check. Reads and writes keep the
 * inherited per-session actual state and revision counter in step through AddActualState,
 * RemoveActualState, Remove, SeedRevision and NewRevision, and each database operation sends its
 * failures through one exception policy before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.ExceptionServices;
using System.Runtime.CompilerServices;
using Npgsql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Primitives.ComplexIdentity;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.Utils;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	/// <summary>
	/// Members used below but not declared in this class, such as m_exceptionPolicy, MapperId,
	/// TryGetFromCache, AddActualState, RemoveActualState, Remove, SeedRevision, NewRevision and
	/// ExpandCommand, are inherited from BasePostgreSqlMapper over DriverDddFileDtoActual. The
	/// class adds the SQL for one table on top of them.
	/// </summary>
	[MapperImplementation("8ea70d88-361a-4127-935b-548675d67eb6")]
	public
		class MapperDriverDddFile
		: BasePostgreSqlMapper<DriverDddFileDtoActual>
, IPartitionsMapper
, IMapperInitializer
, IMapperDriverDddFile
	{
		#region .ctros
		/// <summary>
		/// Passes null for both the infrastructure monitor and the actual-DTO memory cache. A
		/// two-argument call such as new MapperDriverDddFile(policy, factory) binds to this
		/// constructor rather than the next one, because C# overload resolution prefers a candidate
		/// that needs no omitted optional parameters.
		/// </summary>
		public
			MapperDriverDddFile
			(
				IMappersExceptionPolicy exceptionPolicy
				, IPostgreSqlMapperSelectFilterFactory selectFilterFactory
				)
			: base
			(
				"Маппер данных состояния доменного объекта 'Карточка файла DDD водителя' в БД"
				, WellknownMappers.DriverDddFile
				, selectFilterFactory
				, exceptionPolicy
				, null
				, null
				)
		{
			// Partitions uses the same table name literal as TableName and Level.Day. Both
			// constructors build it identically, so any change to these arguments must be made in
			// both places or the two construction paths will diverge.
			Partitions = new PartitionsManager(exceptionPolicy, "driver_ddd_file", Level.Day, false);

		}

		/// <summary>
		/// Lets a monitor and a memory cache keyed by the long Id be supplied; both default to
		/// null, which matches what the first constructor passes explicitly. Both arguments are
		/// forwarded unchanged to the base constructor.
		/// </summary>
		public
			MapperDriverDddFile
			(
				IMappersExceptionPolicy exceptionPolicy
				, IPostgreSqlMapperSelectFilterFactory selectFilterFactory
				, IInfrastructureMonitorMapper infrastructureMonitor = null
				, IMemoryCache<DriverDddFileDtoActual, long> actualDtoMemoryCache = null
				)
			: base
			(
				"Маппер данных состояния доменного объекта 'Карточка файла DDD водителя' в БД"
				, WellknownMappers.DriverDddFile
				, selectFilterFactory
				, exceptionPolicy
				, infrastructureMonitor
				, actualDtoMemoryCache
				)
		{
			// Built the same way as in the first constructor, so Partitions is never null on a
			// constructed instance.
			Partitions = new PartitionsManager(exceptionPolicy, "driver_ddd_file", Level.Day, false);
		}
		#endregion

		/// <summary>
		/// The SQL strings in this class do not read this property. The same literal is repeated in
		/// every statement and in both PartitionsManager calls, so renaming the table means editing
		/// each of them.
		/// </summary>
		public
			string
			TableName
		{
			get
			{
				return "driver_ddd_file";
			}
		}

		/// <summary>
		/// Only the constructors assign this property, through the private setter, and both always
		/// assign a new PartitionsManager.
		/// </summary>
		public
			IPartitionsManager
			Partitions
		{
			get;
			private
				set;
		}



		/// <summary>
		/// Resolves no other mappers and only rejects a null mappers argument. The try block is
		/// empty, so the exception policy is never reached from here; the catch only keeps the same
		/// shape as the other operations.
		/// </summary>
		public
			virtual
			void
			Initialize(IMappers mappers)
		{
			if (mappers == null)
				throw new ArgumentNullException(nameof(mappers));
			try
			{
				// нет зависимостей
			}
			catch (Exception exception)
			{
				// The policy may hand back the same exception or a replacement. When it returns
				// the same object, ExceptionDispatchInfo rethrows it with its original stack
				// trace, which a plain throw of the variable would reset. Otherwise the
				// replacement is thrown. Every catch block in this class follows this pattern, and
				// the async ones use ApplyAsync instead of Apply.
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Draws exactly one value from Sequence_Driver_Ddd_File. New takes its Id from the DTO and
		/// never generates one, so callers need an Id from here or from GetNextIds first.
		/// PostgreSQL does not roll back nextval, so a value drawn here stays used even if the
		/// caller's transaction is rolled back or no row is ever inserted with it.
		/// </summary>
		public
			virtual
			long
			GetNextId
			(IMappersSession session)
		{
			// Argument checks run before the try block in every method, so their
			// ArgumentNullException or ArgumentOutOfRangeException is thrown directly and never
			// passes through the exception policy.
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			try
			{
				const string cmd =
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.cs.sql'
					  "SELECT NEXTVAL('Sequence_Driver_Ddd_File');"
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.cs.sql'
					;

				// The session is cast to IPostgreSqlMappersSession; a session of any other type
				// throws InvalidCastException, which is caught below and handed to the exception
				// policy like a database error. The using declaration disposes the command when
				// the method returns.
				using var command = ((IPostgreSqlMappersSession)session).CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.pre.cs.sql'

				command.Prepare();

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.post.cs.sql'
				return
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.select.cs.sql'
					(long)command.ExecuteScalar()
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.select.cs.sql'
					;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		public
			virtual
			IList<long>
			GetNextIds
			(IMappersSession session, int count, CancellationToken cancellationToken)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			// Zero or a negative count is rejected up front, so the query always asks for at least
			// one value and the returned list is never empty on success.
			if (count <= 0)
				throw new ArgumentOutOfRangeException(nameof(count));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// Cancellation is checked once before the command is built and again before each
				// row is read. A cancelled token raises OperationCanceledException, which then
				// also goes through the exception policy.
				cancellationToken.ThrowIfCancellationRequested();
				const string cmd = "SELECT NEXTVAL('Sequence_Driver_Ddd_File') AS Id FROM GENERATE_SERIES(1, @count);";
				var indexId = default(int);
				using var command = typedSession.CreateCommand();
				command.CommandType = System.Data.CommandType.Text;
				command.CommandText = cmd;
				// The count is bound as an Integer parameter rather than formatted into the SQL
				// text, so the same statement text is prepared for every count.
				command.Parameters.Add("@count", NpgsqlTypes.NpgsqlDbType.Integer).Value = count;

#region Пререквизиты
				command.Prepare();
#endregion

				// SingleResult and SequentialAccess suit this reader, which reads a single column
				// of each row in order.
				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

#region Индексы полей
				indexId = reader.GetOrdinal("Id");
#endregion

				// Capacity is count because the series produces exactly one row per requested
				// value.
				var list = new List<long>(count);
				while (reader.Read())
				{
					cancellationToken.ThrowIfCancellationRequested();
#region Чтение
					var item = reader.GetInt64(indexId);
#endregion
					list.Add(item);
				}
				return list;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Same sequence draw as GetNextId, but the command is created and the scalar is executed
		/// asynchronously, and the caller's token is also handed to ApplyAsync when a failure is
		/// mapped.
		/// </summary>
		public
			virtual
			async
			ValueTask<long>
			GetNextIdAsync
			(IMappersSession session, CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			try
			{
				const string cmd =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.cs.sql'
						  "SELECT NEXTVAL('Sequence_Driver_Ddd_File');"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.cs.sql'
						;

				// ConfigureAwait(false) on each await keeps the continuation off the caller's
				// synchronization context; await using disposes the command asynchronously on
				// exit.
				await using var command = await ((IPostgreSqlMappersSession)session).CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.pre.cs.sql'

				command.Prepare();

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.post.cs.sql'
				return
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.select.cs.sql'
					(long)await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false)
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetNextId.select.cs.sql'
					;
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Probes for the Id with LIMIT 1, so the reader returns at most one row and Read() is true
		/// exactly when a row with that Id exists.
		/// </summary>
		public
			virtual
			bool
			Exists
			(IMappersSession session, long id)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				const string cmd =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.IdEntityId.cs.sql'
						"SELECT 1 FROM driver_ddd_file WHERE (Id = @Id) LIMIT 1"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.IdEntityId.cs.sql'
						;
				using var command = typedSession.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;
				// The generic NpgsqlParameter<long> with TypedValue binds the Id as Bigint without
				// boxing it; the same form is used for every long parameter in this class.
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.pre.cs.sql'

				command.Prepare();


				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.post.cs.sql'

				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				// The result of this single Read() is the method's answer; no column is read from
				// the row.
				var result = reader.Read();

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/ExistsRemoteEntities.afterExists.cs.sql'
				if (!result)
				{
					// On a miss the Id is passed to Remove and to RemoveActualState on the
					// session, so even a plain existence check triggers these calls when the row
					// is absent. A hit calls neither and leaves any held state as it is.
					Remove(id);
					RemoveActualState(typedSession, id);
				}

				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/ExistsRemoteEntities.afterExists.cs.sql'
				return result;

			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Asynchronous form of Exists: same query, same Remove and RemoveActualState calls on a
		/// miss, with command creation, preparation, execution and the read all awaited under the
		/// caller's token.
		/// </summary>
		public
			virtual
			async
			ValueTask<bool>
			ExistsAsync
			(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				const string cmd =
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.IdEntityId.cs.sql'
					"SELECT 1 FROM driver_ddd_file WHERE (Id = @Id) LIMIT 1"
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.IdEntityId.cs.sql'
					;
				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.pre.cs.sql'

				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);


				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.post.cs.sql'

				await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				// ReadAsync gives true only when the LIMIT 1 query returned a row.
				var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/ExistsRemoteEntities.afterExists.cs.sql'
				if (!result)
				{
					// These two calls are synchronous even in this async method.
					Remove(id);
					RemoveActualState(typedSession, id);
				}

				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/ExistsRemoteEntities.afterExists.cs.sql'
				return result;

			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Its body matches Exists step for step, including the Remove and RemoveActualState calls
		/// when the Id is not found.
		/// </summary>
		public
			virtual
			bool
			ExistsRaw
			(IMappersSession session, long id)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				const string cmd =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.IdEntityId.cs.sql'
						"SELECT 1 FROM driver_ddd_file WHERE (Id = @Id) LIMIT 1"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.IdEntityId.cs.sql'
						;
				using var command = typedSession.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.pre.cs.sql'

				command.Prepare();


				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.post.cs.sql'

				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				var result = reader.Read();

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/ExistsRemoteEntities.afterExists.cs.sql'
				if (!result)
				{
					Remove(id);
					RemoveActualState(typedSession, id);
				}

				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/ExistsRemoteEntities.afterExists.cs.sql'
				return result;

			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Matches ExistsAsync step for step, including the removal calls on a miss.
		/// </summary>
		public
			virtual
			async
			ValueTask<bool>
			ExistsRawAsync
			(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				const string cmd =
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.IdEntityId.cs.sql'
					"SELECT 1 FROM driver_ddd_file WHERE (Id = @Id) LIMIT 1"
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.IdEntityId.cs.sql'
					;
				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.pre.cs.sql'

				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);


				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Exists.post.cs.sql'

				await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				var result = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/ExistsRemoteEntities.afterExists.cs.sql'
				if (!result)
				{
					Remove(id);
					RemoveActualState(typedSession, id);
				}

				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/ExistsRemoteEntities.afterExists.cs.sql'
				return result;

			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

#region Чтение записи.
		/// <summary>
		/// Resolves the five column ordinals by name once per reader, so the per-row read methods
		/// can work with integer indexes. It looks up the same names as GetColumnIndexes, so either
		/// one pairs with ReadRaw or Read.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public
			static
			void
			GetColumnIndexesRaw(NpgsqlDataReader reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexDriverId, out int indexData)
		{
			// GetOrdinal throws IndexOutOfRangeException if the SELECT list lacks any of these
			// names, so every query feeding these helpers must select all five columns.
			indexId = reader.GetOrdinal("Id");
			indexRevision = reader.GetOrdinal("Revision");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexDriverId = reader.GetOrdinal("DriverId");
			indexData = reader.GetOrdinal("Data");
		}

		/// <summary>
		/// Same five lookups as GetColumnIndexesRaw; Get, GetAsync, GetEnumerator and
		/// GetEnumeratorPage call this one.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public
			static
			void
			GetColumnIndexes(NpgsqlDataReader reader, out int indexId, out int indexRevision, out int indexCreateDate, out int indexDriverId, out int indexData)
		{
			indexId = reader.GetOrdinal("Id");
			indexRevision = reader.GetOrdinal("Revision");
			indexCreateDate = reader.GetOrdinal("CreateDate");
			indexDriverId = reader.GetOrdinal("DriverId");
			indexData = reader.GetOrdinal("Data");
		}

		/// <summary>
		/// Reads the columns in ascending ordinal order, which matches the SELECT lists in this
		/// class. Every reader here is opened with CommandBehavior.SequentialAccess, under which a
		/// column cannot be read after a later one, so the order of these reads and the column
		/// order in the SQL must stay aligned.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public
			static
			DriverDddFileDtoActual
			ReadRaw(NpgsqlDataReader reader, int indexId, int indexRevision, int indexCreateDate, int indexDriverId, int indexData)
		{
			// Data must not be NULL in the row: GetValue returns DBNull for a database NULL, and
			// the byte[] cast would then throw InvalidCastException.
			var item = new DriverDddFileDtoActual()
			{
				Id = reader.GetInt64(indexId),
				Revision = reader.GetInt64(indexRevision),
				CreateDate = reader.GetDateTime(indexCreateDate),
				DriverId = reader.GetInt64(indexDriverId),
				Data = (byte[])reader.GetValue(indexData),
			};
			return item;
		}

		/// <summary>
		/// Field for field the same as ReadRaw. Get, GetAsync and the non-raw enumerators call this
		/// one, while GetRaw, GetRawAsync and GetEnumeratorRaw call ReadRaw.
		/// </summary>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public
			static
			DriverDddFileDtoActual
			Read(NpgsqlDataReader reader, int indexId, int indexRevision, int indexCreateDate, int indexDriverId, int indexData)
		{
			var item = new DriverDddFileDtoActual()
			{
				Id = reader.GetInt64(indexId),
				Revision = reader.GetInt64(indexRevision),
				CreateDate = reader.GetDateTime(indexCreateDate),
				DriverId = reader.GetInt64(indexDriverId),
				Data = (byte[])reader.GetValue(indexData),
			};
			return item;
		}
#endregion

		/// <summary>
		/// Consults TryGetFromCache first and only asks the host for a mappers session on a miss,
		/// so a cache hit issues no SQL at all. A row found in the table is passed to SeedRevision
		/// and AddActualState before it is returned. A missing row returns null without the Remove
		/// calls that GetRaw makes.
		/// </summary>
		public
			virtual
			DriverDddFileDtoActual
			Get
			(IHostMappersSession hostMappersSession, long id)
		{
			if (hostMappersSession == null)
				throw new ArgumentNullException(nameof(hostMappersSession));
			try
			{
				// A hit returns the stored item as it is, without querying the table for a newer
				// revision.
				if (TryGetFromCache(id, out var item))
					return item;

				// The session is obtained from the host only after the cache miss, and it is then
				// cast to the PostgreSQL session type.
				var typedSession = (IPostgreSqlMappersSession)hostMappersSession.GetMappersSession();
				const string cmd =
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.IdEntityId.cs.sql'
					@"SELECT
Id,
Revision,
CreateDate,
DriverId,
Data
FROM driver_ddd_file WHERE
(Id = @Id)"
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.IdEntityId.cs.sql'
					;

				using var command = typedSession.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.pre.cs.sql'

				command.Prepare();

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.post.cs.sql'

				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				// Only the first row is read; any further row with the same Id is ignored.
				// Ordinals are resolved after Read() on this single row.
				if (reader.Read())
				{
					GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexDriverId, out var indexData);
					var result = Read(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData);
					// The row's revision goes to SeedRevision before the DTO is passed to
					// AddActualState on the session.
					SeedRevision(result.Revision);

					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.cache.cs.sql'

					AddActualState(typedSession, result);

					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.cache.cs.sql'

					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.exit.cs.sql'
					return result;
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.exit.cs.sql'
				}

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/Entity/_Mapper.Common/Entities.GetSpecial.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/Entity/_Mapper.Common/Entities.GetSpecial.cs.sql'

				return null;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Same flow as Get, including the cache lookup before any session is requested. The reader
		/// lives in its own await using block, so it is disposed before the method returns, and
		/// result stays null when no row matches.
		/// </summary>
		public
			virtual
			async
			ValueTask<DriverDddFileDtoActual>
			GetAsync
			(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default)
		{
			if (hostMappersSession == null)
				throw new ArgumentNullException(nameof(hostMappersSession));
			try
			{
				if (TryGetFromCache(id, out var item))
					return item;

				// The host session is requested asynchronously and only after the cache miss.
				var typedSession = (IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false);
				const string cmd =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.IdEntityId.cs.sql'
						@"SELECT
Id,
Revision,
CreateDate,
DriverId,
Data
FROM driver_ddd_file WHERE
(Id = @Id)"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.IdEntityId.cs.sql'
						;

				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.pre.cs.sql'
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.post.cs.sql'

				DriverDddFileDtoActual result = null;
				await using (var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false))
				{
					if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
					{
						// Ordinals come from GetColumnIndexes, the same helper Get uses, and the
						// row is read with Read.
						GetColumnIndexes(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexDriverId, out var indexData);
						var dto = Read(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData);
						SeedRevision(dto.Revision);

						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.cache.cs.sql'

						AddActualState(typedSession, dto);

						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.cache.cs.sql'
						result = dto;

						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.exit.cs.sql'
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.exit.cs.sql'
					}
				}
				// A row found inside the block is returned here, after the reader has already been
				// disposed.
				if (!(result is null))
					return result;

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/Entity/_Mapper.Common/Entities.GetSpecial.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/Entity/_Mapper.Common/Entities.GetSpecial.cs.sql'

				return null;
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Skips the cache lookup and always queries the table on the given session. A found row is
		/// passed to SeedRevision and AddActualState, as in Get. A missing row instead triggers
		/// Remove and RemoveActualState for the Id, as Exists does, and null is returned.
		/// </summary>
		public
			virtual
			DriverDddFileDtoActual
			GetRaw
			(IMappersSession session, long id)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				const string cmd =
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.IdEntityId.cs.sql'
					@"SELECT
Id,
Revision,
CreateDate,
DriverId,
Data
FROM driver_ddd_file WHERE (Id = @Id)"
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.IdEntityId.cs.sql'
					;

				using var command = typedSession.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.pre.cs.sql'

				command.Prepare();

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.post.cs.sql'

				var result = default(DriverDddFileDtoActual);
				using var reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
				// This single Read decides between the two branches below; any further row with
				// the same Id is ignored.
				var readed = reader.Read();

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetRange.cache.cs.sql'
				if (readed)
				{
					GetColumnIndexesRaw(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexDriverId, out var indexData);
					// ReadRaw reads the columns in the order GetColumnIndexesRaw resolved them,
					// which is also their order in the SELECT.
					var dto = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData);
					SeedRevision(dto.Revision);
					AddActualState(typedSession, dto);
					result = dto;
				}
				else
				{
					// Reached only when the table has no row for the Id, so a null result from
					// GetRaw always comes with these removal calls.
					Remove(id);
					RemoveActualState(typedSession, id);
				}
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetRange.cache.cs.sql'
				if (!(result is null))
					return result;

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.exit.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.exit.cs.sql'
			
				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/Entity/_Mapper.Common/Entities.GetRaw.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/Entity/_Mapper.Common/Entities.GetRaw.cs.sql'

				return null;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Asynchronous form of GetRaw: no cache lookup, the same SeedRevision and AddActualState
		/// calls on a hit, and the same Remove and RemoveActualState calls on a miss.
		/// </summary>
		public
			virtual
			async
			ValueTask<DriverDddFileDtoActual>
			GetRawAsync
			(IMappersSession session, long id, CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				const string cmd =
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.IdEntityId.cs.sql'
					@"SELECT
Id,
Revision,
CreateDate,
DriverId,
Data
FROM driver_ddd_file WHERE (Id = @Id)"
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.IdEntityId.cs.sql'
					;

				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.pre.cs.sql'

				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.post.cs.sql'

				var result = default(DriverDddFileDtoActual);
				await using var reader = await command.ExecuteReaderAsync(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess, cancellationToken).ConfigureAwait(false);
				// The reader stays open until the method exits, since it uses an await using
				// declaration rather than a block.
				var readed = await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetRange.cache.cs.sql'
				if (readed)
				{
					GetColumnIndexesRaw(reader, out var indexId, out var indexRevision, out var indexCreateDate, out var indexDriverId, out var indexData);
					var dto = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData);
					SeedRevision(dto.Revision);
					AddActualState(typedSession, dto);
					result = dto;
				}
				else
				{
					Remove(id);
					RemoveActualState(typedSession, id);
				}
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetRange.cache.cs.sql'
				if (!(result is null))
					return result;

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.exit.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Get.exit.cs.sql'
			
				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/Entity/_Mapper.Common/Entities.GetRaw.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/Entity/_Mapper.Common/Entities.GetRaw.cs.sql'

				return null;
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Builds the returned DTO from data with a fresh revision from NewRevision, then issues an
		/// UPDATE whose SET list holds only Revision. Only when exactly one row changes is the DTO
		/// passed to AddActualState and returned.
		/// </summary>
		public
			virtual
			DriverDddFileDtoActual
			Update
			(IMappersSession session, DriverDddFileDtoChanged data)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;

				// Revision is taken from NewRevision once, and the same value is bound below as
				// @New_Revision, so the DTO and the row end up with the same revision.
				var result = new DriverDddFileDtoActual()
				{
					Id = data.Id,
					Revision = NewRevision(),
					CreateDate = data.CreateDate,
					DriverId = data.DriverId,
					Data = data.Data,
				};

				// The WHERE clause is the optimistic check: the row must exist and its stored
				// revision must be lower than the new one. With a stored revision of 7 and
				// NewRevision() returning 9, one row is affected. With a stored 9 or 12, or an
				// unknown Id, no row is affected.
				const string sqlCommon =
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.IdEntityId.cs.sql'
					@"UPDATE driver_ddd_file SET
Revision = @New_Revision
WHERE
(Id = @Id) AND (Revision < @New_Revision)"
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.IdEntityId.cs.sql'
					;

				using var command = typedSession.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = sqlCommon;
				var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.Revision };
				command.Parameters.Add(parameterNewRevision);
				// The Id parameter is bound from data.Id, which is also the Id already copied into
				// the result DTO.
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.pre.cs.sql'
				command.Prepare();

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.post.cs.sql'

				{
					// Any affected-row count other than one raises InvalidOperationException
					// naming the Id and MapperId. That exception is caught below and passed to the
					// exception policy like a database error, and AddActualState is skipped.
					var exist = command.ExecuteNonQuery();
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.Exist.cs.sql'
					if (exist != 1)
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.Exist.cs.sql'

				}

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.cache.cs.sql'

				AddActualState(typedSession, result);

				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.cache.cs.sql'

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/UpdateRemoteEntities.exit.cs.sql'
				return result;
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/UpdateRemoteEntities.exit.cs.sql'
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Asynchronous form of Update, with the same revision check, the same error when the
		/// affected count is not one, and the same AddActualState call only after a successful
		/// update.
		/// </summary>
		public
			virtual
			async
			ValueTask<DriverDddFileDtoActual>
			UpdateAsync
			(IMappersSession session, DriverDddFileDtoChanged data, CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// As in Update, NewRevision is called once, and that value is used both for the
				// DTO and for @New_Revision.
				var result = new DriverDddFileDtoActual()
				{
					Id = data.Id,
					Revision = NewRevision(),
					CreateDate = data.CreateDate,
					DriverId = data.DriverId,
					Data = data.Data,
				};

				const string sqlCommon =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.IdEntityId.cs.sql'
						@"UPDATE driver_ddd_file SET
Revision = @New_Revision
WHERE
(Id = @Id) AND (Revision < @New_Revision)"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.IdEntityId.cs.sql'
						;

				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = sqlCommon;
				var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.Revision };
				command.Parameters.Add(parameterNewRevision);
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
				command.Parameters.Add(parameterId);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.pre.cs.sql'
				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.post.cs.sql'

				{
					// The count is checked the same way as in Update; a mismatch throws before any
					// state is recorded.
					var exist = await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);

					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.Exist.cs.sql'
					if (exist != 1)
						throw new InvalidOperationException($"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.Exist.cs.sql'
				}

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.cache.cs.sql'

				AddActualState(typedSession, result);

				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/Update.cache.cs.sql'

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/UpdateRemoteEntities.exit.cs.sql'
				return result;
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/UpdateRemoteEntities.exit.cs.sql'
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Hands the whole sequence to a new BulkInsertDataReaderDriverDddFile on the typed
		/// session. This method itself makes no AddActualState or SeedRevision call for the
		/// inserted records, unlike New.
		/// </summary>
		public
			virtual
			void
			BulkInsert(IMappersSession session, IEnumerable<DriverDddFileDtoNew> data)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			// Only a null sequence is rejected here; an empty sequence is passed through to the
			// bulk helper as it is.
			if (data == null)
				throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// A fresh helper is created for each call, so no helper state is kept between
				// calls.
				var bulk = new BulkInsertDataReaderDriverDddFile();
				bulk.Insert(typedSession, data);
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Asynchronous form of BulkInsert: the same fresh helper per call, awaited with the
		/// caller's token, and the same exception mapping through ApplyAsync.
		/// </summary>
		public
			virtual
			async
			ValueTask
			BulkInsertAsync(IMappersSession session, IEnumerable<DriverDddFileDtoNew> data, CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				var bulk = new BulkInsertDataReaderDriverDddFile();
				await bulk.InsertAsync(typedSession, data, cancellationToken).ConfigureAwait(false);
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Inserts one row whose Revision is fixed at Constants.StartRevision and whose Id comes
		/// from the caller's DTO, then passes the returned DTO to AddActualState. SeedRevision is
		/// not called here.
		/// </summary>
		public
			virtual
			DriverDddFileDtoActual
			New
			(IMappersSession session, DriverDddFileDtoNew data)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				// The returned DTO copies data field by field, so the caller's DTO object itself
				// is not what gets recorded.
				var result = new DriverDddFileDtoActual()
				{
					Id = data.Id,
					Revision = (long)(Wattle3.Mappers.Constants.StartRevision),
					CreateDate = data.CreateDate,
					DriverId = data.DriverId,
					Data = data.Data,
				};

				const string cmd =
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.IdEntity.cs.sql'
					@"INSERT INTO driver_ddd_file
(
Id,
Revision,
CreateDate,
DriverId,
Data
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@DriverId,
@Data
)"
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.IdEntity.cs.sql'
					;

				using var command = typedSession.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;

				// Parameters bind by name, so their order here need not follow the column list in
				// the INSERT. CreateDate is sent as Timestamp, the PostgreSQL type without time
				// zone, and Data as Bytea.
				var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
				command.Parameters.Add(parameterCreateDate);
				var parameterDriverId = new NpgsqlParameter<long>("@DriverId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.DriverId };
				command.Parameters.Add(parameterDriverId);
				// Data goes through the untyped Value property of the parameter returned by Add,
				// unlike the other parameters, which use generic typed parameters.
				command.Parameters.Add("@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = result.Data;
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
				command.Parameters.Add(parameterId);
				// The revision written to the row and the revision in the returned DTO both come
				// from Constants.StartRevision, so they always match.
				var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = (long)(Wattle3.Mappers.Constants.StartRevision) };
				command.Parameters.Add(parameterNewRevision);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.pre.cs.sql'

				command.Prepare();

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.post.cs.sql'

				command.ExecuteNonQuery();

				// Runs only after ExecuteNonQuery has returned, so a failed INSERT leaves nothing
				// recorded in the actual state.
				AddActualState(typedSession, result);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/null/base._Mapper.NewEntities (exit).cs.sql'
				return result;
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/null/base._Mapper.NewEntities (exit).cs.sql'
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// Asynchronous form of New, with the same starting revision, the same parameters and the
		/// same AddActualState call after the INSERT succeeds.
		/// </summary>
		public
			virtual
			async
			ValueTask<DriverDddFileDtoActual>
			NewAsync
			(IMappersSession session, DriverDddFileDtoNew data, CancellationToken cancellationToken = default)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			if (data == null)
				throw new ArgumentNullException(nameof(data));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				var result = new DriverDddFileDtoActual()
				{
					Id = data.Id,
					Revision = (long)(Wattle3.Mappers.Constants.StartRevision),
					CreateDate = data.CreateDate,
					DriverId = data.DriverId,
					Data = data.Data,
				};

				const string cmd =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.IdEntity.cs.sql'
						@"INSERT INTO driver_ddd_file
(
Id,
Revision,
CreateDate,
DriverId,
Data
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@DriverId,
@Data
)"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.IdEntity.cs.sql'
						;

				await using var command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;

				// As in New, the parameters bind by name, so their order does not have to follow
				// the SQL.
				var parameterCreateDate = new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlTypes.NpgsqlDbType.Timestamp) { TypedValue = result.CreateDate };
				command.Parameters.Add(parameterCreateDate);
				var parameterDriverId = new NpgsqlParameter<long>("@DriverId", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = result.DriverId };
				command.Parameters.Add(parameterDriverId);
				command.Parameters.Add("@Data", NpgsqlTypes.NpgsqlDbType.Bytea).Value = result.Data;
				var parameterId = new NpgsqlParameter<long>("@Id", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = data.Id };
				command.Parameters.Add(parameterId);
				var parameterNewRevision = new NpgsqlParameter<long>("@New_Revision", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = (long)(Wattle3.Mappers.Constants.StartRevision) };
				command.Parameters.Add(parameterNewRevision);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.pre.cs.sql'

				await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/New.post.cs.sql'

				await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);

				// Reached only after the awaited INSERT has completed without an exception.
				AddActualState(typedSession, result);

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/null/base._Mapper.NewEntities (exit).cs.sql'
				return result;
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/null/base._Mapper.NewEntities (exit).cs.sql'
			}
			catch (Exception exception)
			{
				var newException = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}

		/// <summary>
		/// A lazy iterator: because it contains yield return, nothing in it runs, not even the null
		/// check on session, until the first MoveNext. The command and reader stay open while the
		/// caller enumerates and are released by the finally blocks when enumeration ends or the
		/// enumerator is disposed, so callers need foreach or an explicit Dispose. Rows are passed
		/// to SeedRevision but not to AddActualState.
		/// </summary>
		public
			virtual
			IEnumerable<DriverDddFileDtoActual>
			GetEnumerator
			(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			// Declared outside the try blocks so the outer finally can dispose it even when setup
			// fails part way through.
			NpgsqlCommand command = null;
			try
			{
				try
				{
					var typedSession = (IPostgreSqlMappersSession)session;
					command = typedSession.CreateCommand();
					const string cmd =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.raw.cs.sql'
						@"SELECT
Id,
Revision,
CreateDate,
DriverId,
Data
FROM driver_ddd_file"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.raw.cs.sql'
						;

					// The base SELECT carries no WHERE, ORDER BY or LIMIT; any such clauses come
					// from ExpandCommand with the filter. The filter is cast directly to
					// IPostgreSqlMapperSelectFilter, so a filter of another type throws
					// InvalidCastException, while null passes the cast.
					command.CommandType = CommandType.Text;
					command.CommandText = cmd;

					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.pre.cs.sql'
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.pre.cs.sql'
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.select.cs.sql'
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.select.cs.sql'

					ExpandCommand(command, where: null, orderBy: null, limit: null, (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw newException;
				}

				// Starts as null so the inner finally can run even when Prepare or ExecuteReader
				// throws before a reader exists.
				NpgsqlDataReader reader = null;
				try
				{
					int indexId, indexRevision, indexCreateDate, indexDriverId, indexData;
					try
					{
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterPrepare.cs.sql'
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterPrepare.cs.sql'
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
						// Ordinals are resolved once, before the first row, and reused for every
						// row of the reader.
						GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexDriverId, out indexData);

						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterCreateReader.cs.sql'
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterCreateReader.cs.sql'
					}
					catch (Exception exception)
					{
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw newException;
					}

					// Each stage has its own catch, so setup, reader creation and every row read
					// go through the exception policy separately.
					while (true)
					{
						DriverDddFileDtoActual item;
						try
						{
							// Read returning false ends the loop, which then runs the finally
							// blocks that release the reader and the command.
							var readed = reader.Read();
							//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.beforeReadRead.cs.sql'
							//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.beforeReadRead.cs.sql'
							if (!readed)
								break;
							// Each row's revision is passed to SeedRevision before the item is
							// handed to the caller.
							item = Read(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData);

							//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterReadRead.cs.sql'
							//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterReadRead.cs.sql'
							SeedRevision(item.Revision);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
								ExceptionDispatchInfo.Capture(exception).Throw();
							throw newException;
						}
						// The yield sits outside the per-row try because C# forbids yield return
						// inside a try block that has a catch clause; this is why item is declared
						// before the try.
						yield return item;
					}
				}
				finally
				{
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.finally.cs.sql'
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.finally.cs.sql'
					CommonWattleExtensions.SilentDispose(reader);
				}
			}
			finally
			{
				CommonWattleExtensions.SilentDispose(command);
			}
		}

		/// <summary>
		/// Identical to GetEnumerator except that it resolves ordinals with GetColumnIndexesRaw and
		/// reads rows with ReadRaw. It also makes no AddActualState call, and it is equally lazy,
		/// so the session check runs only on the first MoveNext.
		/// </summary>
		public
			virtual
			IEnumerable<DriverDddFileDtoActual>
			GetEnumeratorRaw
			(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));

			NpgsqlCommand command = null;
			try
			{
				try
				{
					var typedSession = (IPostgreSqlMappersSession)session;
					command = typedSession.CreateCommand();
					const string cmd =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.raw.cs.sql'
						@"SELECT
Id,
Revision,
CreateDate,
DriverId,
Data
FROM driver_ddd_file"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.raw.cs.sql'
						;

					command.CommandType = CommandType.Text;
					command.CommandText = cmd;

					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.pre.cs.sql'
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.pre.cs.sql'
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.select.cs.sql'
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.select.cs.sql'

					ExpandCommand(command, where: null, orderBy: null, limit: null, (IPostgreSqlMapperSelectFilter)selectFilter);
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw newException;
				}

				NpgsqlDataReader reader = null;
				try
				{
					int indexId, indexRevision, indexCreateDate, indexDriverId, indexData;
					try
					{
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterPrepare.cs.sql'
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterPrepare.cs.sql'
						command.Prepare();
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
						// Ordinals come from the raw helper, to match the ReadRaw call in the
						// loop.
						GetColumnIndexesRaw(reader, out indexId, out indexRevision, out indexCreateDate, out indexDriverId, out indexData);

						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterCreateReader.cs.sql'
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterCreateReader.cs.sql'
					}
					catch (Exception exception)
					{
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw newException;
					}

					while (true)
					{
						DriverDddFileDtoActual item;
						try
						{
							var readed = reader.Read();
							//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.beforeReadRead.cs.sql'
							//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.beforeReadRead.cs.sql'
							if (!readed)
								break;
							item = ReadRaw(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData);

							//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterReadRead.cs.sql'
							//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.afterReadRead.cs.sql'
							SeedRevision(item.Revision);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
								ExceptionDispatchInfo.Capture(exception).Throw();
							throw newException;
						}
						yield return item;
					}
				}
				finally
				{
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.finally.cs.sql'
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.finally.cs.sql'
					CommonWattleExtensions.SilentDispose(reader);
				}
			}
			finally
			{
				CommonWattleExtensions.SilentDispose(command);
			}
		}

		/// <summary>
		/// Pages are one-based and hold 1 to 1000 rows. As an iterator, this method runs these
		/// argument checks only on the first MoveNext, not when the method is called. Unlike the
		/// other enumerators, it also passes each row to AddActualState before yielding it.
		/// </summary>
		public
			virtual
			IEnumerable<DriverDddFileDtoActual>
			GetEnumeratorPage
			(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null)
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
					var commandSession = (IPostgreSqlMappersSession)session;
					command = commandSession.CreateCommand();
					const string cmd =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.raw.cs.sql'
						@"SELECT
Id,
Revision,
CreateDate,
DriverId,
Data
FROM driver_ddd_file"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.raw.cs.sql'
						;

					command.CommandType = CommandType.Text;
					command.CommandText = cmd;

					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.pre.cs.sql'
					{
						// Computed in long via 1L, so large page numbers cannot overflow int.
						// Example: pageIndex 3 with pageSize 50 gives @__SkipCount 100, so the
						// page covers rows 101 to 150 of the ordering.
						var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
						command.Parameters.Add(parameterSkipCount);
						// The limit fragment handed to ExpandCommand refers to @__PageSize and
						// @__SkipCount, so both parameters must be on the command before it is
						// expanded and prepared. The ordering fragment is Id DESC.
						var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer) { TypedValue = pageSize };
						command.Parameters.Add(parameterPageSize);
					}
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.pre.cs.sql'
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.select.cs.sql'
					ExpandCommand(command, where: null, orderBy: " Id DESC ", limit: " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.select.cs.sql'
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw newException;
				}

				NpgsqlDataReader reader = null;
				try
				{
					int indexId, indexRevision, indexCreateDate, indexDriverId, indexData;
					IPostgreSqlMappersSession typedSession;
					try
					{
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.afterPrepare.cs.sql'
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.afterPrepare.cs.sql'
						command.Prepare();
						// Cast inside the guarded block, so the session is typed for the
						// AddActualState call made for each row in the loop.
						typedSession = (IPostgreSqlMappersSession)session;
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);
						GetColumnIndexes(reader, out indexId, out indexRevision, out indexCreateDate, out indexDriverId, out indexData);

						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.afterCreateReader.cs.sql'
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.afterCreateReader.cs.sql'
					}
					catch (Exception exception)
					{
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw newException;
					}

					while (true)
					{
						DriverDddFileDtoActual item;
						try
						{
							var readed = reader.Read();
							//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.beforeReadRead.cs.sql'
							//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.beforeReadRead.cs.sql'
							if (!readed)
								break;
							// After SeedRevision, each page row is passed to AddActualState on the
							// session before it is yielded.
							item = Read(reader, indexId, indexRevision, indexCreateDate, indexDriverId, indexData);

							//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.afterReadRead.cs.sql'
							//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.afterReadRead.cs.sql'
							SeedRevision(item.Revision);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
								ExceptionDispatchInfo.Capture(exception).Throw();
							throw newException;
						}
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.cache.cs.sql'

						AddActualState(typedSession, item);

						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.cache.cs.sql'

						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.stackTrace.cs.sql'
						yield return item;
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.stackTrace.cs.sql'
					}
				}
				finally
				{
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.finally.cs.sql'
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumerator.Page.finally.cs.sql'
					CommonWattleExtensions.SilentDispose(reader);
				}
			}
			finally
			{
				CommonWattleExtensions.SilentDispose(command);
			}
		}

		/// <summary>
		/// Uses the same paging bounds, offset arithmetic, Id DESC ordering and filter handling as
		/// GetEnumeratorPage, but selects only Id. No row goes to SeedRevision or AddActualState.
		/// </summary>
		public
			virtual
			IEnumerable<long>
			GetEnumeratorIdentitiesPage
			(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null)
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
					var typedSession = (IPostgreSqlMappersSession)session;
					command = typedSession.CreateCommand();
					const string cmd =
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.raw.cs.sql'
						@"SELECT Id FROM driver_ddd_file"
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.raw.cs.sql'
						;

					command.CommandType = CommandType.Text;
					command.CommandText = cmd;

					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.pre.cs.sql'
					{
						// pageIndex 1 always gives offset 0; pageIndex 2 with pageSize 1000 gives
						// offset 1000, the first row after the full first page.
						var parameterSkipCount = new NpgsqlParameter<long>("@__SkipCount", NpgsqlTypes.NpgsqlDbType.Bigint) { TypedValue = (pageIndex - 1L) * pageSize };
						command.Parameters.Add(parameterSkipCount);
						var parameterPageSize = new NpgsqlParameter<int>("@__PageSize", NpgsqlTypes.NpgsqlDbType.Integer) { TypedValue = pageSize };
						command.Parameters.Add(parameterPageSize);
					}
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.pre.cs.sql'
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.select.cs.sql'
					ExpandCommand(command, where: null, orderBy: " Id DESC ", limit: " LIMIT @__PageSize OFFSET @__SkipCount ", (IPostgreSqlMapperSelectFilter)selectFilter);
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.select.cs.sql'
				}
				catch (Exception exception)
				{
					var newException = m_exceptionPolicy.Apply(exception);
					if (ReferenceEquals(newException, exception))
						ExceptionDispatchInfo.Capture(exception).Throw();
					throw newException;
				}

				NpgsqlDataReader reader = null;
				try
				{
					int indexId;
					try
					{
						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.afterPrepare.cs.sql'
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.afterPrepare.cs.sql'
						command.Prepare();
						// The Id ordinal is looked up right after the reader opens, inside the
						// same guarded block.
						reader = command.ExecuteReader(CommandBehavior.SingleResult | CommandBehavior.SequentialAccess);

						//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.afterCreateReader.cs.sql'
						indexId = reader.GetOrdinal("Id");
						//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.afterCreateReader.cs.sql'
					}
					catch (Exception exception)
					{
						var newException = m_exceptionPolicy.Apply(exception);
						if (ReferenceEquals(newException, exception))
							ExceptionDispatchInfo.Capture(exception).Throw();
						throw newException;
					}

					while (true)
					{
						long item;
						try
						{
							var readed = reader.Read();
							//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.beforeReadRead.cs.sql'
							//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.beforeReadRead.cs.sql'
							if (!readed)
								break;
							// Each value is read with GetInt64, so a NULL Id would throw here and
							// go through the per-row catch.
							item = reader.GetInt64(indexId);
						}
						catch (Exception exception)
						{
							var newException = m_exceptionPolicy.Apply(exception);
							if (ReferenceEquals(newException, exception))
								ExceptionDispatchInfo.Capture(exception).Throw();
							throw newException;
						}
						yield return item;
					}
				}
				finally
				{
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.finally.cs.sql'
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetEnumeratorIdentities.Page.finally.cs.sql'
					CommonWattleExtensions.SilentDispose(reader);
				}
			}
			finally
			{
				CommonWattleExtensions.SilentDispose(command);
			}
		}

		/// <summary>
		/// Counts the rows with COUNT(*), narrowed by whatever ExpandCommand adds from the filter.
		/// The filter is converted with as rather than a cast, so a filter of another type reaches
		/// ExpandCommand as null instead of throwing, unlike in the enumerators.
		/// </summary>
		public
			virtual
			long
			GetCount
			(IMappersSession session, IMapperSelectFilter selectFilter = null)
		{
			if (session == null)
				throw new ArgumentNullException(nameof(session));
			try
			{
				var typedSession = (IPostgreSqlMappersSession)session;
				const string cmd =
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetCount.cs.sql'
					@"SELECT COUNT(*) FROM driver_ddd_file"
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetCount.cs.sql'
					;

				using var command = typedSession.CreateCommand();
				command.CommandType = CommandType.Text;
				command.CommandText = cmd;

				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetCount.pre.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetCount.pre.cs.sql'

				ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter, null);
				// Prepared only after ExpandCommand has finished the command text and parameters.
				// COUNT(*) returns bigint in PostgreSQL, so the scalar unboxes straight to long.
				command.Prepare();
				//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetCount.post.cs.sql'
				//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetCount.post.cs.sql'

				return
					//-- File='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetCount.select.cs.sql'
					(long)command.ExecuteScalar()
					//-- EndFile='{AppProject}/DataAccess.PostgreSql/Scripts/Implements/{DomainObject}/{Mapper.Interface}/GetCount.select.cs.sql'
					;
			}
			catch (Exception exception)
			{
				var newException = m_exceptionPolicy.Apply(exception);
				if (ReferenceEquals(newException, exception))
					ExceptionDispatchInfo.Capture(exception).Throw();
				throw newException;
			}
		}
	}
}
