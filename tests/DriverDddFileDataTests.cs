/*
 * Checks the DDD file data mapper, whose ids are picked by the test rather than reserved from the
 * mapper, so GetMaxId is checked instead. Rows go in by single, async and bulk inserts and are
 * read back. Update is shown to change nothing but Revision. A revision raised directly in the
 * table makes the next update fail.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class DriverDddFileDataTests : DatabaseTest
{
    private readonly IMapperDriverDddFileData m_mapper;

    public DriverDddFileDataTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperDriverDddFileData>(WellknownMappers.DriverDddFileData);
    }

    private static DriverDddFileDataDtoNew NewData(long id) => new()
    {
        Id = id,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        Data = new byte[] { 1, 2, (byte)id },
        DriverId = 100 + id,
        FileName = $"C_{id}.ddd",
    };

    private static DriverDddFileDataDtoActual Stored(long id, long revision = 1) => new()
    {
        Id = id,
        Revision = revision,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        Data = new byte[] { 1, 2, (byte)id },
        DriverId = 100 + id,
        FileName = $"C_{id}.ddd",
    };

    // Every field differs from the stored row; Update is to write none of them.
    private static DriverDddFileDataDtoChanged Changed(long id) => new()
    {
        Id = id,
        CreateDate = new DateTime(2027, 1, 1),
        Data = new byte[] { 9 },
        DriverId = 999,
        FileName = "other.ddd",
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsFileData()
    {
        // On an empty table GetMaxId gives null, not zero.
        Assert.Null(m_mapper.GetMaxId(Session));

        var created = m_mapper.New(Session, NewData(3));
        await m_mapper.NewAsync(Session, NewData(1));
        m_mapper.BulkInsert(Session, new[] { NewData(7), NewData(5) });
        await m_mapper.BulkInsertAsync(Session, new[] { NewData(2) });
        // Ids went in as 3, 1, 7, 5, 2 across four insert paths, and the maximum is 7 whatever the
        // order.
        Assert.Equal(7, m_mapper.GetMaxId(Session));

        Assert.Equivalent(Stored(3), m_mapper.Get(Session, 3), strict: true);
        Assert.Equivalent(Stored(7), m_mapper.GetRaw(Session, 7), strict: true);
        Assert.Equivalent(Stored(2), await m_mapper.GetRawAsync(Session, 2), strict: true);
        Assert.True(m_mapper.Exists(Session, 1));

        // Update only raises Revision.
        var updated = m_mapper.Update(Session, Changed(3));
        Assert.True(updated.Revision > created.Revision);
        // The stored row equals the original apart from Revision, so none of Changed's differing
        // fields reached the table.
        Assert.Equivalent(Stored(3, updated.Revision), m_mapper.GetRaw(Session, 3), strict: true);

        // Descending, the ids are 7, 5, 3, 2, 1. Page 1 of size 2 gives 7 and 5; page 3 of size 2
        // skips four rows and gives only 1.
        Assert.Equal(new long[] { 7, 5 }, m_mapper.GetEnumeratorPage(Session, 1, 2).Select(d => d.Id));
        Assert.Equal(new long[] { 1 }, m_mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, m_mapper.GetEnumerator(Session).Count());
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public async Task UpdateBehindAStoredHigherRevisionThrowsAndLeavesRowAsItWas()
    {
        m_mapper.New(Session, NewData(1));
        // Raw SQL puts the stored revision ahead of the one the mapper produced on insert.
        Sql("UPDATE driver_ddd_file_data SET Revision = 50 WHERE Id = 1");

        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, Changed(1)));
        // The rejected update leaves revision 50 and every other field as they were.
        Assert.Equivalent(Stored(1, 50), m_mapper.GetRaw(Session, 1), strict: true);

        // Once the mapper has read revision 50, its next revision passes.
        var updated = await m_mapper.UpdateAsync(Session, Changed(1));
        Assert.True(updated.Revision > 50);
        Assert.Equal(updated.Revision, m_mapper.GetRaw(Session, 1).Revision);
    }
}
