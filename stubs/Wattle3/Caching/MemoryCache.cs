// Stand-in for the SydeVia.Wattle3 framework: the memory cache of a mapper's actual records.

using System.Collections.Concurrent;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Utils;

namespace SydeVia.Wattle3.Caching.Interfaces
{
    public interface IMemoryCache<T, K>
    {
        bool TryGet(K key, out T value);

        void Set(K key, T value);

        void Remove(K key);
    }
}

namespace SydeVia.Wattle3.Caching
{
    /// <summary>
    /// The settings of one mapper's cache.
    /// </summary>
    public sealed class MemoryCacheMapperActualStateDtoSettings
    {
        public Setting<bool> Enabled { get; } = new Setting<bool>(true);
    }

    public sealed class MemoryCacheInfrastructureMonitor
    {
    }

    /// <summary>
    /// Keeps a serialized copy of each record, so a caller never shares an instance with the
    /// cache; while its settings' Enabled is false it answers nothing, and Set drops the key's entry.
    /// </summary>
    public sealed class MemoryCacheMapperActualStateDto<T> : IMemoryCache<T, long>
    {
        private readonly ConcurrentDictionary<long, byte[]> m_items = new ConcurrentDictionary<long, byte[]>();
        private readonly MemoryCacheMapperActualStateDtoSettings m_settings;
        private readonly LocksPoolEx<long> m_locksPool;
        private readonly BinarySerializerAsMessagePack<T> m_serializer;

        public MemoryCacheMapperActualStateDto(
            ITimeService timeService,
            MemoryCacheMapperActualStateDtoSettings settings,
            string displayName,
            LocksPoolEx<long> locksPool,
            BinarySerializerAsMessagePack<T> serializer,
            IMappersExceptionPolicy exceptionPolicy,
            string infrastructureMonitorDisplayName,
            Guid infrastructureMonitorParentId,
            int localDataVersion,
            TimeSpan? timeStatisticsStep,
            object concurrentLockMapOptions)
        {
            m_settings = settings;
            m_locksPool = locksPool;
            m_serializer = serializer;
            InfrastructureMonitor = new MemoryCacheInfrastructureMonitor();
        }

        public MemoryCacheInfrastructureMonitor InfrastructureMonitor { get; }

        public bool TryGet(long key, out T value)
        {
            if (m_settings.Enabled.Value && m_items.TryGetValue(key, out var data))
            {
                value = m_serializer.Deserialize(data);
                return true;
            }
            value = default;
            return false;
        }

        public void Set(long key, T value)
        {
            if (!m_settings.Enabled.Value) { Remove(key); return; }
            var data = m_serializer.Serialize(value);
            lock (m_locksPool.GetLock(key))
            {
                m_items[key] = data;
            }
        }

        public void Remove(long key)
        {
            lock (m_locksPool.GetLock(key))
            {
                m_items.TryRemove(key, out _);
            }
        }
    }

    /// <summary>
    /// One lock object per key, made on first use and kept.
    /// </summary>
    public sealed class LocksPoolEx<T>
    {
        private readonly ConcurrentDictionary<T, object> m_locks = new ConcurrentDictionary<T, object>();

        public LocksPoolEx(Guid id, string displayName, string description, ITimeService timeService, TimeSpan? delayForCreatingLockTimeStep)
        {
        }

        public object GetLock(T key)
        {
            return m_locks.GetOrAdd(key, _ => new object());
        }
    }
}
