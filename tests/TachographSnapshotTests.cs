/*
 * Covers four snapshot mappers, each with one full job test and one null round-trip test. Each job
 * test inserts rows 3, 1, 7, 5 and 2 through New, NewAsync and BulkInsert, then reads back every
 * column and probes existence and revision. It updates row 3 under its current revision, sees a
 * stale second update refused, and checks paging and count. The null tests pass nulls through New,
 * BulkInsert and Update: the identity snapshot clears only Data, the navigation snapshot only
 * EventId, and the NKM identity and NKM activate snapshots both.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

/// <summary>
/// The four snapshot mappers: one job test each, and the round trip of their nullable EventId and Data.
/// </summary>
public sealed class TachographSnapshotTests : DatabaseTest
{
    /// <summary>
    /// Nothing is set up here; each test fetches its own mapper.
    /// </summary>
    public TachographSnapshotTests(TestDatabase database) : base(database)
    {
    }

    // Only TachographIdentitySnapshot's dates are timestamptz (Utc); the other snapshots' are timestamp.
    private static DateTime Utc(int minute) => new DateTime(2026, 1, 2, 3, minute, 5, DateTimeKind.Utc);

    /// <summary>
    /// No DateTimeKind is set, so these times are Unspecified, for the snapshots whose dates are
    /// not Utc.
    /// </summary>
    private static DateTime At(int minute) => new DateTime(2026, 1, 2, 3, minute, 5);

    /// <summary>
    /// Bytes(3) is {1, 2, 3}; the cast keeps only the id's low byte.
    /// </summary>
    private static byte[] Bytes(long id) => new byte[] { 1, 2, (byte)id };

    // Stored rows of the job tests: Id n gets EventId 500 + n, TachographId 600 + n, CustomerId 700 + n and Data Bytes(n).

    [Fact]
    public async Task IdentitySnapshotStoresReadsUpdatesListsAndCounts()
    {
        var mapper = Mapper<IMapperTachographIdentitySnapshot>(WellknownMappers.TachographIdentitySnapshot);
        // Identity snapshot rows use Utc times, with ModificationDate one minute after CreateDate.
        TachographIdentitySnapshotDtoNew New(long id, int minute) => new()
            { Id = id, CreateDate = Utc(minute), ModificationDate = Utc(minute + 1), EventId = 500 + id, Data = Bytes(id), TachographId = 600 + id, CustomerId = 700 + id };
        // Only ModificationDate, EventId and Data change; the rest, revision included, is copied
        // from the stored row. eventId is a plain long here, so this helper cannot clear EventId.
        TachographIdentitySnapshotDtoChanged Changed(TachographIdentitySnapshotDtoActual s, int minute, long eventId, byte[] data) => new()
            { Id = s.Id, Revision = s.Revision, CreateDate = s.CreateDate, ModificationDate = Utc(minute), EventId = eventId, Data = data, TachographId = s.TachographId, CustomerId = s.CustomerId };
        // The table must start empty for GetMaxId to give null.
        Assert.Null(mapper.GetMaxId(Session));

        // A freshly inserted row's revision is Constants.StartRevision.
        Assert.Equal(Constants.StartRevision, mapper.New(Session, New(3, 1)).Revision);
        await mapper.NewAsync(Session, New(1, 2));
        // Bulk rows arrive out of id order, so GetMaxId must give 7, the largest, not 2, the last
        // inserted.
        mapper.BulkInsert(Session, new[] { New(7, 10), New(5, 11), New(2, 12) });
        Assert.Equal(7, mapper.GetMaxId(Session));

        // Row 3 came from New: minutes 1 and 2, EventId 503, TachographId 603, CustomerId 703.
        // Data is checked separately because a tuple compares a byte array by reference.
        var read = mapper.Get(Session, 3);
        Assert.Equal((Constants.StartRevision, Utc(1), Utc(2), 503L, 603L, 703L), (read.Revision, read.CreateDate, read.ModificationDate, read.EventId, read.TachographId, read.CustomerId));
        Assert.Equal(Bytes(3), read.Data);
        // Row 5 went in through BulkInsert, so this checks the bulk path with minutes 11 and 12
        // and the 505, 605 and 705 offsets.
        var bulk = await mapper.GetRawAsync(Session, 5);
        Assert.Equal((Constants.StartRevision, Utc(11), Utc(12), 505L, 605L, 705L), (bulk.Revision, bulk.CreateDate, bulk.ModificationDate, bulk.EventId, bulk.TachographId, bulk.CustomerId));
        Assert.Equal(Bytes(5), bulk.Data);
        Assert.True(mapper.Exists(Session, 1));
        Assert.True(mapper.ExistsRaw(Session, 2));
        // No row 4 was inserted.
        Assert.False(mapper.Exists(Session, 4));
        Assert.True(mapper.ExistsRevision(Session, 3, read.Revision));

        // Update returns the new revision; the stored row must carry it with minute 30, EventId
        // 900 and Data {1, 2, 9}.
        var updated = mapper.Update(Session, Changed(read, 30, 900, Bytes(9)));
        var stored = mapper.GetRaw(Session, 3);
        Assert.Equal((updated.Revision, Utc(30), 900L), (stored.Revision, stored.ModificationDate, stored.EventId));
        Assert.Equal(Bytes(9), stored.Data);
        // The old revision no longer matches row 3.
        Assert.False(mapper.ExistsRevision(Session, 3, read.Revision));
        // read still holds the replaced revision, so Update throws InvalidOperationException, and
        // the next line checks that EventId stays 900.
        Assert.Throws<InvalidOperationException>(() => mapper.Update(Session, Changed(read, 40, 901, Bytes(8))));
        Assert.Equal(900L, mapper.GetRaw(Session, 3).EventId);

        // Stored ids descending are 7, 5, 3, 2, 1: page 1 of size 2 is 7, 5 and page 2 is 3, 2.
        Assert.Equal(new long[] { 7, 5 }, mapper.GetEnumeratorPage(Session, 1, 2).Select(s => s.Id));
        Assert.Equal(new long[] { 3, 2 }, mapper.GetEnumeratorIdentitiesPage(Session, 2, 2));
        Assert.Equal(5, mapper.GetCount(Session));
    }

    [Fact]
    public void IdentitySnapshotDataRoundTripsAsNull()
    {
        var mapper = Mapper<IMapperTachographIdentitySnapshot>(WellknownMappers.TachographIdentitySnapshot);
        // Every field but Id and Data is fixed, so only Data varies between rows.
        TachographIdentitySnapshotDtoNew New(long id, byte[] data) => new()
            { Id = id, CreateDate = Utc(1), ModificationDate = Utc(2), EventId = 5, Data = data, TachographId = 6, CustomerId = 7 };
        // Row 1 gets null Data through New and row 2 through BulkInsert. Row 3 starts with bytes,
        // so the update below must clear them.
        mapper.New(Session, New(1, null));
        mapper.BulkInsert(Session, new[] { New(2, null), New(3, Bytes(3)) });
        var third = mapper.GetRaw(Session, 3);
        // third supplies the current revision; the other fields repeat what New set, with Data now
        // null.
        mapper.Update(Session, new TachographIdentitySnapshotDtoChanged
            { Id = 3, Revision = third.Revision, CreateDate = Utc(1), ModificationDate = Utc(3), EventId = 5, Data = null, TachographId = 6, CustomerId = 7 });

        Assert.All(new long[] { 1, 2, 3 }, id => Assert.Null(mapper.GetRaw(Session, id).Data));
    }

    [Fact]
    public async Task NkmIdentitySnapshotStoresReadsUpdatesListsAndCounts()
    {
        var mapper = Mapper<IMapperTachographNkmIdentitySnapshot>(WellknownMappers.TachographNkmIdentitySnapshot);
        TachographNkmIdentitySnapshotDtoNew New(long id, int minute) => new()
            { Id = id, CreateDate = At(minute), ModificationDate = At(minute + 1), EventId = 500 + id, Data = Bytes(id), TachographId = 600 + id, CustomerId = 700 + id };
        // eventId is long? here, matching this snapshot's nullable EventId, which is why the
        // expected tuples cast to long?.
        TachographNkmIdentitySnapshotDtoChanged Changed(TachographNkmIdentitySnapshotDtoActual s, int minute, long? eventId, byte[] data) => new()
            { Id = s.Id, Revision = s.Revision, CreateDate = s.CreateDate, ModificationDate = At(minute), EventId = eventId, Data = data, TachographId = s.TachographId, CustomerId = s.CustomerId };
        // Same job steps and numbers as the identity snapshot test, but with Unspecified times
        // from At.
        Assert.Null(mapper.GetMaxId(Session));

        Assert.Equal(Constants.StartRevision, mapper.New(Session, New(3, 1)).Revision);
        await mapper.NewAsync(Session, New(1, 2));
        mapper.BulkInsert(Session, new[] { New(7, 10), New(5, 11), New(2, 12) });
        Assert.Equal(7, mapper.GetMaxId(Session));

        var read = mapper.Get(Session, 3);
        Assert.Equal((Constants.StartRevision, At(1), At(2), (long?)503, 603L, 703L), (read.Revision, read.CreateDate, read.ModificationDate, read.EventId, read.TachographId, read.CustomerId));
        Assert.Equal(Bytes(3), read.Data);
        var bulk = await mapper.GetRawAsync(Session, 5);
        Assert.Equal((Constants.StartRevision, At(11), At(12), (long?)505, 605L, 705L), (bulk.Revision, bulk.CreateDate, bulk.ModificationDate, bulk.EventId, bulk.TachographId, bulk.CustomerId));
        Assert.Equal(Bytes(5), bulk.Data);
        Assert.True(mapper.Exists(Session, 1));
        Assert.True(mapper.ExistsRaw(Session, 2));
        Assert.False(mapper.Exists(Session, 4));
        Assert.True(mapper.ExistsRevision(Session, 3, read.Revision));

        var updated = mapper.Update(Session, Changed(read, 30, 900, Bytes(9)));
        var stored = mapper.GetRaw(Session, 3);
        Assert.Equal((updated.Revision, At(30), (long?)900), (stored.Revision, stored.ModificationDate, stored.EventId));
        Assert.Equal(Bytes(9), stored.Data);
        Assert.False(mapper.ExistsRevision(Session, 3, read.Revision));
        Assert.Throws<InvalidOperationException>(() => mapper.Update(Session, Changed(read, 40, 901, Bytes(8))));
        Assert.Equal((long?)900, mapper.GetRaw(Session, 3).EventId);

        Assert.Equal(new long[] { 7, 5 }, mapper.GetEnumeratorPage(Session, 1, 2).Select(s => s.Id));
        Assert.Equal(new long[] { 3, 2 }, mapper.GetEnumeratorIdentitiesPage(Session, 2, 2));
        Assert.Equal(5, mapper.GetCount(Session));
    }

    [Fact]
    public void NkmIdentitySnapshotEventIdAndDataRoundTripAsNull()
    {
        var mapper = Mapper<IMapperTachographNkmIdentitySnapshot>(WellknownMappers.TachographNkmIdentitySnapshot);
        // EventId and Data are both parameters, so rows can carry nulls in either.
        TachographNkmIdentitySnapshotDtoNew New(long id, long? eventId, byte[] data) => new()
            { Id = id, CreateDate = At(1), ModificationDate = At(2), EventId = eventId, Data = data, TachographId = 6, CustomerId = 7 };
        mapper.New(Session, New(1, null, null));
        mapper.BulkInsert(Session, new[] { New(2, null, null), New(3, 5, Bytes(3)) });
        var third = mapper.GetRaw(Session, 3);
        // Row 3 started with EventId 5 and bytes; this update clears both under the revision just
        // read.
        mapper.Update(Session, new TachographNkmIdentitySnapshotDtoChanged
            { Id = 3, Revision = third.Revision, CreateDate = At(1), ModificationDate = At(3), EventId = null, Data = null, TachographId = 6, CustomerId = 7 });

        Assert.All(new long[] { 1, 2, 3 }, id =>
        {
            var read = mapper.GetRaw(Session, id);
            Assert.Null(read.EventId);
            Assert.Null(read.Data);
        });
    }

    [Fact]
    public async Task NavigationSnapshotStoresReadsUpdatesListsAndCounts()
    {
        // Same job steps and numbers as the other snapshot tests, against the navigation snapshot
        // mapper.
        var mapper = Mapper<IMapperTachographNavigationSnapshot>(WellknownMappers.TachographNavigationSnapshot);
        TachographNavigationSnapshotDtoNew New(long id, int minute) => new()
            { Id = id, CreateDate = At(minute), ModificationDate = At(minute + 1), EventId = 500 + id, Data = Bytes(id), TachographId = 600 + id, CustomerId = 700 + id };
        TachographNavigationSnapshotDtoChanged Changed(TachographNavigationSnapshotDtoActual s, int minute, long? eventId, byte[] data) => new()
            { Id = s.Id, Revision = s.Revision, CreateDate = s.CreateDate, ModificationDate = At(minute), EventId = eventId, Data = data, TachographId = s.TachographId, CustomerId = s.CustomerId };
        Assert.Null(mapper.GetMaxId(Session));

        Assert.Equal(Constants.StartRevision, mapper.New(Session, New(3, 1)).Revision);
        await mapper.NewAsync(Session, New(1, 2));
        mapper.BulkInsert(Session, new[] { New(7, 10), New(5, 11), New(2, 12) });
        Assert.Equal(7, mapper.GetMaxId(Session));

        var read = mapper.Get(Session, 3);
        Assert.Equal((Constants.StartRevision, At(1), At(2), (long?)503, 603L, 703L), (read.Revision, read.CreateDate, read.ModificationDate, read.EventId, read.TachographId, read.CustomerId));
        Assert.Equal(Bytes(3), read.Data);
        var bulk = await mapper.GetRawAsync(Session, 5);
        Assert.Equal((Constants.StartRevision, At(11), At(12), (long?)505, 605L, 705L), (bulk.Revision, bulk.CreateDate, bulk.ModificationDate, bulk.EventId, bulk.TachographId, bulk.CustomerId));
        Assert.Equal(Bytes(5), bulk.Data);
        Assert.True(mapper.Exists(Session, 1));
        Assert.True(mapper.ExistsRaw(Session, 2));
        Assert.False(mapper.Exists(Session, 4));
        Assert.True(mapper.ExistsRevision(Session, 3, read.Revision));

        var updated = mapper.Update(Session, Changed(read, 30, 900, Bytes(9)));
        var stored = mapper.GetRaw(Session, 3);
        Assert.Equal((updated.Revision, At(30), (long?)900), (stored.Revision, stored.ModificationDate, stored.EventId));
        Assert.Equal(Bytes(9), stored.Data);
        Assert.False(mapper.ExistsRevision(Session, 3, read.Revision));
        Assert.Throws<InvalidOperationException>(() => mapper.Update(Session, Changed(read, 40, 901, Bytes(8))));
        Assert.Equal((long?)900, mapper.GetRaw(Session, 3).EventId);

        Assert.Equal(new long[] { 7, 5 }, mapper.GetEnumeratorPage(Session, 1, 2).Select(s => s.Id));
        Assert.Equal(new long[] { 3, 2 }, mapper.GetEnumeratorIdentitiesPage(Session, 2, 2));
        Assert.Equal(5, mapper.GetCount(Session));
    }

    [Fact]
    public void NavigationSnapshotEventIdRoundTripsAsNull()
    {
        var mapper = Mapper<IMapperTachographNavigationSnapshot>(WellknownMappers.TachographNavigationSnapshot);
        // Data always follows the id here; this test nulls only EventId.
        TachographNavigationSnapshotDtoNew New(long id, long? eventId) => new()
            { Id = id, CreateDate = At(1), ModificationDate = At(2), EventId = eventId, Data = Bytes(id), TachographId = 6, CustomerId = 7 };
        mapper.New(Session, New(1, null));
        mapper.BulkInsert(Session, new[] { New(2, null), New(3, 5) });
        var third = mapper.GetRaw(Session, 3);
        // Clears EventId on row 3 while keeping Data as Bytes(3).
        mapper.Update(Session, new TachographNavigationSnapshotDtoChanged
            { Id = 3, Revision = third.Revision, CreateDate = At(1), ModificationDate = At(3), EventId = null, Data = Bytes(3), TachographId = 6, CustomerId = 7 });

        Assert.All(new long[] { 1, 2, 3 }, id => Assert.Null(mapper.GetRaw(Session, id).EventId));
    }

    [Fact]
    public async Task NkmActivateSnapshotStoresReadsUpdatesListsAndCounts()
    {
        // Same job steps and numbers as the other snapshot tests, against the NKM activate
        // snapshot mapper.
        var mapper = Mapper<IMapperTachographNkmActivateSnapshot>(WellknownMappers.TachographNkmActivateSnapshot);
        TachographNkmActivateSnapshotDtoNew New(long id, int minute) => new()
            { Id = id, CreateDate = At(minute), ModificationDate = At(minute + 1), EventId = 500 + id, Data = Bytes(id), TachographId = 600 + id, CustomerId = 700 + id };
        TachographNkmActivateSnapshotDtoChanged Changed(TachographNkmActivateSnapshotDtoActual s, int minute, long? eventId, byte[] data) => new()
            { Id = s.Id, Revision = s.Revision, CreateDate = s.CreateDate, ModificationDate = At(minute), EventId = eventId, Data = data, TachographId = s.TachographId, CustomerId = s.CustomerId };
        Assert.Null(mapper.GetMaxId(Session));

        Assert.Equal(Constants.StartRevision, mapper.New(Session, New(3, 1)).Revision);
        await mapper.NewAsync(Session, New(1, 2));
        mapper.BulkInsert(Session, new[] { New(7, 10), New(5, 11), New(2, 12) });
        Assert.Equal(7, mapper.GetMaxId(Session));

        var read = mapper.Get(Session, 3);
        Assert.Equal((Constants.StartRevision, At(1), At(2), (long?)503, 603L, 703L), (read.Revision, read.CreateDate, read.ModificationDate, read.EventId, read.TachographId, read.CustomerId));
        Assert.Equal(Bytes(3), read.Data);
        var bulk = await mapper.GetRawAsync(Session, 5);
        Assert.Equal((Constants.StartRevision, At(11), At(12), (long?)505, 605L, 705L), (bulk.Revision, bulk.CreateDate, bulk.ModificationDate, bulk.EventId, bulk.TachographId, bulk.CustomerId));
        Assert.Equal(Bytes(5), bulk.Data);
        Assert.True(mapper.Exists(Session, 1));
        Assert.True(mapper.ExistsRaw(Session, 2));
        Assert.False(mapper.Exists(Session, 4));
        Assert.True(mapper.ExistsRevision(Session, 3, read.Revision));

        var updated = mapper.Update(Session, Changed(read, 30, 900, Bytes(9)));
        var stored = mapper.GetRaw(Session, 3);
        Assert.Equal((updated.Revision, At(30), (long?)900), (stored.Revision, stored.ModificationDate, stored.EventId));
        Assert.Equal(Bytes(9), stored.Data);
        Assert.False(mapper.ExistsRevision(Session, 3, read.Revision));
        Assert.Throws<InvalidOperationException>(() => mapper.Update(Session, Changed(read, 40, 901, Bytes(8))));
        Assert.Equal((long?)900, mapper.GetRaw(Session, 3).EventId);

        Assert.Equal(new long[] { 7, 5 }, mapper.GetEnumeratorPage(Session, 1, 2).Select(s => s.Id));
        Assert.Equal(new long[] { 3, 2 }, mapper.GetEnumeratorIdentitiesPage(Session, 2, 2));
        Assert.Equal(5, mapper.GetCount(Session));
    }

    [Fact]
    public void NkmActivateSnapshotEventIdAndDataRoundTripAsNull()
    {
        var mapper = Mapper<IMapperTachographNkmActivateSnapshot>(WellknownMappers.TachographNkmActivateSnapshot);
        TachographNkmActivateSnapshotDtoNew New(long id, long? eventId, byte[] data) => new()
            { Id = id, CreateDate = At(1), ModificationDate = At(2), EventId = eventId, Data = data, TachographId = 6, CustomerId = 7 };
        // Rows 1 and 2 carry null EventId and Data from the start; row 3 has both set until the
        // update below clears them.
        mapper.New(Session, New(1, null, null));
        mapper.BulkInsert(Session, new[] { New(2, null, null), New(3, 5, Bytes(3)) });
        var third = mapper.GetRaw(Session, 3);
        mapper.Update(Session, new TachographNkmActivateSnapshotDtoChanged
            { Id = 3, Revision = third.Revision, CreateDate = At(1), ModificationDate = At(3), EventId = null, Data = null, TachographId = 6, CustomerId = 7 });

        Assert.All(new long[] { 1, 2, 3 }, id =>
        {
            var read = mapper.GetRaw(Session, id);
            Assert.Null(read.EventId);
            Assert.Null(read.Data);
        });
    }
}
