namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record of the change tracker; no table stores it.
    /// </summary>
    public class ChangeTrackerDtoActual
    {
    }

    public interface IMapperChangeTracker
    {
    }
}
