/*
 * Declares the storage contract for records that tie a customer id to a tachograph id through a
 * Profile string, with an optional CloseDate. New and the bulk inserts take
 * TachographCustomerProfileDtoNew, reads and enumerations return
 * TachographCustomerProfileDtoActual, and Update turns a TachographCustomerProfileDtoChanged into
 * one. The stored and changed shapes carry a Revision that the new shape lacks, and ExistsRevision
 * checks it with an id. In the changed shape only CloseDate and Profile are wrapped in
 * ChangeTracked, while the ids and the other dates stay plain.
 */
using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record as it is stored.
    /// </summary>
    public class TachographCustomerProfileDtoActual
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// CloseDate is nullable, so a record can be stored with no close date. CreateDate and
        /// ModificationDate are not nullable and always hold a date, DateTime.MinValue if never
        /// set.
        /// </summary>
        public DateTime? CloseDate { get; set; }

        public long CustomerId { get; set; }

        public string Profile { get; set; }

        public long TachographId { get; set; }
    }

    /// <summary>
    /// A record to be stored.
    /// </summary>
    public class TachographCustomerProfileDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        public DateTime? CloseDate { get; set; }

        public long CustomerId { get; set; }

        public string Profile { get; set; }

        public long TachographId { get; set; }
    }

    /// <summary>
    /// A stored record with its changes.
    /// </summary>
    public class TachographCustomerProfileDtoChanged
    {
        public long Id { get; set; }

        public long Revision { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ModificationDate { get; set; }

        /// <summary>
        /// The wrapper's type argument keeps the nullable DateTime?, so a null close date can still
        /// be carried inside the ChangeTracked value.
        /// </summary>
        public ChangeTracked<DateTime?> CloseDate { get; set; }

        /// <summary>
        /// CustomerId and TachographId are plain longs in the changed shape, unlike the wrapped
        /// CloseDate and Profile.
        /// </summary>
        public long CustomerId { get; set; }

        /// <summary>
        /// Profile is the only string field and, with CloseDate, one of just two fields wrapped in
        /// ChangeTracked in this shape.
        /// </summary>
        public ChangeTracked<string> Profile { get; set; }

        public long TachographId { get; set; }
    }

    public interface IMapperTachographCustomerProfile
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
        /// Takes both an id and a revision, whereas Exists and ExistsRaw take the id alone.
        /// </summary>
        bool ExistsRevision(IMappersSession session, long id, long revision);

        ValueTask<bool> ExistsRevisionAsync(IMappersSession session, long id, long revision, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get and GetAsync take an IHostMappersSession, and the Raw pair takes an IMappersSession.
        /// All four declare a nullable result, so callers must handle null.
        /// </summary>
        TachographCustomerProfileDtoActual? Get(IHostMappersSession hostMappersSession, long id);

        ValueTask<TachographCustomerProfileDtoActual?> GetAsync(IHostMappersSession hostMappersSession, long id, CancellationToken cancellationToken = default);

        TachographCustomerProfileDtoActual? GetRaw(IMappersSession session, long id);

        ValueTask<TachographCustomerProfileDtoActual?> GetRawAsync(IMappersSession session, long id, CancellationToken cancellationToken = default);

        TachographCustomerProfileDtoActual Update(IMappersSession session, TachographCustomerProfileDtoChanged data);

        ValueTask<TachographCustomerProfileDtoActual> UpdateAsync(IMappersSession session, TachographCustomerProfileDtoChanged data, CancellationToken cancellationToken = default);

        void BulkInsert(IMappersSession session, IEnumerable<TachographCustomerProfileDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TachographCustomerProfileDtoNew> data, CancellationToken cancellationToken = default);

        TachographCustomerProfileDtoActual New(IMappersSession session, TachographCustomerProfileDtoNew data);

        ValueTask<TachographCustomerProfileDtoActual> NewAsync(IMappersSession session, TachographCustomerProfileDtoNew data, CancellationToken cancellationToken = default);

        /// <summary>
        /// The nullable filter defaults to null. The paged enumerators add pageIndex and pageSize
        /// to pick one page of the filtered records.
        /// </summary>
        IEnumerable<TachographCustomerProfileDtoActual> GetEnumerator(IMappersSession session, IMapperSelectFilter? selectFilter = default);

        IEnumerable<TachographCustomerProfileDtoActual> GetEnumeratorRaw(IMappersSession session, IMapperSelectFilter? selectFilter = default);

        IEnumerable<TachographCustomerProfileDtoActual> GetEnumeratorPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = default);

        IEnumerable<long> GetEnumeratorIdentitiesPage(IMappersSession session, int pageIndex, int pageSize, IMapperSelectFilter? selectFilter = default);

        long GetCount(IMappersSession session, IMapperSelectFilter? selectFilter = default);
    }
}
