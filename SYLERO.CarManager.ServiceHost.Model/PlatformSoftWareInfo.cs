using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 台配置软件
    /// </summary>
    public class PlatformSoftWareInfo : ResSoftWareInfo
    {
        /// <summary>
        /// Every value set here is already 0 (ints by default, IsDelete and Extend by ResSoftWareInfo).
        /// </summary>
        public PlatformSoftWareInfo()
        {
            TypeId = 0;
            StaffId = 0;
            IsDelete = 0;
            FileSize = 0;
            Extend = 0;
        }
        /// <summary>
        /// 所属分却ID
        /// </summary>
        public int PlatformConfigGorupId { get; set; }

        /// <summary>
        /// 文档Id
        /// </summary>
        public int SoftWareId { get; set; }

        /// <summary>
        /// 历史台配置ID
        /// </summary>
        public int HistoryPlatformSoftWareInfoId { get; set; }
    }
}
