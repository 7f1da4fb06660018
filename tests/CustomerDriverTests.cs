/*
 * These tests run the CustomerDriver mapper against the database. They take ids three ways, store
 * links with New, NewAsync and BulkInsert, read them back, and check existence, pages ordered
 * newest first, the count, and the lookup of a link by customer and driver. Link derives every
 * field from the id, so each expected record can be built again.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class CustomerDriverTests : DatabaseTest
{
    private readonly IMapperCustomerDriver m_mapper;

    public CustomerDriverTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperCustomerDriver>(WellknownMappers.CustomerDriver);
    }

    /// <summary>
    /// Link(7), for example, gives DriverId 307, CustomerId 407 and a CreateDate 7 minutes after
    /// the base time. Different ids therefore give different customer and driver pairs.
    /// </summary>
    private static CustomerDriverDtoNew Link(long id) => new()
    {
        Id = id,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5).AddMinutes(id),
        DriverId = 300 + id,
        CustomerId = 400 + id,
    };

    [Fact]
    public async Task StoresReadsListsAndCountsLinks()
    {
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        Assert.Equal(3, rest.Count);
        // Sorting the ids descending gives the expected page order. Page 1 of size 2 holds the two
        // highest ids, and page 3 of size 2 holds only the fifth, which is why Skip(4) is used.
        var ids = rest.Append(first).Append(last).Distinct().OrderByDescending(id => id).ToList();
        Assert.Equal(5, ids.Count);

        m_mapper.New(Session, Link(first));
        await m_mapper.NewAsync(Session, Link(last));
        m_mapper.BulkInsert(Session, rest.Select(Link).ToList());

        Assert.Equivalent(Link(first), m_mapper.Get(Session, first));
        Assert.Equivalent(Link(last), await m_mapper.GetRawAsync(Session, last));
        Assert.Equivalent(Link(rest[2]), m_mapper.GetRaw(Session, rest[2]));
        Assert.True(m_mapper.Exists(Session, rest[0]));
        // The id -1 is never issued, so nothing exists under it.
        Assert.False(m_mapper.Exists(Session, -1));
        Assert.Equal(ids.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(e => e.Id));
        Assert.Equal(ids.Skip(4), m_mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public async Task FindsLinkByCustomerAndDriverOrAnswersNull()
    {
        var ids = m_mapper.GetNextIds(Session, 2, CancellationToken.None);
        m_mapper.BulkInsert(Session, ids.Select(Link).ToList());
        var a = Link(ids[0]);
        var b = Link(ids[1]);

        Assert.Equivalent(b, await m_mapper.GetAsync(Session, b.CustomerId, b.DriverId));
        // No stored link pairs a's customer with b's driver, so the lookup needs both fields to
        // match and gives null here.
        Assert.Null(await m_mapper.GetAsync(Session, a.CustomerId, b.DriverId));
    }
}
