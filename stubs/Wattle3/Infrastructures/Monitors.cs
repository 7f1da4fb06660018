// Stand-in for the SydeVia.Wattle3 framework: plain infrastructure monitors (they record nothing).

using SydeVia.Wattle3.Caching;
using SydeVia.Wattle3.Utils;

namespace SydeVia.Wattle3.Infrastructures.Interfaces.Monitors
{
    public interface IInfrastructureMonitorMapper
    {
    }

    public sealed class InfrastructureMonitorMapper : IInfrastructureMonitorMapper
    {
        public InfrastructureMonitorMapper(ITimeService timeService, Guid wellknownInfrastructureMonitorsAsRoot, string displayName, string description, MemoryCacheInfrastructureMonitor memoryCacheInfrastructureMonitors)
        {
        }
    }
}
