using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// A production device placed in a car system. It keeps both the system id and the source
    /// production device id.
    /// </summary>
    public class PlatformSystemDeviceInfo : ProductionDeviceInfo
    {
        /// <summary>
        /// 台系统ID
        /// </summary>
        public int PlatformSystemId { get; set; }

        /// <summary>
        /// 设备生产系统ID
        /// </summary>
        public int ProductionDeviceId { get; set; }

        /// <summary>
        /// 当前台是否为历史台况  1-？是 0不是
        /// </summary>
        public bool IsHistory { get; set; }

        /// <summary>
        /// 历史台系统设备Id
        /// </summary>
        public int HistoryPlatformSystemDeviceInfoId { get; set; }
    }
}
