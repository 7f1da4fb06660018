/*
 * Checks the mapper registry and two shared services. Every well-known mapper id must resolve to a
 * mapper reporting that id, implementing the matching interface and present in the PostgreSQL
 * schema. GetSystemSettings must turn the SystemSetting table into a lookup by Guid. Bulk inserts
 * of table partitions must store their fields as given.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class MappersTests : DatabaseTest
{
    public MappersTests(TestDatabase database) : base(database)
    {
    }

    /// <summary>
    /// Pairs each well-known mapper id with the interface its mapper must implement.
    /// </summary>
    public static TheoryData<Guid, Type> Registered => new()
    {
        { WellknownMappers.ChangeTracker, typeof(IMapperChangeTracker) },
        { WellknownMappers.Customer, typeof(IMapperCustomer) },
        { WellknownMappers.SystemLog, typeof(IMapperSystemLog) },
        { WellknownMappers.TablePartition, typeof(IMapperTablePartition) },
        { WellknownMappers.Task, typeof(IMapperTask) },
        { WellknownMappers.Tachograph, typeof(IMapperTachograph) },
        { WellknownMappers.TachographCustomerProfile, typeof(IMapperTachographCustomerProfile) },
        { WellknownMappers.TachographEventTop, typeof(IMapperTachographEventTop) },
        { WellknownMappers.TachographIdentityEvent, typeof(IMapperTachographIdentityEvent) },
        { WellknownMappers.TachographNkmIdentityEvent, typeof(IMapperTachographNkmIdentityEvent) },
        { WellknownMappers.TachographNavigationEvent, typeof(IMapperTachographNavigationEvent) },
        { WellknownMappers.TachographNkmActivateEvent, typeof(IMapperTachographNkmActivateEvent) },
        { WellknownMappers.TachographIdentitySnapshot, typeof(IMapperTachographIdentitySnapshot) },
        { WellknownMappers.TachographNkmIdentitySnapshot, typeof(IMapperTachographNkmIdentitySnapshot) },
        { WellknownMappers.TachographNavigationSnapshot, typeof(IMapperTachographNavigationSnapshot) },
        { WellknownMappers.TachographNkmActivateSnapshot, typeof(IMapperTachographNkmActivateSnapshot) },
        { WellknownMappers.TachographNavigationAggregates, typeof(IMapperTachographNavigationAggregates) },
        { WellknownMappers.TachographNavigationAggregatesLog, typeof(IMapperTachographNavigationAggregatesLog) },
        { WellknownMappers.Driver, typeof(IMapperDriver) },
        { WellknownMappers.CustomerDriver, typeof(IMapperCustomerDriver) },
        { WellknownMappers.DriverCard, typeof(IMapperDriverCard) },
        { WellknownMappers.DriverDddFile, typeof(IMapperDriverDddFile) },
        { WellknownMappers.DriverDddFileData, typeof(IMapperDriverDddFileData) },
    };

    [Fact]
    public void RegistersEveryMapperOfTheSchemaUnderItsId()
    {
        // Pins the list at 23 rows, so adding or dropping a row without updating this number
        // fails.
        Assert.Equal(23, Registered.Count());
        foreach (var row in Registered)
        {
            var (id, mapperInterface) = ((Guid)row[0], (Type)row[1]);
            var mapper = Mappers.GetMapper(id);
            Assert.Equal(id, mapper.MapperId);
            Assert.IsAssignableFrom(mapperInterface, mapper);
            // The schema must also list an object under the same id, tying the registry to the
            // schema objects.
            Assert.Contains(PostgreSqlSchemaQueriesProvider.Schema.Objects, o => o.Id == id);
        }
    }

    [Fact]
    public void ReadsSystemSettings()
    {
        // With no rows the result is empty, not an error.
        Assert.Empty(Mappers.GetSystemSettings(Session));

        var first = Guid.NewGuid();
        var second = Guid.NewGuid();
        // The rows are written with raw SQL, not through a mapper, and the Guids are formatted
        // straight into the text.
        Sql($"INSERT INTO SystemSetting (Id, Value) VALUES ('{first}', 'one'), ('{second}', 'two')");
        var settings = Mappers.GetSystemSettings(Session);
        Assert.Equal(2, settings.Count);
        Assert.Equal("one", settings[first]);
        Assert.Equal("two", settings[second]);

        // The table accepts a second row with an existing Id. Reading the settings must then throw
        // ArgumentException instead of picking one value.
        Sql($"INSERT INTO SystemSetting (Id, Value) VALUES ('{first}', 'again')");
        Assert.Throws<ArgumentException>(() => Mappers.GetSystemSettings(Session));
    }

    [Fact]
    public async Task StoresTablePartitionsInBulk()
    {
        var mapper = Mapper<IMapperTablePartition>(WellknownMappers.TablePartition);
        // Bounds derive from id: group range id*10 to id*10+10 and id range id*100 to id*100+100.
        // The upper bounds are exclusive, as their names say.
        TablePartitionDtoNew Partition(long id) => new()
        {
            Id = id,
            CreateDate = new DateTime(2026, 3, 4, 5, 6, 7),
            TableName = "th_identity_event",
            PartitionName = $"th_identity_event_{id}",
            Day = new DateTime(2026, 3, 4),
            MinGroupId = id * 10,
            MaxNotIncludeGroupId = id * 10 + 10,
            MinId = id * 100,
            MaxNotIncludeId = id * 100 + 100,
        };

        mapper.BulkInsert(Session, new[] { Partition(1), Partition(2) });
        await mapper.BulkInsertAsync(Session, new[] { Partition(3) });

        // COUNT(*) yields a bigint in PostgreSQL, hence the long literal.
        Assert.Equal(3L, Scalar("SELECT COUNT(*) FROM TablePartition"));
        // For id 2, MinId is 200 and MaxNotIncludeId is 300. Day is concatenated in its date-only
        // text form.
        Assert.Equal("th_identity_event_2|2026-03-04|200|300", Scalar(
            "SELECT PartitionName || '|' || Day || '|' || MinId || '|' || MaxNotIncludeId FROM TablePartition WHERE Id = 2"));
    }
}
