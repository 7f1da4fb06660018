using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.DataAccess.Interface
{
    /// <summary>
    /// What the project's mappers registry adds to the framework's.
    /// </summary>
    public interface ICustomMappers
    {
        IDictionary<Guid, string> GetSystemSettings(IMappersSession session);
    }
}

namespace SydeVia.Tachograph.Processing.DataAccess.Mappers
{
}

namespace SydeVia.Tachograph.Processing.Generated.DataAccess
{
}
