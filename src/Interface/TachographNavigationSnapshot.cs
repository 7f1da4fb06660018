using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographNavigationSnapshotDtoActual
    {
        public long Id { get; set; }

        /// <summary>
        /// Revision is not on the insert form, so only the stored and changed forms carry it.
        /// </summary>
        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// EventId is long?, so a snapshot may hold no event id; check HasValue before reading
        /// Value.
        /// </summary>
        public long? EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographNavigationSnapshotDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long? EventId { get; set; }

        /// <summary>
        /// Data is a byte array reference, so changing its elements changes what every other holder
        /// of that array sees.
        /// </summary>
        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class TachographNavigationSnapshotDtoChanged
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long? EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    public interface IMapperTachographNavigationSnapshot
    {
        void Initialize(IMappers mappers);

        /// <summary>
        /// GetMaxId returns long?, and this interface has no id generator.
        /// </summary>
        long? GetMaxId(IMappersSession session);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = new CancellationToken());

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = new CancellationToken());

        bool ExistsRevision(IMappersSession session, long id, long revision);

        ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = new CancellationToken());

        TachographNavigationSnapshotDtoActual Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographNavigationSnapshotDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = new CancellationToken());

        TachographNavigationSnapshotDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<TachographNavigationSnapshotDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// Update is the only member here that changes a stored row, and it returns the stored
        /// form.
        /// </summary>
        TachographNavigationSnapshotDtoActual Update(IMappersSession session, TachographNavigationSnapshotDtoChanged data);

        ValueTask<TachographNavigationSnapshotDtoActual> UpdateAsync(IMappersSession session, TachographNavigationSnapshotDtoChanged data, CancellationToken cancellationToken = new CancellationToken());

        void BulkInsert(IMappersSession session, IEnumerable<TachographNavigationSnapshotDtoNew> data);

        /// <summary>
        /// BulkInsertAsync returns a plain ValueTask with no stored forms; await it once.
        /// </summary>
        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNavigationSnapshotDtoNew> data, CancellationToken cancellationToken = new CancellationToken());

        TachographNavigationSnapshotDtoActual New(IMappersSession session, TachographNavigationSnapshotDtoNew data);

        ValueTask<TachographNavigationSnapshotDtoActual> NewAsync(IMappersSession session, TachographNavigationSnapshotDtoNew data, CancellationToken cancellationToken = new CancellationToken());

        /// <summary>
        /// The enumerator filter defaults to null, and the enumerators and GetCount have no async
        /// form.
        /// </summary>
        IEnumerable<TachographNavigationSnapshotDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographNavigationSnapshotDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// pageIndex and pageSize are ints, while GetEnumeratorIdentitiesPage yields long ids.
        /// </summary>
        IEnumerable<TachographNavigationSnapshotDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
