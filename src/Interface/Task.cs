/*
 * Declares the stored, insert and change forms of a record with an availability flag, two short
 * state codes, a byte payload, a text Details, a count and an integer data type, plus its mapper
 * contract. Ids can be allocated with GetNextId or GetNextIds. Stored states carry a Revision,
 * which ExistsRevision checks and Update receives. The change form wraps only Available and
 * Details in ChangeTracked<T>, and the other fields travel as plain values.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TaskDtoActual
    {
        public long Id { get; set; }

        public bool Available { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// State and StateDetails are short, so each holds only -32768 to 32767.
        /// </summary>
        public short State { get; set; }

        public short StateDetails { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Details is a string with no initializer, so it is null until set.
        /// </summary>
        public string Details { get; set; }

        public int Count { get; set; }

        public int DataType { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TaskDtoNew
    {
        /// <summary>
        /// The insert form has no Revision but does carry an Id, which is a long like the values
        /// GetNextId returns.
        /// </summary>
        public long Id { get; set; }

        public bool Available { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public short State { get; set; }

        public short StateDetails { get; set; }

        public byte[] Data { get; set; }

        public string Details { get; set; }

        public int Count { get; set; }

        public int DataType { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class TaskDtoChanged
    {
        public long Id { get; set; }

        /// <summary>
        /// Only Available and Details use ChangeTracked&lt;T&gt; in this change form; every other
        /// field, including Data and State, is a bare value.
        /// </summary>
        public ChangeTracked<bool> Available { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public short State { get; set; }

        public short StateDetails { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// Wrapped as ChangeTracked&lt;string&gt;, unlike the plain string Details in the stored
        /// and insert forms.
        /// </summary>
        public ChangeTracked<string> Details { get; set; }

        public int Count { get; set; }

        public int DataType { get; set; }
    }

    public interface IMapperTask
    {
        void Initialize(IMappers mappers);

        long GetNextId(IMappersSession session);

        /// <summary>
        /// Allocates count ids at once and returns them as an IList; its cancellation token has no
        /// default, unlike the async calls.
        /// </summary>
        IList<long> GetNextIds(IMappersSession session, int count, CancellationToken cancellationToken);

        ValueTask<long> GetNextIdAsync(IMappersSession session, CancellationToken cancellationToken = default);

        bool Exists(IMappersSession session, long id);

        ValueTask<bool> ExistsAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRaw(IMappersSession session, long id);

        ValueTask<bool> ExistsRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        bool ExistsRevision(IMappersSession session, long id, long revision);

        ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get, GetAsync, GetRaw and GetRawAsync are null-annotated, so a lookup may give null.
        /// </summary>
        TaskDtoActual? Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TaskDtoActual?> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TaskDtoActual? GetRaw(IMappersSession session, long id);

        ValueTask<TaskDtoActual?> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes the change form, Revision included, and returns a stored form.
        /// </summary>
        TaskDtoActual Update(IMappersSession session, TaskDtoChanged data);

        ValueTask<TaskDtoActual> UpdateAsync(IMappersSession session, TaskDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TaskDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TaskDtoNew> data, CancellationToken cancellationToken = default);

        TaskDtoActual New(IMappersSession session, TaskDtoNew data);

        ValueTask<TaskDtoActual> NewAsync(IMappersSession session, TaskDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<TaskDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        IEnumerable<TaskDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = null);

        IEnumerable<TaskDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = null);

        long GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = null);
    }
}
