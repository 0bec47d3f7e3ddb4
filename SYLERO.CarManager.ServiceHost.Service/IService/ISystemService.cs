using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface ISystemService
    {
        IEnumerable<ReSystemInfo> GetSystemInfosByPage(int pageIndex, int pageSize, string keyWord, int typeId, int staffId, out int totalCount);
        /// <summary>
        /// Every system a manager sees: all submitted ones, plus the drafts of staffId.
        /// </summary>
        IEnumerable<ReSystemInfo> GetSystemInfosByPageOfManager(int pageIndex, int pageSize, string keyWord, int typeId, int staffId, out int totalCount);
        ReSystemInfo GetSystemInfoById(int id);
        bool IsHaveSystemInfoNo(string no);
        /// <summary>
        /// The new system's id, or -1.
        /// </summary>
        int AddSystemInfo(ReSystemInfo systemInfo);
        /// <summary>
        /// Keeps the earlier version as a history row before it writes the new one.
        /// </summary>
        bool ModifySystemInfo(ReSystemInfo systemInfo);
        bool DeletSystemInfo(List<ReSystemInfo> systems);
        bool ChangSystemStatus(ReSystemInfo system);
        IEnumerable<ReSystemInfo> GetHistorySystemInfoBySystemId(int pageIndex, int pageSize, string key, int systemId, out int totalCount);
        ReSystemInfo GetNearHistorySystemInfo(int systemId);
        ReSystemInfo GetHistorySystemInfoById(int id);
        IEnumerable<ResSoftWareInfo> GetSoftWareInfosByTypeId(int typeId);
    }
}
