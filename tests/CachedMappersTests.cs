/*
 * These tests check, against a real database, how Mappers behaves when its MappersContext turns on
 * the actual-state cache. For each listed entity, a Get after the first one is expected to give
 * the record it read before, even after plain SQL has changed the row. The entity
 * TachographEventTop is not in the list, so its mapper reads through to the database. Further
 * tests follow the Customer cache through New, GetRaw, Update and delete, check that the shared
 * switch turns every per-mapper setting off, and check that a context missing one cached mapper's
 * settings is refused. All of them read and write through the Session and Sql helpers that
 * DatabaseTest provides.
 */
using SydeVia.Tachograph.Processing.DataAccess.PostgreSql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;
using SydeVia.Wattle3.Caching;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Primitives;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class CachedMappersTests : DatabaseTest
{
    /// <summary>
    /// The cached entities, each with its table and one row of revision 1 and id 1.
    /// </summary>
    private static readonly (Guid Id, string Table, string Row)[] s_cached =
    {
        (WellknownMappers.Task, "Task", "(1, true, 1, now(), now(), 0, 0, '\\x00', NULL, 0, 0)"),
        (WellknownMappers.TachographCustomerProfile, "th_customer_profile", "(1, 1, now(), now(), NULL, 1, '{}', 1)"),
        (WellknownMappers.Customer, "Customer", "(1, 1, now(), now(), true, true, 'login', 'password', '{}')"),
        (WellknownMappers.Tachograph, "Tachograph", "(1, 1, now(), now(), 1, 'a', 'b', NULL, NULL)"),
        (WellknownMappers.TachographIdentitySnapshot, "th_identity_snapshot", "(1, 1, now(), now(), 1, NULL, 1, 1)"),
        (WellknownMappers.TachographNkmIdentitySnapshot, "th_nkmidentity_snapshot", "(1, 1, now(), now(), NULL, NULL, 1, 1)"),
        (WellknownMappers.TachographNavigationSnapshot, "th_navigation_snapshot", "(1, 1, now(), now(), NULL, '\\x00', 1, 1)"),
        (WellknownMappers.TachographNkmActivateSnapshot, "th_nkmactivate_snapshot", "(1, 1, now(), now(), NULL, NULL, 1, 1)"),
        (WellknownMappers.TachographNavigationAggregates, "th_navigation_aggregates", "(1, 1, now(), now(), NULL, '\\x00', 1, 1)"),
        (WellknownMappers.Driver, "driver", "(1, 1, now(), now(), 0, 0, 'driver')"),
        (WellknownMappers.DriverCard, "driver_card", "(1, 1, now(), 1, '\\x00', NULL)"),
        (WellknownMappers.DriverDddFile, "driver_ddd_file", "(1, 1, now(), 1, '\\x00')"),
        (WellknownMappers.DriverDddFileData, "driver_ddd_file_data", "(1, 1, now(), '\\x00', 1, 'file.ddd')"),
    };

    public CachedMappersTests(TestDatabase database) : base(database)
    {
    }

    /// <summary>
    /// Sets the shared Enabled switch as given and adds a default settings entry for each cached
    /// entity. The without argument leaves exactly one entity's entry out, which
    /// ContextWithoutTheSettingsOfACachedMapperIsRefused needs.
    /// </summary>
    private static MappersContext Context(bool enabled, Guid? without = null)
    {
        var context = new MappersContext { ExceptionPolicy = new MappersExceptionPolicy() };
        context.MappersCacheActualStateDtoSettings.Enabled.Value = enabled;
        // When without is null, comparing a Guid to a null Guid? is never equal, so every entity
        // gets its entry.
        foreach (var cached in s_cached.Where(c => c.Id != without))
        {
            context.MappersCacheActualStateDtoSettings.Mappers.Value[cached.Id] =
                new Setting<MemoryCacheMapperActualStateDtoSettings>(new MemoryCacheMapperActualStateDtoSettings());
        }
        return context;
    }

    private Mappers CachedMappers(MappersContext context)
    {
        return new Mappers(new MappersExceptionPolicy(), Database.ConnectionString, null, context: context);
    }

    /// <summary>
    /// Reads record 1 through the mapper's Get, changes its revision behind the mapper's back and reads it again.
    /// </summary>
    private long RevisionOfSecondGet(Mappers mappers, Guid mapperId, string table)
    {
        // The mapper types differ per entity, so dynamic lets this one helper call Get and read
        // Revision on each of them at run time.
        dynamic mapper = mappers.GetMapper(mapperId);
        Assert.Equal(1L, (long)mapper.Get(Session, 1L).Revision);
        // The UPDATE has no WHERE, so it changes every row. Each table holds only the row with id
        // 1, so it changes exactly the record that was just read. A result of 1 means the second
        // Get came from the cache; a result of 5 means it read the database.
        Sql($"UPDATE {table} SET Revision = 5");
        return (long)mapper.Get(Session, 1L).Revision;
    }

    [Fact]
    public void SwapsInACachedMapperForEachCachedEntity()
    {
        var mappers = CachedMappers(Context(enabled: true));
        foreach (var (id, table, row) in s_cached)
        {
            Sql($"INSERT INTO {table} VALUES {row}");
            // Expects 1: the cached mapper still answers with revision 1 although the row now
            // holds 5.
            Assert.Equal(1L, RevisionOfSecondGet(mappers, id, table));
        }

        Sql("INSERT INTO th_event_top VALUES (1, 1, now(), 1)");
        // This entity has no cache settings, so its second Get sees the revision 5 written by the
        // SQL.
        Assert.Equal(5L, RevisionOfSecondGet(mappers, WellknownMappers.TachographEventTop, "th_event_top"));
    }

    [Fact]
    public async Task CacheIsFilledByNewAndUpdateRefreshedByGetRawAndEvictedForAMissingRow()
    {
        var mapper = (IMapperCustomer)CachedMappers(Context(enabled: true)).GetMapper(WellknownMappers.Customer);
        var date = new DateTime(2026, 5, 6, 7, 8, 9);
        // New puts the record into the cache, so the Get below still sees "one" after SQL has
        // stored "two".
        mapper.New(Session, new CustomerDtoNew { Id = 1, CreateDate = date, ModificationDate = date, Login = "login", Password = "one", Profile = "{}" });
        Sql("UPDATE Customer SET Password = 'two'");
        Assert.Equal("one", mapper.Get(Session, 1).Password);

        // GetRaw reads the database. As the Get after it shows, GetRaw also puts "two" into the
        // cache, so the later SQL change to "three" stays unseen.
        Assert.Equal("two", (await mapper.GetRawAsync(Session, 1)).Password);
        Sql("UPDATE Customer SET Password = 'three'");
        var cached = mapper.Get(Session, 1);
        Assert.Equal("two", cached.Password);

        // Revision 1 still matches the stored row, because the SQL updates touched only Password.
        // Profile is flagged unchanged, so Update does not write it.
        var updated = mapper.Update(Session, new CustomerDtoChanged
        {
            Id = 1, Revision = 1, CreateDate = cached.CreateDate, ModificationDate = cached.ModificationDate, Login = "login",
            Password = new ChangeTracked<string>("four", true), Profile = new ChangeTracked<string>("{}", false),
        });
        // After the SQL sets "five", Get still gives "four" and the revision Update returned. This
        // shows Update stores its result in the cache.
        Sql("UPDATE Customer SET Password = 'five'");
        Assert.Equal(updated.Revision, mapper.Get(Session, 1).Revision);
        Assert.Equal("four", mapper.Get(Session, 1).Password);

        // Once the row is deleted, GetRaw finds nothing. The Get that follows also gives null, not
        // the cached "four", so a missing row evicts the record.
        Sql("DELETE FROM Customer");
        Assert.Null(mapper.GetRaw(Session, 1));
        Assert.Null(mapper.Get(Session, 1));
    }

    [Fact]
    public void SharedSwitchOffCachesNothingAndTurnsEachMapperOff()
    {
        var context = Context(enabled: false);
        var mappers = CachedMappers(context);
        // Building Mappers with the shared switch off sets Enabled to false in every per-mapper
        // setting, inside the context the caller owns.
        Assert.All(context.MappersCacheActualStateDtoSettings.Mappers.Value.Values, setting => Assert.False(setting.Value.Enabled.Value));

        Sql("INSERT INTO Customer VALUES (1, 1, now(), now(), true, true, 'login', 'password', '{}')");
        // With caching off, the second Get reads the revision 5 that the SQL wrote.
        Assert.Equal(5L, RevisionOfSecondGet(mappers, WellknownMappers.Customer, "Customer"));
    }

    [Fact]
    public void ContextWithoutTheSettingsOfACachedMapperIsRefused()
    {
        // The shared switch is on but DriverCard has no settings entry, so the Mappers constructor
        // throws. The message must name both the display name and the Guid.
        var exception = Assert.Throws<InvalidOperationException>(() => CachedMappers(Context(enabled: true, without: WellknownMappers.DriverCard)));
        Assert.Contains(WellknownMappers.GetDisplayName(WellknownMappers.DriverCard), exception.Message);
        Assert.Contains(WellknownMappers.DriverCard.ToString(), exception.Message);
    }
}
