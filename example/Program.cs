// Stores one customer through the registered mapper in the database that BACKEND_DB names and reads it back.
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;
using SydeVia.Wattle3.Mappers;

// The ?? throw ends the program before any mapper is built when BACKEND_DB is unset.
var connectionString = Environment.GetEnvironmentVariable("BACKEND_DB")
    ?? throw new InvalidOperationException("Set BACKEND_DB to an Npgsql connection string.");

var mappers = new Mappers(new MappersExceptionPolicy(), connectionString, timeService: null);
using var session = mappers.OpenSession();
// The explicit cast throws InvalidCastException if the mapper registered under Customer does not
// implement IMapperCustomer.
var customers = (IMapperCustomer)mappers.GetMapper(WellknownMappers.Customer);

var id = customers.GetNextId(session);
// One DateTime.Now serves both dates, so a new record starts with CreateDate equal to
// ModificationDate.
var now = DateTime.Now;
// The id feeds both Id and Login: id 42 gives login customer42.
customers.New(session, new CustomerDtoNew
{
    Id = id,
    CreateDate = now,
    ModificationDate = now,
    Activated = true,
    Enabled = true,
    Login = $"customer{id}",
    Password = "secret",
    Profile = "{\"language\": \"ru\"}",
});

var customer = customers.Get(session, id);
Console.WriteLine($"Customer {customer.Id}: login {customer.Login}, revision {customer.Revision}, created {customer.CreateDate:yyyy-MM-dd HH:mm:ss}, profile {customer.Profile}");
