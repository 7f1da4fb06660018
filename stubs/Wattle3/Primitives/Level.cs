// Stand-in for the SydeVia.Wattle3 framework: the identity level a table is partitioned by.

namespace SydeVia.Wattle3.Primitives.ComplexIdentity
{
    public enum Level
    {
        Second = 1,
        Level2 = 2,
        Day = 3,
        Month = 4,
    }
}
