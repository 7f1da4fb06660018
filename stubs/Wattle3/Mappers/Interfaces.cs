// Stand-in for the SydeVia.Wattle3 framework: the mapper interfaces that src/ names.

namespace SydeVia.Wattle3.Mappers.Interfaces
{
    /// <summary>
    /// A mapper as the registry keeps it: one per domain object, found by its id.
    /// </summary>
    public interface IMapper
    {
        Guid MapperId { get; }
    }

    /// <summary>
    /// A unit of work against the storage; mappers cast it to the storage's own session type.
    /// </summary>
    public interface IMappersSession
    {
    }

    /// <summary>
    /// The host of a session, asked for it when a mapper needs one.
    /// </summary>
    public interface IHostMappersSession
    {
        IMappersSession GetMappersSession();

        ValueTask<IMappersSession> GetMappersSessionAsync(CancellationToken cancellationToken);
    }

    /// <summary>
    /// Decides what a mapper throws for an exception it caught: the same exception or another one.
    /// </summary>
    public interface IMappersExceptionPolicy
    {
        Exception Apply(Exception exception);

        ValueTask<Exception> ApplyAsync(Exception exception, CancellationToken cancellationToken);
    }

    public interface IMappers
    {
    }

    public interface IMapperInitializer
    {
    }

    public interface IPartitionsMapper
    {
    }

    public interface IPartitionsManager
    {
    }

    /// <summary>
    /// A filter on the rows a mapper lists or counts.
    /// </summary>
    public interface IMapperSelectFilter
    {
    }
}
