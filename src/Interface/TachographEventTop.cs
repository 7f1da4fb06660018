/*
 * Declares the record shapes and the mapper contract for event-top records. There are three
 * shapes: a stored form, an insert form, and a changed form that carries edits to a stored row.
 * Records enter through New or BulkInsert with the insert form. They come back as stored forms
 * from Get, the enumerators and Update, and Update with a changed form is the only call here that
 * alters a stored row. Most blocking calls have a ValueTask twin with an optional
 * CancellationToken, and a ValueTask result should be awaited only once.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographEventTopDtoActual
    {
        public long Id { get; set; }

        /// <summary>
        /// Revision sits on the stored and changed forms but not on the insert form, so a fresh
        /// record cannot set it. ExistsRevision takes an id together with such a value.
        /// </summary>
        public long Revision { get; set; }

        public DateTime ModificationDate { get; set; }

        public long EventId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographEventTopDtoNew
    {
        /// <summary>
        /// The insert form carries its own settable Id. This interface has GetMaxId but no id
        /// generator, so the caller picks the value.
        /// </summary>
        public long Id { get; set; }

        public DateTime ModificationDate { get; set; }

        public long EventId { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class TachographEventTopDtoChanged
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime ModificationDate { get; set; }

        public long EventId { get; set; }
    }

    public interface IMapperTachographEventTop
    {
        void Initialize(IMappers mappers);

        /// <summary>
        /// The result is a nullable long, so callers must handle a call that returns no value.
        /// </summary>
        long? GetMaxId(IMappersSession session);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRevision(IMappersSession session, long id, long revision);

        ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default);

        TachographEventTopDtoActual Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographEventTopDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TachographEventTopDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<TachographEventTopDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        TachographEventTopDtoActual Update(IMappersSession session, TachographEventTopDtoChanged data);

        ValueTask<TachographEventTopDtoActual> UpdateAsync(IMappersSession session, TachographEventTopDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographEventTopDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographEventTopDtoNew> data, CancellationToken cancellationToken = default);

        TachographEventTopDtoActual New(IMappersSession session, TachographEventTopDtoNew data);

        ValueTask<TachographEventTopDtoActual> NewAsync(IMappersSession session, TachographEventTopDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<TachographEventTopDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<TachographEventTopDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// Paging takes an int page index and size. GetEnumeratorIdentitiesPage takes the same
        /// arguments but yields only the long ids.
        /// </summary>
        IEnumerable<TachographEventTopDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
