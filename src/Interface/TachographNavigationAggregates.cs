using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographNavigationAggregatesDtoActual
    {
        public long Id { get; set; }

        /// <summary>
        /// Revision is present on the stored and changed forms only; the insert form has none.
        /// </summary>
        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// EventId is long? here, so a stored aggregate may have no event id. Code reading it must
        /// check HasValue before using Value.
        /// </summary>
        public long? EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographNavigationAggregatesDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// The insert form also lets EventId stay null.
        /// </summary>
        public long? EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class TachographNavigationAggregatesDtoChanged
    {
        public long Id { get; set; }

        /// <summary>
        /// Update takes this changed form, which carries Revision together with every other field,
        /// and returns a stored form.
        /// </summary>
        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long? EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    public interface IMapperTachographNavigationAggregates
    {
        void Initialize(IMappers mappers);

        /// <summary>
        /// GetMaxId is the only id query here, and its long? result must be checked for a value.
        /// </summary>
        long? GetMaxId(IMappersSession session);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRevision(IMappersSession session, long id, long revision);

        ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default);

        SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual Get(IHostMappersSession hostMappersSession, long id);

        /// <summary>
        /// GetAsync returns a ValueTask, which should be awaited only once.
        /// </summary>
        ValueTask<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual Update(IMappersSession session, SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoChanged data);

        ValueTask<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> UpdateAsync(IMappersSession session, SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoChanged data, CancellationToken cancellationToken = default);

        /// <summary>
        /// BulkInsert takes any IEnumerable of insert forms and declares no return value. Unlike
        /// New, it hands back no stored forms.
        /// </summary>
        void BulkInsert(IMappersSession session, IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoNew> data, CancellationToken cancellationToken = default);

        SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual New(IMappersSession session, SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoNew data);

        ValueTask<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> NewAsync(IMappersSession session, SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoNew data, CancellationToken cancellationToken = default);

        /// <summary>
        /// The enumerators and GetCount have no async form; only the single-row and write calls do.
        /// </summary>
        IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = default);

        IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = default);

        /// <summary>
        /// pageIndex and pageSize are int, while ids and counts are long.
        /// </summary>
        IEnumerable<SydeVia.Tachograph.Processing.Generated.Interface.TachographNavigationAggregatesDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = default);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = default);

        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = default);
    }
}
