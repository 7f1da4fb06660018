/*
 * Declares the stored, insert and change forms of a record holding a byte payload for one
 * tachograph and one customer with an optional event id, plus the mapper contract that reads and
 * writes it through a session. The insert form, taken by New and BulkInsert, has no Revision. The
 * stored form carries Revision and is returned by Get, New, Update and the record enumerators. The
 * change form, taken by Update, also carries Revision. Each synchronous call has a ValueTask twin
 * with an optional cancellation token, and the contract offers GetMaxId but no next-id call.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographNkmActivateSnapshotDtoActual
    {
        public long Id { get; set; }

        /// <summary>
        /// Absent from the insert form, so New and BulkInsert cannot set it; Update receives it
        /// through the change form, and ExistsRevision tests it together with an id.
        /// </summary>
        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// Nullable, unlike the other ids, so a record may carry no event id.
        /// </summary>
        public long? EventId { get; set; }

        /// <summary>
        /// With no initializer this stays null on a fresh instance until a caller assigns it.
        /// </summary>
        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographNkmActivateSnapshotDtoNew
    {
        /// <summary>
        /// The insert form carries its own Id, and the only id-related query this contract offers
        /// is GetMaxId.
        /// </summary>
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long? EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class TachographNkmActivateSnapshotDtoChanged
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

    public interface IMapperTachographNkmActivateSnapshot
    {
        void Initialize(IMappers mappers);

        long? GetMaxId(IMappersSession session);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRevision(IMappersSession session, long id, long revision);

        ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and GetAsync take a host session, while GetRaw and the other data calls take an
        /// IMappersSession; all four lookups return a null-annotated stored form.
        /// </summary>
        TachographNkmActivateSnapshotDtoActual? Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographNkmActivateSnapshotDtoActual?> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TachographNkmActivateSnapshotDtoActual? GetRaw(IMappersSession session, long id);

        ValueTask<TachographNkmActivateSnapshotDtoActual?> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the change form and hands back a stored form rather than the object passed in.
        /// </summary>
        TachographNkmActivateSnapshotDtoActual Update(IMappersSession session, TachographNkmActivateSnapshotDtoChanged data);

        ValueTask<TachographNkmActivateSnapshotDtoActual> UpdateAsync(IMappersSession session, TachographNkmActivateSnapshotDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographNkmActivateSnapshotDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNkmActivateSnapshotDtoNew> data, CancellationToken cancellationToken = default);

        TachographNkmActivateSnapshotDtoActual New(IMappersSession session, TachographNkmActivateSnapshotDtoNew data);

        ValueTask<TachographNkmActivateSnapshotDtoActual> NewAsync(IMappersSession session, TachographNkmActivateSnapshotDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<TachographNkmActivateSnapshotDtoActual> GetEnumerator(IMappersSession session, SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null);

        IEnumerable<TachographNkmActivateSnapshotDtoActual> GetEnumeratorRaw(IMappersSession session, SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null);

        /// <summary>
        /// Takes a page index and size plus the same optional filter as the full enumerators;
        /// GetEnumeratorIdentitiesPage pages ids only.
        /// </summary>
        IEnumerable<TachographNkmActivateSnapshotDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null);

        long GetCount(IMappersSession session, SydeVia.Wattle3.Mappers.Interfaces.IMapperSelectFilter? selectFilter = null);
    }
}
