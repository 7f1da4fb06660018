using System;
using SydeVia.Tachograph.Processing.Generated.Interface;
using SydeVia.Wattle3.Mappers;
using SydeVia.Wattle3.Mappers.Interfaces;
using SydeVia.Wattle3.Mappers.PostgreSql;

namespace SydeVia.Tachograph.Processing.Generated.PostgreSql.Implements
{
    /// <summary>
    /// Маппер данных состояния доменного объекта "Контроль изменений" в БД.
    /// </summary>
    [MapperImplementation("ecc8959f-6398-4d8d-8445-a343c24b77e8")]
    public class MapperChangeTracker
        : BasePostgreSqlMapper<ChangeTrackerDtoActual>,
            IMapperChangeTracker
    {
        /// <summary>
        /// Маппер данных состояния доменного объекта "Контроль изменений" в БД.
        /// </summary>
        public MapperChangeTracker(
            IMappersExceptionPolicy exceptionPolicy,
            IPostgreSqlMapperSelectFilterFactory selectFilterFactory)
            : base(
                  "Маппер данных состояния доменного объекта 'Контроль изменений' в БД",
                  WellknownMappers.ChangeTracker,
                  selectFilterFactory,
                  exceptionPolicy,
                  null,
                  null)
        {
        }
    }
}
