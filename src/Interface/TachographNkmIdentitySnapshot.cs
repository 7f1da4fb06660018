/*
 * Declares the stored, insert and change forms of a record with a byte payload, a tachograph id, a
 * customer id and an optional event id, plus its mapper contract. Its fields and calls match the
 * TachographNkmActivateSnapshot contract one for one; only the type names differ. The insert form
 * lacks Revision, and Update takes the change form and returns the stored form. Reads return the
 * stored form through either a host session (Get) or a plain session (GetRaw and the rest).
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographNkmIdentitySnapshotDtoActual
    {
        public long Id { get; set; }

        /// <summary>
        /// Revision is carried by the stored and change forms; ExistsRevision and its async twin
        /// check an id with a specific revision.
        /// </summary>
        public long Revision { get; set; }

        /// <summary>
        /// CreateDate and ModificationDate are plain DateTime values; left unset, they hold
        /// default(DateTime).
        /// </summary>
        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long? EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographNkmIdentitySnapshotDtoNew
    {
        /// <summary>
        /// The insert form takes CreateDate and ModificationDate like the stored form, but it has
        /// no Revision to set.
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
    public class TachographNkmIdentitySnapshotDtoChanged
    {
        /// <summary>
        /// Every field of this change form is a plain value, unlike the Task change form, whose
        /// Available and Details are ChangeTracked, so Update here receives whole values.
        /// </summary>
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long? EventId { get; set; }

        public byte[] Data { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }
    }

    public interface IMapperTachographNkmIdentitySnapshot
    {
        void Initialize(IMappers mappers);

        /// <summary>
        /// Returns long?, so an empty answer must be handled; this contract has no GetNextId.
        /// </summary>
        long? GetMaxId(IMappersSession session);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRevision(IMappersSession session, long id, long revision);

        ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default);

        TachographNkmIdentitySnapshotDtoActual? Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographNkmIdentitySnapshotDtoActual?> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the same nullable stored form as Get, but reached through an IMappersSession
        /// instead of a host session.
        /// </summary>
        TachographNkmIdentitySnapshotDtoActual? GetRaw(IMappersSession session, long id);

        ValueTask<TachographNkmIdentitySnapshotDtoActual?> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        TachographNkmIdentitySnapshotDtoActual Update(IMappersSession session, TachographNkmIdentitySnapshotDtoChanged data);

        ValueTask<TachographNkmIdentitySnapshotDtoActual> UpdateAsync(IMappersSession session, TachographNkmIdentitySnapshotDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographNkmIdentitySnapshotDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNkmIdentitySnapshotDtoNew> data, CancellationToken cancellationToken = default);

        TachographNkmIdentitySnapshotDtoActual New(IMappersSession session, TachographNkmIdentitySnapshotDtoNew data);

        ValueTask<TachographNkmIdentitySnapshotDtoActual> NewAsync(IMappersSession session, TachographNkmIdentitySnapshotDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<TachographNkmIdentitySnapshotDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        IEnumerable<TachographNkmIdentitySnapshotDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        IEnumerable<TachographNkmIdentitySnapshotDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null);

        /// <summary>
        /// Yields only the ids of one page, taking an index, a size and the same optional filter as
        /// GetEnumeratorPage.
        /// </summary>
        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null);

        /// <summary>
        /// Returns a long count under the same optional filter that the enumerators take.
        /// </summary>
        long GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = null);
    }
}
