using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographNkmActivateEventDtoActual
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
    public class TachographNkmActivateEventDtoNew
    {
        /// <summary>
        /// Id is settable on the insert form, so a value taken from GetNextId can be placed here.
        /// </summary>
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long TachographId { get; set; }

        public long CustomerId { get; set; }

        public byte[] Data { get; set; }
    }

    public interface IMapperTachographNkmActivateEvent
    {
        void Initialize(IMappers mappers);

        Int64 GetNextId(IMappersSession session);

        /// <summary>
        /// The batch call takes an int count and a CancellationToken with no default. It returns an
        /// IList&lt;long&gt;, the same element type as Int64 elsewhere.
        /// </summary>
        IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken);

        ValueTask<Int64> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        bool Exists(IMappersSession session, Int64 id);

        ValueTask<bool> ExistsAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, Int64 id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and GetRaw both return the stored form, Get through a host session and GetRaw
        /// through a plain session.
        /// </summary>
        TachographNkmActivateEventDtoActual Get(IHostMappersSession hostMappersSession, Int64 id);

        ValueTask<TachographNkmActivateEventDtoActual> GetAsync(IHostMappersSession hostMappersSession, Int64 id, CancellationToken cancellationToken = default);

        TachographNkmActivateEventDtoActual GetRaw(IMappersSession session, Int64 id);

        ValueTask<TachographNkmActivateEventDtoActual> GetRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographNkmActivateEventDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographNkmActivateEventDtoNew> data, CancellationToken cancellationToken = default);

        TachographNkmActivateEventDtoActual New(IMappersSession session, TachographNkmActivateEventDtoNew data);

        ValueTask<TachographNkmActivateEventDtoActual> NewAsync(IMappersSession session, TachographNkmActivateEventDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<TachographNkmActivateEventDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographNkmActivateEventDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographNkmActivateEventDtoActual> GetEnumeratorPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// Yields only ids, for the same page arguments as GetEnumeratorPage.
        /// </summary>
        IEnumerable<Int64> GetEnumeratorIdentitiesPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// The count is an Int64, and the filter is optional.
        /// </summary>
        Int64 GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
