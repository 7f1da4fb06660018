/*
 * Declares how driver records are stored and read, through three data shapes and a mapper
 * interface with synchronous and ValueTask-based members. DriverDtoNew goes into New and the bulk
 * inserts, and every read returns DriverDtoActual. Update takes a DriverDtoChanged and returns a
 * DriverDtoActual. The stored and changed shapes carry a Revision that the new shape lacks, and
 * ExistsRevision checks an id together with a revision. Drivers can also be fetched by their
 * Identification string, which no other lookup in this interface accepts.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class DriverDtoActual
    {
        public long Id { get; set; }

        /// <summary>
        /// Revision appears on the stored and changed shapes but not on DriverDtoNew, so a caller
        /// has no property through which to choose it when inserting.
        /// </summary>
        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long LastDriverCardId { get; set; }

        public long LastDddFileId { get; set; }

        public string Identification { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class DriverDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public long LastDriverCardId { get; set; }

        public long LastDddFileId { get; set; }

        public string Identification { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class DriverDtoChanged
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// Only the two last-seen ids, LastDriverCardId and LastDddFileId, are wrapped in
        /// ChangeTracked&lt;long&gt;. Revision, the dates and Identification stay plain values.
        /// </summary>
        public ChangeTracked<long> LastDriverCardId { get; set; }

        public ChangeTracked<long> LastDddFileId { get; set; }

        public string Identification { get; set; }
    }

    public interface IMapperDriver
    {
        /// <summary>
        /// The result is declared as a nullable DriverDtoActual, so callers must handle null. Like
        /// Get and GetAsync, it takes an IHostMappersSession rather than an IMappersSession.
        /// </summary>
        ValueTask<DriverDtoActual?> GetByIdentificationAsync(IHostMappersSession hostMappersSession, String identification, CancellationToken cancellationToken = default);

        void Initialize(IMappers mappers);

        /// <summary>
        /// Int64, Int32 and Boolean are the same types as long, int and bool, so these signatures
        /// match the mappers written with the short keywords.
        /// </summary>
        Int64 GetNextId(IMappersSession session);

        IList<Int64> GetNextIds(IMappersSession session, Int32 count, CancellationToken cancellationToken);

        ValueTask<Int64> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        Boolean Exists(IMappersSession session, Int64 id);

        ValueTask<Boolean> ExistsAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        Boolean ExistsRaw(IMappersSession session, Int64 id);

        ValueTask<Boolean> ExistsRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes both an id and a revision, whereas Exists and ExistsRaw take the id alone.
        /// </summary>
        Boolean ExistsRevision(IMappersSession session, Int64 id, Int64 revision);

        ValueTask<Boolean> ExistsRevisionAsync(IMappersSession session, Int64 id, Int64 revision, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and GetAsync take an IHostMappersSession, while GetRaw and GetRawAsync take an
        /// IMappersSession. All four declare a nullable result.
        /// </summary>
        DriverDtoActual? Get(IHostMappersSession hostMappersSession, Int64 id);

        ValueTask<DriverDtoActual?> GetAsync(IHostMappersSession hostMappersSession, Int64 id, CancellationToken cancellationToken = default);

        DriverDtoActual? GetRaw(IMappersSession session, Int64 id);

        ValueTask<DriverDtoActual?> GetRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        DriverDtoActual Update(IMappersSession session, DriverDtoChanged data);

        ValueTask<DriverDtoActual> UpdateAsync(IMappersSession session, DriverDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<DriverDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<DriverDtoNew> data, CancellationToken cancellationToken = default);

        DriverDtoActual New(IMappersSession session, DriverDtoNew data);

        ValueTask<DriverDtoActual> NewAsync(IMappersSession session, DriverDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<DriverDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        IEnumerable<DriverDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        IEnumerable<DriverDtoActual> GetEnumeratorPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter? selectFilter = null);

        IEnumerable<Int64> GetEnumeratorIdentitiesPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter? selectFilter = null);

        Int64 GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = null);
    }
}
