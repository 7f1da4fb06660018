/*
 * Builds the mapper set that the base class manages and reads the SystemSetting table into a
 * dictionary. The constructor passes the connection data to the base class and creates one
 * select-filter factory. It registers 23 plain mappers with that factory and then hands the
 * optional context to OnExitConstructor. When a context is given, that step replaces 13 of the
 * mappers with versions backed by an in-memory actual-state DTO cache, each with its own lock
 * pool, MessagePack serializer and monitor. GetMapperDisplayName asks an optional delegate, which
 * the constructor leaves null, so names come from WellknownMappers; GetSystemSettings needs only a
 * session.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.DomainObjects;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Mappers.Interfaces;
using Npgsql;
using System.Data;
using SydeVia.Wattle3.Utils;
using SydeVia.Tachograph.Processing.DataAccess.Interface;
using SydeVia.Tachograph.Processing.DataAccess.PostgreSql;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Caching;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Tachograph.Processing.Common;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Every mapper this class creates, default or cached, receives the single filter factory held
    /// below. The set is changed only through AddMapper and RemoveMapper, and only inside the
    /// constructor and OnExitConstructor.
    /// </summary>
    public class Mappers : BasePostgreSqlMappers, ICustomMappers
    {
        #region Поля

        /// <summary>
        /// Assigned once in the constructor before any mapper is created. Both the 23 default
        /// mappers and the 13 cached replacements get this same instance, so all of them build
        /// select filters against one schema context.
        /// </summary>
        private readonly IPostgreSqlMapperSelectFilterFactory m_selectFilterFactory;
        /// <summary>
        /// Optional source of display names that is consulted before WellknownMappers. The
        /// constructor sets it to null, so in this class GetMapperDisplayName always ends up using
        /// the WellknownMappers fallback.
        /// </summary>
        private readonly Func<Guid, string> m_getMapperDisplayName;

        #endregion

        //! Настройки системы.
        public IDictionary<Guid, string> GetSystemSettings(IMappersSession session)
        {
            // A null session fails at once with ArgumentNullException, before the cast and before
            // any command is created.
            if (session == null)
                throw new ArgumentNullException(nameof(session));
            // The session must also implement IPostgreSqlMappersSession, because CreateCommand is
            // reached only through that interface. Any other IMappersSession makes this cast throw
            // InvalidCastException.
            var s = (IPostgreSqlMappersSession)session;

            // Created before the query runs, so an empty SystemSetting table gives back an empty
            // dictionary rather than null.
            Dictionary<Guid, string> result = new Dictionary<Guid, string>();
            // The using block disposes the command when the method leaves, including through the
            // return inside it. The method only creates a command on the session and does not open
            // or close the session's connection itself.
            using (var cmd = s.CreateCommand())
            {
                // Получить набор записей.
                cmd.CommandText = "SELECT Id, Value FROM SystemSetting";
                // Plain SQL text with no parameters, no WHERE and no ORDER BY, so every row of the
                // table is read, in whatever order the server returns them.
                cmd.CommandType = CommandType.Text;
                // The reader sits in its own using block, so it is closed before the command is
                // disposed and before the caller gets the dictionary. No reader stays open on the
                // session afterwards.
                using (var reader = cmd.ExecuteReader(CommandBehavior.Default))
                {
                    // Column positions are looked up once by name and reused for every row.
                    // GetOrdinal throws if the result has no column by that name, so a column
                    // renamed in the query text must be renamed here too.
                    int p_Id = reader.GetOrdinal("Id");
                    // The Value position is resolved the same way, from the second column named in
                    // the SELECT.
                    int p_Value = reader.GetOrdinal("Value");
                    // On an empty table the first Read returns false, the loop body never runs and
                    // result stays empty.
                    while (reader.Read())
                    {
                        // Dictionary.Add throws ArgumentException on a repeated key, so two rows
                        // with the same Id stop the read and the method returns nothing. Both
                        // columns are read with no DBNull check, and a row whose Value is NULL is
                        // not turned into a null entry.
                        result.Add
                        (
                            reader.GetGuid(p_Id)
                            ,
                            reader.GetString(p_Value)
                        );
                    }
                }
                // The dictionary is fully filled once the reader loop ends. It is returned from
                // inside the using, and the command is disposed only as control leaves the block.
                return result;
            }
        }
        //! Конструктор.
        public Mappers
        (
              IMappersExceptionPolicy exceptionPolicy
            ,string connectionString
                ,ITimeService timeService
            ,TimeSpan? timeStatisticsStep = null
            ,int commandTimeout = 0
            ,Object context = null
        )
            :
            base
            (
                exceptionPolicy
                ,connectionString
                ,timeService
                ,timeStatisticsStep
                ,commandTimeout
            )
        {
            // Leaving the delegate null makes every GetMapperDisplayName call fall through to
            // WellknownMappers.GetDisplayName.
            m_getMapperDisplayName = null;
            // The field has no initializer and nothing earlier in this constructor sets it, so it
            // is still null here and the factory is always built in this branch. That assigns the
            // readonly field exactly once, before the mappers below need it.
            if (null == m_selectFilterFactory)
            {
                // Создать и зарегистрировать контекст фабрики фильтров выборки мапперов.
                PostgreSqlMapperSelectFilterContext selectFilterContext = new PostgreSqlMapperSelectFilterContext
                (
                    schema: PostgreSqlSchemaQueriesProvider.Schema
                );
                // Создать фабрику.
                m_selectFilterFactory = new PostgreSqlMapperSelectFilterFactory
                (
                    context: selectFilterContext
                );
            }
            // Default registration: each mapper gets only the exception policy and the shared
            // filter factory, with no cache or monitor. ChangeTracker is not among the 13 that
            // OnExitConstructor later replaces, so it stays in this form even when a context is
            // given.
            AddMapper(new MapperChangeTracker(exceptionPolicy, m_selectFilterFactory));
            // Customer is one of the 13 mappers that OnExitConstructor swaps for a cached version
            // when a context is passed.
            AddMapper(new MapperCustomer(exceptionPolicy, m_selectFilterFactory));
            // SystemLog and TablePartition keep this plain form in every case, because
            // OnExitConstructor has no block for them.
            AddMapper(new MapperSystemLog(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTablePartition(exceptionPolicy, m_selectFilterFactory));
            // Task and Tachograph are both replaced later when a context is given; Task is the
            // first one OnExitConstructor handles.
            AddMapper(new MapperTask(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTachograph(exceptionPolicy, m_selectFilterFactory));
            // TachographCustomerProfile is the second mapper OnExitConstructor replaces.
            AddMapper(new MapperTachographCustomerProfile(exceptionPolicy, m_selectFilterFactory));
            // The TachographEventTop mapper and the four event mappers that follow are never
            // replaced; only the snapshot mappers further down get caches.
            AddMapper(new MapperTachographEventTop(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTachographIdentityEvent(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTachographNkmIdentityEvent(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTachographNavigationEvent(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTachographNkmActivateEvent(exceptionPolicy, m_selectFilterFactory));
            // The four snapshot mappers registered from here on are all replaced by cached
            // versions when a context is supplied.
            AddMapper(new MapperTachographIdentitySnapshot(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTachographNkmIdentitySnapshot(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTachographNavigationSnapshot(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTachographNkmActivateSnapshot(exceptionPolicy, m_selectFilterFactory));
            // TachographNavigationAggregates is replaced with a cached version, but its Log mapper
            // registered next is not.
            AddMapper(new MapperTachographNavigationAggregates(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperTachographNavigationAggregatesLog(exceptionPolicy, m_selectFilterFactory));
            // Driver is replaced later; CustomerDriver, registered right after it, keeps its plain
            // form.
            AddMapper(new MapperDriver(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperCustomerDriver(exceptionPolicy, m_selectFilterFactory));
            // DriverCard, DriverDddFile and DriverDddFileData close the list, and all three are
            // replaced in the last three blocks of OnExitConstructor.
            AddMapper(new MapperDriverCard(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperDriverDddFile(exceptionPolicy, m_selectFilterFactory));
            AddMapper(new MapperDriverDddFileData(exceptionPolicy, m_selectFilterFactory));
            // Runs only after all 23 defaults are registered. Each cached replacement is therefore
            // added after, and removes, whatever is already registered under its MapperId. With a
            // null context the constructor ends with only the plain mappers.
            OnExitConstructor(context);
        }

        #region BaseMappers
        /// <summary>
        /// Overrides the base hook that maps a mapper id to a name. With the delegate left null, a
        /// call for any id returns WellknownMappers.GetDisplayName of that id.
        /// </summary>
        protected override string GetMapperDisplayName(Guid mapperId)
        {
            // The null-conditional call gives null in two cases: when no delegate is set, and when
            // the delegate returns null for this id.
            var mapperDisplayName = m_getMapperDisplayName?.Invoke(mapperId);
            // Both null cases take the fallback, so a delegate could name some ids and leave the
            // rest to WellknownMappers.
            if (mapperDisplayName == null)
            {
                // Whatever WellknownMappers returns, including for an id it does not know, is
                // passed back unchanged with no further check.
                mapperDisplayName = WellknownMappers.GetDisplayName(mapperId);
                return mapperDisplayName;
            }

            // Reached only when the delegate returned a non-null name.
            return mapperDisplayName;
        }
        #endregion

        #region Context

        /// <summary>
        /// Called once, at the end of the constructor, after the defaults are registered. For each
        /// of 13 mappers it looks up that mapper's cache settings, combines its enabled flag with
        /// the global one, builds the cache, builds the mapper around the cache and its monitor,
        /// then removes the plain mapper and adds the new one. The blocks run in a fixed order, and
        /// each finishes its swap before the next lookup. A missing setting therefore leaves the
        /// earlier mappers cached and the later ones plain when the exception leaves the
        /// constructor.
        /// </summary>
        private void OnExitConstructor(Object context)
        {
            // A null context gives a mapper set with no caches; nothing registered by the
            // constructor is changed.
            if (context == null)
                return;
            // A non-null context must be a MappersContext; any other type throws
            // InvalidCastException here, out of the constructor.
            var cx = (MappersContext)context;

            // Task в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.Task, out var setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.Task)}' [{WellknownMappers.Task}] не найдены настройки кэша.");
            // Reached only when the lookup found a Task entry; a missing entry throws
            // InvalidOperationException naming the mapper and its id. The mapper's own flag is
            // ANDed with the global flag and written into the setting the cache receives. For
            // example, global true and mapper true stays true, while global false turns this cache
            // off even when the mapper's flag is true.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // The cache is typed by TaskDtoActual. It gets the context's time service, exception
            // policy and statistics step, the combined setting, a MessagePack serializer for the
            // same DTO type, and a new lock pool keyed by long that belongs to this cache alone.
            var memoryCacheTask = new MemoryCacheMapperActualStateDto<TaskDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTaskCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperTaskCacheActualStateDto} MapperTask")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTaskCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTaskCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<TaskDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTaskCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperTaskCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // Built after the cache because its InfrastructureMonitorMapper takes the cache's
            // InfrastructureMonitor, and the cache itself goes in as actualDtoMemoryCache. The
            // mapper uses this instance's ExceptionPolicy, while the cache above uses the
            // context's policy.
            var mapperTask = new MapperTask
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperTask
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTask)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTask)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheTask.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheTask
            );
            // RemoveMapper is given the new mapper's MapperId, and what it returns is passed to
            // SilentDispose before AddMapper runs. Removing first means the add below happens
            // after any mapper registered under that id has just been taken out.
            RemoveMapper(mapperTask.MapperId).SilentDispose();
            // From here the cached Task mapper is the one registered under its id. The next block
            // repeats the same steps for TachographCustomerProfile.
            AddMapper(mapperTask);
            // TachographCustomerProfile в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.TachographCustomerProfile, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.TachographCustomerProfile)}' [{WellknownMappers.TachographCustomerProfile}] не найдены настройки кэша.");
            // The out argument reuses the setting variable declared in the Task block. Each
            // successful TryGetValue overwrites it, so here it holds the TachographCustomerProfile
            // entry, and the flag is again combined with the global one before the cache sees it.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // Same construction as the Task cache, with TachographCustomerProfileDtoActual as the
            // type. Its lock pool id and display strings come from the CustomerProfile cache
            // monitor entry, so the two caches do not share a pool.
            var memoryCacheTachographCustomerProfile = new MemoryCacheMapperActualStateDto<TachographCustomerProfileDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCustomerProfileCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperTachographCustomerProfileCacheActualStateDto} MapperTachographCustomerProfile")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCustomerProfileCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCustomerProfileCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<TachographCustomerProfileDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCustomerProfileCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperTachographCustomerProfileCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // The monitor built here uses the mapper-level monitor entry as its root and takes the
            // cache's InfrastructureMonitor, so the mapper's monitor and the cache's monitor are
            // linked through this constructor call.
            var mapperTachographCustomerProfile = new MapperTachographCustomerProfile
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperTachographCustomerProfile
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCustomerProfile)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCustomerProfile)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheTachographCustomerProfile.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheTachographCustomerProfile
            );
            // Takes out whatever is registered under the TachographCustomerProfile mapper's id, so
            // the plain mapper from the constructor is not the one found after the add below.
            RemoveMapper(mapperTachographCustomerProfile.MapperId).SilentDispose();
            // Two of the thirteen swaps are done at this point; a failure in any later lookup
            // leaves these two cached.
            AddMapper(mapperTachographCustomerProfile);
            // Customer в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.Customer, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.Customer)}' [{WellknownMappers.Customer}] не найдены настройки кэша.");
            // Customer's own flag is combined with the global flag. If the global flag is false,
            // this and every later cache receive a false setting no matter what their own entries
            // say.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // The displayName is an interpolation of a single GetDisplayName call, so it yields
            // the same text as the unnamed positional argument passed after exceptionPolicy. Both
            // come from the Customer cache monitor entry.
            var memoryCacheCustomer = new MemoryCacheMapperActualStateDto<CustomerDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperCustomerCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperCustomerCacheActualStateDto} MapperCustomer")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperCustomerCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperCustomerCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<CustomerDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperCustomerCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperCustomerCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // The Customer mapper is created with the shared filter factory, just like its plain
            // default. The only difference from the default is the monitor and the cache passed in
            // here.
            var mapperCustomer = new MapperCustomer
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperCustomer
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperCustomer)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperCustomer)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheCustomer.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheCustomer
            );
            // Disposes the result of removing the Customer id before the cached Customer mapper is
            // added under that id.
            RemoveMapper(mapperCustomer.MapperId).SilentDispose();
            // Customer, the second mapper registered in the constructor, is now the cached
            // version; the Tachograph block follows.
            AddMapper(mapperCustomer);
            // Tachograph в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.Tachograph, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.Tachograph)}' [{WellknownMappers.Tachograph}] не найдены настройки кэша.");
            // Tachograph's setting must exist in the context or the constructor fails here, after
            // Task, TachographCustomerProfile and Customer have already been swapped.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // delayForCreatingLockTimeStep and concurrentLockMapOptions are passed as null here,
            // as in every cache in this method. Giving one of them a value changes only the
            // Tachograph cache.
            var memoryCacheTachograph = new MemoryCacheMapperActualStateDto<TachographDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperTachographCacheActualStateDto} MapperTachograph")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<TachographDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperTachographCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // The mapper's monitor root is WellknownCommonInfrastructureMonitors.MapperTachograph,
            // while the cache built above used the separate CacheActualStateDto entry as its
            // parent id.
            var mapperTachograph = new MapperTachograph
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperTachograph
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachograph)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachograph)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheTachograph.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheTachograph
            );
            // Swaps out the plain Tachograph mapper registered in the constructor.
            RemoveMapper(mapperTachograph.MapperId).SilentDispose();
            // Four mappers are now cached; the four snapshot mappers come next, in the same order
            // in which the constructor registered them.
            AddMapper(mapperTachograph);
            // TachographIdentitySnapshot в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.TachographIdentitySnapshot, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.TachographIdentitySnapshot)}' [{WellknownMappers.TachographIdentitySnapshot}] не найдены настройки кэша.");
            // The TachographIdentitySnapshot entry is combined with the global flag in the same
            // way as the earlier blocks; the write goes into the setting object passed to the
            // cache below.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // localDataVersion is the same literal 30 in all thirteen caches. Changing it in one
            // block affects only that DTO type's cache.
            var memoryCacheTachographIdentitySnapshot = new MemoryCacheMapperActualStateDto<TachographIdentitySnapshotDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographIdentitySnapshotCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperTachographIdentitySnapshotCacheActualStateDto} MapperTachographIdentitySnapshot")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographIdentitySnapshotCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographIdentitySnapshotCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<TachographIdentitySnapshotDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographIdentitySnapshotCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperTachographIdentitySnapshotCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // The exceptionPolicy here is this instance's ExceptionPolicy, not cx.ExceptionPolicy,
            // so the mapper and its cache can receive different policies if the two differ.
            var mapperTachographIdentitySnapshot = new MapperTachographIdentitySnapshot
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperTachographIdentitySnapshot
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographIdentitySnapshot)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographIdentitySnapshot)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheTachographIdentitySnapshot.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheTachographIdentitySnapshot
            );
            // Removes the plain identity snapshot mapper by id before its cached form is added.
            RemoveMapper(mapperTachographIdentitySnapshot.MapperId).SilentDispose();
            // The cached identity snapshot mapper is registered; the Nkm identity snapshot block
            // follows with its own DTO type.
            AddMapper(mapperTachographIdentitySnapshot);
            // TachographNkmIdentitySnapshot в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.TachographNkmIdentitySnapshot, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.TachographNkmIdentitySnapshot)}' [{WellknownMappers.TachographNkmIdentitySnapshot}] не найдены настройки кэша.");
            // Looks up and combines the TachographNkmIdentitySnapshot flag; a missing entry throws
            // before anything for this mapper is built.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // The lock pool id is GuidGenerator.New over a string made of the cache monitor entry
            // and the mapper name. Each block uses a different pair, so each cache gets its own
            // pool id.
            var memoryCacheTachographNkmIdentitySnapshot = new MemoryCacheMapperActualStateDto<TachographNkmIdentitySnapshotDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmIdentitySnapshotCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperTachographNkmIdentitySnapshotCacheActualStateDto} MapperTachographNkmIdentitySnapshot")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmIdentitySnapshotCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmIdentitySnapshotCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<TachographNkmIdentitySnapshotDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmIdentitySnapshotCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperTachographNkmIdentitySnapshotCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // Because the monitor needs
            // memoryCacheTachographNkmIdentitySnapshot.InfrastructureMonitor, this mapper cannot
            // be built before the cache above.
            var mapperTachographNkmIdentitySnapshot = new MapperTachographNkmIdentitySnapshot
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperTachographNkmIdentitySnapshot
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmIdentitySnapshot)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmIdentitySnapshot)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheTachographNkmIdentitySnapshot.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheTachographNkmIdentitySnapshot
            );
            // Removes the Nkm identity snapshot mapper registered in the constructor.
            RemoveMapper(mapperTachographNkmIdentitySnapshot.MapperId).SilentDispose();
            // Six mappers are swapped; navigation snapshot is next.
            AddMapper(mapperTachographNkmIdentitySnapshot);
            // TachographNavigationSnapshot в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.TachographNavigationSnapshot, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.TachographNavigationSnapshot)}' [{WellknownMappers.TachographNavigationSnapshot}] не найдены настройки кэша.");
            // Same AND of mapper and global flags, here for TachographNavigationSnapshot.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // The serializer is generic over TachographNavigationSnapshotDtoActual, matching the
            // cache's own type parameter; the two must name the same DTO type.
            var memoryCacheTachographNavigationSnapshot = new MemoryCacheMapperActualStateDto<TachographNavigationSnapshotDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationSnapshotCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperTachographNavigationSnapshotCacheActualStateDto} MapperTachographNavigationSnapshot")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationSnapshotCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationSnapshotCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<TachographNavigationSnapshotDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationSnapshotCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperTachographNavigationSnapshotCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // Builds the navigation snapshot mapper around the cache above and a monitor rooted at
            // its mapper-level entry.
            var mapperTachographNavigationSnapshot = new MapperTachographNavigationSnapshot
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperTachographNavigationSnapshot
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationSnapshot)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationSnapshot)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheTachographNavigationSnapshot.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheTachographNavigationSnapshot
            );
            // Removes the plain navigation snapshot mapper by the new mapper's id.
            RemoveMapper(mapperTachographNavigationSnapshot.MapperId).SilentDispose();
            // The cached navigation snapshot mapper replaces it; the last snapshot mapper follows.
            AddMapper(mapperTachographNavigationSnapshot);
            // TachographNkmActivateSnapshot в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.TachographNkmActivateSnapshot, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.TachographNkmActivateSnapshot)}' [{WellknownMappers.TachographNkmActivateSnapshot}] не найдены настройки кэша.");
            // Reads the TachographNkmActivateSnapshot entry; the event mapper with a similar name
            // is not looked up anywhere and keeps its plain form.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // The cache's displayName, its unnamed name argument and its lock pool strings all
            // come from the Nkm activate snapshot cache monitor entry.
            var memoryCacheTachographNkmActivateSnapshot = new MemoryCacheMapperActualStateDto<TachographNkmActivateSnapshotDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmActivateSnapshotCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperTachographNkmActivateSnapshotCacheActualStateDto} MapperTachographNkmActivateSnapshot")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmActivateSnapshotCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmActivateSnapshotCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<TachographNkmActivateSnapshotDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmActivateSnapshotCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperTachographNkmActivateSnapshotCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // Wires the Nkm activate snapshot mapper to its cache and to a monitor that includes
            // the cache's monitor.
            var mapperTachographNkmActivateSnapshot = new MapperTachographNkmActivateSnapshot
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperTachographNkmActivateSnapshot
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmActivateSnapshot)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNkmActivateSnapshot)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheTachographNkmActivateSnapshot.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheTachographNkmActivateSnapshot
            );
            // Removes the plain Nkm activate snapshot mapper.
            RemoveMapper(mapperTachographNkmActivateSnapshot.MapperId).SilentDispose();
            // All four snapshot mappers are now cached; the aggregates block follows.
            AddMapper(mapperTachographNkmActivateSnapshot);
            // TachographNavigationAggregates в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.TachographNavigationAggregates, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.TachographNavigationAggregates)}' [{WellknownMappers.TachographNavigationAggregates}] не найдены настройки кэша.");
            // Only TachographNavigationAggregates is looked up here. Its Log mapper has no block,
            // so no cache setting is required for it.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // Same construction as the earlier caches, with
            // TachographNavigationAggregatesDtoActual as both the cache type and the serializer
            // type.
            var memoryCacheTachographNavigationAggregates = new MemoryCacheMapperActualStateDto<TachographNavigationAggregatesDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationAggregatesCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperTachographNavigationAggregatesCacheActualStateDto} MapperTachographNavigationAggregates")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationAggregatesCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationAggregatesCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<TachographNavigationAggregatesDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationAggregatesCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperTachographNavigationAggregatesCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // Builds the aggregates mapper with the shared filter factory and this cache; the Log
            // mapper registered in the constructor is left untouched.
            var mapperTachographNavigationAggregates = new MapperTachographNavigationAggregates
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperTachographNavigationAggregates
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationAggregates)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperTachographNavigationAggregates)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheTachographNavigationAggregates.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheTachographNavigationAggregates
            );
            // Removes the plain aggregates mapper by id.
            RemoveMapper(mapperTachographNavigationAggregates.MapperId).SilentDispose();
            // Nine mappers are cached; the four driver-related ones follow.
            AddMapper(mapperTachographNavigationAggregates);
            // Driver в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.Driver, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.Driver)}' [{WellknownMappers.Driver}] не найдены настройки кэша.");
            // The Driver entry must exist. If it is missing, the nine swaps already done remain in
            // place and the four driver-related mappers stay plain.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // The Driver cache gets its own lock pool and serializer, and shares only the time
            // service, exception policy and statistics step taken from the context.
            var memoryCacheDriver = new MemoryCacheMapperActualStateDto<DriverDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperDriverCacheActualStateDto} MapperDriver")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<DriverDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperDriverCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // The Driver mapper is wired to its cache; CustomerDriver, registered in the
            // constructor, gets no block and no cache.
            var mapperDriver = new MapperDriver
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperDriver
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriver)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriver)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheDriver.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheDriver
            );
            // Removes the plain Driver mapper by id before the cached one is added.
            RemoveMapper(mapperDriver.MapperId).SilentDispose();
            // Driver is now cached; the DriverCard block follows.
            AddMapper(mapperDriver);
            // DriverCard в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.DriverCard, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.DriverCard)}' [{WellknownMappers.DriverCard}] не найдены настройки кэша.");
            // The DriverCard entry is combined with the global flag, just as the entries above
            // were.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // The cache is typed by DriverCardDtoActual, with the monitor parent id taken from the
            // DriverCard cache entry.
            var memoryCacheDriverCard = new MemoryCacheMapperActualStateDto<DriverCardDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCardCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperDriverCardCacheActualStateDto} MapperDriverCard")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCardCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCardCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<DriverCardDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCardCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperDriverCardCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // Builds the DriverCard mapper after its cache, because it needs the cache's monitor
            // and the cache itself.
            var mapperDriverCard = new MapperDriverCard
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperDriverCard
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCard)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverCard)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheDriverCard.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheDriverCard
            );
            // Removes the plain DriverCard mapper.
            RemoveMapper(mapperDriverCard.MapperId).SilentDispose();
            // Eleven swaps are done; the two DDD file mappers remain.
            AddMapper(mapperDriverCard);
            // DriverDddFile в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.DriverDddFile, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.DriverDddFile)}' [{WellknownMappers.DriverDddFile}] не найдены настройки кэша.");
            // Looks up the DriverDddFile entry; a missing one throws after eleven mappers have
            // been swapped.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // Same pattern with DriverDddFileDtoActual, using its own lock pool and its own
            // MessagePack serializer instance.
            var memoryCacheDriverDddFile = new MemoryCacheMapperActualStateDto<DriverDddFileDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperDriverDddFileCacheActualStateDto} MapperDriverDddFile")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<DriverDddFileDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperDriverDddFileCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // Wires the DriverDddFile mapper to its cache and to a monitor rooted at the
            // mapper-level entry.
            var mapperDriverDddFile = new MapperDriverDddFile
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperDriverDddFile
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFile)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFile)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheDriverDddFile.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheDriverDddFile
            );
            // Removes the plain DriverDddFile mapper by id.
            RemoveMapper(mapperDriverDddFile.MapperId).SilentDispose();
            // DriverDddFile is cached; only DriverDddFileData is left.
            AddMapper(mapperDriverDddFile);
            // DriverDddFileData в кэш.
            if (false == cx.MappersCacheActualStateDtoSettings.Mappers.Value.TryGetValue(WellknownMappers.DriverDddFileData, out setting))
                throw new InvalidOperationException(message: $"Для маппера '{WellknownMappers.GetDisplayName(WellknownMappers.DriverDddFileData)}' [{WellknownMappers.DriverDddFileData}] не найдены настройки кэша.");
            // The last lookup, for DriverDddFileData. If it is missing, every other replacement
            // has already been made and only this mapper stays plain when the exception is thrown.
            setting.Value.Enabled.Value = setting.Value.Enabled.Value && cx.MappersCacheActualStateDtoSettings.Enabled.Value;
            // Last cache, typed by DriverDddFileDataDtoActual, built with the same arguments as
            // all the others apart from the type and the monitor entries.
            var memoryCacheDriverDddFileData = new MemoryCacheMapperActualStateDto<DriverDddFileDataDtoActual>
            (
                timeService: cx.TimeService
                ,
                settings: setting.Value
                ,
                displayName: $"{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileDataCacheActualStateDto)}"
                ,
                locksPool: new
                    LocksPoolEx<long>
                    (
                        id: GuidGenerator.New($"{WellknownCommonInfrastructureMonitors.MapperDriverDddFileDataCacheActualStateDto} MapperDriverDddFileData")
                        ,
                        displayName: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileDataCacheActualStateDto)}"
                        ,
                        description: $"Пул лок-объектов.{Environment.NewLine}{WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileDataCacheActualStateDto)}"
                        ,
                        timeService: cx.TimeService
                        ,
                        delayForCreatingLockTimeStep: null
                    )
                ,
                new
                    BinarySerializerAsMessagePack<DriverDddFileDataDtoActual>()
                ,
                exceptionPolicy: cx.ExceptionPolicy
                ,
                WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileDataCacheActualStateDto)
                ,
                infrastructureMonitorParentId: WellknownCommonInfrastructureMonitors.MapperDriverDddFileDataCacheActualStateDto
                ,
                localDataVersion: 30
                ,
                timeStatisticsStep: cx.TimeStatisticsStep
                ,
                concurrentLockMapOptions: null
            );
            // Builds the final cached mapper; its monitor takes the cache's InfrastructureMonitor
            // like the twelve before it.
            var mapperDriverDddFileData = new MapperDriverDddFileData
            (
                exceptionPolicy: ExceptionPolicy
                ,
                selectFilterFactory: m_selectFilterFactory
                ,
                infrastructureMonitor: new
                    InfrastructureMonitorMapper
                    (
                        timeService: cx.TimeService
                        ,
                        wellknownInfrastructureMonitorsAsRoot: WellknownCommonInfrastructureMonitors.MapperDriverDddFileData
                        ,
                        displayName: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileData)
                        ,
                        description: WellknownCommonInfrastructureMonitors.GetDisplayName(WellknownCommonInfrastructureMonitors.MapperDriverDddFileData)
                        ,
                        memoryCacheInfrastructureMonitors: memoryCacheDriverDddFileData.InfrastructureMonitor
                    )
                ,
                actualDtoMemoryCache: memoryCacheDriverDddFileData
            );
            // Removes the plain DriverDddFileData mapper that the constructor registered last.
            RemoveMapper(mapperDriverDddFileData.MapperId).SilentDispose();
            // After this add, all 13 mappers that have blocks here are cached, and the other 10
            // remain as the constructor registered them.
            AddMapper(mapperDriverDddFileData);
        }

        #endregion
    }
}
