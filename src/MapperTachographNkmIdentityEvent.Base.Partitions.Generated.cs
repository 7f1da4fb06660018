/*
 * Exposes the partitioning side of the mapper: the table name it partitions and the partitions
 * manager, which only this class can set and which both constructors create for that same table.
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
	public partial class MapperTachographNkmIdentityEvent : BasePostgreSqlMapper<TachographNkmIdentityEventDtoActual>, IPartitionsMapper
	{
		/// <summary>
		/// Same literal as the table in every SQL text of this mapper and as the name given to
		/// PartitionsManager in the constructors, so a rename has to touch all of them together.
		/// </summary>
		public string TableName => "th_nkmidentity_event";

		/// <summary>
		/// The private setter limits assignment to this class; both constructors fill it, so it is
		/// non-null once construction finishes.
		/// </summary>
		public IPartitionsManager Partitions { get; private set; }
	}
}
