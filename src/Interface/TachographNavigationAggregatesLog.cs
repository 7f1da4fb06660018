using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographNavigationAggregatesLogDtoActual
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long TachographId { get; set; }

        public byte[] Data { get; set; }

        public long CustomerId { get; set; }

        /// <summary>
        /// CustomerProfileId appears only on the log forms, not on the aggregate forms.
        /// </summary>
        public long CustomerProfileId { get; set; }

        /// <summary>
        /// EventId is a plain long here, while the aggregate forms declare it long?. Copying a
        /// missing event id into a log row therefore needs some chosen value, since null cannot be
        /// assigned to long.
        /// </summary>
        public long EventId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographNavigationAggregatesLogDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long TachographId { get; set; }

        public byte[] Data { get; set; }

        public long CustomerId { get; set; }

        public long CustomerProfileId { get; set; }

        public long EventId { get; set; }
    }

    public interface IMapperTachographNavigationAggregatesLog
    {
        void Initialize(IMappers mappers);

        long GetNextId(IMappersSession session);

        /// <summary>
        /// The batch id call needs an explicit CancellationToken; unlike the ValueTask members, it
        /// has no default.
        /// </summary>
        IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken);

        ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// The ? annotation tells callers to expect null from Get and GetRaw and to check before
        /// use.
        /// </summary>
        TachographNavigationAggregatesLogDtoActual? Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographNavigationAggregatesLogDtoActual?> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TachographNavigationAggregatesLogDtoActual? GetRaw(IMappersSession session, long id);

        ValueTask<TachographNavigationAggregatesLogDtoActual?> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographNavigationAggregatesLogDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNavigationAggregatesLogDtoNew> data, CancellationToken cancellationToken = default);

        /// <summary>
        /// New returns the non-nullable stored form, unlike Get.
        /// </summary>
        TachographNavigationAggregatesLogDtoActual New(IMappersSession session, TachographNavigationAggregatesLogDtoNew data);

        ValueTask<TachographNavigationAggregatesLogDtoActual> NewAsync(IMappersSession session, TachographNavigationAggregatesLogDtoNew data, CancellationToken cancellationToken = default);

        /// <summary>
        /// The nullable filter may be omitted, in which case it defaults to null.
        /// </summary>
        IEnumerable<TachographNavigationAggregatesLogDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        IEnumerable<TachographNavigationAggregatesLogDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        IEnumerable<TachographNavigationAggregatesLogDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null);

        long GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = null);
    }
}
