namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 统计用的信息
    /// </summary>
    public class RepairStaticInfo
    {
        /// <summary>
        /// 客户ID
        /// </summary>
        public int CustomerId { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 台配置Id
        /// </summary>
        public int PlatformConfigId { get; set; }
        /// <summary>
        /// 车号
        /// </summary>
        public string CarNo { get; set; }

        /// <summary>
        /// 设备Id
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// 设备型号
        /// </summary>
        public string DeviceModel { get; set; }

        /// <summary>
        /// A link to a system instance, separate from PlatformSystemTypeId below, so counts can be
        /// grouped either by instance or by type.
        /// </summary>
        public int PlatformSystemInfoId { get; set; }


        /// <summary>
        /// 系统ID
        /// </summary>
        public int PlatformSystemTypeId { get; set; }
        /// <summary>
        /// 系统名称
        /// </summary>
        public string PlatformSystemTypeName { get; set; }
        /// <summary>
        /// 维修次数
        /// </summary>
        public int Num { get; set; }
    }
}
