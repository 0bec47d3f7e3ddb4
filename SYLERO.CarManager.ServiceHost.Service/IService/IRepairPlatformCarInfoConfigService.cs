using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IRepairPlatformCarInfoConfigService
    {
        /// <summary>
        /// Stores the configuration sent as a history version of PlatformCarInfoConfigId and the
        /// record that ties it to the repair order or task; returns the record's id.
        /// </summary>
        int AddRepairPlatformCarInfoConfigInfo(RepairPlatformCarInfoConfigInfo entity);
        bool ChangeStatus(RepairPlatformCarInfoConfigInfo entity);
        RepairPlatformCarInfoConfigInfo GetRepairPlatformCarInfoConfigInfo(int repairOrderOrTaskId, RepairPlatformCarInfoConfigType type);
        IEnumerable<RepairPlatformCarInfoConfigInfo> GetRepairPlatformCarInfoConfigInfosOfRepairBypage(int pageIndex, int pageSize, int platformConfigId, out int total);
        bool IsHave(int repairOrderOrTaskId, RepairPlatformCarInfoConfigType type);
        int ModifyRepairPlatformCarInfoConfigInfo(RepairPlatformCarInfoConfigInfo entity);
    }
}
