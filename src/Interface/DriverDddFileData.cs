/*
 * Declares the storage contract for records that hold a byte array, a driver id and a file name.
 * It has shapes for reading, inserting and changing and a mapper interface of synchronous and
 * ValueTask-based members. The interface offers no GetNextId or GetNextIds; GetMaxId, which
 * returns a nullable long, is its only id member. Inserts take DriverDddFileDataDtoNew, while
 * reads, enumerations and Update return DriverDddFileDataDtoActual. The Get and GetRaw families
 * are declared as possibly returning null.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class DriverDddFileDataDtoActual
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        /// <summary>
        /// Data is a byte array reference that is stored without copying, so changes to the
        /// caller's array show through here.
        /// </summary>
        public byte[] Data { get; set; }

        public long DriverId { get; set; }

        /// <summary>
        /// FileName is a string on all three shapes. Since it has no nullable mark, it is declared
        /// as expected to hold a value.
        /// </summary>
        public string FileName { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class DriverDddFileDataDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public byte[] Data { get; set; }

        public long DriverId { get; set; }

        public string FileName { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class DriverDddFileDataDtoChanged
    {
        /// <summary>
        /// The changed shape has no Revision, although the stored shape does, and the interface
        /// declares no ExistsRevision to check one.
        /// </summary>
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public byte[] Data { get; set; }

        public long DriverId { get; set; }

        public string FileName { get; set; }
    }

    public interface IMapperDriverDddFileData
    {
        void Initialize(IMappers mappers);

        /// <summary>
        /// The result is declared long?, so it can be null rather than a number. Callers that do
        /// arithmetic on it must check for null first, because a lifted C# operation on null stays
        /// null; for example, null plus 1 is still null.
        /// </summary>
        long? GetMaxId(IMappersSession session);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and GetAsync take an IHostMappersSession, and GetRaw and GetRawAsync take an
        /// IMappersSession. All four results are declared nullable.
        /// </summary>
        DriverDddFileDataDtoActual? Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<DriverDddFileDataDtoActual?> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        DriverDddFileDataDtoActual? GetRaw(IMappersSession session, long id);

        ValueTask<DriverDddFileDataDtoActual?> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        DriverDddFileDataDtoActual Update(IMappersSession session, DriverDddFileDataDtoChanged data);

        ValueTask<DriverDddFileDataDtoActual> UpdateAsync(IMappersSession session, DriverDddFileDataDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<DriverDddFileDataDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<DriverDddFileDataDtoNew> data, CancellationToken cancellationToken = default);

        DriverDddFileDataDtoActual New(IMappersSession session, DriverDddFileDataDtoNew data);

        ValueTask<DriverDddFileDataDtoActual> NewAsync(IMappersSession session, DriverDddFileDataDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<DriverDddFileDataDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = default);

        IEnumerable<DriverDddFileDataDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = default);

        /// <summary>
        /// pageIndex and pageSize pick one page of the filtered records. The nullable filter
        /// defaults to null.
        /// </summary>
        IEnumerable<DriverDddFileDataDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = default);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = default);

        long GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = default);
    }
}
