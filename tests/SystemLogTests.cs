/*
 * Checks the system log mapper, which supports insert, read, existence, paging and counting but no
 * update. Ids are reserved in three ways, and the entries built from them are compared with what
 * reads return.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class SystemLogTests : DatabaseTest
{
    private readonly IMapperSystemLog m_mapper;

    public SystemLogTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperSystemLog>(WellknownMappers.SystemLog);
    }

    /// <summary>
    /// Every field derives from id, including a CreateDate shifted by id minutes and a JSON-like
    /// Data string.
    /// </summary>
    private static SystemLogDtoNew Entry(long id) => new()
    {
        Id = id,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5).AddMinutes(id),
        Code = 100 + (int)id,
        Type = 200 + (int)id,
        Message = "message " + id,
        Data = "{\"id\":" + id + "}",
    };

    [Fact]
    public async Task StoresReadsListsAndCountsEntries()
    {
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        // GetNextIds must return exactly the requested number of ids.
        Assert.Equal(3, rest.Count);
        var ids = rest.Append(first).Append(last).Distinct().OrderByDescending(id => id).ToList();
        Assert.Equal(5, ids.Count);

        m_mapper.New(Session, Entry(first));
        await m_mapper.NewAsync(Session, Entry(last));
        m_mapper.BulkInsert(Session, rest.Select(Entry).ToList());

        // Equivalent is not strict here because the read row carries members such as Revision that
        // the new-entry object lacks.
        Assert.Equivalent(Entry(first), m_mapper.Get(Session, first));
        Assert.Equivalent(Entry(last), await m_mapper.GetRawAsync(Session, last));
        Assert.Equivalent(Entry(rest[2]), m_mapper.GetRaw(Session, rest[2]));
        Assert.True(m_mapper.Exists(Session, rest[0]));
        Assert.False(m_mapper.Exists(Session, -1));
        Assert.Equal(ids.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(e => e.Id));
        // Page 3 of size 2 over five ids sorted descending leaves only the last, smallest one.
        Assert.Equal(ids.Skip(4), m_mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, m_mapper.GetCount(Session));
    }
}
