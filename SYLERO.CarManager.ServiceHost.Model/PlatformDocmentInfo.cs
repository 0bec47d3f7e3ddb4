using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 台配置文档
    /// </summary>
    public class PlatformDocmentInfo : ResDocmentInfo
    {
        /// <summary>
        /// Every value set here is already 0 (ints by default, IsDelete and Extend by ResDocmentInfo).
        /// </summary>
        public PlatformDocmentInfo()
        {
            TypeId = 0;
            StaffId = 0;
            IsDelete = 0;
            FileSize = 0;
            Extend = 0;
            DocmentId = 0;
        }
        /// <summary>
        /// 所属分却ID
        /// </summary>
        public int PlatformConfigGorupId { get; set; }
        /// <summary>
        /// 文档Id
        /// </summary>
        public int DocmentId { get; set; }

        /// <summary>
        /// 历史台文档ID
        /// </summary>
        public int HistoryPlatformDocmentInfoId { get; set; }
    }
}
