/*
 * These tests run the Customer mapper against the database: ids, New, NewAsync, bulk inserts,
 * reads, paging and counts. They also pin down Update's rules. Update writes only the fields whose
 * ChangeTracked flag is set and never writes Login. It always writes ModificationDate and raises
 * the revision, after which the old revision no longer exists. An update carrying a stale revision
 * throws InvalidOperationException and leaves the row untouched.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class CustomerTests : DatabaseTest
{
    private readonly IMapperCustomer m_mapper;

    public CustomerTests(TestDatabase database) : base(database)
    {
        m_mapper = Mapper<IMapperCustomer>(WellknownMappers.Customer);
    }

    /// <summary>
    /// The ModificationDate second is id % 60, so id 75, for example, gives 15 seconds.
    /// </summary>
    private static CustomerDtoNew NewCustomer(long id) => new()
    {
        Id = id,
        CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
        ModificationDate = new DateTime(2026, 1, 2, 3, 4, (int)id % 60),
        Activated = false,
        Enabled = true,
        Login = "login" + id,
        Password = "password" + id,
        Profile = "{\"n\": " + id + "}",
    };

    // A change of every field; the flags say which of them the update is to write.
    private static CustomerDtoChanged Changed(CustomerDtoActual row, bool activated, bool enabled, bool password, bool profile) => new()
    {
        Id = row.Id,
        Revision = row.Revision,
        CreateDate = row.CreateDate,
        ModificationDate = new DateTime(2026, 2, 3, 4, 5, 6),
        Activated = new ChangeTracked<bool>(!row.Activated, activated),
        Enabled = new ChangeTracked<bool>(!row.Enabled, enabled),
        Login = "other",
        Password = new ChangeTracked<string>("secret", password),
        Profile = new ChangeTracked<string>("{\"changed\": true}", profile),
    };

    [Fact]
    public async Task StoresReadsUpdatesListsAndCountsCustomers()
    {
        var first = m_mapper.GetNextId(Session);
        var rest = m_mapper.GetNextIds(Session, 3, CancellationToken.None);
        var last = await m_mapper.GetNextIdAsync(Session);
        Assert.Equal(5, rest.Append(first).Append(last).Distinct().Count());

        var created = m_mapper.New(Session, NewCustomer(first));
        await m_mapper.NewAsync(Session, NewCustomer(last));
        m_mapper.BulkInsert(Session, rest.Take(2).Select(NewCustomer).ToList());
        await m_mapper.BulkInsertAsync(Session, new[] { NewCustomer(rest[2]) });

        // With strict, the record that New returns must match the one Get reads back member for
        // member.
        Assert.Equivalent(created, m_mapper.Get(Session, first), strict: true);
        // A row stored by BulkInsertAsync comes back at revision 1 with every field exactly as
        // given.
        Assert.Equivalent(new CustomerDtoActual
        {
            Id = rest[2], Revision = 1, CreateDate = new DateTime(2026, 1, 2, 3, 4, 5),
            ModificationDate = new DateTime(2026, 1, 2, 3, 4, (int)rest[2] % 60), Activated = false, Enabled = true,
            Login = "login" + rest[2], Password = "password" + rest[2], Profile = "{\"n\": " + rest[2] + "}",
        }, await m_mapper.GetRawAsync(Session, rest[2]), strict: true);
        Assert.True(m_mapper.Exists(Session, rest[0]));
        Assert.True(m_mapper.ExistsRevision(Session, last, 1));

        // Activated and Password are written; Enabled, Profile and Login keep their stored values.
        var updated = m_mapper.Update(Session, Changed(created, activated: true, enabled: false, password: true, profile: false));
        Assert.True(updated.Revision > created.Revision);
        Assert.True(m_mapper.ExistsRevision(Session, first, updated.Revision));
        // The revision the row was created with is no longer stored once the update has raised it.
        Assert.False(m_mapper.ExistsRevision(Session, first, created.Revision));
        var stored = m_mapper.GetRaw(Session, first);
        Assert.Equal(new DateTime(2026, 2, 3, 4, 5, 6), stored.ModificationDate);
        // Activated flips to true because it is flagged. Enabled stays true because it is not
        // flagged. Login keeps its value although "other" was sent. Password becomes "secret", and
        // Profile keeps its first value.
        Assert.Equal((true, true, "login" + first, "secret", "{\"n\": " + first + "}"),
            (stored.Activated, stored.Enabled, stored.Login, stored.Password, stored.Profile));

        // Pages are ordered by id, highest first. Page 3 of size 2 holds only the fifth id.
        var newestFirst = rest.Append(first).Append(last).OrderByDescending(id => id).ToList();
        Assert.Equal(newestFirst.Take(2), m_mapper.GetEnumeratorPage(Session, 1, 2).Select(c => c.Id));
        Assert.Equal(newestFirst.Skip(4), m_mapper.GetEnumeratorIdentitiesPage(Session, 3, 2));
        Assert.Equal(5, m_mapper.GetEnumerator(Session).Count());
        Assert.Equal(5, m_mapper.GetCount(Session));
    }

    [Fact]
    public async Task UpdateWritesProfileAndEnabledOnlyWhenChangedAndNeverLogin()
    {
        var created = m_mapper.New(Session, NewCustomer(1));

        // Only Enabled and Profile are flagged here. Enabled flips from true to false, while
        // Activated and Password keep their values.
        var updated = await m_mapper.UpdateAsync(Session, Changed(created, activated: false, enabled: true, password: false, profile: true));

        var stored = m_mapper.GetRaw(Session, 1);
        Assert.Equal(updated.Revision, stored.Revision);
        Assert.Equal((false, false, "login1", "password1", "{\"changed\": true}"),
            (stored.Activated, stored.Enabled, stored.Login, stored.Password, stored.Profile));
    }

    [Fact]
    public void UpdateWithStaleRevisionThrowsAndLeavesRowAsItWas()
    {
        var created = m_mapper.New(Session, NewCustomer(1));
        // This first update moves the stored revision past created.Revision.
        m_mapper.Update(Session, Changed(created, true, true, true, true));
        var before = m_mapper.GetRaw(Session, 1);

        var stale = Changed(before, true, true, true, true);
        // The revision is set back to the one the first update replaced, so Update finds the
        // record stale and throws.
        stale.Revision = created.Revision;
        Assert.Throws<InvalidOperationException>(() => m_mapper.Update(Session, stale));

        // With strict, the row read after the failed update must equal the one read before it in
        // every member.
        Assert.Equivalent(before, m_mapper.GetRaw(Session, 1), strict: true);
    }
}
