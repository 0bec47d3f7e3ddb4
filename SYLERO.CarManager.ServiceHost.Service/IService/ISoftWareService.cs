using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface ISoftWareService
    {
        IEnumerable<ResSoftWareInfo> GetSoftWareInfosByPage(int pageIndex, int pageSize, string keyWord, int typeId, out int recordCount);
        ResSoftWareInfo GetSoftWareInfoById(int id);
        bool IsHaveSoftWareInfo(string name, string version);
        bool AddSoftWareInfo(ResSoftWareInfo entity);
        /// <summary>
        /// Keeps the earlier version as a history row before it writes the new one.
        /// </summary>
        bool ModifySoftWareInfo(ResSoftWareInfo entity);
        bool DeleteSoftWareInfo(List<ResSoftWareInfo> entities);
        IEnumerable<ResSoftWareInfo> GetHistorySoftWareInfosBysoftId(int pageIndex, int pageSize, int id, out int recordCount);
    }
}
