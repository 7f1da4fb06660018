// Stand-in for the SydeVia.Wattle3 framework: a binary serializer over the MessagePack package.

using MessagePack;
using MessagePack.Resolvers;

namespace SydeVia.Wattle3.Utils
{
    /// <summary>
    /// Serializes public properties by name, so the types need no MessagePack attributes;
    /// DateTime values come back unchanged, Kind included.
    /// </summary>
    public sealed class BinarySerializerAsMessagePack<T>
    {
        private static readonly MessagePackSerializerOptions s_options = ContractlessStandardResolver.Options.WithResolver(
            CompositeResolver.Create(NativeDateTimeResolver.Instance, ContractlessStandardResolver.Instance));

        public byte[] Serialize(T value)
        {
            return MessagePackSerializer.Serialize(value, s_options);
        }

        public T Deserialize(byte[] data)
        {
            return MessagePackSerializer.Deserialize<T>(data, s_options);
        }
    }
}
