using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographNavigationEventDtoActual
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }

        /// <summary>
        /// Data is a byte array, so any holder of the DTO can change its contents in place through
        /// the same array reference.
        /// </summary>
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographNavigationEventDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }

        public byte[] Data { get; set; }
    }

    public interface IMapperTachographNavigationEvent
    {
        void Initialize(IMappers mappers);

        long GetNextId(IMappersSession session);

        /// <summary>
        /// GetNextIds requires its CancellationToken, while GetNextIdAsync gives its token a
        /// default.
        /// </summary>
        IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken);

        ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get takes a host session and GetRaw a plain session; both return the stored form.
        /// </summary>
        TachographNavigationEventDtoActual Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographNavigationEventDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TachographNavigationEventDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<TachographNavigationEventDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// BulkInsert returns nothing, whereas New returns the stored form of the single row it
        /// inserts.
        /// </summary>
        void BulkInsert(IMappersSession session, IEnumerable<TachographNavigationEventDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNavigationEventDtoNew> data, CancellationToken cancellationToken = default);

        TachographNavigationEventDtoActual New(IMappersSession session, TachographNavigationEventDtoNew data);

        ValueTask<TachographNavigationEventDtoActual> NewAsync(IMappersSession session, TachographNavigationEventDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<TachographNavigationEventDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographNavigationEventDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// Paging takes an int page index and size. The ids-only variant returns long values for
        /// the same arguments.
        /// </summary>
        IEnumerable<TachographNavigationEventDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// The count is a long, and the filter is optional.
        /// </summary>
        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
