// Stand-in for the SydeVia.Wattle3 framework: one settable setting value.

namespace SydeVia.Wattle3.Primitives
{
    public sealed class Setting<T>
    {
        public Setting(T value)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
