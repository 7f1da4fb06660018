/*
 * Declares the storage contract for records that hold a byte array of data tied to a driver id. It
 * has shapes for reading, inserting and changing and a mapper interface of synchronous and
 * ValueTask-based members. Inserts go through New or the bulk inserts with DriverDddFileDtoNew,
 * and reads, enumerations and Update all return DriverDddFileDtoActual. The stored shape carries a
 * Revision, but the changed shape does not and the interface has no ExistsRevision. Revisions can
 * therefore be read here but not checked or passed back.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class DriverDddFileDtoActual
    {
        public long Id { get; set; }

        /// <summary>
        /// Revision exists only on this stored shape; neither DriverDddFileDtoNew nor
        /// DriverDddFileDtoChanged declares it.
        /// </summary>
        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public long DriverId { get; set; }

        /// <summary>
        /// Data is a byte array reference. Assigning it shares the caller's array rather than
        /// copying it.
        /// </summary>
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class DriverDddFileDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long DriverId { get; set; }

        public byte[] Data { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class DriverDddFileDtoChanged
    {
        /// <summary>
        /// Carries the same four fields as DriverDddFileDtoNew, with no Revision and no
        /// ChangeTracked wrapper. An Update call therefore has no revision to pass along.
        /// </summary>
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public long DriverId { get; set; }

        public byte[] Data { get; set; }
    }

    public interface IMapperDriverDddFile
    {
        void Initialize(IMappers mappers);

        long GetNextId(IMappersSession session);

        /// <summary>
        /// The token here has no default, unlike the other asynchronous members, so it must be
        /// passed. The count argument sets how many ids are requested.
        /// </summary>
        IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken);

        ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and GetAsync take an IHostMappersSession, and the Raw pair takes an IMappersSession.
        /// </summary>
        DriverDddFileDtoActual Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<DriverDddFileDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        DriverDddFileDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<DriverDddFileDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        DriverDddFileDtoActual Update(IMappersSession session, DriverDddFileDtoChanged data);

        ValueTask<DriverDddFileDtoActual> UpdateAsync(IMappersSession session, DriverDddFileDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<DriverDddFileDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<DriverDddFileDtoNew> data, CancellationToken cancellationToken = default);

        DriverDddFileDtoActual New(IMappersSession session, DriverDddFileDtoNew data);

        ValueTask<DriverDddFileDtoActual> NewAsync(IMappersSession session, DriverDddFileDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<DriverDddFileDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<DriverDddFileDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// pageIndex and pageSize select one page of the filtered records.
        /// GetEnumeratorIdentitiesPage returns only the long ids of such a page.
        /// </summary>
        IEnumerable<DriverDddFileDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
