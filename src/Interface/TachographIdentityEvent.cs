using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographIdentityEventDtoActual
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }

        public byte[] Data { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographIdentityEventDtoNew
    {
        /// <summary>
        /// Id is settable on the insert form, so a value taken from GetNextId or GetNextIds can be
        /// placed here before New or BulkInsert.
        /// </summary>
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }

        public byte[] Data { get; set; }
    }

    public interface IMapperTachographIdentityEvent
    {
        void Initialize(IMappers mappers);

        long GetNextId(IMappersSession session);

        /// <summary>
        /// Unlike the ValueTask members, this batch call has no default for its CancellationToken.
        /// Every caller must pass one, even CancellationToken.None.
        /// </summary>
        IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken);

        ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get takes a host session, while GetRaw and the other members take a plain session. Both
        /// return the stored form.
        /// </summary>
        TachographIdentityEventDtoActual Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographIdentityEventDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TachographIdentityEventDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<TachographIdentityEventDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographIdentityEventDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographIdentityEventDtoNew> data, CancellationToken cancellationToken = default);

        TachographIdentityEventDtoActual New(IMappersSession session, TachographIdentityEventDtoNew data);

        ValueTask<TachographIdentityEventDtoActual> NewAsync(IMappersSession session, TachographIdentityEventDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<TachographIdentityEventDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographIdentityEventDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographIdentityEventDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// The count is a long, and the filter defaults to null, as it does for the enumerators.
        /// </summary>
        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
