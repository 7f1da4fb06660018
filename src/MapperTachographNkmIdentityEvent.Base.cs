/*
 * Initialization hook that rejects a null mappers collection and runs its try body under the same
 * exception handling as every other method of this mapper.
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
using SydeVia.Tachograph.Common;
using SydeVia.Tachograph.Processing.Generated.Interface;

#pragma warning disable 1591

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
	public partial class MapperTachographNkmIdentityEvent : BasePostgreSqlMapper<TachographNkmIdentityEventDtoActual>
	{
		public virtual void Initialize(IMappers mappers)
		{
			if (mappers == null) { throw new ArgumentNullException(nameof(mappers)); }
			try
			{
			}
            catch (Exception exception)
            {
                // The policy either returns the same exception or a replacement. The same one is
                // rethrown through ExceptionDispatchInfo so its original stack trace survives; a
                // replacement is thrown as a new exception.
                var exceptionApplied = m_exceptionPolicy.Apply(exception);
                if (ReferenceEquals(exceptionApplied, exception)) { ExceptionDispatchInfo.Capture(exception).Throw(); return; }
                throw exceptionApplied;
            }
		}
	}
}
