/*
 * Declares the storage contract for driver card records. Each record holds a byte array of data
 * tied to a driver id, plus an optional id of a previous card. New and the bulk inserts take
 * DriverCardDtoNew, reads and enumerations return DriverCardDtoActual, and Update turns a
 * DriverCardDtoChanged into a DriverCardDtoActual. The stored and changed shapes carry a Revision
 * that the new shape lacks, and ExistsRevision checks it alongside an id. Unlike the driver
 * mapper, the changed shape wraps no field in ChangeTracked, so every field is passed as a plain
 * value.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class DriverCardDtoActual
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public long DriverId { get; set; }

        /// <summary>
        /// Data holds a reference to a byte array, and setting it does not copy the bytes. Later
        /// writes to the same array therefore show through this property.
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// PrevDriverCardId is nullable, so a card can be stored with no previous card id. DriverId
        /// beside it is a plain long and always holds a number, 0 if never set.
        /// </summary>
        public long? PrevDriverCardId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class DriverCardDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long DriverId { get; set; }

        public byte[] Data { get; set; }

        public long? PrevDriverCardId { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class DriverCardDtoChanged
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public long DriverId { get; set; }

        public byte[] Data { get; set; }

        public long? PrevDriverCardId { get; set; }
    }

    public interface IMapperDriverCard
    {
        void Initialize(IMappers mappers);

        Int64 GetNextId(IMappersSession session);

        /// <summary>
        /// Unlike the other asynchronous members, the token here has no default and must be passed.
        /// The count argument sets how many ids are requested.
        /// </summary>
        IList<Int64> GetNextIds(IMappersSession session, Int32 count, CancellationToken cancellationToken);

        ValueTask<Int64> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        Boolean Exists(IMappersSession session, Int64 id);

        ValueTask<Boolean> ExistsAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        Boolean ExistsRaw(IMappersSession session, Int64 id);

        ValueTask<Boolean> ExistsRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        Boolean ExistsRevision(IMappersSession session, Int64 id, Int64 revision);

        ValueTask<Boolean> ExistsRevisionAsync(IMappersSession session, Int64 id, Int64 revision, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and GetAsync take an IHostMappersSession, while GetRaw and GetRawAsync take an
        /// IMappersSession. None of these four return types carries a nullable mark.
        /// </summary>
        DriverCardDtoActual Get(IHostMappersSession hostMappersSession, Int64 id);

        ValueTask<DriverCardDtoActual> GetAsync(IHostMappersSession hostMappersSession, Int64 id, CancellationToken cancellationToken = default);

        DriverCardDtoActual GetRaw(IMappersSession session, Int64 id);

        ValueTask<DriverCardDtoActual> GetRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        DriverCardDtoActual Update(IMappersSession session, DriverCardDtoChanged data);

        ValueTask<DriverCardDtoActual> UpdateAsync(IMappersSession session, DriverCardDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<DriverCardDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<DriverCardDtoNew> data, CancellationToken cancellationToken = default);

        DriverCardDtoActual New(IMappersSession session, DriverCardDtoNew data);

        ValueTask<DriverCardDtoActual> NewAsync(IMappersSession session, DriverCardDtoNew data, CancellationToken cancellationToken = default);

        /// <summary>
        /// The filter defaults to null, and each enumerator and GetCount take the same
        /// IMapperSelectFilter type. This means one filter value can be passed to GetCount and to a
        /// paged enumerator alike.
        /// </summary>
        IEnumerable<DriverCardDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<DriverCardDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<DriverCardDtoActual> GetEnumeratorPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter selectFilter = null);

        IEnumerable<Int64> GetEnumeratorIdentitiesPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter selectFilter = null);

        Int64 GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
