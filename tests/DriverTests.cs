/*
 * Checks the driver mapper, including partial updates driven by ChangeTracked flags. Ids are
 * reserved, rows inserted by four paths, read back and compared in full. An update writes only
 * flagged fields plus ModificationDate, and it is rejected when its revision is stale. Drivers can
 * also be found by their Identification string, which NewDriver builds from the id.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class DriverTests : DatabaseTest
{
    private readonly IMapperDriver m_mapper;

    public DriverTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperDriver>(WellknownMappers.Driver);
    }

    /// <summary>
    /// Each field is offset from id so read-backs can be checked by arithmetic: card 100 + id, DDD
    /// file 200 + id, identification "RUS" + id.
    /// </summary>
    private static DriverDtoNew NewDriver(long id) => new()
    {
        Id = id,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        ModificationDate = new DateTime(2026, 1, 2, 3, 4, 6),
        LastDriverCardId = 100 + id,
        LastDddFileId = 200 + id,
        Identification = "RUS" + id,
    };

    // Both card ids change; the flags say which of them the update is to write.
    private static DriverDtoChanged Changed(DriverDtoActual row, bool card, bool dddFile) => new()
    {
        Id = row.Id,
        Revision = row.Revision,
        CreateDate = row.CreateDate,
        ModificationDate = new DateTime(2026, 2, 3, 4, 5, 6),
        LastDriverCardId = new ChangeTracked<long>(row.LastDriverCardId + 1000, card),
        LastDddFileId = new ChangeTracked<long>(row.LastDddFileId + 1000, dddFile),
        Identification = "other",
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsDrivers()
    {
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        Assert.Equal(5, rest.Append(first).Append(last).Distinct().Count());

        var created = m_mapper.New(Session, NewDriver(first));
        await m_mapper.NewAsync(Session, NewDriver(last));
        m_mapper.BulkInsert(Session, rest.Take(2).Select(NewDriver).ToList());
        await m_mapper.BulkInsertAsync(Session, new[] { NewDriver(rest[2]) });

        // New returns the stored row with its revision, so a later Get must match it exactly.
        Assert.Equivalent(created, m_mapper.Get(Session, first), strict: true);
        Assert.Equivalent(new DriverDtoActual
        {
            Id = rest[2], Revision = 1, CreateDate = new DateTime(2026, 1, 2, 3, 4, 5), ModificationDate = new DateTime(2026, 1, 2, 3, 4, 6),
            LastDriverCardId = 100 + rest[2], LastDddFileId = 200 + rest[2], Identification = "RUS" + rest[2],
        }, await m_mapper.GetRawAsync(Session, rest[2]), strict: true);
        Assert.True(m_mapper.Exists(Session, rest[0]));
        Assert.True(m_mapper.ExistsRevision(Session, last, 1));

        // LastDriverCardId is written; LastDddFileId and Identification keep their stored values.
        var updated = m_mapper.Update(Session, Changed(created, card: true, dddFile: false));
        Assert.True(updated.Revision > created.Revision);
        Assert.True(m_mapper.ExistsRevision(Session, first, updated.Revision));
        Assert.False(m_mapper.ExistsRevision(Session, first, created.Revision));
        var stored = m_mapper.GetRaw(Session, first);
        // Worked through: LastDriverCardId goes from 100 + first to 1100 + first. LastDddFileId
        // stays 200 + first, though 1200 + first was proposed. ModificationDate takes the new
        // value without any flag.
        Assert.Equal((new DateTime(2026, 2, 3, 4, 5, 6), 1100 + first, 200 + first, "RUS" + first),
            (stored.ModificationDate, stored.LastDriverCardId, stored.LastDddFileId, stored.Identification));

        var newestFirst = rest.Append(first).Append(last).OrderByDescending(id => id).ToList();
        Assert.Equal(newestFirst.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(d => d.Id));
        Assert.Equal(newestFirst.Skip(4), m_mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, m_mapper.GetEnumerator(Session).Count());
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public async Task UpdateWithStaleRevisionThrowsAndLeavesRowAsItWas()
    {
        var created = m_mapper.New(Session, NewDriver(1));
        // The other tracked field this time: LastDddFileId is written, LastDriverCardId is not.
        await m_mapper.UpdateAsync(Session, Changed(created, card: false, dddFile: true));
        var before = m_mapper.GetRaw(Session, 1);
        // For id 1, LastDriverCardId stays 101 and LastDddFileId moves from 201 to 1201.
        Assert.Equal((101L, 1201L), (before.LastDriverCardId, before.LastDddFileId));

        var stale = Changed(before, true, true);
        // before carries the current revision; putting back created's older one turns this into a
        // stale update.
        stale.Revision = created.Revision;
        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, stale));

        Assert.Equivalent(before, m_mapper.GetRaw(Session, 1), strict: true);
    }

    [Fact]
    public async Task GetByIdentificationFindsTheDriverOrNull()
    {
        m_mapper.BulkInsert(Session, new[] { NewDriver(1), NewDriver(2) });

        // The driver with id 2 carries "RUS2" and is found with all its fields. "RUS3" was never
        // inserted and gives null rather than an exception.
        var found = await m_mapper.GetByIdentificationAsync(Session, "RUS2");

        Assert.Equivalent(new DriverDtoActual
        {
            Id = 2, Revision = 1, CreateDate = new DateTime(2026, 1, 2, 3, 4, 5), ModificationDate = new DateTime(2026, 1, 2, 3, 4, 6),
            LastDriverCardId = 102, LastDddFileId = 202, Identification = "RUS2",
        }, found, strict: true);
        Assert.Null(await m_mapper.GetByIdentificationAsync(Session, "RUS3"));
    }
}
