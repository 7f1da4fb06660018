/*
 * Checks the DDD file mapper. Ids are reserved from the mapper, rows are inserted by single, async
 * and bulk paths, and then read back and counted. Update is shown to raise only Revision. A
 * revision raised in the table by raw SQL makes the next update fail until the mapper's revision
 * passes it. Expected rows come from Stored, which derives every field from the id as NewFile
 * does.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class DriverDddFileTests : DatabaseTest
{
    private readonly IMapperDriverDddFile m_mapper;

    public DriverDddFileTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperDriverDddFile>(WellknownMappers.DriverDddFile);
    }

    /// <summary>
    /// DriverId and the Data bytes derive from id, so each row is distinguishable. Stored mirrors
    /// this exactly.
    /// </summary>
    private static DriverDddFileDtoNew NewFile(long id) => new()
    {
        Id = id,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        DriverId = 100 + id,
        Data = new byte[] { 1, 2, (byte)id },
    };

    private static DriverDddFileDtoActual Stored(long id, long revision = 1) => new()
    {
        Id = id,
        Revision = revision,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        DriverId = 100 + id,
        Data = new byte[] { 1, 2, (byte)id },
    };

    // Every field differs from the stored row; Update is to write none of them.
    private static DriverDddFileDtoChanged Changed(long id) => new()
    {
        Id = id,
        CreateDate = new DateTime(2027, 1, 1),
        DriverId = 999,
        Data = new byte[] { 9 },
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsFiles()
    {
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        Assert.Equal(5, rest.Append(first).Append(last).Distinct().Count());

        var created = m_mapper.New(Session, NewFile(first));
        await m_mapper.NewAsync(Session, NewFile(last));
        // The method group maps each of the first two reserved ids to one row; the third goes in
        // through the async bulk path.
        m_mapper.BulkInsert(Session, rest.Take(2).Select(NewFile).ToList());
        await m_mapper.BulkInsertAsync(Session, new[] { NewFile(rest[2]) });

        Assert.Equivalent(Stored(first), m_mapper.Get(Session, first), strict: true);
        Assert.Equivalent(Stored(rest[0]), m_mapper.GetRaw(Session, rest[0]), strict: true);
        Assert.Equivalent(Stored(rest[2]), await m_mapper.GetRawAsync(Session, rest[2]), strict: true);
        Assert.True(m_mapper.Exists(Session, last));

        // Update only raises Revision.
        var updated = m_mapper.Update(Session, Changed(first));
        Assert.True(updated.Revision > created.Revision);
        // The stored row matches Stored with only the new revision, so CreateDate, DriverId and
        // Data kept their inserted values.
        Assert.Equivalent(Stored(first, updated.Revision), m_mapper.GetRaw(Session, first), strict: true);

        var newestFirst = rest.Append(first).Append(last).OrderByDescending(id => id).ToList();
        // Ordering is by Id descending with pages numbered from 1. Page 3 of size 2 skips four of
        // the five rows, leaving the lowest id.
        Assert.Equal(newestFirst.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(f => f.Id));
        Assert.Equal(newestFirst.Skip(4), m_mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, m_mapper.GetEnumerator(Session).Count());
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public async Task UpdateBehindAStoredHigherRevisionThrowsAndLeavesRowAsItWas()
    {
        m_mapper.New(Session, NewFile(1));
        // The table's revision now sits ahead of the one the mapper produced on insert.
        Sql("UPDATE driver_ddd_file SET Revision = 50 WHERE Id = 1");

        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, Changed(1)));
        // The failed update wrote nothing: the row still shows revision 50 and its inserted
        // fields.
        Assert.Equivalent(Stored(1, 50), m_mapper.GetRaw(Session, 1), strict: true);

        // Once the mapper has read revision 50, its next revision passes.
        var updated = await m_mapper.UpdateAsync(Session, Changed(1));
        // The new revision must exceed the one set by SQL and be the one actually stored.
        Assert.True(updated.Revision > 50);
        Assert.Equal(updated.Revision, m_mapper.GetRaw(Session, 1).Revision);
    }
}
