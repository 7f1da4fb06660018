/*
 * Declares the storage contract for log records, each with an int Code, an int Type, a Message
 * string and a Data string. It has a stored shape and a new shape but no changed shape, and its
 * mapper interface has no Update, so records are only inserted, counted or read through it. The
 * interface offers GetNextId, GetNextIds and GetNextIdAsync for long ids. Get, GetRaw and their
 * async forms are declared as possibly returning null.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class SystemLogDtoActual
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public int Code { get; set; }

        public int Type { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Data is a string here, whereas the driver card and file mappers hold Data as a byte
        /// array.
        /// </summary>
        public string Data { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class SystemLogDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public int Code { get; set; }

        public int Type { get; set; }

        public string Message { get; set; }

        public string Data { get; set; }
    }

    public interface IMapperSystemLog
    {
        void Initialize(IMappers mappers);

        Int64 GetNextId(IMappersSession session);

        /// <summary>
        /// Unlike the other asynchronous members, this token has no default and must always be
        /// passed.
        /// </summary>
        IList<Int64> GetNextIds(IMappersSession session, Int32 count, CancellationToken cancellationToken);

        ValueTask<Int64> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        /// <summary>
        /// bool and Boolean are the same type, so Exists and ExistsAsync agree even though they are
        /// written differently.
        /// </summary>
        bool Exists(IMappersSession session, Int64 id);

        ValueTask<Boolean> ExistsAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, Int64 id);

        ValueTask<Boolean> ExistsRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and GetAsync take an IHostMappersSession, and GetRaw and GetRawAsync take an
        /// IMappersSession. Each declares a nullable result.
        /// </summary>
        SystemLogDtoActual? Get(IHostMappersSession hostMappersSession, Int64 id);

        ValueTask<SystemLogDtoActual?> GetAsync(IHostMappersSession hostMappersSession, Int64 id, CancellationToken cancellationToken = default);

        SystemLogDtoActual? GetRaw(IMappersSession session, Int64 id);

        ValueTask<SystemLogDtoActual?> GetRawAsync(IMappersSession session, Int64 id, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<SystemLogDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<SystemLogDtoNew> data, CancellationToken cancellationToken = default);

        SystemLogDtoActual New(IMappersSession session, SystemLogDtoNew data);

        ValueTask<SystemLogDtoActual> NewAsync(IMappersSession session, SystemLogDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<SystemLogDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        IEnumerable<SystemLogDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        /// <summary>
        /// pageIndex and pageSize select one page of the filtered log records. The identities
        /// variant returns just their long ids.
        /// </summary>
        IEnumerable<SystemLogDtoActual> GetEnumeratorPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter? selectFilter = null);

        IEnumerable<Int64> GetEnumeratorIdentitiesPage(IMappersSession session, Int32 pageIndex, Int32 pageSize, IMapperSelectFilter? selectFilter = null);

        Int64 GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = null);
    }
}
