/*
 * Exercises the task mapper, which hides rows whose Available flag is false from Get, Exists,
 * ExistsRevision, GetEnumerator, paging and counting, leaving them visible only to GetRaw,
 * ExistsRaw and GetEnumeratorRaw. NewTask and Stored derive the same values from an id, so
 * Stored(id) is what a freshly inserted NewTask(id) should read back as, revision 1 included.
 * Changed alters every field, and the tests check that Update writes only some of them: Available
 * and Details only when their ChangeTracked flag is set, and never CreateDate, Data or DataType.
 * An update is refused with InvalidOperationException when its revision is stale or the task is
 * unavailable, and a refused update leaves the row as it was.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class TaskTests : DatabaseTest
{
    private readonly IMapperTask m_mapper;

    public TaskTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperTask>(WellknownMappers.Task);
    }

    /// <summary>
    /// Values derive from the id: id 2 gives State 12, StateDetails 22, Data {1, 2, 2}, Count 32
    /// and DataType 42. Data takes the id as a byte, so only ids up to 255 keep distinct bytes.
    /// Unlike the tachograph dates, these are built without a DateTimeKind.
    /// </summary>
    private static TaskDtoNew NewTask(long id, bool available = true, string details = "details") => new()
    {
        Id = id,
        Available = available,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        ModificationDate = new DateTime(2026, 1, 2, 3, 4, 6),
        State = (short)(10 + id),
        StateDetails = (short)(20 + id),
        Data = new byte[] { 1, 2, (byte)id },
        Details = details,
        Count = (int)(30 + id),
        DataType = (int)(40 + id),
    };

    /// <summary>
    /// Mirrors NewTask field for field, adding Revision 1, the revision the tests expect a new row
    /// to get, so a change to one of the two must be made in both.
    /// </summary>
    private static TaskDtoActual Stored(long id, bool available = true, string details = "details") => new()
    {
        Id = id,
        Available = available,
        Revision = 1,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        ModificationDate = new DateTime(2026, 1, 2, 3, 4, 6),
        State = (short)(10 + id),
        StateDetails = (short)(20 + id),
        Data = new byte[] { 1, 2, (byte)id },
        Details = details,
        Count = (int)(30 + id),
        DataType = (int)(40 + id),
    };

    // Every field changes; the flags say whether Available and Details are to be written.
    private static TaskDtoChanged Changed(TaskDtoActual row, bool availableChanged, string details, bool detailsChanged) => new()
    {
        Id = row.Id,
        Available = new ChangeTracked<bool>(!row.Available, availableChanged),
        Revision = row.Revision,
        CreateDate = new DateTime(2027, 1, 1),
        ModificationDate = new DateTime(2026, 2, 3, 4, 5, 6),
        State = 1,
        StateDetails = 2,
        Data = new byte[] { 9 },
        Details = new ChangeTracked<string>(details, detailsChanged),
        Count = 3,
        DataType = 4,
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsTasks()
    {
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        // The three calls must never hand out the same id twice, so one id, three ids and one
        // async id give five distinct values.
        Assert.Equal(5, rest.Append(first).Append(last).Distinct().Count());

        var created = m_mapper.New(Session, NewTask(first));
        await m_mapper.NewAsync(Session, NewTask(last));
        // Two rows go through BulkInsert and the third through BulkInsertAsync, so all four insert
        // paths are covered.
        m_mapper.BulkInsert(Session, rest.Take(2).Select(id => NewTask(id)).ToList());
        await m_mapper.BulkInsertAsync(Session, new[] { NewTask(rest[2]) });

        // With strict set, Assert.Equivalent also fails when either object has members the other
        // lacks, not only on differing values.
        Assert.Equivalent(Stored(first), m_mapper.Get(Session, first), strict: true);
        Assert.Equivalent(Stored(rest[0]), m_mapper.GetRaw(Session, rest[0]), strict: true);
        Assert.Equivalent(Stored(rest[2]), await m_mapper.GetRawAsync(Session, rest[2]), strict: true);
        Assert.True(m_mapper.Exists(Session, last));
        Assert.True(m_mapper.ExistsRevision(Session, last, 1));

        // Revision, ModificationDate, State, StateDetails, Count and the changed Details are written;
        // CreateDate, Data, DataType and the unchanged Available are not.
        var updated = m_mapper.Update(Session, Changed(created, availableChanged: false, "new details", detailsChanged: true));
        Assert.True(updated.Revision > created.Revision);
        Assert.True(m_mapper.ExistsRevision(Session, first, updated.Revision));
        Assert.False(m_mapper.ExistsRevision(Session, first, created.Revision));
        // The expected row starts from Stored with the new details and takes over only the written
        // fields. Available stays true because its flag was off, and CreateDate, Data and DataType
        // keep their inserted values although Changed altered them.
        var expected = Stored(first, details: "new details");
        (expected.Revision, expected.ModificationDate, expected.State, expected.StateDetails, expected.Count) =
            (updated.Revision, new DateTime(2026, 2, 3, 4, 5, 6), 1, 2, 3);
        Assert.Equivalent(expected, m_mapper.GetRaw(Session, first), strict: true);

        var newestFirst = rest.Append(first).Append(last).OrderByDescending(id => id).ToList();
        Assert.Equal(newestFirst.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(t => t.Id));
        // With five ids, page 3 of size 2 holds just the fifth, the lowest, which is what Skip(4)
        // yields.
        Assert.Equal(newestFirst.Skip(4), m_mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, m_mapper.GetEnumerator(Session).Count());
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public async Task OnlyGetRawAndTheRawQueriesSeeUnavailableTasks()
    {
        // Ids 1 and 4 are available while 2, 3 and 5 are not, and the unavailable rows are spread
        // across New, BulkInsert and BulkInsertAsync.
        var available = m_mapper.New(Session, NewTask(1));
        m_mapper.New(Session, NewTask(2, available: false));
        m_mapper.BulkInsert(Session, new[] { NewTask(3, available: false), NewTask(4) });
        await m_mapper.BulkInsertAsync(Session, new[] { NewTask(5, available: false) });

        // Get returns null for an unavailable row instead of throwing.
        Assert.Null(m_mapper.Get(Session, 2));
        Assert.False(m_mapper.Exists(Session, 3));
        Assert.False(m_mapper.ExistsRevision(Session, 5, 1));
        Assert.Equivalent(Stored(2, available: false), m_mapper.GetRaw(Session, 2), strict: true);
        Assert.True(m_mapper.ExistsRaw(Session, 5));
        Assert.Equal(new long[] { 1, 4 }, m_mapper.GetEnumerator(Session).Select(t => t.Id).Order());
        Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, m_mapper.GetEnumeratorRaw(Session).Select(t => t.Id).Order());
        // Paging sees only the available ids 4 and 1, newest first, even with a page size larger
        // than the row count.
        Assert.Equal(new long[] { 4, 1 }, m_mapper.GetEnumeratorPage(Session, 1, 10).Select(t => t.Id));
        Assert.Equal(new long[] { 4, 1 }, m_mapper.GetEnumeratorIdentitiesPage(Session, 1, 10));
        Assert.Equal(2, m_mapper.GetCount(Session));

        // Update writes a changed Available; an unavailable task cannot be updated.
        m_mapper.Update(Session, Changed(available, availableChanged: true, "details", detailsChanged: false));
        // Update clears Available on row 1, which drops it from the count and leaves only row 4.
        Assert.False(m_mapper.GetRaw(Session, 1).Available);
        Assert.Equal(1, m_mapper.GetCount(Session));
        // Row 2 is stored with revision 1, the revision Stored supplies, yet the update is refused
        // because the row is unavailable.
        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, Changed(Stored(2, available: false), true, "x", true)));
    }

    [Fact]
    public async Task DetailsMayBeNull()
    {
        // Null Details must round-trip through New, BulkInsert and BulkInsertAsync alike.
        m_mapper.New(Session, NewTask(1, details: null));
        m_mapper.BulkInsert(Session, new[] { NewTask(2, details: null) });
        await m_mapper.BulkInsertAsync(Session, new[] { NewTask(3, details: null) });
        var withDetails = m_mapper.New(Session, NewTask(4));

        Assert.Null(m_mapper.Get(Session, 1).Details);
        Assert.Null(m_mapper.GetRaw(Session, 2).Details);
        Assert.Null(m_mapper.GetRaw(Session, 3).Details);

        // Unchanged Details stay as stored; changed to null, they are cleared.
        var kept = m_mapper.Update(Session, Changed(withDetails, false, null, detailsChanged: false));
        // With the flag off, passing null leaves the stored text in place.
        Assert.Equal("details", m_mapper.GetRaw(Session, 4).Details);
        // kept carries the revision the first update returned, so this second update is not stale
        // and clears Details.
        await m_mapper.UpdateAsync(Session, Changed(kept, false, null, detailsChanged: true));
        Assert.Null(m_mapper.GetRaw(Session, 4).Details);
    }

    [Fact]
    public void UpdateWithStaleRevisionThrowsAndLeavesRowAsItWas()
    {
        // The first update moves the row past revision 1 and clears Details, so created is now
        // stale.
        var created = m_mapper.New(Session, NewTask(1));
        m_mapper.Update(Session, Changed(created, false, null, true));
        var before = m_mapper.GetRaw(Session, 1);
        Assert.Null(before.Details);

        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, Changed(created, true, "second", true)));

        // The refused update must leave every field, including the null Details and the revision,
        // equal to the snapshot taken before it.
        Assert.Equivalent(before, m_mapper.GetRaw(Session, 1), strict: true);
    }
}
