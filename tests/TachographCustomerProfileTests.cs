/*
 * Checks the customer profile mapper. Rows go in with optional close dates and are read back field
 * by field. Updates write CloseDate and Profile only when their ChangeTracked flag is set, while
 * ModificationDate is always written. A stale revision is rejected. Time values come from At, so
 * expected rows are stated as minute offsets.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class TachographCustomerProfileTests : DatabaseTest
{
    private const string ProfileA = "{\"plan\": \"a\"}";
    private const string ProfileB = "{\"plan\": \"b\"}";

    private readonly IMapperTachographCustomerProfile m_mapper;

    public TachographCustomerProfileTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperTachographCustomerProfile>(WellknownMappers.TachographCustomerProfile);
    }

    /// <summary>
    /// Varies only the minute of a fixed timestamp; minutes above 59 would throw, so offsets stay
    /// small.
    /// </summary>
    private static DateTime At(int minute) => new DateTime(2026, 1, 2, 3, minute, 5);

    /// <summary>
    /// ModificationDate is one minute after CreateDate, and the customer and tachograph ids are
    /// offset from id by 80 and 90.
    /// </summary>
    private static TachographCustomerProfileDtoNew NewProfile(long id, int minute, DateTime? closeDate) => new()
    {
        Id = id,
        CreateDate = At(minute),
        ModificationDate = At(minute + 1),
        CloseDate = closeDate,
        CustomerId = 80 + id,
        Profile = ProfileA,
        TachographId = 90 + id,
    };

    /// <summary>
    /// Copies the untracked fields from stored, so any difference after Update comes from
    /// ModificationDate or a flagged field.
    /// </summary>
    private static TachographCustomerProfileDtoChanged Changed(TachographCustomerProfileDtoActual stored, int minute,
        ChangeTracked<DateTime?> closeDate, ChangeTracked<string> profile) => new()
    {
        Id = stored.Id,
        Revision = stored.Revision,
        CreateDate = stored.CreateDate,
        ModificationDate = At(minute),
        CloseDate = closeDate,
        CustomerId = stored.CustomerId,
        Profile = profile,
        TachographId = stored.TachographId,
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsProfiles()
    {
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        Assert.Equal(5, rest.Append(first).Append(last).Distinct().Count());

        // A freshly inserted row carries Constants.StartRevision.
        Assert.Equal(Constants.StartRevision, m_mapper.New(Session, NewProfile(first, 1, At(50))).Revision);
        await m_mapper.NewAsync(Session, NewProfile(last, 2, At(51)));
        // Bulk rows get minutes 10, 11 and 12 by position, so rest[1] was created at minute 11 and
        // modified at minute 12.
        m_mapper.BulkInsert(Session, rest.Select((id, i) => NewProfile(id, 10 + i, At(52))).ToList());

        var read = m_mapper.Get(Session, first);
        Assert.Equal((Constants.StartRevision, At(1), At(2), (DateTime?)At(50), 80 + first, ProfileA, 90 + first),
            (read.Revision, read.CreateDate, read.ModificationDate, read.CloseDate, read.CustomerId, read.Profile, read.TachographId));
        var bulk = await m_mapper.GetRawAsync(Session, rest[1]);
        Assert.Equal((Constants.StartRevision, At(11), At(12), (DateTime?)At(52), 80 + rest[1], ProfileA, 90 + rest[1]),
            (bulk.Revision, bulk.CreateDate, bulk.ModificationDate, bulk.CloseDate, bulk.CustomerId, bulk.Profile, bulk.TachographId));
        Assert.True(m_mapper.Exists(Session, last));
        Assert.True(m_mapper.ExistsRaw(Session, rest[0]));
        Assert.False(m_mapper.Exists(Session, last + 100));
        Assert.True(m_mapper.ExistsRevision(Session, first, read.Revision));

        // Both flags are set, so the new close date and ProfileB are written along with minute 30.
        var updated = m_mapper.Update(Session, Changed(read, 30, new(At(53), true), new(ProfileB, true)));
        var stored = m_mapper.GetRaw(Session, first);
        Assert.Equal((updated.Revision, At(30), (DateTime?)At(53), ProfileB), (stored.Revision, stored.ModificationDate, stored.CloseDate, stored.Profile));
        Assert.NotEqual(read.Revision, updated.Revision);
        Assert.False(m_mapper.ExistsRevision(Session, first, read.Revision));
        // read still holds the old revision, so this update is rejected and ModificationDate stays
        // at minute 30.
        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, Changed(read, 40, new(null, true), new(ProfileA, true))));
        Assert.Equal(At(30), m_mapper.GetRaw(Session, first).ModificationDate);

        var newestFirst = new[] { first, last }.Concat(rest).OrderByDescending(id => id).ToList();
        Assert.Equal(newestFirst.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(p => p.Id));
        // Page 2 of size 2 holds the third and fourth highest ids.
        Assert.Equal(newestFirst.Skip(2).Take(2), m_mapper.GetEnumeratorIdentitiesPage(Session, 2, 2));
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public void UpdateWritesCloseDateAndProfileOnlyWhenChanged()
    {
        var stored = m_mapper.New(Session, NewProfile(1, 1, At(50)));

        // With both flags clear, CloseDate and Profile keep their stored values, though
        // ModificationDate still moves to minute 2.
        m_mapper.Update(Session, Changed(stored, 2, new(null, false), new(ProfileB, false)));
        var kept = m_mapper.GetRaw(Session, 1);
        Assert.Equal(((DateTime?)At(50), ProfileA, At(2)), (kept.CloseDate, kept.Profile, kept.ModificationDate));

        // Using kept, which has the current revision, avoids a stale rejection. A flagged null
        // clears CloseDate.
        m_mapper.Update(Session, Changed(kept, 3, new(null, true), new(ProfileB, true)));
        var changed = m_mapper.GetRaw(Session, 1);
        Assert.Equal(((DateTime?)null, ProfileB), (changed.CloseDate, changed.Profile));
    }

    [Fact]
    public void CloseDateRoundTripsAsNull()
    {
        // A null CloseDate must survive both the single and the bulk insert path.
        m_mapper.New(Session, NewProfile(1, 1, null));
        m_mapper.BulkInsert(Session, new[] { NewProfile(2, 2, null) });

        Assert.Null(m_mapper.GetRaw(Session, 1).CloseDate);
        Assert.Null(m_mapper.GetRaw(Session, 2).CloseDate);
    }
}
