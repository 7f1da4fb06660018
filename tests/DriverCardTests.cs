/*
 * Checks the driver card mapper against the test database. Ids are reserved from the mapper, and
 * rows go in by single, async and bulk inserts. They are then read back, updated under a revision
 * check, paged and counted. NewCard and Stored derive every field from the same id, so input and
 * expected row agree. The counts assume the table holds only the rows the test inserts.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class DriverCardTests : DatabaseTest
{
    private readonly IMapperDriverCard m_mapper;

    public DriverCardTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperDriverCard>(WellknownMappers.DriverCard);
    }

    /// <summary>
    /// DriverId and the last Data byte come from id, so each row differs. The byte cast keeps only
    /// the low eight bits of id; Stored repeats that cast, so large ids still compare equal.
    /// </summary>
    private static DriverCardDtoNew NewCard(long id, long? prev) => new()
    {
        Id = id,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        DriverId = 100 + id,
        Data = new byte[] { 1, 2, (byte)id },
        PrevDriverCardId = prev,
    };

    /// <summary>
    /// This is the expected read-back of NewCard with the same arguments. Revision defaults to 1,
    /// the value a fresh insert is expected to carry.
    /// </summary>
    private static DriverCardDtoActual Stored(long id, long? prev, long revision = 1) => new()
    {
        Id = id,
        Revision = revision,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        DriverId = 100 + id,
        Data = new byte[] { 1, 2, (byte)id },
        PrevDriverCardId = prev,
    };

    // Update writes PrevDriverCardId only; the other fields change here but stay as stored.
    private static DriverCardDtoChanged Changed(DriverCardDtoActual row, long? prev) => new()
    {
        Id = row.Id,
        Revision = row.Revision,
        CreateDate = new DateTime(2027, 1, 1),
        DriverId = 999,
        Data = new byte[] { 9 },
        PrevDriverCardId = prev,
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsCards()
    {
        // Three ways of reserving ids are mixed. The test relies only on the five results being
        // distinct, not on their being consecutive.
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        Assert.Equal(5, rest.Append(first).Append(last).Distinct().Count());

        var created = m_mapper.New(Session, NewCard(first, 7));
        await m_mapper.NewAsync(Session, NewCard(last, 8));
        // Each bulk row gets PrevDriverCardId = id + 50, so its read-back shows its own link and
        // not a value copied from another row.
        m_mapper.BulkInsert(Session, rest.Take(2).Select(id => NewCard(id, id + 50)).ToList());
        await m_mapper.BulkInsertAsync(Session, new[] { NewCard(rest[2], 9) });

        Assert.Equivalent(Stored(first, 7), m_mapper.Get(Session, first), strict: true);
        Assert.Equivalent(Stored(rest[0], rest[0] + 50), m_mapper.GetRaw(Session, rest[0]), strict: true);
        Assert.Equivalent(Stored(rest[2], 9), await m_mapper.GetRawAsync(Session, rest[2]), strict: true);
        Assert.True(m_mapper.Exists(Session, last));
        Assert.True(m_mapper.ExistsRevision(Session, last, 1));

        // created still holds the current revision, so this update passes the check. Afterwards
        // only the raised revision matches in ExistsRevision.
        var updated = m_mapper.Update(Session, Changed(created, 70));
        Assert.True(updated.Revision > created.Revision);
        Assert.True(m_mapper.ExistsRevision(Session, first, updated.Revision));
        Assert.False(m_mapper.ExistsRevision(Session, first, created.Revision));
        Assert.Equivalent(Stored(first, 70, updated.Revision), m_mapper.GetRaw(Session, first), strict: true);

        var newestFirst = rest.Append(first).Append(last).OrderByDescending(id => id).ToList();
        // Pages are numbered from 1 and ordered by Id descending. Page 1 of size 2 holds the two
        // highest ids; page 3 of size 2 skips four rows and leaves only the lowest.
        Assert.Equal(newestFirst.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(c => c.Id));
        Assert.Equal(newestFirst.Skip(4), m_mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, m_mapper.GetEnumerator(Session).Count());
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public async Task PrevDriverCardIdMayBeNull()
    {
        m_mapper.New(Session, NewCard(1, null));
        m_mapper.BulkInsert(Session, new[] { NewCard(2, null) });
        await m_mapper.BulkInsertAsync(Session, new[] { NewCard(3, null) });
        var withPrev = m_mapper.New(Session, NewCard(4, 3));

        Assert.Null(m_mapper.Get(Session, 1).PrevDriverCardId);
        Assert.Null(m_mapper.GetRaw(Session, 2).PrevDriverCardId);
        Assert.Null(m_mapper.GetRaw(Session, 3).PrevDriverCardId);

        // withPrev's revision is still current here, so clearing the link to null is stored rather
        // than rejected.
        await m_mapper.UpdateAsync(Session, Changed(withPrev, null));
        Assert.Null(m_mapper.GetRaw(Session, 4).PrevDriverCardId);
    }

    [Fact]
    public void UpdateWithStaleRevisionThrowsAndLeavesRowAsItWas()
    {
        var created = m_mapper.New(Session, NewCard(1, 5));
        m_mapper.Update(Session, Changed(created, null));
        var before = m_mapper.GetRaw(Session, 1);
        Assert.Null(before.PrevDriverCardId);

        // created's revision went stale with the update above, so this retry must throw. The next
        // read shows the row, with its null link and its revision, untouched.
        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, Changed(created, 6)));

        Assert.Equivalent(before, m_mapper.GetRaw(Session, 1), strict: true);
    }
}
