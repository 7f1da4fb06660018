/*
 * Exercises the navigation aggregates mapper like the other revisioned mappers. It makes five
 * inserts through New, NewAsync and BulkInsert and reads back every column. It then probes
 * existence and revision, runs a revision-checked update followed by a refused stale one, and
 * checks paging and count. A second test checks that a null EventId survives insert, bulk insert
 * and update.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class TachographNavigationAggregatesTests : DatabaseTest
{
    private readonly IMapperTachographNavigationAggregates m_mapper;

    public TachographNavigationAggregatesTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperTachographNavigationAggregates>(WellknownMappers.TachographNavigationAggregates);
    }

    /// <summary>
    /// No DateTimeKind is set, so these times are Unspecified.
    /// </summary>
    private static DateTime At(int minute) => new DateTime(2026, 1, 2, 3, minute, 5);

    private static byte[] Bytes(long id) => new byte[] { 1, 2, (byte)id };

    /// <summary>
    /// ModificationDate is one minute after CreateDate, and the id offsets the other columns:
    /// NewAggregates(3, 1, 503) gives minutes 1 and 2, TachographId 603 and CustomerId 703, as the
    /// read of row 3 checks.
    /// </summary>
    private static TachographNavigationAggregatesDtoNew NewAggregates(long id, int minute, long? eventId) => new()
    {
        Id = id,
        CreateDate = At(minute),
        ModificationDate = At(minute + 1),
        EventId = eventId,
        Data = Bytes(id),
        TachographId = 600 + id,
        CustomerId = 700 + id,
    };

    /// <summary>
    /// Copies id, revision, create date and both owner ids from the stored row and changes only
    /// ModificationDate, EventId and Data. The copied Revision is what Update checks against the
    /// row.
    /// </summary>
    private static TachographNavigationAggregatesDtoChanged Changed(TachographNavigationAggregatesDtoActual stored, int minute, long? eventId, byte[] data) => new()
    {
        Id = stored.Id,
        Revision = stored.Revision,
        CreateDate = stored.CreateDate,
        ModificationDate = At(minute),
        EventId = eventId,
        Data = data,
        TachographId = stored.TachographId,
        CustomerId = stored.CustomerId,
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsAggregates()
    {
        Assert.Null(m_mapper.GetMaxId(Session));

        Assert.Equal(Constants.StartRevision, m_mapper.New(Session, NewAggregates(3, 1, 503)).Revision);
        await m_mapper.NewAsync(Session, NewAggregates(1, 2, 501));
        m_mapper.BulkInsert(Session, new[] { NewAggregates(7, 10, 507), NewAggregates(5, 11, 505), NewAggregates(2, 12, 502) });
        Assert.Equal(7, m_mapper.GetMaxId(Session));

        var read = m_mapper.Get(Session, 3);
        Assert.Equal((Constants.StartRevision, At(1), At(2), (long?)503, 603L, 703L), (read.Revision, read.CreateDate, read.ModificationDate, read.EventId, read.TachographId, read.CustomerId));
        // Data is compared on its own because tuple equality compares a byte array by reference,
        // not by contents.
        Assert.Equal(Bytes(3), read.Data);
        var bulk = await m_mapper.GetRawAsync(Session, 5);
        Assert.Equal((Constants.StartRevision, At(11), At(12), (long?)505, 605L, 705L), (bulk.Revision, bulk.CreateDate, bulk.ModificationDate, bulk.EventId, bulk.TachographId, bulk.CustomerId));
        Assert.Equal(Bytes(5), bulk.Data);
        Assert.True(m_mapper.Exists(Session, 1));
        Assert.True(m_mapper.ExistsRaw(Session, 2));
        Assert.False(m_mapper.Exists(Session, 4));
        Assert.True(m_mapper.ExistsRevision(Session, 3, read.Revision));

        // Update returns the new revision, which the stored row must carry along with minute 30,
        // EventId 900 and Data {1, 2, 9}.
        var updated = m_mapper.Update(Session, Changed(read, 30, 900, Bytes(9)));
        var stored = m_mapper.GetRaw(Session, 3);
        Assert.Equal((updated.Revision, At(30), (long?)900), (stored.Revision, stored.ModificationDate, stored.EventId));
        Assert.Equal(Bytes(9), stored.Data);
        Assert.False(m_mapper.ExistsRevision(Session, 3, read.Revision));
        // read still holds the replaced revision, so this update throws and EventId stays 900.
        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, Changed(read, 40, 901, Bytes(8))));
        Assert.Equal((long?)900, m_mapper.GetRaw(Session, 3).EventId);

        Assert.Equal(new long[] { 7, 5 }, m_mapper.GetEnumeratorPage(Session, 1, 2).Select(a => a.Id));
        Assert.Equal(new long[] { 3, 2 }, m_mapper.GetEnumeratorIdentitiesPage(Session, 2, 2));
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public void EventIdRoundTripsAsNull()
    {
        // Row 1 gets a null EventId through New and row 2 through BulkInsert. Row 3 starts at 503,
        // so the update below must clear a real value to null.
        m_mapper.New(Session, NewAggregates(1, 1, null));
        m_mapper.BulkInsert(Session, new[] { NewAggregates(2, 2, null), NewAggregates(3, 3, 503) });
        // GetRaw supplies row 3's current revision, so the update is accepted.
        m_mapper.Update(Session, Changed(m_mapper.GetRaw(Session, 3), 4, null, Bytes(3)));

        Assert.All(new long[] { 1, 2, 3 }, id => Assert.Null(m_mapper.GetRaw(Session, id).EventId));
    }
}
