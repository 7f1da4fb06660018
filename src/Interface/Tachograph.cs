/*
 * Declares the storage contract for tachograph records: a long serial number, two serial display
 * strings, and optional customer profile and customer ids. TachographDtoNew goes into New and the
 * bulk inserts, reads and enumerations return TachographDtoActual, and Update turns a
 * TachographDtoChanged into a TachographDtoActual. The stored and changed shapes carry a Revision
 * that the new shape lacks, and ExistsRevision checks it together with an id. The changed shape
 * holds every field as a plain value, with no ChangeTracked wrapper.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographDtoActual
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// SerialNumber is a long, while the two display numbers are strings. The numeric serial
        /// and its display forms are therefore held in separate fields and can differ.
        /// </summary>
        public long SerialNumber { get; set; }

        public string SerialDisplayNumber1 { get; set; }

        public string SerialDisplayNumber2 { get; set; }

        /// <summary>
        /// Both customer links are nullable long, so a tachograph can be stored with neither set. A
        /// null here is distinct from the id 0.
        /// </summary>
        public long? CustomerProfileId { get; set; }

        public long? CustomerId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long SerialNumber { get; set; }

        public string SerialDisplayNumber1 { get; set; }

        public string SerialDisplayNumber2 { get; set; }

        public long? CustomerProfileId { get; set; }

        public long? CustomerId { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class TachographDtoChanged
    {
        public long Id { get; set; }

        /// <summary>
        /// The changed shape carries Revision along with every other stored field, so all of them
        /// go to Update together. The new shape has no Revision at all.
        /// </summary>
        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long SerialNumber { get; set; }

        public string SerialDisplayNumber1 { get; set; }

        public string SerialDisplayNumber2 { get; set; }

        public long? CustomerProfileId { get; set; }

        public long? CustomerId { get; set; }
    }

    public interface IMapperTachograph
    {
        void Initialize(IMappers mappers);

        long GetNextId(IMappersSession session);

        IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken);

        ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes both an id and a revision, whereas Exists and ExistsRaw take only the id.
        /// </summary>
        bool ExistsRevision(IMappersSession session, long id, long revision);

        ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and GetAsync take an IHostMappersSession, while GetRaw and GetRawAsync take an
        /// IMappersSession. None of the four return types carries a nullable mark.
        /// </summary>
        TachographDtoActual Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TachographDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<TachographDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        TachographDtoActual Update(IMappersSession session, TachographDtoChanged data);

        ValueTask<TachographDtoActual> UpdateAsync(IMappersSession session, TachographDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographDtoNew> data, CancellationToken cancellationToken = default);

        TachographDtoActual New(IMappersSession session, TachographDtoNew data);

        ValueTask<TachographDtoActual> NewAsync(IMappersSession session, TachographDtoNew data, CancellationToken cancellationToken = default);

        /// <summary>
        /// For a reference type like IMapperSelectFilter, default is null. These defaults therefore
        /// match the "= null" defaults written in the other mappers.
        /// </summary>
        IEnumerable<TachographDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = default);

        IEnumerable<TachographDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = default);

        IEnumerable<TachographDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = default);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = default);

        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = default);
    }
}
