using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Snapshot of a car configuration taken for a repair or maintenance record. It keeps links to
    /// the live configuration and to the history configuration, plus who did and who approved the
    /// work and when.
    /// </summary>
    public class RepairPlatformCarInfoConfigInfo : PlatformCarConfigInfo
    {
        /// <summary>
        /// 保养/维修ID
        /// </summary>
        public int RepairOrderOrTaskId { get; set; }
        /// <summary>
        /// //维修单类型
        /// </summary>
        public RepairPlatformCarInfoConfigType Type { get; set; }
        /// <summary>
        /// //当时台状态信息ID
        /// </summary>
        public int PlatformCarInfoConfigId { get; set; }
        /// <summary>
        /// 历史平台配置Id
        /// </summary>
        public int HistoryPlatformCarConfigId { get; set; }
        /// <summary>
        /// //维修人
        /// </summary>
        public int RepairStaffId { get; set; }
        /// <summary>
        /// Name kept next to RepairStaffId so the record can be shown without a lookup. Nothing
        /// here keeps it in step with the staff record.
        /// </summary>
        public string RepairStaffName { get; set; }
        /// <summary>
        /// //维修审核人
        /// </summary>
        public int RepairApproveStaffId { get; set; }
        /// <summary>
        /// Name kept next to RepairApproveStaffId in the same way.
        /// </summary>
        public string RepairApproveStaffName { get; set; }
        /// <summary>
        /// //维修时间
        /// </summary>
        public DateTime RepairDate { get; set; }
        /// <summary>
        ///  //维修审核时间
        /// </summary>
        public DateTime RepairApproveDate { get; set; }
    }
}
