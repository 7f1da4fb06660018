/*
 * Checks the NKM identity event mapper. It reserves five ids through the single, batch and async
 * calls and stores them through New, NewAsync and BulkInsert. The rows are then read back, probed,
 * paged newest first, enumerated and counted. A second test covers unknown ids and out-of-range
 * arguments.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class TachographNkmIdentityEventTests : DatabaseTest
{
    private readonly IMapperTachographNkmIdentityEvent m_mapper;

    public TachographNkmIdentityEventTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperTachographNkmIdentityEvent>(WellknownMappers.TachographNkmIdentityEvent);
    }

    /// <summary>
    /// CustomerId is 7 for every row; the other fields follow the id and the minute passed in.
    /// </summary>
    private static TachographNkmIdentityEventDtoNew NewEvent(long id, int minute) => new()
    {
        Id = id,
        CreateDate = new DateTime(2026, 1, 2, 3, minute, 5),
        TachographId = 100 + id,
        CustomerId = 7,
        Data = new byte[] { 1, 2, (byte)id },
    };

    [Fact]
    public async Task StoresReadsListsAndCountsEvents()
    {
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        Assert.Equal(3, rest.Count);
        Assert.Equal(5, rest.Append(first).Append(last).Distinct().Count());

        m_mapper.New(Session, NewEvent(first, 1));
        await m_mapper.NewAsync(Session, NewEvent(last, 2));
        // Bulk rows get minutes 10, 11 and 12 by position, so rest[2] is the row later read back
        // with minute 12.
        m_mapper.BulkInsert(Session, rest.Select((id, i) => NewEvent(id, 10 + i)).ToList());

        var read = m_mapper.Get(Session, first);
        Assert.Equal(new DateTime(2026, 1, 2, 3, 1, 5), read.CreateDate);
        Assert.Equal(100 + first, read.TachographId);
        Assert.Equal(new byte[] { 1, 2, (byte)first }, read.Data);
        var readRaw = await m_mapper.GetRawAsync(Session, rest[2]);
        Assert.Equal(new DateTime(2026, 1, 2, 3, 12, 5), readRaw.CreateDate);
        Assert.True(m_mapper.Exists(Session, last));
        Assert.True(m_mapper.ExistsRaw(Session, rest[0]));

        // This is the order paging must follow: page 1 of size 2 is the two highest ids and page 3
        // holds only the lowest.
        var newestFirst = new[] { first, last }.Concat(rest).OrderByDescending(id => id).ToList();
        Assert.Equal(newestFirst.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(e => e.Id));
        Assert.Equal(newestFirst.Skip(4), m_mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, m_mapper.GetEnumerator(Session).Count());
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public void RejectsBadArgumentsAndAnswersForUnknownIds()
    {
        // An unknown id gives false and null rather than an exception.
        Assert.False(m_mapper.Exists(Session, 42));
        Assert.Null(m_mapper.Get(Session, 42));
        // Zero ids are refused, and so is page 0, since pages count from 1.
        Assert.Throws<ArgumentOutOfRangeException>(() => m_mapper.GetNextIds(Session, 0, CancellationToken.None));
        // ToList enumerates the page, so the exception surfaces inside the lambda even if the page
        // is built lazily.
        Assert.Throws<ArgumentOutOfRangeException>(() => m_mapper.GetEnumeratorPage(Session, 0, 10).ToList());
    }
}
