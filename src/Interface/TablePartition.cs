using SydeVia.Wattle3.Mappers.Interfaces;

namespace SydeVia.Tachograph.Processing.Generated.Interface
{
    /// <summary>
    /// The record of a table partition as it is stored; nothing reads it back.
    /// </summary>
    public class TablePartitionDtoActual
    {
    }

    /// <summary>
    /// A table partition to be stored.
    /// </summary>
    public class TablePartitionDtoNew
    {
        public long Id { get; set; }

        public DateTime CreateDate { get; set; }

        public string TableName { get; set; }

        public string PartitionName { get; set; }

        public DateTime Day { get; set; }

        public long MinGroupId { get; set; }

        public long MaxNotIncludeGroupId { get; set; }

        public long MinId { get; set; }

        public long MaxNotIncludeId { get; set; }
    }

    public interface IMapperTablePartition
    {
        void BulkInsert(IMappersSession session, IEnumerable<TablePartitionDtoNew> data);

        ValueTask BulkInsertAsync(IMappersSession session, IEnumerable<TablePartitionDtoNew> data, CancellationToken cancellationToken = default);
    }
}
