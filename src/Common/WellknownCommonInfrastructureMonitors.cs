/*
 * Gives each cached mapper and its actual-state cache a fixed Guid, and maps those Guids to
 * Russian display names. The fields come in pairs: a mapper id, then the id of that mapper's
 * cache, thirteen pairs in all. The dictionary is built once from these fields when the class is
 * first used, and GetDisplayName only reads from it.
 */
namespace SydeVia.Tachograph.Processing.Common
{
    /// <summary>
    /// The ids of the infrastructure monitors of the cached mappers and of their caches.
    /// </summary>
    public static class WellknownCommonInfrastructureMonitors
    {
        /// <summary>
        /// The ids are static readonly rather than const because C# has no Guid constants; each is
        /// parsed from its string once, when the type initializes. The dictionary keys are read
        /// from these fields, so editing a value here carries into the lookup with no second
        /// change.
        /// </summary>
        public static readonly Guid MapperTask = new Guid("466c6a13-c92f-4089-8433-4090ebbeb76f");
        /// <summary>
        /// A cache id is a separate Guid from its mapper's, so GetDisplayName tells the two apart
        /// and returns the cache's own name.
        /// </summary>
        public static readonly Guid MapperTaskCacheActualStateDto = new Guid("351f4f6e-3713-44ef-b34e-954d7d4605e2");
        public static readonly Guid MapperTachographCustomerProfile = new Guid("b1f75ab1-a0e7-4c8b-9f74-bd80c0610d68");
        public static readonly Guid MapperTachographCustomerProfileCacheActualStateDto = new Guid("84fd85f6-6559-46bf-970a-639f9fabb1c6");
        public static readonly Guid MapperCustomer = new Guid("acbeb278-bc8a-4707-9309-26ef12e4487a");
        public static readonly Guid MapperCustomerCacheActualStateDto = new Guid("8d8c0d90-42dc-45f6-8550-c08860e42768");
        public static readonly Guid MapperTachograph = new Guid("4c17d0ee-7822-41c7-8399-a9bc1feccc8d");
        public static readonly Guid MapperTachographCacheActualStateDto = new Guid("4cd0ea33-af46-4561-9831-1ce21c8d5e9e");
        public static readonly Guid MapperTachographIdentitySnapshot = new Guid("4eb4b54a-49f7-4276-8fb7-90ddcc925a59");
        public static readonly Guid MapperTachographIdentitySnapshotCacheActualStateDto = new Guid("4575cb33-868b-4245-9200-1a96a9b03f6a");
        public static readonly Guid MapperTachographNkmIdentitySnapshot = new Guid("d42dcea9-1477-4ca7-9587-9c6593f4dc34");
        public static readonly Guid MapperTachographNkmIdentitySnapshotCacheActualStateDto = new Guid("ccbbd607-d1ee-493c-aff3-62625e8ab9e7");
        public static readonly Guid MapperTachographNavigationSnapshot = new Guid("5fd62611-1cb4-41c9-bcc1-ff3c9e133871");
        public static readonly Guid MapperTachographNavigationSnapshotCacheActualStateDto = new Guid("91a47990-dc1c-412f-b3c2-445d1fea2426");
        public static readonly Guid MapperTachographNkmActivateSnapshot = new Guid("f73f9c87-3418-4715-a1ca-0adb7cc0f751");
        public static readonly Guid MapperTachographNkmActivateSnapshotCacheActualStateDto = new Guid("c8c24da8-642d-4db5-b819-79a4ebae4343");
        public static readonly Guid MapperTachographNavigationAggregates = new Guid("7fe5c281-974a-4fbb-939e-c300b91fc182");
        public static readonly Guid MapperTachographNavigationAggregatesCacheActualStateDto = new Guid("3705a4ef-686d-408b-86ed-b765adb4b34b");
        /// <summary>
        /// From here down, the ids belong to the driver mappers; as above, each is followed by its
        /// cache's id.
        /// </summary>
        public static readonly Guid MapperDriver = new Guid("44050ea5-4984-44bb-b199-9753aaadb5b1");
        public static readonly Guid MapperDriverCacheActualStateDto = new Guid("d63697e5-d6cd-4492-b070-069af9c70134");
        public static readonly Guid MapperDriverCard = new Guid("7343119e-44dd-4b84-94eb-e5f4b6063046");
        public static readonly Guid MapperDriverCardCacheActualStateDto = new Guid("549181cc-2146-4979-93bd-a6518f04f01e");
        public static readonly Guid MapperDriverDddFile = new Guid("09f41174-c5e9-43c3-a9b2-389db3461c71");
        public static readonly Guid MapperDriverDddFileCacheActualStateDto = new Guid("d2908a83-465f-4d2f-8e01-5ed21b640f7b");
        public static readonly Guid MapperDriverDddFileData = new Guid("c0ce053c-02fc-48e8-83cd-dd9cd5860935");
        /// <summary>
        /// This is the last pair. A new mapper needs both its Guid pair here and two entries in
        /// s_displayNames, or GetDisplayName returns null for it.
        /// </summary>
        public static readonly Guid MapperDriverDddFileDataCacheActualStateDto = new Guid("30390138-f9fa-41ea-9ed3-414e125aedbc");

