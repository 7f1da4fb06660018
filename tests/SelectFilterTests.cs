/*
 * Checks select filters built from the PostgreSQL schema. A filter names one object and one field
 * value. Enumeration, paging and counting must return only matching rows, and for tasks only
 * available ones. Creating a filter on a field that cannot be filtered, or passing a filter built
 * for another object to a mapper, must throw ArgumentException.
 */
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;
using SydeVia.Wattle3.Mappers.PostgreSql;
using Xunit;

namespace SydeVia.Tachograph.Processing.Tests;

public sealed class SelectFilterTests : DatabaseTest
{
    /// <summary>
    /// The factory validates field names against the same schema the mappers use.
    /// </summary>
    private readonly PostgreSqlMapperSelectFilterFactory m_factory = new(context: new PostgreSqlMapperSelectFilterContext(schema: PostgreSqlSchemaQueriesProvider.Schema));

    public SelectFilterTests(TestDatabase database) : base(database)
    {
    }

    /// <summary>
    /// Builds a filter matching rows whose field equals value. The value's CLR type is passed as
    /// given, so callers match the column's type.
    /// </summary>
    private IPostgreSqlMapperSelectFilter Filter(Guid objectId, string field, object value)
    {
        return m_factory.Create(objectId, new Dictionary<string, object> { [field] = value });
    }

    [Fact]
    public void ListsAndCountsOnlyTheRowsThatMatchTheFilter()
    {
        var log = Mapper<IMapperSystemLog>(WellknownMappers.SystemLog);
        // Code = id % 2 gives code 1 to ids 1, 3 and 5, and code 0 to ids 2 and 4.
        log.BulkInsert(Session, Enumerable.Range(1, 5).Select(id => new SystemLogDtoNew
        {
            Id = id, CreateDate = new DateTime(2026, 1, 1), Code = id % 2, Type = 1, Message = "message", Data = "data",
        }).ToList());
        var odd = Filter(WellknownMappers.SystemLog, "Code", 1);
        Assert.Equal(new long[] { 1, 3, 5 }, log.GetEnumerator(Session, odd).Select(e => e.Id).OrderBy(id => id));
        // The filtered page keeps the descending Id order: of 5, 3, 1, page 1 of size 2 is 5 and
        // 3.
        Assert.Equal(new long[] { 5, 3 }, log.GetEnumeratorPage(Session, 1, 2, odd).Select(e => e.Id));
        Assert.Equal(3, log.GetCount(Session, odd));

        var profiles = Mapper<IMapperTachographCustomerProfile>(WellknownMappers.TachographCustomerProfile);
        profiles.BulkInsert(Session, Enumerable.Range(1, 4).Select(id => new TachographCustomerProfileDtoNew
        {
            Id = id, CreateDate = new DateTime(2026, 1, 1), ModificationDate = new DateTime(2026, 1, 1), CustomerId = id < 3 ? 10 : 20, Profile = "{}", TachographId = 1,
        }).ToList());
        // CustomerId is 10 for ids 1 and 2 and 20 for ids 3 and 4. The value is passed as a long.
        var customer20 = Filter(WellknownMappers.TachographCustomerProfile, "CustomerId", 20L);
        Assert.Equal(new long[] { 3, 4 }, profiles.GetEnumerator(Session, customer20).Select(e => e.Id).OrderBy(id => id));
        Assert.Equal(new long[] { 4 }, profiles.GetEnumeratorPage(Session, 1, 1, customer20).Select(e => e.Id));
        Assert.Equal(2, profiles.GetCount(Session, customer20));
    }

    [Fact]
    public void FilteredTasksAreStillOnlyTheAvailableOnes()
    {
        var tasks = Mapper<IMapperTask>(WellknownMappers.Task);
        // State 1 goes to ids 1, 2 and 3, but id 2 is not available. The filter therefore must
        // yield 1 and 3 only.
        tasks.BulkInsert(Session, Enumerable.Range(1, 4).Select(id => new TaskDtoNew
        {
            Id = id, Available = id != 2, CreateDate = new DateTime(2026, 1, 1), ModificationDate = new DateTime(2026, 1, 1),
            State = (short)(id < 4 ? 1 : 2), Data = new byte[] { 0 },
        }).ToList());
        var state1 = Filter(WellknownMappers.Task, "State", (short)1);
        Assert.Equal(new long[] { 1, 3 }, tasks.GetEnumerator(Session, state1).Select(e => e.Id).OrderBy(id => id));
        // A page of size 10 holds both matches, still newest first.
        Assert.Equal(new long[] { 3, 1 }, tasks.GetEnumeratorIdentitiesPage(Session, 1, 10, state1));
        Assert.Equal(2, tasks.GetCount(Session, state1));
    }

    [Fact]
    public void RefusesFieldsThatCannotBeFilteredOnAndFiltersOfAnotherObject()
    {
        Assert.Throws<ArgumentException>(() => Filter(WellknownMappers.SystemLog, "Data", "data"));
        // Data and Revision both exist on SystemLog but are refused as filter fields.
        Assert.Throws<ArgumentException>(() => Filter(WellknownMappers.SystemLog, "Revision", 1L));

        var log = Mapper<IMapperSystemLog>(WellknownMappers.SystemLog);
        var ofCustomer = Filter(WellknownMappers.Customer, "Login", "login");
        // ToList forces the enumeration, so the exception surfaces inside the assertion.
        Assert.Throws<ArgumentException>(() => log.GetEnumerator(Session, ofCustomer).ToList());
        Assert.Throws<ArgumentException>(() => log.GetCount(Session, ofCustomer));
    }
}
