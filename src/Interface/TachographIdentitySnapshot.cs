using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographIdentitySnapshotDtoActual
    {
        public long Id { get; set; }

        /// <summary>
        /// Revision lives on the stored and changed forms but not on the insert form, so an insert
        /// cannot set it.
        /// </summary>
        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// EventId is a non-nullable long here, so every snapshot record holds some event id value.
        /// The navigation snapshot forms declare it as long? instead.
        /// </summary>
        public long EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographIdentitySnapshotDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class TachographIdentitySnapshotDtoChanged
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    public interface IMapperTachographIdentitySnapshot
    {
        void Initialize(IMappers mappers);

        /// <summary>
        /// GetMaxId returns long?, so a result with no value must be handled. This interface has no
        /// GetNextId.
        /// </summary>
        long? GetMaxId(IMappersSession session);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRevision(IMappersSession session, long id, long revision);

        ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default);

        TachographIdentitySnapshotDtoActual Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographIdentitySnapshotDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TachographIdentitySnapshotDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<TachographIdentitySnapshotDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        TachographIdentitySnapshotDtoActual Update(IMappersSession session, TachographIdentitySnapshotDtoChanged data);

        /// <summary>
        /// A ValueTask result like this one should be awaited only once. Keep the awaited stored
        /// form rather than awaiting the task again.
        /// </summary>
        ValueTask<TachographIdentitySnapshotDtoActual> UpdateAsync(IMappersSession session, TachographIdentitySnapshotDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographIdentitySnapshotDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographIdentitySnapshotDtoNew> data, CancellationToken cancellationToken = default);

        TachographIdentitySnapshotDtoActual New(IMappersSession session, TachographIdentitySnapshotDtoNew data);

        ValueTask<TachographIdentitySnapshotDtoActual> NewAsync(IMappersSession session, TachographIdentitySnapshotDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<TachographIdentitySnapshotDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographIdentitySnapshotDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographIdentitySnapshotDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// Returns only ids, for the same page and filter arguments as GetEnumeratorPage.
        /// </summary>
        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// GetCount takes the same optional filter as the enumerators and returns a long.
        /// </summary>
        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
