/*
 * Declares the mapper's constructors and the interfaces the combined class serves: the entity
 * mapper interface, the initializer and the partitions mapper. Both constructors pass a
 * descriptive text, the WellknownMappers.TachographNkmIdentityEvent key, the select-filter factory
 * and the exception policy to BasePostgreSqlMapper, with no memory cache. Each also creates the
 * PartitionsManager that backs Partitions for the table th_nkmidentity_event, using the same
 * exception policy.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using NpgsqlTypes;
using Npgsql;
using System.Data.Common;
using DateTime = System.DateTime;
using SydeVia.Wattle3.Mappers.Primitives;
using SydeVia.Wattle3.Json;
using SydeVia.Wattle3.Json.Primitives;
using SydeVia.Wattle3.Json.Interfaces;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.PostgreSql;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Utils;
using SydeVia.Wattle3.DomainObjects;
using SydeVia.Wattle3.Primitives;
using SydeVia.Wattle3.Primitives.ComplexIdentity;
using SydeVia.Wattle3.DomainObjects.Interfaces;
using SydeVia.Wattle3.Caching.Interfaces;
using SydeVia.Wattle3.Infrastructures.Interfaces.Monitors;
using SydeVia.Tachograph.Common;
using SydeVia.Tachograph.Processing.Generated.Interface;

#pragma warning disable 1591

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	[MapperImplementation("c818719d-2a30-4b87-b467-6dbb96042fa1")]
	public partial class MapperTachographNkmIdentityEvent : BasePostgreSqlMapper<TachographNkmIdentityEventDtoActual>, IPartitionsMapper, IMapperInitializer, IMapperTachographNkmIdentityEvent
	{
		/// <summary>
		/// A call with exactly these two arguments binds here, because C# prefers the overload that
		/// needs no default arguments. No infrastructure monitor is passed to the base.
		/// </summary>
		public MapperTachographNkmIdentityEvent(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
			: base("Маппер данных состояния доменного объекта 'Идентификационные данные НКМ' в БД", WellknownMappers.TachographNkmIdentityEvent, selectFilterFactory, exceptionPolicy, (IInfrastructureMonitorMapper)null, (IMemoryCache<TachographNkmIdentityEventDtoActual, long>)null) 
		{
			// The table name must match TableName and the SQL texts. Level.Level2 and false are
			// passed to PartitionsManager unchanged.
			Partitions = new PartitionsManager(exceptionPolicy, "th_nkmidentity_event", Level.Level2, false);
		}

		/// <summary>
		/// Accepts an optional infrastructure monitor and forwards it to the base. A call that
		/// leaves it out still resolves to the two-parameter constructor.
		/// </summary>
		public MapperTachographNkmIdentityEvent(IMappersExceptionPolicy exceptionPolicy, IPostgreSqlMapperSelectFilterFactory selectFilterFactory, IInfrastructureMonitorMapper infrastructureMonitor = null)
			: base("Маппер данных состояния доменного объекта 'Идентификационные данные НКМ' в БД", WellknownMappers.TachographNkmIdentityEvent, selectFilterFactory, exceptionPolicy, infrastructureMonitor, (IMemoryCache<TachographNkmIdentityEventDtoActual, long>)null) 
		{
			Partitions = new PartitionsManager(exceptionPolicy, "th_nkmidentity_event", Level.Level2, false);
		}
	}
}
