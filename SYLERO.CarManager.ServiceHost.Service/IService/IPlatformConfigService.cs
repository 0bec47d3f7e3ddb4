using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IPlatformConfigService
    {
        /// <summary>
        /// Stores a configuration with its systems and groups; returns the new id.
        /// </summary>
        int AddPlatformConfig(PlatformCarConfigInfo info);
        bool AddProductionSystem(PlatformSystemInfo info, int extend);
        /// <summary>
        /// Writes info.Status when the stored status is still info.CurrentStatus (the one the
        /// client saw); false when the configuration is gone or its status changed meanwhile.
        /// </summary>
        bool ChangePlatformCarConfigInfoStatus(PlatformCarConfigInfo info);
        bool DeletePlatformConfig(List<PlatformCarConfigInfo> infos);
        PlatformCarConfigInfo GetHistoryPlatformCarConfigInfoById(int historyId);
        IEnumerable<PlatformCarConfigInfo> GetHistoryPlatformConfigsByPage(int pageIndex, int pageSize, string keyWord, int platformConfigId, out int totalCount);
        IEnumerable<PlatformCarConfigInfo> GetHistoryPlatformConfigsByPage(int pageIndex, int pageSize, PlatformCarConfigInfo data, out int totalCount);
        PlatformCarConfigInfo GetNearestHistoryPlatformCarConfigInfo(int platformConfigId);
        PlatformCarConfigInfo GetPlatformConfigByCarNo(string carNo);
        PlatformCarConfigInfo GetPlatformConfigById(int id);
        IEnumerable<PlatformConfigGroupInfo> GetPlatformConfigGroupInfos(int platformConfigId);
        IEnumerable<PlatformCarConfigInfo> GetPlatformConfigsByPage(int pageIndex, int pageSize, string keyWord, int carId, int staffId, out int totalCount);
        IEnumerable<PlatformCarConfigInfo> GetPlatformConfigsByPage(int pageIndex, int pageSize, PlatformCarConfigInfo data, out int totalCount);
        IEnumerable<PlatformCarConfigInfo> GetPlatformConfigsOfAgreedByPage(int pageIndex, int pageSize, string keyWord, int carId, int staffId, out int totalCount);
        IEnumerable<PlatformCarConfigInfo> GetPlatformConfigsOfAgreedByPage(int pageIndex, int pageSize, PlatformCarConfigInfo data, out int totalCount);
        IEnumerable<PlatformDocmentInfo> GetPlatformDocmentInfos(int groupId);
        IEnumerable<PlatformEquipmentInfo> GetPlatformEquipmentInfos(int groupId);
        IEnumerable<PlatformParameterInfo> GetPlatformParameterInfos(int groupId);
        IEnumerable<PlatformSystemInfo> GetPlatformProductionSystemInfo(int platformConfigId);
        IEnumerable<PlatformSoftWareInfo> GetPlatformSoftWareInfos(int groupId);
        IEnumerable<PlatformSystemDeviceInfo> GetPlatformSystemDevices(int inerTypeId);
        IEnumerable<PlatformSystemDocmentInfo> GetPlatformSystemDocments(int inerTypeId);
        IEnumerable<PlatformSystemInerTypeInfo> GetPlatformSystemInerTypeInfo(int platformSystemId);
        IEnumerable<PlatformSystemSoftWareInfo> GetPlatformSystemSoftWareInfos(int inerTypeId);
        bool IsHavePlatformConfig(string carNo);
        /// <summary>
        /// Saves the configuration and its tree. The stored version is kept as a history row
        /// first when it was approved, or always when saveHistory is true.
        /// </summary>
        bool ModifyPlatformConfig(PlatformCarConfigInfo info, bool saveHistory);
    }
}
