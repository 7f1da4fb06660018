/*
 * Declares the customer record in three forms, plus the contract of its mapper. CustomerDtoActual
 * is the stored row with its revision. CustomerDtoNew is the data for an insert and has no
 * revision. CustomerDtoChanged is the input to Update, where four fields carry a changed flag.
 * IMapperCustomer pairs many operations with an async form that takes a CancellationToken.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class CustomerDtoActual
    {
        public long Id { get; set; }

        /// <summary>
        /// Revision has no counterpart in CustomerDtoNew; the bulk inserter writes
        /// Constants.StartRevision into it for every new row.
        /// </summary>
        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public bool Activated { get; set; }

        public bool Enabled { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Profile holds JSON text: the bulk inserter sends it as jsonb, so it must parse as JSON
        /// there.
        /// </summary>
        public string Profile { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class CustomerDtoNew
    {
        /// <summary>
        /// Id is set by the caller; the example takes it from GetNextId before calling New.
        /// </summary>
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public bool Activated { get; set; }

        public bool Enabled { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public string Profile { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class CustomerDtoChanged
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// Only Activated, Enabled, Password and Profile are wrapped in ChangeTracked, each with
        /// its own IsChanged flag; Id, Revision, the two dates and Login are plain values.
        /// </summary>
        public ChangeTracked<bool> Activated { get; set; }

        public ChangeTracked<bool> Enabled { get; set; }

        public string Login { get; set; }

        public ChangeTracked<string> Password { get; set; }

        public ChangeTracked<string> Profile { get; set; }
    }

    public interface IMapperCustomer
    {
        void Initialize(IMappers mappers);

        long GetNextId(IMappersSession session);

        /// <summary>
        /// Unlike GetNextId, this takes a count and a CancellationToken with no default, so callers
        /// must pass one.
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
        /// Get and GetAsync take an IHostMappersSession, while the Raw variants and the other
        /// members take an IMappersSession.
        /// </summary>
        CustomerDtoActual Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<CustomerDtoActual> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        CustomerDtoActual GetRaw(IMappersSession session, long id);

        ValueTask<CustomerDtoActual> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        CustomerDtoActual Update(IMappersSession session, CustomerDtoChanged data);

        ValueTask<CustomerDtoActual> UpdateAsync(IMappersSession session, CustomerDtoChanged data, CancellationToken cancellationToken = default);

        /// <summary>
        /// BulkInsert and BulkInsertAsync take the same CustomerDtoNew as New but return nothing,
        /// whereas New returns a CustomerDtoActual.
        /// </summary>
        void BulkInsert(IMappersSession session, IEnumerable<CustomerDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<CustomerDtoNew> data, CancellationToken cancellationToken = default);

        CustomerDtoActual New(IMappersSession session, CustomerDtoNew data);

        ValueTask<CustomerDtoActual> NewAsync(IMappersSession session, CustomerDtoNew data, CancellationToken cancellationToken = default);

        IEnumerable<CustomerDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter selectFilter = null);

        IEnumerable<CustomerDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter selectFilter = null);

        /// <summary>
        /// The paged forms take a pageIndex and a pageSize; their filter defaults to null, as in
        /// GetEnumerator and GetCount.
        /// </summary>
        IEnumerable<CustomerDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter selectFilter = null);

        long GetCount(IMappersSession session, IMapperSelectFilter selectFilter = null);
    }
}
