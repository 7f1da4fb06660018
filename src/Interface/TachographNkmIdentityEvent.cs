/*
 * Declares the stored and insert forms of an event record holding a byte payload for one
 * tachograph and one customer, plus the mapper contract for it. Unlike the snapshot contracts,
 * there is no change form, no Update and no Revision, so through this contract a stored event is
 * only created and read. Ids are obtained from GetNextId or GetNextIds rather than GetMaxId.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographNkmIdentityEventDtoActual
    {
        /// <summary>
        /// Both forms hold the same five fields, so a record built for insertion maps field for
        /// field onto the stored form.
        /// </summary>
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }

        public byte[] Data { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographNkmIdentityEventDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }

        public byte[] Data { get; set; }
    }

    public interface IMapperTachographNkmIdentityEvent
    {
        void Initialize(IMappers mappers);

        long GetNextId(IMappersSession session);

        /// <summary>
        /// Allocates count ids in one call and returns them as an IList. Unlike the other calls
        /// here, its cancellation token has no default, so callers must pass one.
        /// </summary>
        IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken);

        ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get, GetRaw and their async twins declare their result without the ? marker that the
        /// snapshot contracts use.
        /// </summary>
        TachographNkmIdentityEventDtoActual Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographNkmIdentityEventDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TachographNkmIdentityEventDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<TachographNkmIdentityEventDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographNkmIdentityEventDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNkmIdentityEventDtoNew> data, CancellationToken cancellationToken = default);

        TachographNkmIdentityEventDtoActual New(IMappersSession session, TachographNkmIdentityEventDtoNew data);

        ValueTask<TachographNkmIdentityEventDtoActual> NewAsync(IMappersSession session, TachographNkmIdentityEventDtoNew data, CancellationToken cancellationToken = default);

        /// <summary>
        /// The filter parameter also lacks the ? marker but still defaults to null, so callers may
        /// leave it out.
        /// </summary>
        IEnumerable<TachographNkmIdentityEventDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographNkmIdentityEventDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographNkmIdentityEventDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
