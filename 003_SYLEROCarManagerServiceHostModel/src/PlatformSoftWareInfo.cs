using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 台配置软件
    /// </summary>
    public class PlatformSoftWareInfo : ResSoftWareInfo
    {
        /// <summary>
        /// Base fields are zeroed the same way as on PlatformDocmentInfo, except DocmentId. Here
        /// the link is SoftWareId, which stays at its default.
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
