/*
 * Declares the storage contract for records that link a customer to a driver. It defines two data
 * shapes and a mapper interface whose members come in synchronous and ValueTask-based pairs.
 * Callers build CustomerDriverDtoNew values for New, NewAsync or the bulk inserts, and every read,
 * lookup and enumeration hands back CustomerDriverDtoActual. There is no Update member and no
 * Revision, so through this interface a link is only inserted, counted or read. An extra GetAsync
 * overload finds a link by its customer and driver ids.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class CustomerDriverDtoActual
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long DriverId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class CustomerDriverDtoNew
    {
        /// <summary>
        /// The new shape declares Id just as the stored one does, so the caller fills it in.
        /// GetNextId, GetNextIds and GetNextIdAsync return long values of the same type.
        /// </summary>
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long DriverId { get; set; }

        public long CustomerId { get; set; }
    }

    public interface IMapperCustomerDriver
    {
        void Initialize(IMappers mappers);

        long GetNextId(IMappersSession session);

        /// <summary>
        /// Unlike the other asynchronous members, this token has no default, so every caller must
        /// pass one, even CancellationToken.None. The count argument says how many ids the returned
        /// list is asked for.
        /// </summary>
        IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken);

        ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and both GetAsync overloads take an IHostMappersSession, while GetRaw, GetRawAsync
        /// and the remaining members take an IMappersSession.
        /// </summary>
        CustomerDriverDtoActual Get(IHostMappersSession hostMappersSession, long id);

        /// <summary>
        /// Looks a link up by its customer and driver pair rather than by Id. Both parameters are
        /// long and come in the order customerId then driverId, so swapping them still compiles and
        /// searches for the other pair.
        /// </summary>
        ValueTask<CustomerDriverDtoActual> GetAsync(IHostMappersSession hostMappersSession, long customerId, long driverId, CancellationToken cancellationToken = default);

        ValueTask<CustomerDriverDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        CustomerDriverDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<CustomerDriverDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<CustomerDriverDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<CustomerDriverDtoNew> data, CancellationToken cancellationToken = default);

        CustomerDriverDtoActual New(IMappersSession session, CustomerDriverDtoNew data);

        ValueTask<CustomerDriverDtoActual> NewAsync(IMappersSession session, CustomerDriverDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<CustomerDriverDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = default);

        IEnumerable<CustomerDriverDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = default);

        /// <summary>
        /// pageIndex and pageSize pick one page of the records that selectFilter matches.
        /// GetEnumeratorIdentitiesPage takes the same three arguments but returns only the long
        /// ids.
        /// </summary>
        IEnumerable<CustomerDriverDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = default);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = default);

        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = default);
    }
}
