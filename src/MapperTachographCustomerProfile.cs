/*
 * Reads and writes rows of the PostgreSQL table th_customer_profile as
 * TachographCustomerProfileDtoActual objects, running each statement as an Npgsql command on the
 * session the caller passes in, cast to IPostgreSqlMappersSession. Ids come from a database
 * sequence, and new rows start at Constants.StartRevision. Updates succeed only while the stored
 * Revision still equals the caller's, and they replace it with a fresh one. Single-row reads go
 * through GetColumnIndexes and Read (or their Raw twins), then call SeedRevision and
 * AddActualState. Exists, ExistsRevision and GetRaw call Remove and RemoveActualState when the
 * table disagrees. Database failures pass through m_exceptionPolicy before being rethrown.
 */
using Npgsql;
using NpgsqlTypes;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Utils;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

#pragma warning restore SA1123 // Do not place regions within elements
namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Маппер данных состояния доменного объекта 'Профиль пользователя тахографа' в БД.
    /// </summary>
    [MapperImplementation("b6ee6285-b51e-4304-a67e-c141b886aead")]
    public class MapperTachographCustomerProfile
        : BasePostgreSqlMapper<TachographCustomerProfileDtoActual>,
            IMapperInitializer,
            IMapperTachographCustomerProfile
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="exceptionPolicy">Политика обработки исключений мапперов.</param>
        /// <param name="selectFilterFactory">Фабрика фильтров выборки маппера для платформы PostgreSql.</param>
        public MapperTachographCustomerProfile(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
            : base(
                "Маппер данных состояния доменного объекта 'Профиль пользователя тахографа' в БД",
                WellknownMappers.TachographCustomerProfile,
                selectFilterFactory,
                exceptionPolicy,
                infrastructureMonitor: null,
                actualDtoMemoryCache: null)
        {
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="exceptionPolicy">Политика обработки исключений мапперов.</param>
        /// <param name="selectFilterFactory">Фабрика фильтров выборки маппера для платформы PostgreSql.</param>
        /// <param name="infrastructureMonitor">Монитор для сбора статистик инфраструктуры. Если не задан,
        /// то статистики не собираются.</param>
        /// <param name="actualDtoMemoryCache">Кэш в памяти для актуальных данных о состоянии объекта.
        /// Если не задан или задания выключена, то кэширование в памяти не используются.</param>
        public MapperTachographCustomerProfile(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory,
            IInfrastructureMonitorMapper? infrastructureMonitor = null,
            IMemoryCache<TachographCustomerProfileDtoActual, long>?
                actualDtoMemoryCache = null)
            : base(
                "Маппер данных состояния доменного объекта 'Профиль пользователя тахографа' в БД",
                WellknownMappers.TachographCustomerProfile,
                selectFilterFactory,
                exceptionPolicy,
                infrastructureMonitor: infrastructureMonitor,
                actualDtoMemoryCache: actualDtoMemoryCache)
        {
        }

        #region public functions

        /// <summary>
        /// Имя таблицы для хранения состояний.
        /// </summary>
        public string TableName => "th_customer_profile";

        /// <summary>
        /// Выполняет инициализацию маппера.
        /// </summary>
        /// <param name="mappers">Мапперы.</param>
        /// <exception cref="ArgumentNullException">Параметр <paramref name="mappers" /> равен null.</exception>
        public virtual void Initialize(IMappers mappers)
        {
            // The argument check sits before the try block, so an ArgumentNullException reaches
            // the caller directly and is never handed to m_exceptionPolicy. Every method in this
            // class orders its argument checks and its guarded work the same way.
            if (mappers == null)
            {
                throw new ArgumentNullException(nameof(mappers));
            }

            try
            {
                // do nothing
            }
            catch (Exception exception)
            {
                // m_exceptionPolicy.Apply may hand back the very exception it received or another
                // one. The reference comparison below decides which of the two rethrow paths runs.
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                // When the policy returns the same instance, ExceptionDispatchInfo.Throw rethrows
                // it with its original stack trace and never returns. The throw after this block
                // therefore runs only for a replaced exception.
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                // This line is reached only when the policy produced a different exception object.
                // Throwing it here starts its stack trace at this method, while the original trace
                // stays with the exception the policy received.
                throw filteredException;
            }
        }

        /// <summary>
        /// Получает идентификатор для состояния объекта.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <returns>Идентификатор для состояния объекта.</returns>
        public virtual long GetNextId(IMappersSession session)
        {
            // Each method checks its arguments in this same way, so a null session fails before
            // any cast or database work.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // A session of any other kind makes this cast throw InvalidCastException. Because
                // the cast is inside the try, that exception goes through m_exceptionPolicy
                // exactly like a database error would.
                IPostgreSqlMappersSession postgreSqlSession = (IPostgreSqlMappersSession)session;

                // The using declaration disposes the command when the method leaves the try,
                // whether it leaves by returning the scalar or by an exception.
                using var command = postgreSqlSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // NEXTVAL advances the sequence outside transactional control. An id drawn here is
                // not reissued if the caller's transaction rolls back, so the stored ids can have
                // gaps.
                command.CommandText = $"SELECT NEXTVAL('Sequence_Th_Customer_Profile');";
                // Prepare has Npgsql prepare the statement on the server. Later executions of the
                // same text on that connection can then reuse it instead of parsing it again.
                command.Prepare();

                // ExecuteScalar возвращает object, который содержит boxed значение int64.
                // Минимизируем аллокации, от boxing не избавиться.
                return (long)command.ExecuteScalar()!;
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Получает идентификаторы состояний объекта.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="count">Количество запрашиваемых идентификаторов.</param>
        /// <param name="cancellationToken">Токен отмены операции.</param>
        /// <returns>Набор идентификаторов для состояний объекта.</returns>
        public virtual IList<long> GetNextIds(
            IMappersSession session,
            int count,
            CancellationToken cancellationToken)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // count must be at least 1. Zero or a negative value throws
            // ArgumentOutOfRangeException before the session is touched, so GENERATE_SERIES never
            // gets an empty or inverted range and no sequence values are consumed.
            if (count <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count));
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;

                // The token is checked once before the command is built, so a token that is
                // already cancelled costs no round trip. The per-row check inside the loop covers
                // cancellation while rows arrive.
                cancellationToken.ThrowIfCancellationRequested();

                using var command = postgreSqlSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // GENERATE_SERIES(1, @count) produces count rows, and NEXTVAL is evaluated once
                // per row. For count = 3 the reader yields three Id rows, for example 41, 42 and
                // 43 when no other session draws from the sequence at the same moment. Concurrent
                // callers can interleave, so the values are distinct but not always consecutive.
                command.CommandText = $"SELECT NEXTVAL('Sequence_Th_Customer_Profile') AS Id FROM GENERATE_SERIES(1, @count);";
                
                // @count is bound as Integer to match the int argument and the integer form of
                // GENERATE_SERIES that the SQL calls.
                command.Parameters.Add("@count", NpgsqlDbType.Integer).Value = count;
                command.Prepare();

                // SingleResult declares one result set. SequentialAccess has Npgsql stream each
                // row, which means columns must be read in ascending ordinal order. Only one
                // column is read here, so that order is trivially kept.
                using var reader =
                    command.ExecuteReader(
                        System.Data.CommandBehavior.SingleResult
                            | System.Data.CommandBehavior.SequentialAccess);

                // The ordinal is looked up once, by the alias Id given in the SQL text. Renaming
                // that alias without changing this lookup makes GetOrdinal throw before any id is
                // read.
                int indexId = reader.GetOrdinal("Id");                

                // The list is pre-sized to count because the query returns exactly count rows, so
                // it never has to grow while filling.
                var result = new List<long>(count);
                while (reader.Read())
                {
                    // Cancelling in the middle of reading throws OperationCanceledException, which
                    // goes through the policy below. Sequence values already drawn for the rows
                    // that are thrown away are not given back to the sequence.
                    cancellationToken.ThrowIfCancellationRequested();

                    // Each NEXTVAL result is a bigint, read with GetInt64 through the ordinal
                    // resolved above.
                    long id = reader.GetInt64(indexId);
                    result.Add(id);
                }

                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Получает идентификатор для состояния объекта.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <returns>Идентификатор для состояния объекта.</returns>
        public virtual async ValueTask<long> GetNextIdAsync(
            IMappersSession session,
            CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                IPostgreSqlMappersSession postgreSqlSession = (IPostgreSqlMappersSession)session;

                // await using disposes the command asynchronously on every exit path. The same
                // token is passed to command creation, to execution and to the policy call in the
                // catch block.
                await using NpgsqlCommand command = await postgreSqlSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = $"SELECT NEXTVAL('Sequence_Th_Customer_Profile');";
                command.Prepare();

                // ExecuteScalar возвращает Task<object>, который содержит boxed значение int64.
                // Минимизируем аллокации, от boxing не избавиться.
                var result =
                    (long)await command.ExecuteScalarAsync(cancellationToken).ConfigureAwait(false);
                // The scalar is unboxed to long before it is returned, because NEXTVAL yields a
                // bigint.
                return result;
            }
            catch (Exception exception)
            {
                // The async path filters through ApplyAsync with the caller's token. If that call
                // itself throws, for example on cancellation, its exception propagates in place of
                // the original one.
                Exception? filteredException =
                    await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Проверяет присутствие состояния объекта в БД.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="id">Идентификатор состояния объекта, чье существование требуется проверить.</param>
        /// <returns>Флаг, указывающий, что состояния объекта с указанным идентификатором существует в БД.</returns>
        public virtual bool Exists(IMappersSession session, long id)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                using var command = postgreSqlSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // SELECT 1 with LIMIT 1 fetches no column data and stops at the first matching
                // row, so only the presence of a row decides the result.
                command.CommandText = $"SELECT 1 FROM th_customer_profile WHERE (Id = @Id) LIMIT 1";
                
                // The generic NpgsqlParameter<long> with TypedValue sends the id as bigint without
                // boxing it into an object.
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                command.Prepare();

                using var reader =
                    command.ExecuteReader(
                        System.Data.CommandBehavior.SingleResult
                            | System.Data.CommandBehavior.SequentialAccess);
                // Read returns true only if a row matched. The content of that row is never
                // inspected.
                bool result = reader.Read();

                // When no row exists, the base-class Remove and RemoveActualState are called with
                // this id before false is returned. A found row triggers neither call.
                if (!result)
                {
                    // Remove takes only the id. RemoveActualState also takes the session, so it is
                    // given the typed session obtained above.
                    Remove(id);
                    RemoveActualState(postgreSqlSession, id);
                }

                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Проверяет присутствие состояния объекта в БД.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="id">Идентификатор состояния объекта, чье существование требуется проверить.</param>
        /// <returns>Флаг, указывающий, что состояния объекта с указанным идентификатором существует в БД.</returns>
        public virtual async ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // ExistsAsync runs the same query and reaches the same outcome as Exists. Creating
                // the command, preparing it, executing it and reading the row are all awaited with
                // the caller's token.
                var typedSession = (IPostgreSqlMappersSession)session;

                await using NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = $"SELECT 1 FROM th_customer_profile WHERE (Id = @Id) LIMIT 1";
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using NpgsqlDataReader reader =
                    await command.ExecuteReaderAsync(
                            System.Data.CommandBehavior.SingleResult
                                | System.Data.CommandBehavior.SequentialAccess, cancellationToken)
                        .ConfigureAwait(false);
                bool result =
                    await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

                // As in Exists, a missing row leads to Remove followed by RemoveActualState, and
                // then false is returned. Both calls are synchronous even on this async path.
                if (!result)
                {
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }

                return result;
            }
            catch (Exception exception)
            {
                // A cancelled token can make ApplyAsync throw, and that exception then replaces
                // the one being filtered.
                Exception? filteredException =
                    await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Проверяет присутствие состояния объекта в БД.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="id">Идентификатор состояния объекта, чье существование требуется проверить.</param>
        /// <returns>Флаг, указывающий, что состояния объекта с указанным идентификатором существует в БД.</returns>
        public virtual bool ExistsRaw(IMappersSession session, long id)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                using var command = postgreSqlSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // ExistsRaw issues the same statement as Exists and makes the same removal calls
                // when no row is found, so callers get identical results from both.
                command.CommandText = $"SELECT 1 FROM th_customer_profile WHERE (Id = @Id) LIMIT 1";
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                command.Prepare();

                using var reader =
                    command.ExecuteReader(
                        System.Data.CommandBehavior.SingleResult
                            | System.Data.CommandBehavior.SequentialAccess);
                bool result = reader.Read();

                if (!result)
                {
                    // The removal runs only when the id is absent, exactly as in Exists.
                    Remove(id);
                    RemoveActualState(postgreSqlSession, id);
                }

                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Проверяет присутствие состояния объекта в БД.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="id">Идентификатор состояния объекта, чье существование требуется проверить.</param>
        /// <returns>Флаг, указывающий, что состояния объекта с указанным идентификатором существует в БД.</returns>
        public virtual async ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // ExistsRawAsync follows ExistsAsync step for step: the same query, awaited with
                // the token, and the same removal calls on a miss.
                var typedSession = (IPostgreSqlMappersSession)session;

                await using NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = $"SELECT 1 FROM th_customer_profile WHERE (Id = @Id) LIMIT 1";
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using NpgsqlDataReader reader =
                    await command.ExecuteReaderAsync(
                            System.Data.CommandBehavior.SingleResult
                                | System.Data.CommandBehavior.SequentialAccess, cancellationToken)
                        .ConfigureAwait(false);
                bool result =
                    await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

                if (!result)
                {
                    // Removal happens only after the awaited read reports no row for the id.
                    Remove(id);
                    RemoveActualState(typedSession, id);
                }

                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException =
                    await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Проверяет присутствие состояния объекта в БД.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="id">Идентификатор состояния объекта, чье существование требуется проверить.</param>
        /// <param name="revision">Ревизия состояния объекта.</param>
        /// <returns>Флаг, указывающий, что состояния объекта с указанным идентификатором существует в БД.</returns>
        public virtual bool ExistsRevision(IMappersSession session, long id, long revision)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                using var command = postgreSqlSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // The query matches Id and Revision together, so a row that exists under another
                // revision counts as absent. If the stored revision is 8, a call for revision 6
                // returns false.
                command.CommandText = $"SELECT 1 FROM th_customer_profile WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                // @Revision is bound after @Id. Npgsql matches these parameters by name, so their
                // binding order need not follow the order in the SQL text.
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Revision", NpgsqlDbType.Bigint){TypedValue = revision});
                command.Prepare();

                using var reader =
                    command.ExecuteReader(
                        System.Data.CommandBehavior.SingleResult
                            | System.Data.CommandBehavior.SequentialAccess);
                bool result = reader.Read();

                // If the exact revision is in the table, a copy from TryGetFromCache carrying a
                // different revision is out of step. Take stored 8 and a call for 8: a found copy
                // at revision 6 leads to Remove and RemoveActualState. A found copy at 8, or no
                // copy at all, leaves everything unchanged.
                if (result)
                {
                    // The null-forgiving operator assumes TryGetFromCache sets foundData whenever
                    // it returns true. The && skips the revision comparison entirely when the
                    // lookup fails.
                    if (TryGetFromCache(id, out TachographCustomerProfileDtoActual? foundData)
                        && foundData!.Revision != revision)
                    {
                        Remove(id);
                        RemoveActualState(postgreSqlSession, id);
                    }
                }
                else
                {
                    // If the revision is not in the table, only a found copy carrying exactly this
                    // revision is dropped. With stored 8 and a call for 6, a copy at 6 is removed
                    // while a copy at 8 is kept. If the row was deleted, a call for 8 removes a
                    // copy at 8.
                    if (TryGetFromCache(id, out TachographCustomerProfileDtoActual? foundData)
                        && foundData!.Revision == revision)
                    {
                        Remove(id);
                        RemoveActualState(postgreSqlSession, id);
                    }
                }

                // The returned value reflects only the database query. The checks against
                // TryGetFromCache above affect what is removed, never the answer given to the
                // caller.
                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Проверяет присутствие состояния объекта в БД.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="id">Идентификатор состояния объекта, чье существование требуется проверить.</param>
        /// <param name="revision">Ревизия состояния объекта.</param>
        /// <returns>Флаг, указывающий, что состояния объекта с указанным идентификатором существует в БД.</returns>
        public virtual async ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // ExistsRevisionAsync runs the same Id-and-Revision query as ExistsRevision and
                // applies the same decision table to the copy that TryGetFromCache finds.
                var typedSession = (IPostgreSqlMappersSession)session;

                await using NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = $"SELECT 1 FROM th_customer_profile WHERE (Id = @Id) AND (Revision = @Revision) LIMIT 1";
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Revision", NpgsqlDbType.Bigint){TypedValue = revision});
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using NpgsqlDataReader reader =
                    await command.ExecuteReaderAsync(
                            System.Data.CommandBehavior.SingleResult
                                | System.Data.CommandBehavior.SequentialAccess, cancellationToken)
                        .ConfigureAwait(false);
                bool result =
                    await reader.ReadAsync(cancellationToken).ConfigureAwait(false);

                // A found row with a found copy whose revision differs leads to both removal
                // calls. In every other case where the row is found, nothing is removed.
                if (result)
                {
                    if (TryGetFromCache(id, out TachographCustomerProfileDtoActual? foundData)
                        && foundData!.Revision != revision)
                    {
                        Remove(id);
                        RemoveActualState(typedSession, id);
                    }
                }
                else
                {
                    // A missing row with a found copy at exactly this revision leads to both
                    // removal calls. A copy at any other revision is kept.
                    if (TryGetFromCache(id, out TachographCustomerProfileDtoActual? foundData)
                        && foundData!.Revision == revision)
                    {
                        Remove(id);
                        RemoveActualState(typedSession, id);
                    }
                }

                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException =
                    await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Получает индексы колонок для быстрого последующего чтения.
        /// </summary>
        /// <param name="reader">Ридер.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexesRaw(
            NpgsqlDataReader reader,
            out int indexId,
            out int indexRevision,
            out int indexCreateDate,
            out int indexModificationDate,
            out int indexCloseDate,
            out int indexCustomerId,
            out int indexProfile,
            out int indexTachographId)
        {
            // Each GetOrdinal call looks up one column by name, once per reader. Callers then pass
            // the resulting ints to ReadRaw for every row, so names are not resolved again per
            // row. A column missing from the SELECT list makes the lookup throw here rather than
            // during row reads.
            indexId = reader.GetOrdinal("Id");
            indexRevision = reader.GetOrdinal("Revision");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexModificationDate = reader.GetOrdinal("ModificationDate");
            indexCloseDate = reader.GetOrdinal("CloseDate");
            indexCustomerId = reader.GetOrdinal("CustomerId");
            indexProfile = reader.GetOrdinal("Profile");
            indexTachographId = reader.GetOrdinal("TachographId");
        }

        /// <summary>
        /// Получает индексы колонок для быстрого последующего чтения.
        /// </summary>
        /// <param name="reader">Ридер.</param>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void GetColumnIndexes(
            NpgsqlDataReader reader,
            out int indexId,
            out int indexRevision,
            out int indexCreateDate,
            out int indexModificationDate,
            out int indexCloseDate,
            out int indexCustomerId,
            out int indexProfile,
            out int indexTachographId)
        {
            // GetColumnIndexes resolves the same eight column names as GetColumnIndexesRaw. Get,
            // GetAsync, GetEnumerator and GetEnumeratorPage use this method and pass its results
            // to Read.
            indexId = reader.GetOrdinal("Id");
            indexRevision = reader.GetOrdinal("Revision");
            indexCreateDate = reader.GetOrdinal("CreateDate");
            indexModificationDate = reader.GetOrdinal("ModificationDate");
            indexCloseDate = reader.GetOrdinal("CloseDate");
            indexCustomerId = reader.GetOrdinal("CustomerId");
            indexProfile = reader.GetOrdinal("Profile");
            indexTachographId = reader.GetOrdinal("TachographId");
        }

        /// <summary>
        /// Читает с помощью ридера состояние объекта.
        /// </summary>
        /// <param name="reader">Ридер.</param>
        /// <param name="indexId">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.Id"/>.</param>
        /// <param name="indexRevision">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.Revision"/>.</param>
        /// <param name="indexCreateDate">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.CreateDate"/>.</param>
        /// <param name="indexModificationDate">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.ModificationDate"/>.</param>
        /// <param name="indexCloseDate">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.CloseDate"/>.</param>
        /// <param name="indexCustomerId">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.CustomerId"/>.</param>
        /// <param name="indexProfile">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.Profile"/>.</param>
        /// <param name="indexTachographId">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.TachographId"/>.</param>
        /// <returns>Состояние объекта.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TachographCustomerProfileDtoActual ReadRaw(
            NpgsqlDataReader reader,
            int indexId,
            int indexRevision,
            int indexCreateDate,
            int indexModificationDate,
            int indexCloseDate,
            int indexCustomerId,
            int indexProfile,
            int indexTachographId)
        {
            // Fields are read in SELECT order, Id through TachographId. The SequentialAccess
            // readers that call this method require that order, so moving a read ahead of an
            // earlier column breaks them.
            var result = new TachographCustomerProfileDtoActual();
            result.Id = reader.GetInt64(indexId);
            result.Revision = reader.GetInt64(indexRevision);
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.ModificationDate = reader.GetDateTime(indexModificationDate);
            // CloseDate is the only column tested for NULL, because GetDateTime cannot return
            // null. A NULL in any other column makes its typed getter throw.
            if (reader.IsDBNull(indexCloseDate))
            {
                result.CloseDate = default(DateTime?);
            }
            else
            {
                result.CloseDate = reader.GetDateTime(indexCloseDate);
            }

            result.CustomerId = reader.GetInt64(indexCustomerId);
            // Profile is read as text, while every writer in this class binds it as Jsonb. The
            // string is therefore the server's rendering of the stored jsonb, whose whitespace and
            // key order can differ from the text that was written.
            result.Profile = reader.GetString(indexProfile);
            result.TachographId = reader.GetInt64(indexTachographId);

            return result;
        }

        /// <summary>
        /// Читает с помощью ридера состояние объекта.
        /// </summary>
        /// <param name="reader">Ридер.</param>
        /// <param name="indexId">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.Id"/>.</param>
        /// <param name="indexRevision">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.Revision"/>.</param>
        /// <param name="indexCreateDate">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.CreateDate"/>.</param>
        /// <param name="indexModificationDate">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.ModificationDate"/>.</param>
        /// <param name="indexCloseDate">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.CloseDate"/>.</param>
        /// <param name="indexCustomerId">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.CustomerId"/>.</param>
        /// <param name="indexProfile">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.Profile"/>.</param>
        /// <param name="indexTachographId">Индекс колонки для чтения <see cref="TachographCustomerProfileDtoActual.TachographId"/>.</param>
        /// <returns>Состояние объекта.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static TachographCustomerProfileDtoActual Read(
            NpgsqlDataReader reader,
            int indexId,
            int indexRevision,
            int indexCreateDate,
            int indexModificationDate,
            int indexCloseDate,
            int indexCustomerId,
            int indexProfile,
            int indexTachographId)
        {
            // Read builds the object exactly like ReadRaw, one field at a time in column order,
            // with the same NULL handling for CloseDate.
            var result = new TachographCustomerProfileDtoActual();
            result.Id = reader.GetInt64(indexId);
            result.Revision = reader.GetInt64(indexRevision);
            result.CreateDate = reader.GetDateTime(indexCreateDate);
            result.ModificationDate = reader.GetDateTime(indexModificationDate);
            if (reader.IsDBNull(indexCloseDate))
            {
                result.CloseDate = default(DateTime?);
            }
            else
            {
                result.CloseDate = reader.GetDateTime(indexCloseDate);
            }

            result.CustomerId = reader.GetInt64(indexCustomerId);
            // Profile arrives as a string here too, and CustomerId and TachographId follow it to
            // keep the sequential column order.
            result.Profile = reader.GetString(indexProfile);
            result.TachographId = reader.GetInt64(indexTachographId);

            return result;
        }

        /// <summary>
        /// Получает состояние объекта.
        /// </summary>
        /// <param name="hostMappersSession">Сессия для работы с мапперами состояния.</param>
        /// <param name="id">Идентификатор.</param>
        /// <returns>Состояние объекта.</returns>
        public virtual TachographCustomerProfileDtoActual? Get(IHostMappersSession hostMappersSession, long id)
        {
            if (hostMappersSession == null)
            {
                throw new ArgumentNullException(nameof(hostMappersSession));
            }

            try
            {
                // A hit from TryGetFromCache returns immediately. In that case neither
                // hostMappersSession nor the table is touched, so the copy that was found wins
                // until something removes it.
                if (TryGetFromCache(id, out TachographCustomerProfileDtoActual? existsData))
                {
                    return existsData;
                }

                // The session is obtained from hostMappersSession only after a miss. It must be a
                // PostgreSQL mappers session, otherwise the cast throws inside the try.
                IPostgreSqlMappersSession postgreSqlSession = (IPostgreSqlMappersSession)hostMappersSession.GetMappersSession();
                using var command = postgreSqlSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // The column list must stay in the order Read consumes it, because the reader
                // below uses SequentialAccess.
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId
FROM th_customer_profile WHERE
(Id = @Id)";
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                command.Prepare();

                using var reader =
                    command.ExecuteReader(
                        System.Data.CommandBehavior.SingleResult
                            | System.Data.CommandBehavior.SequentialAccess);
                // Id is the only filter, so at most the first row is read. When no row matches,
                // Get returns null without the removal calls that GetRaw makes.
                if (reader.Read())
                {
                    GetColumnIndexes(
                        reader,
                        out int indexId,
                        out int indexRevision,
                        out int indexCreateDate,
                        out int indexModificationDate,
                        out int indexCloseDate,
                        out int indexCustomerId,
                        out int indexProfile,
                        out int indexTachographId);
                    TachographCustomerProfileDtoActual result = Read(reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexCloseDate,
                        indexCustomerId,
                        indexProfile,
                        indexTachographId);
                    // The stored revision is passed to SeedRevision first. The state is then given
                    // to AddActualState with the session, and the same object is returned to the
                    // caller.
                    SeedRevision(result.Revision);
                    AddActualState(postgreSqlSession, result);
                    return result;
                }

                return null;
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Получает состояние объекта.
        /// </summary>
        /// <param name="hostMappersSession">Сессия для работы с мапперами состояния.</param>
        /// <param name="id">Идентификатор.</param>
        /// <returns>Состояние объекта.</returns>
        public virtual async ValueTask<TachographCustomerProfileDtoActual?> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default)
        {
            if (hostMappersSession == null)
            {
                throw new ArgumentNullException(nameof(hostMappersSession));
            }

            try
            {
                // As in Get, a hit from TryGetFromCache returns before any session is requested or
                // any await on the database takes place.
                if (TryGetFromCache(id, out TachographCustomerProfileDtoActual? existsData))
                {
                    return existsData;
                }

                // GetMappersSessionAsync is awaited only after a miss, and its result is cast to
                // IPostgreSqlMappersSession inside the try block.
                var typedSession = (IPostgreSqlMappersSession)await hostMappersSession.GetMappersSessionAsync(cancellationToken).ConfigureAwait(false);

                await using NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId
FROM th_customer_profile WHERE
(Id = @Id)";
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using NpgsqlDataReader reader =
                    await command.ExecuteReaderAsync(
                            System.Data.CommandBehavior.SingleResult
                                | System.Data.CommandBehavior.SequentialAccess, cancellationToken)
                        .ConfigureAwait(false);
                // A row leads to SeedRevision and AddActualState as in Get. A miss falls through
                // to return null with no removal calls.
                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexes(
                        reader,
                        out int indexId,
                        out int indexRevision,
                        out int indexCreateDate,
                        out int indexModificationDate,
                        out int indexCloseDate,
                        out int indexCustomerId,
                        out int indexProfile,
                        out int indexTachographId);
                    TachographCustomerProfileDtoActual result = Read(reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexCloseDate,
                        indexCustomerId,
                        indexProfile,
                        indexTachographId);
                    SeedRevision(result.Revision);
                    AddActualState(typedSession, result);
                    return result;
                }

                return null;
            }
            catch (Exception exception)
            {
                Exception? filteredException =
                    await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Получает состояние объекта.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="id">Идентификатор.</param>
        /// <returns>Состояние объекта.</returns>
        public virtual TachographCustomerProfileDtoActual? GetRaw(IMappersSession session, long id)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // Unlike Get, GetRaw takes the mappers session directly and never consults
                // TryGetFromCache, so every call queries the table.
                var postgreSqlSession = (IPostgreSqlMappersSession)session;
                using var command = postgreSqlSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId
FROM th_customer_profile WHERE (Id = @Id)";
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                command.Prepare();

                using var reader =
                    command.ExecuteReader(
                        System.Data.CommandBehavior.SingleResult
                            | System.Data.CommandBehavior.SequentialAccess);
                if (reader.Read())
                {
                    GetColumnIndexesRaw(
                        reader,
                        out int indexId,
                        out int indexRevision,
                        out int indexCreateDate,
                        out int indexModificationDate,
                        out int indexCloseDate,
                        out int indexCustomerId,
                        out int indexProfile,
                        out int indexTachographId);
                    // Rows are built with ReadRaw from ordinals resolved by GetColumnIndexesRaw.
                    // The result is the same set of fields that Read produces.
                    TachographCustomerProfileDtoActual result = ReadRaw(reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexCloseDate,
                        indexCustomerId,
                        indexProfile,
                        indexTachographId);
                    // A found row goes through the same SeedRevision and AddActualState steps as
                    // in Get.
                    SeedRevision(result.Revision);
                    AddActualState(postgreSqlSession, result);
                    return result;
                }

                // When no row exists, Remove and RemoveActualState are called with the id before
                // null is returned. In this respect GetRaw differs from Get, which returns null
                // without them.
                Remove(id);
                RemoveActualState(postgreSqlSession, id);

                return null;
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Получает состояние объекта.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="id">Идентификатор.</param>
        /// <returns>Состояние объекта.</returns>
        public virtual async ValueTask<TachographCustomerProfileDtoActual?> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // GetRawAsync mirrors GetRaw: there is no TryGetFromCache lookup, and every
                // awaited step uses the caller's token.
                var typedSession = (IPostgreSqlMappersSession)session;

                await using NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId
FROM th_customer_profile WHERE (Id = @Id)";
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = id});
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                await using NpgsqlDataReader reader =
                    await command.ExecuteReaderAsync(
                            System.Data.CommandBehavior.SingleResult
                                | System.Data.CommandBehavior.SequentialAccess, cancellationToken)
                        .ConfigureAwait(false);
                if (await reader.ReadAsync(cancellationToken).ConfigureAwait(false))
                {
                    GetColumnIndexesRaw(
                        reader,
                        out int indexId,
                        out int indexRevision,
                        out int indexCreateDate,
                        out int indexModificationDate,
                        out int indexCloseDate,
                        out int indexCustomerId,
                        out int indexProfile,
                        out int indexTachographId);
                    TachographCustomerProfileDtoActual result = ReadRaw(reader,
                        indexId,
                        indexRevision,
                        indexCreateDate,
                        indexModificationDate,
                        indexCloseDate,
                        indexCustomerId,
                        indexProfile,
                        indexTachographId);
                    SeedRevision(result.Revision);
                    AddActualState(typedSession, result);
                    return result;
                }

                // A miss triggers the same removal calls as in GetRaw, and then null is returned.
                Remove(id);
                RemoveActualState(typedSession, id);

                return null;
            }
            catch (Exception exception)
            {
                Exception? filteredException =
                    await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Обновляет состояние объекта данные.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами состояния.</param>
        /// <param name="data">Обновляемые данные.</param>
        /// <returns>Новое состояние объекта.</returns>
        public virtual TachographCustomerProfileDtoActual Update(
            IMappersSession session,
            TachographCustomerProfileDtoChanged data)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // data is a change set. CloseDate and Profile carry a Value and an IsChanged flag,
            // while the remaining fields are plain values.
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }

            try
            {
                var postgreSqlSession = (IPostgreSqlMappersSession)session;

                // result takes every value from data, including CloseDate.Value and Profile.Value
                // when those are unchanged, and gets its revision from NewRevision. This object is
                // what AddActualState receives and what the caller gets back.
                var result = new TachographCustomerProfileDtoActual
                {
                    Id = data.Id,
                    Revision = NewRevision(),
                    CreateDate = data.CreateDate,
                    ModificationDate = data.ModificationDate,
                    CloseDate = data.CloseDate.Value,
                    CustomerId = data.CustomerId,
                    Profile = data.Profile.Value,
                    TachographId = data.TachographId,
                };

                using var command = postgreSqlSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;

                // The SET list is built at run time. Revision and ModificationDate are always
                // written, CloseDate and Profile only when flagged as changed, and Id, CreateDate,
                // CustomerId and TachographId never.
                var stringBuilder = new StringBuilder();
                stringBuilder.Append("UPDATE th_customer_profile SET ");
                // AppendLine puts each assignment on its own line, and each later assignment
                // starts with a comma, so the list stays valid. With only Profile changed, the
                // text reads SET Revision = @New_Revision, then ModificationDate =
                // @ModificationDate, then Profile = @Profile, then the WHERE clause.
                stringBuilder.AppendLine("Revision = @New_Revision");
                stringBuilder.AppendLine(", ModificationDate = @ModificationDate");
                command.Parameters.Add(new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp){TypedValue = result.ModificationDate});
                // A changed CloseDate set to null is written as NULL. When the change flag is not
                // set, the column keeps its stored value whatever result.CloseDate holds.
                if (data.CloseDate.IsChanged)
                {
                    stringBuilder.AppendLine(", CloseDate = @CloseDate");
                    if (!result.CloseDate.HasValue)
                    {
                        // SQL NULL is sent as DBNull.Value, because ADO.NET providers, Npgsql
                        // included, expect DBNull.Value rather than a null reference for a NULL
                        // parameter.
                        command.Parameters.Add("@CloseDate", NpgsqlDbType.Timestamp).Value = System.DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@CloseDate", NpgsqlDbType.Timestamp).Value = result.CloseDate;
                    }
                }
                if (data.Profile.IsChanged)
                {
                    stringBuilder.AppendLine(", Profile = @Profile");
                    // The Profile text is bound as Jsonb, so the server parses it and the
                    // statement fails if the text is not valid JSON.
                    command.Parameters.Add("@Profile", NpgsqlDbType.Jsonb).Value = result.Profile;
                }
                // This is optimistic concurrency: the row changes only if its stored Revision
                // still equals data.Revision. Take data.Revision = 5 while another writer has
                // already moved the row to 6: no row matches and the count below is zero.
                stringBuilder.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
                command.CommandText = stringBuilder.ToString();
                
                // @Old_Revision comes from data and @New_Revision from result. Swapping the two
                // would make the WHERE clause look for the fresh revision, and the update would
                // miss.
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Old_Revision", NpgsqlDbType.Bigint){TypedValue = data.Revision});
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@New_Revision", NpgsqlDbType.Bigint){TypedValue = result.Revision});
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = data.Id});
                command.Prepare();

                // Any count other than one throws InvalidOperationException. Zero means the id is
                // gone or its revision has moved on. That exception goes through m_exceptionPolicy
                // like any other failure, and AddActualState is skipped.
                if (command.ExecuteNonQuery() != 1)
                {
                    throw new InvalidOperationException(
                        $"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                }

                // The new state is registered only after the database confirms exactly one updated
                // row.
                AddActualState(postgreSqlSession, result);

                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Обновляет состояние объекта данные.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами состояния.</param>
        /// <param name="data">Обновляемые данные.</param>
        /// <returns>Новое состояние объекта.</returns>
        public virtual async ValueTask<TachographCustomerProfileDtoActual> UpdateAsync(
            IMappersSession session,
            TachographCustomerProfileDtoChanged data, CancellationToken cancellationToken = default)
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
                var typedSession = (IPostgreSqlMappersSession)session;

                // UpdateAsync builds result and the SQL exactly as Update does. Only command
                // creation, preparation and execution are awaited.
                var result = new TachographCustomerProfileDtoActual
                {
                    Id = data.Id,
                    Revision = NewRevision(),
                    CreateDate = data.CreateDate,
                    ModificationDate = data.ModificationDate,
                    CloseDate = data.CloseDate.Value,
                    CustomerId = data.CustomerId,
                    Profile = data.Profile.Value,
                    TachographId = data.TachographId,
                };

                await using NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;

                var stringBuilder = new StringBuilder();
                stringBuilder.Append("UPDATE th_customer_profile SET ");
                stringBuilder.AppendLine("Revision = @New_Revision");
                stringBuilder.AppendLine(", ModificationDate = @ModificationDate");
                command.Parameters.Add(new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp){TypedValue = result.ModificationDate});
                if (data.CloseDate.IsChanged)
                {
                    stringBuilder.AppendLine(", CloseDate = @CloseDate");
                    if (!result.CloseDate.HasValue)
                    {
                        command.Parameters.Add("@CloseDate", NpgsqlDbType.Timestamp).Value = System.DBNull.Value;
                    }
                    else
                    {
                        command.Parameters.Add("@CloseDate", NpgsqlDbType.Timestamp).Value = result.CloseDate;
                    }
                }
                if (data.Profile.IsChanged)
                {
                    stringBuilder.AppendLine(", Profile = @Profile");
                    command.Parameters.Add("@Profile", NpgsqlDbType.Jsonb).Value = result.Profile;
                }
                stringBuilder.Append(" WHERE (Id = @Id) AND (Revision = @Old_Revision)");
                command.CommandText = stringBuilder.ToString();
                
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Old_Revision", NpgsqlDbType.Bigint){TypedValue = data.Revision});
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@New_Revision", NpgsqlDbType.Bigint){TypedValue = result.Revision});
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = data.Id});
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                // The same one-row rule applies here: a revision conflict or a missing id throws
                // before AddActualState runs.
                if (await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false) != 1)
                {
                    throw new InvalidOperationException(
                        $"Конкуренция при обновлении записи с идентификатором '{result.Id}' маппером '{MapperId}'.");
                }

                AddActualState(typedSession, result);

                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException =
                    await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Синхронно массово вставляет состояния объектов.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами состояния.</param>
        /// <param name="data">Состояния объекта для вставки.</param>
        public virtual void BulkInsert(
            IMappersSession session,
            IEnumerable<TachographCustomerProfileDtoNew> data)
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
                var postgreSqlSession = (IPostgreSqlMappersSession)session;

                // A new BulkInsertDataReaderTachographCustomerProfile is created for each call and
                // performs the whole insert. This method adds only the argument checks, the
                // session cast and exception filtering. It calls neither AddActualState nor any
                // revision method.
                new BulkInsertDataReaderTachographCustomerProfile().Insert(postgreSqlSession, data);
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Асинхронно массово вставляет состояния объектов.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами состояния.</param>
        /// <param name="data">Состояния объекта для вставки.</param>
        public virtual async ValueTask BulkInsertAsync(
            IMappersSession session,
            IEnumerable<TachographCustomerProfileDtoNew> data, CancellationToken cancellationToken = default)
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
                var postgreSqlSession = (IPostgreSqlMappersSession)session;

                // The async variant creates its own inserter instance as well and awaits
                // InsertAsync with the caller's token.
                await new BulkInsertDataReaderTachographCustomerProfile().InsertAsync(postgreSqlSession, data, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                Exception? filteredException =
                    await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Вставляет состояние объекта.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами состояния.</param>
        /// <param name="data">Состояние объекта для вставки.</param>
        /// <returns>Состояние объекта.</returns>
        public virtual TachographCustomerProfileDtoActual New(
            IMappersSession session,
            TachographCustomerProfileDtoNew data)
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
                var postgreSqlSession = (IPostgreSqlMappersSession)session;

                // A new row always starts at Constants.StartRevision. The returned state carries
                // the same value that is bound as @New_Revision, so the object and the inserted
                // row agree.
                var result = new TachographCustomerProfileDtoActual
                {
                    Id = data.Id,
                    Revision = Constants.StartRevision,
                    CreateDate = data.CreateDate,
                    ModificationDate = data.ModificationDate,
                    CloseDate = data.CloseDate,
                    CustomerId = data.CustomerId,
                    Profile = data.Profile,
                    TachographId = data.TachographId,
                };

                using var command = postgreSqlSession.CreateCommand();
                command.CommandType = System.Data.CommandType.Text;
                // All eight columns are written, including Id, which the caller supplies in data,
                // for example from GetNextId or GetNextIds.
                command.CommandText = @"INSERT INTO th_customer_profile
(
Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@ModificationDate,
@CloseDate,
@CustomerId,
@Profile,
@TachographId
)";
                // Parameters are added in a different order from the VALUES list. Npgsql binds
                // them by name, so the order here does not matter.
                command.Parameters.Add(new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp){TypedValue = result.CreateDate});
                command.Parameters.Add(new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp){TypedValue = result.ModificationDate});
                // A null CloseDate becomes DBNull.Value and so is stored as NULL. Any other value
                // is bound as a Timestamp.
                if (!result.CloseDate.HasValue)
                {
                    command.Parameters.Add("@CloseDate", NpgsqlDbType.Timestamp).Value = System.DBNull.Value;
                }
                else
                {
                    command.Parameters.Add("@CloseDate", NpgsqlDbType.Timestamp).Value = result.CloseDate;
                }
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@CustomerId", NpgsqlDbType.Bigint){TypedValue = result.CustomerId});
                // Profile is bound as Jsonb, as in Update, so invalid JSON makes the insert fail
                // on the server.
                command.Parameters.Add("@Profile", NpgsqlDbType.Jsonb).Value = result.Profile;
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@TachographId", NpgsqlDbType.Bigint){TypedValue = result.TachographId});
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = data.Id});
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@New_Revision", NpgsqlDbType.Bigint){TypedValue = Constants.StartRevision});
                command.Prepare();

                // A failing insert throws from ExecuteNonQuery, so AddActualState runs only after
                // the row has been written.
                command.ExecuteNonQuery();                
                AddActualState(postgreSqlSession, result);

                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Вставляет состояние объекта.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами состояния.</param>
        /// <param name="data">Состояние объекта для вставки.</param>
        /// <returns>Состояние объекта.</returns>
        public virtual async ValueTask<TachographCustomerProfileDtoActual> NewAsync(
            IMappersSession session,
            TachographCustomerProfileDtoNew data, CancellationToken cancellationToken = default)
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
                var typedSession = (IPostgreSqlMappersSession)session;

                // NewAsync builds result and binds parameters exactly as New does, with
                // preparation and execution awaited on the caller's token.
                var result = new TachographCustomerProfileDtoActual
                {
                    Id = data.Id,
                    Revision = Constants.StartRevision,
                    CreateDate = data.CreateDate,
                    ModificationDate = data.ModificationDate,
                    CloseDate = data.CloseDate,
                    CustomerId = data.CustomerId,
                    Profile = data.Profile,
                    TachographId = data.TachographId,
                };

                await using NpgsqlCommand command = await typedSession.CreateCommandAsync(cancellationToken).ConfigureAwait(false);
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = @"INSERT INTO th_customer_profile
(
Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId
)
VALUES
(
@Id,
@New_Revision,
@CreateDate,
@ModificationDate,
@CloseDate,
@CustomerId,
@Profile,
@TachographId
)";
                command.Parameters.Add(new NpgsqlParameter<DateTime>("@CreateDate", NpgsqlDbType.Timestamp){TypedValue = result.CreateDate});
                command.Parameters.Add(new NpgsqlParameter<DateTime>("@ModificationDate", NpgsqlDbType.Timestamp){TypedValue = result.ModificationDate});
                if (!result.CloseDate.HasValue)
                {
                    command.Parameters.Add("@CloseDate", NpgsqlDbType.Timestamp).Value = System.DBNull.Value;
                }
                else
                {
                    command.Parameters.Add("@CloseDate", NpgsqlDbType.Timestamp).Value = result.CloseDate;
                }
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@CustomerId", NpgsqlDbType.Bigint){TypedValue = result.CustomerId});
                command.Parameters.Add("@Profile", NpgsqlDbType.Jsonb).Value = result.Profile;
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@TachographId", NpgsqlDbType.Bigint){TypedValue = result.TachographId});
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@Id", NpgsqlDbType.Bigint){TypedValue = data.Id});
                command.Parameters.Add(new NpgsqlParameter<System.Int64>("@New_Revision", NpgsqlDbType.Bigint){TypedValue = Constants.StartRevision});
                await command.PrepareAsync(cancellationToken).ConfigureAwait(false);

                // AddActualState follows the awaited insert, so it runs only once the insert has
                // completed without an exception.
                await command.ExecuteNonQueryAsync(cancellationToken).ConfigureAwait(false);                
                AddActualState(typedSession, result);

                return result;
            }
            catch (Exception exception)
            {
                Exception? filteredException =
                    await m_exceptionPolicy.ApplyAsync(exception, cancellationToken).ConfigureAwait(false);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }

        /// <summary>
        /// Получает перечислитель, обеспечивающий последовательный перебор состояний объекта в мапере.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="selectFilter">Фильтр выборки состояний объектов.</param>
        /// <returns>Перечислитель, обеспечивающий последовательный перебор состояний объекта.</returns>
        public virtual IEnumerable<TachographCustomerProfileDtoActual> GetEnumerator(
            IMappersSession session,
            IMapperSelectFilter? selectFilter = default)
        {
            // Because this method contains yield return, C# runs none of its body, this null check
            // included, until the first MoveNext. A null session therefore surfaces when
            // enumeration starts, not when the method is called.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // command and reader are declared outside their try blocks so that the finally clauses
            // can dispose them. Those finally blocks run when the loop ends, when a step throws,
            // or when the enumerator is disposed early, as a foreach that breaks does.
            NpgsqlCommand? command = null;
            try
            {
                // Each stage has its own try/catch because C# forbids yield return inside a try
                // block that has a catch clause. The filtering catches wrap the work, and the
                // yield sits only inside try/finally.
                try
                {
                    var postgreSqlSession = (IPostgreSqlMappersSession)session;
                    command = postgreSqlSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId
FROM th_customer_profile";
                    // The filter is cast to IPostgreSqlMapperSelectFilter before it reaches
                    // ExpandCommand. A filter of another type throws InvalidCastException here and
                    // goes through the policy, while a null filter passes through the cast as
                    // null.
                    ExpandCommand(command, selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    Exception? filteredException = m_exceptionPolicy.Apply(exception);
                    if (filteredException == exception)
                    {
                        // Оставляем стек вызовов без искажения
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    throw filteredException;
                }

                NpgsqlDataReader? reader = null;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexModificationDate;
                    int indexCloseDate;
                    int indexCustomerId;
                    int indexProfile;
                    int indexTachographId;
                    try
                    {
                        // Preparation and execution happen only once the caller starts iterating.
                        // The reader then stays open on the session until iteration finishes or
                        // the enumerator is disposed.
                        command.Prepare();

                        reader =
                            command.ExecuteReader(
                                System.Data.CommandBehavior.SingleResult
                                    | System.Data.CommandBehavior.SequentialAccess);

                        // Ordinals are resolved once, before the first row, and are reused for
                        // every row that Read builds in the loop.
                        GetColumnIndexes(
                            reader,
                            out indexId,
                            out indexRevision,
                            out indexCreateDate,
                            out indexModificationDate,
                            out indexCloseDate,
                            out indexCustomerId,
                            out indexProfile,
                            out indexTachographId);
                    }
                    catch (Exception exception)
                    {
                        Exception? filteredException = m_exceptionPolicy.Apply(exception);
                        if (filteredException == exception)
                        {
                            // Оставляем стек вызовов без искажения
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        throw filteredException;
                    }


                    while (true)
                    {
                        TachographCustomerProfileDtoActual result;

                        try
                        {
                            // Each MoveNext reads one row. At the end of the rows the loop breaks,
                            // and the finally blocks dispose the reader and then the command.
                            if (!reader.Read())
                            {
                                break;
                            }

                            result =
                                Read(
                                    reader,
                                    indexId,
                                    indexRevision,
                                    indexCreateDate,
                                    indexModificationDate,
                                    indexCloseDate,
                                    indexCustomerId,
                                    indexProfile,
                                    indexTachographId);

                            // Скорректируем ревизию, если какие-то данные уже есть в кэше (такое возможно, например, при конкурентной работе)
                            SeedRevision(result.Revision);
                        }
                        catch (Exception exception)
                        {
                            Exception? filteredException = m_exceptionPolicy.Apply(exception);
                            if (filteredException == exception)
                            {
                                // Оставляем стек вызовов без искажения
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }

                            throw filteredException;
                        }

                        // The yield sits outside the try/catch. Rows from this enumerator go
                        // through SeedRevision only and are never passed to AddActualState, unlike
                        // those from GetEnumeratorPage.
                        yield return result;
                    }
                }
                finally
                {
                    // The reader is disposed before the command, in the reverse order of their
                    // creation.
                    reader.SilentDispose();
                }
            }
            finally
            {
                command.SilentDispose();
            }
        }

        /// <summary>
        /// Получает перечислитель, обеспечивающий последовательный перебор состояний объекта в мапере.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="selectFilter">Фильтр выборки состояний объектов.</param>
        /// <returns>Перечислитель, обеспечивающий последовательный перебор состояний объекта.</returns>
        public virtual IEnumerable<TachographCustomerProfileDtoActual> GetEnumeratorRaw(
            IMappersSession session,
            IMapperSelectFilter? selectFilter = default)
        {
            // GetEnumeratorRaw has the same flow and deferred execution as GetEnumerator. Only the
            // ordinals and rows come from GetColumnIndexesRaw and ReadRaw instead.
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            NpgsqlCommand? command = null;
            try
            {
                try
                {
                    var postgreSqlSession = (IPostgreSqlMappersSession)session;
                    command = postgreSqlSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId
FROM th_customer_profile";
                    ExpandCommand(command, selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    Exception? filteredException = m_exceptionPolicy.Apply(exception);
                    if (filteredException == exception)
                    {
                        // Оставляем стек вызовов без искажения
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    throw filteredException;
                }

                NpgsqlDataReader? reader = null;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexModificationDate;
                    int indexCloseDate;
                    int indexCustomerId;
                    int indexProfile;
                    int indexTachographId;
                    try
                    {
                        command.Prepare();

                        reader =
                            command.ExecuteReader(
                                System.Data.CommandBehavior.SingleResult
                                    | System.Data.CommandBehavior.SequentialAccess);

                        // Raw ordinals feed ReadRaw in the loop below, and SeedRevision is still
                        // called for each row.
                        GetColumnIndexesRaw(
                            reader,
                            out indexId,
                            out indexRevision,
                            out indexCreateDate,
                            out indexModificationDate,
                            out indexCloseDate,
                            out indexCustomerId,
                            out indexProfile,
                            out indexTachographId);
                    }
                    catch (Exception exception)
                    {
                        Exception? filteredException = m_exceptionPolicy.Apply(exception);
                        if (filteredException == exception)
                        {
                            // Оставляем стек вызовов без искажения
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        throw filteredException;
                    }


                    while (true)
                    {
                        TachographCustomerProfileDtoActual result;

                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }

                            result =
                                ReadRaw(
                                    reader,
                                    indexId,
                                    indexRevision,
                                    indexCreateDate,
                                    indexModificationDate,
                                    indexCloseDate,
                                    indexCustomerId,
                                    indexProfile,
                                    indexTachographId);

                            // Скорректируем ревизию, если какие-то данные уже есть в кэше (такое возможно, например, при конкурентной работе)
                            SeedRevision(result.Revision);
                        }
                        catch (Exception exception)
                        {
                            Exception? filteredException = m_exceptionPolicy.Apply(exception);
                            if (filteredException == exception)
                            {
                                // Оставляем стек вызовов без искажения
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }

                            throw filteredException;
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
        /// Получает страницу выборки с состояний объекта заданного мапера.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="pageIndex">Индекс страницы. Допустимы значения начиная с 1.</param>
        /// <param name="pageSize">Размер страницы. Допустимы значения от 1 до 1000.</param>
        /// <param name="selectFilter">Фильтра данных для выборки. Если не задано, то будут выбраны все объекты.</param>
        /// <returns>Страница состояний объектов.</returns>
        public virtual IEnumerable<TachographCustomerProfileDtoActual> GetEnumeratorPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter? selectFilter = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            // Validation is deferred to the first MoveNext here too. pageIndex counts from 1, so 0
            // is rejected.
            if (pageIndex < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            }

            // pageSize is limited to the range 1 to 1000, so both 0 and 1001 throw
            // ArgumentOutOfRangeException once enumeration begins.
            if (pageSize < 1 || pageSize > 1000)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }

            NpgsqlCommand? command = null;
            try
            {
                try
                {
                    var postgreSqlSession = (IPostgreSqlMappersSession)session;
                    command = postgreSqlSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    command.CommandText = @"SELECT
Id,
Revision,
CreateDate,
ModificationDate,
CloseDate,
CustomerId,
Profile,
TachographId
FROM th_customer_profile";
                    // The skip count is computed in long through 1L. pageIndex 3 with pageSize 50
                    // gives (3 - 1) * 50 = 100, so the page holds the 101st to 150th rows.
                    // pageIndex 3000000 with pageSize 1000 gives 2999999000, which exceeds the int
                    // range but fits in long.
                    command.Parameters.Add(new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint){TypedValue = (pageIndex - 1L) * pageSize});
                    command.Parameters.Add(new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer){TypedValue = pageSize});
                    // Rows are ordered by Id DESC, so page 1 holds the highest ids. The LIMIT and
                    // OFFSET clauses refer to the two parameters bound above and are handed to
                    // ExpandCommand together with the filter.
                    ExpandCommand(command, orderBy: " Id DESC ", limit: " LIMIT @__PageSize OFFSET @__SkipCount ", selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    Exception? filteredException = m_exceptionPolicy.Apply(exception);
                    if (filteredException == exception)
                    {
                        // Оставляем стек вызовов без искажения
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    throw filteredException;
                }

                NpgsqlDataReader? reader = null;
                try
                {
                    int indexId;
                    int indexRevision;
                    int indexCreateDate;
                    int indexModificationDate;
                    int indexCloseDate;
                    int indexCustomerId;
                    int indexProfile;
                    int indexTachographId;
                    IPostgreSqlMappersSession typedSession;
                    try
                    {
                        command.Prepare();
                        
                        // typedSession is assigned inside the guarded block, so it is definitely
                        // set before the loop passes it to AddActualState.
                        typedSession = (IPostgreSqlMappersSession)session;

                        reader =
                            command.ExecuteReader(
                                System.Data.CommandBehavior.SingleResult
                                    | System.Data.CommandBehavior.SequentialAccess);

                        GetColumnIndexes(
                            reader,
                            out indexId,
                            out indexRevision,
                            out indexCreateDate,
                            out indexModificationDate,
                            out indexCloseDate,
                            out indexCustomerId,
                            out indexProfile,
                            out indexTachographId);
                    }
                    catch (Exception exception)
                    {
                        Exception? filteredException = m_exceptionPolicy.Apply(exception);
                        if (filteredException == exception)
                        {
                            // Оставляем стек вызовов без искажения
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        throw filteredException;
                    }


                    while (true)
                    {
                        TachographCustomerProfileDtoActual result;

                        try
                        {
                            if (!reader.Read())
                            {
                                break;
                            }

                            result =
                                Read(
                                    reader,
                                    indexId,
                                    indexRevision,
                                    indexCreateDate,
                                    indexModificationDate,
                                    indexCloseDate,
                                    indexCustomerId,
                                    indexProfile,
                                    indexTachographId);

                            // Скорректируем ревизию, если какие-то данные уже есть в кэше (такое возможно, например, при конкурентной работе)
                            SeedRevision(result.Revision);
                        }
                        catch (Exception exception)
                        {
                            Exception? filteredException = m_exceptionPolicy.Apply(exception);
                            if (filteredException == exception)
                            {
                                // Оставляем стек вызовов без искажения
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }

                            throw filteredException;
                        }

                        // Each row goes to AddActualState before it is yielded. A caller that
                        // stops partway has registered only the rows it actually received.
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
        /// Получает страницу выборки с состояний объекта заданного мапера.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="pageIndex">Индекс страницы. Допустимы значения начиная с 1.</param>
        /// <param name="pageSize">Размер страницы. Допустимы значения от 1 до 1000.</param>
        /// <param name="selectFilter">Фильтра данных для выборки. Если не задано, то будут выбраны все объекты.</param>
        /// <returns>Страница состояний объектов.</returns>
        public virtual IEnumerable<long> GetEnumeratorIdentitiesPage(
            IMappersSession session,
            int pageIndex,
            int pageSize,
            IMapperSelectFilter? selectFilter = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            if (pageIndex < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(pageIndex));
            }

            if (pageSize < 1 || pageSize > 1000)
            {
                throw new ArgumentOutOfRangeException(nameof(pageSize));
            }

            NpgsqlCommand? command = null;
            try
            {
                try
                {
                    var postgreSqlSession = (IPostgreSqlMappersSession)session;
                    command = postgreSqlSession.CreateCommand();
                    command.CommandType = System.Data.CommandType.Text;
                    // Only Id is selected, and these ids pass through neither SeedRevision nor
                    // AddActualState.
                    command.CommandText = @"SELECT Id FROM th_customer_profile";
                    // Paging uses the same long arithmetic and the same Id DESC ordering as
                    // GetEnumeratorPage, so page N of ids lines up with page N of states under the
                    // same filter.
                    command.Parameters.Add(new NpgsqlParameter<long>("@__SkipCount", NpgsqlDbType.Bigint){TypedValue = (pageIndex - 1L) * pageSize});
                    command.Parameters.Add(new NpgsqlParameter<int>("@__PageSize", NpgsqlDbType.Integer){TypedValue = pageSize});
                    ExpandCommand(command, orderBy: " Id DESC ", limit: " LIMIT @__PageSize OFFSET @__SkipCount ", selectFilter: (IPostgreSqlMapperSelectFilter?)selectFilter);
                }
                catch (Exception exception)
                {
                    Exception? filteredException = m_exceptionPolicy.Apply(exception);
                    if (filteredException == exception)
                    {
                        // Оставляем стек вызовов без искажения
                        ExceptionDispatchInfo.Capture(exception).Throw();
                    }

                    throw filteredException;
                }

                NpgsqlDataReader? reader = null;
                try
                {
                    int indexId;
                    try
                    {
                        command.Prepare();

                        reader =
                            command.ExecuteReader(
                                System.Data.CommandBehavior.SingleResult
                                    | System.Data.CommandBehavior.SequentialAccess);

                        // A single ordinal is needed because the statement returns one column.
                        indexId = reader.GetOrdinal("Id");
                    }
                    catch (Exception exception)
                    {
                        Exception? filteredException = m_exceptionPolicy.Apply(exception);
                        if (filteredException == exception)
                        {
                            // Оставляем стек вызовов без искажения
                            ExceptionDispatchInfo.Capture(exception).Throw();
                        }

                        throw filteredException;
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

                            // Each id is read with GetInt64 and yielded outside the try/catch, as
                            // the language requires.
                            result = reader.GetInt64(indexId);
                        }
                        catch (Exception exception)
                        {
                            Exception? filteredException = m_exceptionPolicy.Apply(exception);
                            if (filteredException == exception)
                            {
                                // Оставляем стек вызовов без искажения
                                ExceptionDispatchInfo.Capture(exception).Throw();
                            }

                            throw filteredException;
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
        /// Получает количество выбираемых записей.
        /// </summary>
        /// <param name="session">Сессия для работы с мапперами.</param>
        /// <param name="selectFilter">Фильтра данных для выборки. Если не задано, то будут выбраны все объекты.</param>
        /// <returns>Количество записей.</returns>
        public virtual long GetCount(
            IMappersSession session,
            IMapperSelectFilter? selectFilter = default)
        {
            if (session == null)
            {
                throw new ArgumentNullException(nameof(session));
            }

            try
            {
                // The command is created before the using statement begins. The using block then
                // disposes it on every exit, including an exception from ExpandCommand or
                // execution.
                NpgsqlCommand command = ((IPostgreSqlMappersSession)session).CreateCommand();
                using (command)
                {
                    command.CommandType = System.Data.CommandType.Text;
                    // COUNT(*) returns bigint, which Npgsql delivers as a boxed long, matching the
                    // cast below.
                    command.CommandText = "SELECT COUNT(*) FROM th_customer_profile";
                    // Here the filter is converted with as, so a filter that is not an
                    // IPostgreSqlMapperSelectFilter reaches ExpandCommand as null instead of
                    // throwing InvalidCastException as the enumerators do.
                    ExpandCommand(command, selectFilter as IPostgreSqlMapperSelectFilter);
                    // This method is not an iterator, so the session check and the query both run
                    // as soon as it is called, not deferred until enumeration.
                    command.Prepare();

                    // ExecuteScalar возвращает object, который содержит boxed значение int64.
                    // Минимизируем аллокации, от boxing не избавиться.
                    return
                        (long)command.ExecuteScalar()!;
                }
            }
            catch (Exception exception)
            {
                Exception? filteredException = m_exceptionPolicy.Apply(exception);
                if (filteredException == exception)
                {
                    // Оставляем стек вызовов без искажения
                    ExceptionDispatchInfo.Capture(exception).Throw();
                }

                throw filteredException;
            }
        }
        #endregion
    }

    #pragma warning restore SA1124 // Do not use regions    
}
