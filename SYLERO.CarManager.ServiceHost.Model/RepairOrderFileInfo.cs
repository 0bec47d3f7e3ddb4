using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// An attached file. RepairOrderId is nullable, so a file can exist before it is tied to an
    /// order.
    /// </summary>
    public class RepairOrderFileInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 维修单Id
        /// </summary>
        public int? RepairOrderId { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public double FileSize { get; set; }
        /// <summary>
        /// 缩略图
        /// </summary>
        public byte[] FileIcon { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public SYLERO.CarManager.ServiceHost.Model.Enum.RepairStatus Type { get; set; }
    }
}
