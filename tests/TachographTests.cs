/*
 * Exercises the tachograph mapper against the shared test database. Ids are drawn from the mapper,
 * rows are written through New, NewAsync and BulkInsert, then read back, checked for existence,
 * updated under a revision check, paged and counted. NewTachograph builds each insert from an id
 * and a minute, so every stored value can be predicted. Changed copies a stored row and replaces
 * only the modification date and the two customer references. DatabaseTest empties every table
 * before each test, so the later tests can insert fixed ids 1 to 3 without clashing.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class TachographTests : DatabaseTest
{
    private readonly IMapperTachograph m_mapper;

    public TachographTests(TestDatabase database) : base(database)
    {
        // Mapper looks the mapper up by id in the Mappers registry and casts it, so a mismatched
        // interface fails here with an invalid cast.
        m_mapper = Mapper<IMapperTachograph>(WellknownMappers.Tachograph);
    }

    // Tachograph's dates are timestamptz, so they are handed over as Utc.
    private static DateTime Utc(int minute) => new DateTime(2026, 1, 2, 3, minute, 5, DateTimeKind.Utc);

    /// <summary>
    /// Every value derives from id and minute, so a row read back can be checked field by field.
    /// For example, id 3 at minute 10 gives dates at minutes 10 and 11, serial number 1003 and
    /// display numbers S1-3 and S2-3. The customer references default to 70 and 80, and an explicit
    /// null is passed through as null.
    /// </summary>
    private static TachographDtoNew NewTachograph(long id, int minute, long? customerProfileId = 70, long? customerId = 80) => new()
    {
        Id = id,
        CreateDate = Utc(minute),
        ModificationDate = Utc(minute + 1),
        SerialNumber = 1000 + id,
        SerialDisplayNumber1 = "S1-" + id,
        SerialDisplayNumber2 = "S2-" + id,
        CustomerProfileId = customerProfileId,
        CustomerId = customerId,
    };

    /// <summary>
    /// Keeps the stored id and revision, which the update is checked against, and all other stored
    /// values, replacing only the modification date and the customer references.
    /// </summary>
    private static TachographDtoChanged Changed(TachographDtoActual stored, int minute, long? customerProfileId, long? customerId) => new()
    {
        Id = stored.Id,
        Revision = stored.Revision,
        CreateDate = stored.CreateDate,
        ModificationDate = Utc(minute),
        SerialNumber = stored.SerialNumber,
        SerialDisplayNumber1 = stored.SerialDisplayNumber1,
        SerialDisplayNumber2 = stored.SerialDisplayNumber2,
        CustomerProfileId = customerProfileId,
        CustomerId = customerId,
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsTachographs()
    {
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        // The three calls must never hand out the same id twice, so one id, three ids and one
        // async id give five distinct values.
        Assert.Equal(5, rest.Append(first).Append(last).Distinct().Count());

        Assert.Equal(Constants.StartRevision, m_mapper.New(Session, NewTachograph(first, 1)).Revision);
        await m_mapper.NewAsync(Session, NewTachograph(last, 2));
        // Bulk rows get minutes 10, 11 and 12 by index, so rest[1] has dates at minutes 11 and 12,
        // as checked below.
        m_mapper.BulkInsert(Session, rest.Select((id, i) => NewTachograph(id, 10 + i)).ToList());

        var read = m_mapper.Get(Session, first);
        Assert.Equal((Constants.StartRevision, Utc(1), Utc(2), 1000 + first, "S1-" + first, "S2-" + first, (long?)70, (long?)80),
            (read.Revision, read.CreateDate, read.ModificationDate, read.SerialNumber, read.SerialDisplayNumber1, read.SerialDisplayNumber2, read.CustomerProfileId, read.CustomerId));
        var bulk = await m_mapper.GetRawAsync(Session, rest[1]);
        Assert.Equal((Constants.StartRevision, Utc(11), Utc(12), 1000 + rest[1], "S1-" + rest[1], "S2-" + rest[1], (long?)70, (long?)80),
            (bulk.Revision, bulk.CreateDate, bulk.ModificationDate, bulk.SerialNumber, bulk.SerialDisplayNumber1, bulk.SerialDisplayNumber2, bulk.CustomerProfileId, bulk.CustomerId));
        Assert.True(m_mapper.Exists(Session, last));
        Assert.True(m_mapper.ExistsRaw(Session, rest[0]));
        Assert.False(m_mapper.Exists(Session, last + 100));
        Assert.True(m_mapper.ExistsRevision(Session, first, read.Revision));

        var change = Changed(read, 30, 71, 81);
        // Update returns the new revision. Afterwards the old revision no longer matches, and a
        // second update built from the stale read throws and leaves the modification date from the
        // first update.
        var updated = m_mapper.Update(Session, change);
        var stored = m_mapper.GetRaw(Session, first);
        Assert.Equal((updated.Revision, Utc(30), (long?)71, (long?)81), (stored.Revision, stored.ModificationDate, stored.CustomerProfileId, stored.CustomerId));
        Assert.NotEqual(read.Revision, updated.Revision);
        Assert.False(m_mapper.ExistsRevision(Session, first, read.Revision));
        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, Changed(read, 40, 72, 82)));
        Assert.Equal(Utc(30), m_mapper.GetRaw(Session, first).ModificationDate);

        // Pages are ordered by descending id and numbered from 1: page 1 of size 2 holds the two
        // highest ids, page 2 the next two.
        var newestFirst = new[] { first, last }.Concat(rest).OrderByDescending(id => id).ToList();
        Assert.Equal(newestFirst.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(t => t.Id));
        Assert.Equal(newestFirst.Skip(2).Take(2), m_mapper.GetEnumeratorIdentitiesPage(Session, 2, 2));
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public void NewAndBulkInsertStoreTheSameDates()
    {
        // Both paths get the same Utc values, so the stored dates must match exactly, at minutes
        // 20 and 21.
        m_mapper.New(Session, NewTachograph(1, 20));
        m_mapper.BulkInsert(Session, new[] { NewTachograph(2, 20) });

        var viaNew = m_mapper.GetRaw(Session, 1);
        var viaBulk = m_mapper.GetRaw(Session, 2);
        Assert.Equal((Utc(20), Utc(21)), (viaNew.CreateDate, viaNew.ModificationDate));
        Assert.Equal((viaNew.CreateDate, viaNew.ModificationDate), (viaBulk.CreateDate, viaBulk.ModificationDate));
    }

    [Fact]
    public void CustomerReferencesRoundTripAsNull()
    {
        // Rows 1 and 2 are inserted without customer references; row 3 gets 70 and 80 and has them
        // cleared by Update, so null must survive all three paths.
        m_mapper.New(Session, NewTachograph(1, 1, null, null));
        m_mapper.BulkInsert(Session, new[] { NewTachograph(2, 2, null, null), NewTachograph(3, 3) });
        m_mapper.Update(Session, Changed(m_mapper.GetRaw(Session, 3), 4, null, null));

        foreach (var id in new long[] { 1, 2, 3 })
        {
            var read = m_mapper.GetRaw(Session, id);
            Assert.Null(read.CustomerProfileId);
            Assert.Null(read.CustomerId);
        }
    }
}
