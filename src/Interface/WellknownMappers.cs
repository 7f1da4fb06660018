/*
 * Holds a fixed Guid per mapper and resolves a Guid to the description of the schema object with
 * the same id, read from PostgreSqlSchemaQueriesProvider.Schema. The fields are static readonly
 * Guids, which C# cannot use as attribute arguments. For that reason MapperChangeTracker and
 * MapperTablePartition repeat these values as strings in MapperImplementation while passing the
 * field itself to the base constructor, and the two hold the same value.
 */
using SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The ids of the mappers, equal to the ids of their domain objects in the schema.
    /// </summary>
    public static class WellknownMappers
    {
        public static readonly Guid ChangeTracker = new Guid("ecc8959f-6398-4d8d-8445-a343c24b77e8");
        public static readonly Guid Customer = new Guid("6aa1db80-8b57-4d33-b4d6-e1289c4ce62e");
        public static readonly Guid SystemLog = new Guid("7b65a3f6-32bf-4df2-9463-bf98b2fd9b03");
        public static readonly Guid TablePartition = new Guid("1320614d-06cf-40ea-b6f2-7726fc1518c7");
        public static readonly Guid Task = new Guid("986dd31b-b3f5-407f-b5c6-cf1fa6d5acf6");
        public static readonly Guid Tachograph = new Guid("8941dab4-cd94-4853-96c0-efcc4bc0a35d");
        public static readonly Guid TachographCustomerProfile = new Guid("b6ee6285-b51e-4304-a67e-c141b886aead");
        public static readonly Guid TachographEventTop = new Guid("b7b67754-d562-4b8f-b39a-7861d2ead875");
        public static readonly Guid TachographIdentityEvent = new Guid("1a3a3c5b-88aa-4998-9ec2-1fdbf5c0b73e");
        public static readonly Guid TachographNkmIdentityEvent = new Guid("c818719d-2a30-4b87-b467-6dbb96042fa1");
        public static readonly Guid TachographNavigationEvent = new Guid("aa841bb6-24f1-4500-9fe2-2380202ad7bd");
        public static readonly Guid TachographNkmActivateEvent = new Guid("17ac73a4-fd4c-42c7-bc63-2e8082d4e3bf");
        public static readonly Guid TachographIdentitySnapshot = new Guid("609a1f18-2fb9-4cde-a524-4a8f54200e37");
        public static readonly Guid TachographNkmIdentitySnapshot = new Guid("a7fcf85f-f14e-46d1-a203-c021db0d7021");
        public static readonly Guid TachographNavigationSnapshot = new Guid("4385d775-12d1-4781-89e2-5dce968d5d68");
        public static readonly Guid TachographNkmActivateSnapshot = new Guid("d460e70a-58b6-4db2-9e18-c1f4a43cfa16");
        public static readonly Guid TachographNavigationAggregates = new Guid("31161274-433d-45e3-8ed5-667559e2dd0e");
        public static readonly Guid TachographNavigationAggregatesLog = new Guid("87803e5a-910e-43ce-adcb-257b8390893c");
        public static readonly Guid Driver = new Guid("015428e1-3027-4b3e-82bc-efb3afda74bc");
        public static readonly Guid CustomerDriver = new Guid("0aaeb6da-dff6-4168-ac95-3cf4c6176069");
        public static readonly Guid DriverCard = new Guid("2bb1acca-6334-41e4-a49c-9bcc1724b94a");
        public static readonly Guid DriverDddFile = new Guid("8ea70d88-361a-4127-935b-548675d67eb6");
        public static readonly Guid DriverDddFileData = new Guid("a7bb134e-4164-43e6-b784-d9fb3a0199f7");

        /// <summary>
        /// The description of the mapper's domain object in the schema; null for an unknown id.
        /// </summary>
        public static string GetDisplayName(Guid mapperId)
        {
            // Scans Schema.Objects in order on every call and keeps the first object whose Id
            // matches; ?. turns no match into null rather than an exception. For example,
            // GetDisplayName(WellknownMappers.TablePartition) returns the Description of the
            // object whose Id equals that field, and a Guid that matches no schema object returns
            // null.
            return PostgreSqlSchemaQueriesProvider.Schema.Objects.FirstOrDefault(o => o.Id == mapperId)?.Description;
        }
    }
}
