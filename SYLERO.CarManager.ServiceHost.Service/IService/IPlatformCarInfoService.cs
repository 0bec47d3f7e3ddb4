/*
 * Declares operations over ResPlatformCarInfo: pages by keyword and type id or by a filter entity,
 * a lookup by id, an existence check by name, and add, modify and list-based delete.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IPlatformCarInfoService
    {
        /// <summary>
        /// The keyword form also takes typeId, so its parameter count differs from the filter form
        /// and a null argument does not make them ambiguous.
        /// </summary>
        IEnumerable<ResPlatformCarInfo> GetPlatformCarInfosByPage(int pageIndex, int pageSize, string keyWord, int typeId, out int totalCount);
        IEnumerable<ResPlatformCarInfo> GetPlatformCarInfosByPage(int pageIndex, int pageSize, ResPlatformCarInfo platformSearch, out int totalCount);
        ResPlatformCarInfo GetPlatformCarInfoById(int id);
        bool IsHavePlatformCarInfo(string name);
        bool AddPlatformCarInfo(ResPlatformCarInfo platformInfo);
        bool ModifyPlatformCarInfo(ResPlatformCarInfo platformInfo);
        bool DeletePlatformCarInfo(List<ResPlatformCarInfo> platformInfos);
    }
}
