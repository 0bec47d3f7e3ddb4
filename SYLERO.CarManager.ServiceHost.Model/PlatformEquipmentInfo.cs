using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// One piece of equipment within a configuration group. It holds a serial number and service
    /// date, and HistoryPlatformEquipmentInfoId links it to its history row.
    /// </summary>
    public class PlatformEquipmentInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 台配置组ID
        /// </summary>
        public int PlatformConfigGorupId { get; set; }

        /// <summary>
        /// 设备Id
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// 系列件名称
        /// </summary>
        public string Name { get; set; }
        
        /// <summary>
        /// 编号
        /// </summary>
        public string No { get; set; }
        /// <summary>
        /// 规格
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public string SerialNumber { get; set; }

        /// <summary>
        /// 服役日期
        /// </summary>
        public DateTime ServiceTime { get; set; }

        /// <summary>
        /// 主参数
        /// </summary>
        public string MainParameter { get; set; }

        /// <summary>
        /// 当前台是否为历史台况  1-是 0不是
        /// </summary>
        public bool IsHistory { get; set; }

        /// <summary>
        /// 历史台系列件ID
        /// </summary>
        public int HistoryPlatformEquipmentInfoId { get; set; }

        /// <summary>
        /// 位置
        /// </summary>
        public string Postion { get; set; }

        /// <summary>
        /// 备用int字段
        /// </summary>
        public int Extend { get; set; }

        /// <summary>
        /// 备用字符串字段
        /// </summary>
        public string ExtendEx { get; set; }
    }
}
