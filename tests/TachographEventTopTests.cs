/*
 * Takes the event-top mapper through a whole row life on a table that starts empty. Rows go in
 * through New, NewAsync and BulkInsert, are read back, and are probed for existence and revision.
 * One row is then updated under its current revision, and a second update with the stale revision
 * is refused. The test ends with paging and a count.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class TachographEventTopTests : DatabaseTest
{
    private readonly IMapperTachographEventTop m_mapper;

    public TachographEventTopTests(TestDatabase database) : base(database)
    {
        // xUnit builds a new instance for each test, so the mapper is looked up once per test.
        m_mapper = Mapper<IMapperTachographEventTop>(WellknownMappers.TachographEventTop);
    }

    // ModificationDate is timestamptz, so it is handed over as Utc.
    private static DateTime Utc(int minute) => new DateTime(2026, 1, 2, 3, minute, 5, DateTimeKind.Utc);

    private static TachographEventTopDtoNew NewTop(long id, int minute) => new()
    {
        Id = id,
        ModificationDate = Utc(minute),
        EventId = 500 + id,
    };

    private static TachographEventTopDtoChanged Changed(TachographEventTopDtoActual stored, int minute, long eventId) => new()
    {
        Id = stored.Id,
        Revision = stored.Revision,
        ModificationDate = Utc(minute),
        EventId = eventId,
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsEventTops()
    {
        // With no rows yet, GetMaxId gives null rather than zero.
        Assert.Null(m_mapper.GetMaxId(Session));

        Assert.Equal(Constants.StartRevision, m_mapper.New(Session, NewTop(3, 1)).Revision);
        await m_mapper.NewAsync(Session, NewTop(1, 2));
        // Bulk rows arrive out of order, 7 then 5 then 2, so GetMaxId must find the largest id,
        // not the last one inserted.
        m_mapper.BulkInsert(Session, new[] { NewTop(7, 10), NewTop(5, 11), NewTop(2, 12) });
        Assert.Equal(7, m_mapper.GetMaxId(Session));

        var read = m_mapper.Get(Session, 3);
        Assert.Equal((Constants.StartRevision, Utc(1), 503L), (read.Revision, read.ModificationDate, read.EventId));
        var bulk = await m_mapper.GetRawAsync(Session, 5);
        Assert.Equal((Constants.StartRevision, Utc(11), 505L), (bulk.Revision, bulk.ModificationDate, bulk.EventId));
        Assert.True(m_mapper.Exists(Session, 1));
        Assert.True(m_mapper.ExistsRaw(Session, 2));
        Assert.False(m_mapper.Exists(Session, 4));
        Assert.True(m_mapper.ExistsRevision(Session, 3, read.Revision));

        var updated = m_mapper.Update(Session, Changed(read, 30, 600));
        var stored = m_mapper.GetRaw(Session, 3);
        Assert.Equal((updated.Revision, Utc(30), 600L), (stored.Revision, stored.ModificationDate, stored.EventId));
        Assert.NotEqual(read.Revision, updated.Revision);
        Assert.False(m_mapper.ExistsRevision(Session, 3, read.Revision));
        // read still holds the revision the update replaced, so this Update must throw
        // InvalidOperationException and, as the next line checks, leave EventId at 600.
        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, Changed(read, 40, 700)));
        Assert.Equal(600L, m_mapper.GetRaw(Session, 3).EventId);

        // Stored ids descending are 7, 5, 3, 2, 1: page 1 of size 2 is 7, 5 and page 2 is 3, 2.
        Assert.Equal(new long[] { 7, 5 }, m_mapper.GetEnumeratorPage(Session, 1, 2).Select(t => t.Id));
        Assert.Equal(new long[] { 3, 2 }, m_mapper.GetEnumeratorIdentitiesPage(Session, 2, 2));
        Assert.Equal(5, m_mapper.GetCount(Session));
    }
}
