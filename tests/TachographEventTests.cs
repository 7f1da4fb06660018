/*
 * Runs the same scenario against each of four event mappers. It reserves five ids through the
 * single, batch and async id calls and stores them through New, NewAsync and BulkInsert. It then
 * reads the rows back, probes existence, pages them newest first and counts them. The DTO builders
 * derive every field from the id alone, so a DTO rebuilt from an id serves as the expected value
 * of a later read. The count and paging checks hold only if each test starts with no rows in the
 * mapper's table.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

/// <summary>
/// The job of each tachograph event mapper: reserve ids, store one and many, read back, page newest first and count.
/// </summary>
public sealed class TachographEventTests : DatabaseTest
{
    /// <summary>
    /// Hands the shared TestDatabase to the base class, whose Session and Mapper members every test
    /// uses.
    /// </summary>
    public TachographEventTests(TestDatabase database) : base(database)
    {
    }

    /// <summary>
    /// Create dates are id minutes past a fixed base time with no DateTimeKind set, so each id gets
    /// its own time; id 3 gives three minutes past the base.
    /// </summary>
    private static DateTime At(long id) => new DateTime(2026, 1, 2, 3, 4, 5).AddMinutes(id);

    /// <summary>
    /// The cast keeps only the id's low eight bits: id 3 gives {1, 2, 3}, and so does id 259, so
    /// Data tells ids apart only below 256.
    /// </summary>
    private static byte[] Bytes(long id) => new byte[] { 1, 2, (byte)id };

    private static TachographIdentityEventDtoNew Identity(long id) => new()
        { Id = id, CreateDate = At(id), TachographId = 100 + id, CustomerId = 200 + id, Data = Bytes(id) };

    private static TachographNavigationEventDtoNew Navigation(long id) => new()
        { Id = id, CreateDate = At(id), TachographId = 100 + id, CustomerId = 200 + id, Data = Bytes(id) };

    private static TachographNkmActivateEventDtoNew NkmActivate(long id) => new()
        { Id = id, CreateDate = At(id), TachographId = 100 + id, CustomerId = 200 + id, Data = Bytes(id) };

    /// <summary>
    /// The aggregates log carries two more id-derived fields than the other events,
    /// CustomerProfileId at 300 + id and EventId at 400 + id; id 2 gives 302 and 402.
    /// </summary>
    private static TachographNavigationAggregatesLogDtoNew AggregatesLog(long id) => new()
    {
        Id = id, CreateDate = At(id), TachographId = 100 + id, Data = Bytes(id),
        CustomerId = 200 + id, CustomerProfileId = 300 + id, EventId = 400 + id,
    };

    /// <summary>
    /// Checks that the five reserved ids are distinct and gives them newest first.
    /// </summary>
    private static List<long> NewestFirst(long first, IList<long> rest, long last)
    {
        // GetNextIds must hand back exactly the three ids asked for.
        Assert.Equal(3, rest.Count);
        // Distinct runs before the count, so any id repeated across the three reserve calls drops
        // the total below five and fails the next assert. The descending order is what the paging
        // checks compare against.
        var ids = rest.Append(first).Append(last).Distinct().OrderByDescending(id => id).ToList();
        Assert.Equal(5, ids.Count);
        return ids;
    }

    [Fact]
    public async Task IdentityEventMapperStoresReadsListsAndCounts()
    {
        // The steps below repeat unchanged in the other three tests, only the mapper and DTO
        // builder differ.
        var mapper = Mapper<IMapperTachographIdentityEvent>(WellknownMappers.TachographIdentityEvent);
        var first = mapper.GetNextId(Session);
        var rest = mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await mapper.GetNextIdAsync(Session);
        var ids = NewestFirst(first, rest, last);

        // Each write path is covered: one row by New, one by NewAsync, and the remaining three in
        // one BulkInsert.
        mapper.New(Session, Identity(first));
        await mapper.NewAsync(Session, Identity(last));
        mapper.BulkInsert(Session, rest.Select(Identity).ToList());

        // Assert.Equivalent compares public members structurally, so a rebuilt New DTO can match a
        // read result of another type; Get, GetRawAsync and GetRaw are each checked once.
        Assert.Equivalent(Identity(first), mapper.Get(Session, first));
        Assert.Equivalent(Identity(last), await mapper.GetRawAsync(Session, last));
        Assert.Equivalent(Identity(rest[2]), mapper.GetRaw(Session, rest[2]));
        Assert.True(mapper.Exists(Session, rest[0]));
        // No row has id -1, so Exists must answer false rather than throw.
        Assert.False(mapper.Exists(Session, -1));
        // Pages count from 1: page 1 of size 2 holds the two highest ids.
        Assert.Equal(ids.Take(2), mapper.GetEnumeratorPage(Session, 1, 2).Select(e => e.Id));
        // Page 3 of size 2 skips four rows, so with five rows it holds only the lowest id.
        Assert.Equal(ids.Skip(4), mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, mapper.GetCount(Session));
    }

    [Fact]
    public async Task NavigationEventMapperStoresReadsListsAndCounts()
    {
        // Same steps as the identity test, against the navigation event mapper.
        var mapper = Mapper<IMapperTachographNavigationEvent>(WellknownMappers.TachographNavigationEvent);
        var first = mapper.GetNextId(Session);
        var rest = mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await mapper.GetNextIdAsync(Session);
        var ids = NewestFirst(first, rest, last);

        mapper.New(Session, Navigation(first));
        await mapper.NewAsync(Session, Navigation(last));
        mapper.BulkInsert(Session, rest.Select(Navigation).ToList());

        Assert.Equivalent(Navigation(first), mapper.Get(Session, first));
        Assert.Equivalent(Navigation(last), await mapper.GetRawAsync(Session, last));
        Assert.Equivalent(Navigation(rest[2]), mapper.GetRaw(Session, rest[2]));
        Assert.True(mapper.Exists(Session, rest[0]));
        Assert.False(mapper.Exists(Session, -1));
        Assert.Equal(ids.Take(2), mapper.GetEnumeratorPage(Session, 1, 2).Select(e => e.Id));
        Assert.Equal(ids.Skip(4), mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, mapper.GetCount(Session));
    }

    [Fact]
    public async Task NkmActivateEventMapperStoresReadsListsAndCounts()
    {
        // Same steps as the identity test, against the NKM activate event mapper.
        var mapper = Mapper<IMapperTachographNkmActivateEvent>(WellknownMappers.TachographNkmActivateEvent);
        var first = mapper.GetNextId(Session);
        var rest = mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await mapper.GetNextIdAsync(Session);
        var ids = NewestFirst(first, rest, last);

        mapper.New(Session, NkmActivate(first));
        await mapper.NewAsync(Session, NkmActivate(last));
        mapper.BulkInsert(Session, rest.Select(NkmActivate).ToList());

        Assert.Equivalent(NkmActivate(first), mapper.Get(Session, first));
        Assert.Equivalent(NkmActivate(last), await mapper.GetRawAsync(Session, last));
        Assert.Equivalent(NkmActivate(rest[2]), mapper.GetRaw(Session, rest[2]));
        Assert.True(mapper.Exists(Session, rest[0]));
        Assert.False(mapper.Exists(Session, -1));
        Assert.Equal(ids.Take(2), mapper.GetEnumeratorPage(Session, 1, 2).Select(e => e.Id));
        Assert.Equal(ids.Skip(4), mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, mapper.GetCount(Session));
    }

    [Fact]
    public async Task NavigationAggregatesLogMapperStoresReadsListsAndCounts()
    {
        // Same steps as the identity test, against the aggregates log mapper with its two extra
        // fields.
        var mapper = Mapper<IMapperTachographNavigationAggregatesLog>(WellknownMappers.TachographNavigationAggregatesLog);
        var first = mapper.GetNextId(Session);
        var rest = mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await mapper.GetNextIdAsync(Session);
        var ids = NewestFirst(first, rest, last);

        mapper.New(Session, AggregatesLog(first));
        await mapper.NewAsync(Session, AggregatesLog(last));
        mapper.BulkInsert(Session, rest.Select(AggregatesLog).ToList());

        Assert.Equivalent(AggregatesLog(first), mapper.Get(Session, first));
        Assert.Equivalent(AggregatesLog(last), await mapper.GetRawAsync(Session, last));
        Assert.Equivalent(AggregatesLog(rest[2]), mapper.GetRaw(Session, rest[2]));
        Assert.True(mapper.Exists(Session, rest[0]));
        Assert.False(mapper.Exists(Session, -1));
        Assert.Equal(ids.Take(2), mapper.GetEnumeratorPage(Session, 1, 2).Select(e => e.Id));
        Assert.Equal(ids.Skip(4), mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, mapper.GetCount(Session));
    }
}
