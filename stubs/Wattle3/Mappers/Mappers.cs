// Stand-in for the SydeVia.Wattle3 framework: constants, the mapper attribute and the plain exception policy.

using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Wattle3.Mappers
{
    public static class Constants
    {
        /// <summary>
        /// The revision of a record that has just been created.
        /// </summary>
        public const long StartRevision = 1;
    }

    /// <summary>
    /// Marks a mapper class with the id of the domain object it stores.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public sealed class MapperImplementationAttribute : Attribute
    {
        public MapperImplementationAttribute(string mapperId)
        {
        }
    }

    public interface IMapperActualDtoCache
    {
    }

    /// <summary>
    /// The plain policy: every exception is handed back unchanged, so the mapper rethrows it.
    /// </summary>
    public sealed class MappersExceptionPolicy : IMappersExceptionPolicy
    {
        public Exception Apply(Exception exception)
        {
            return exception;
        }

        public ValueTask<Exception> ApplyAsync(Exception exception, CancellationToken cancellationToken)
        {
            return ValueTask.FromResult(exception);
        }
    }
}
