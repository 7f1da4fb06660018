/*
 * Maps table-partition records to PostgreSQL by deriving from BasePostgreSqlMapper for the stored
 * form and adding bulk insertion of insert-form records. Each insert call checks its arguments,
 * casts the session to IPostgreSqlMappersSession and hands the records to a
 * BulkInsertDataReaderTablePartition built for that call. Any failure inside the insert goes
 * through m_exceptionPolicy, which decides whether the original exception is rethrown or replaced.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Маппер данных состояния доменного объекта "Партиция таблицы БД" в БД.
    /// </summary>
    [MapperImplementation("1320614d-06cf-40ea-b6f2-7726fc1518c7")]
    public class MapperTablePartition
        : BasePostgreSqlMapper<TablePartitionDtoActual>,
            IMapperTablePartition
    {
        #region ************************************* CONSTRUCTORS *************************************
        /// <summary>
        /// Маппер данных состояния доменного объекта "Партиция таблицы БД" в БД.
        /// </summary>
        public MapperTablePartition(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
            : base(
                  "Маппер данных состояния доменного объекта 'Партиция таблицы БД' в БД",
                  WellknownMappers.TablePartition,
                  selectFilterFactory,
                  exceptionPolicy,
                  null,
                  null)
        {
        }
        #endregion

        #region ************************************* BulkInsert *************************************
        /// <summary>
        /// Добавляет новые записи в таблицу в БД.
        /// </summary>
        public virtual void BulkInsert(IMappersSession session, IEnumerable<TablePartitionDtoNew> data)
        {
            // These checks sit outside the try, so their ArgumentNullException reaches the caller
            // without passing through the exception policy.
            if (session == null)
                throw new ArgumentNullException("session");
            if (data == null)
                throw new ArgumentNullException("data");

            try
            {
                // A session of another type fails this cast with InvalidCastException, which is
                // inside the try and so goes to the policy.
                var conn = (IPostgreSqlMappersSession)session;
                var bulkInsert = new BulkInsertDataReaderTablePartition();
                bulkInsert.Insert(conn, data);
            }
            catch (Exception exception)
            {
                // If Apply returns the same instance, Capture(...).Throw() rethrows it with its
                // original stack trace; if Apply returns another exception, that one is thrown in
                // its place.
                Exception applied = m_exceptionPolicy.Apply(exception);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                else
                    throw applied;
            }
        }

        /// <summary>
        /// Добавляет новые записи в таблицу в БД.
        /// </summary>
        public virtual async ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TablePartitionDtoNew> data, CancellationToken cancellationToken = default)
        {
            // In this async method these ArgumentNullExceptions are stored in the returned
            // ValueTask and surface when it is awaited, not at the call.
            if (session == null)
                throw new ArgumentNullException("session");
            if (data == null)
                throw new ArgumentNullException("data");

            try
            {
                var conn = (IPostgreSqlMappersSession)session;
                var bulkInsert = new BulkInsertDataReaderTablePartition();
                await bulkInsert.InsertAsync(conn, data, cancellationToken)
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // An OperationCanceledException from the insert lands here too and goes through
                // ApplyAsync like any other failure.
                Exception applied = await m_exceptionPolicy.ApplyAsync(exception, cancellationToken)
                    .ConfigureAwait(false);
                if (applied == exception)
                    ExceptionDispatchInfo.Capture(exception).Throw();
                else
                    throw applied;
            }
        }
        #endregion
    }
}
