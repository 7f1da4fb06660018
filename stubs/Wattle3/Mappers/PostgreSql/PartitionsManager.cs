// Stand-in for the SydeVia.Wattle3 framework: the partitions manager of a table (constructor only).

using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Primitives.ComplexIdentity;

namespace SydeVia.Wattle3.Mappers.PostgreSql
{
    public sealed class PartitionsManager : IPartitionsManager
    {
        public PartitionsManager(IMappersExceptionPolicy exceptionPolicy, string tableName, Level level, bool onlyReadModel)
        {
        }
    }
}