        /// <summary>
        /// Static field initializers run in textual order, so this dictionary must stay below the
        /// Guid fields. Declared above them, every key would read Guid.Empty and the 26 assignments
        /// would collapse into one entry. The [key] = value form uses the indexer, so a repeated
        /// key overwrites the earlier name instead of throwing, and a copied Guid would hide one
        /// monitor's name with no error.
        /// </summary>
        private static readonly Dictionary<Guid, string> s_displayNames = new Dictionary<Guid, string>
        {
            [MapperTask] = "Маппер 'Задание'",
            [MapperTaskCacheActualStateDto] = "Кэш актуального состояния маппера 'Задание'",
            [MapperTachographCustomerProfile] = "Маппер 'Профиль пользователя тахографа'",
            [MapperTachographCustomerProfileCacheActualStateDto] = "Кэш актуального состояния маппера 'Профиль пользователя тахографа'",
            [MapperCustomer] = "Маппер 'Пользователь'",
            [MapperCustomerCacheActualStateDto] = "Кэш актуального состояния маппера 'Пользователь'",
            [MapperTachograph] = "Маппер 'Тахограф'",
            [MapperTachographCacheActualStateDto] = "Кэш актуального состояния маппера 'Тахограф'",
            [MapperTachographIdentitySnapshot] = "Маппер 'Снимок - идентификационные данные тахографа'",
            [MapperTachographIdentitySnapshotCacheActualStateDto] = "Кэш актуального состояния маппера 'Снимок - идентификационные данные тахографа'",
            [MapperTachographNkmIdentitySnapshot] = "Маппер 'Снимок - идентификационные данные НКМ'",
            [MapperTachographNkmIdentitySnapshotCacheActualStateDto] = "Кэш актуального состояния маппера 'Снимок - идентификационные данные НКМ'",
            [MapperTachographNavigationSnapshot] = "Маппер 'Снимок - состояние тахографа и навигация'",
            [MapperTachographNavigationSnapshotCacheActualStateDto] = "Кэш актуального состояния маппера 'Снимок - состояние тахографа и навигация'",
            [MapperTachographNkmActivateSnapshot] = "Маппер 'Снимок - активация НКМ'",
            [MapperTachographNkmActivateSnapshotCacheActualStateDto] = "Кэш актуального состояния маппера 'Снимок - активация НКМ'",
            [MapperTachographNavigationAggregates] = "Маппер 'Агрегаты - состояние тахографа и навигация'",
            [MapperTachographNavigationAggregatesCacheActualStateDto] = "Кэш актуального состояния маппера 'Агрегаты - состояние тахографа и навигация'",
            [MapperDriver] = "Маппер 'Водитель'",
            [MapperDriverCacheActualStateDto] = "Кэш актуального состояния маппера 'Водитель'",
            [MapperDriverCard] = "Маппер 'Карта водителя'",
            [MapperDriverCardCacheActualStateDto] = "Кэш актуального состояния маппера 'Карта водителя'",
            [MapperDriverDddFile] = "Маппер 'Карточка файла DDD водителя'",
            [MapperDriverDddFileCacheActualStateDto] = "Кэш актуального состояния маппера 'Карточка файла DDD водителя'",
            [MapperDriverDddFileData] = "Маппер 'Файл DDD водителя'",
            [MapperDriverDddFileDataCacheActualStateDto] = "Кэш актуального состояния маппера 'Файл DDD водителя'",
        };

        /// <summary>
        /// The display name of the monitor; null for an unknown id.
        /// </summary>
        public static string GetDisplayName(Guid monitorId)
        {
            // TryGetValue does one lookup: it gives the name for a listed id and null otherwise,
            // for example for Guid.Empty or any id outside the 26 fields, so callers must handle
            // null. Nothing in this class writes to the dictionary after initialization, so
            // lookups only read.
            return s_displayNames.TryGetValue(monitorId, out var displayName) ? displayName : null;
        }
    }
}

namespace SydeVia.Tachograph.Processing.Common.Convert
{
}

namespace SydeVia.Tachograph.Common
{
}

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements.Primitives
{
}
