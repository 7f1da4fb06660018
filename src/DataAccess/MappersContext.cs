using SydeVia.Wattle3.Caching;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Utils;

namespace SydeVia.Tachograph.Processing.DataAccess.PostgreSql
{
    /// <summary>
    /// What Mappers needs to put the mappers of the cached entities over memory caches.
    /// </summary>
    public class MappersContext
    {
        public ITimeService TimeService { get; set; }

        public IMappersExceptionPolicy ExceptionPolicy { get; set; }

        public TimeSpan? TimeStatisticsStep { get; set; }

        public MappersCacheActualStateDtoSettings MappersCacheActualStateDtoSettings { get; } = new MappersCacheActualStateDtoSettings();
    }

    /// <summary>
    /// The shared switch of the caches, and the settings of each mapper's cache by mapper id.
    /// </summary>
    public class MappersCacheActualStateDtoSettings
    {
        public Setting<bool> Enabled { get; } = new Setting<bool>(true);

        public Setting<Dictionary<Guid, Setting<MemoryCacheMapperActualStateDtoSettings>>> Mappers { get; } =
            new Setting<Dictionary<Guid, Setting<MemoryCacheMapperActualStateDtoSettings>>>(new Dictionary<Guid, Setting<MemoryCacheMapperActualStateDtoSettings>>());
    }
}
