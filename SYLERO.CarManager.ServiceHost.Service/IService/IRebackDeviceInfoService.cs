using System;
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IRebackDeviceInfoService
    {
        bool AddRebackDeviceInfo(List<RebackDeviceInfo> infos);
        IEnumerable<RebackDeviceInfo> GetRebackDeviceInfosByPage(int pageIndex, int pageSize, int type, int fkId, out int totalCount);
        /// <summary>
        /// Repair orders submitted between startTime and endTime, counted per customer
        /// (statickey 0), car configuration (1), platform system (2) or replaced device (3).
        /// </summary>
        IEnumerable<RepairStaticInfo> GetRepairStaticInfos(int pageIndex, int pageSize, int statickey, DateTime startTime, DateTime endTime, out int totalCount);
        bool ModifyRebackDeviceInfo(List<RebackDeviceInfo> infos);
    }
}
