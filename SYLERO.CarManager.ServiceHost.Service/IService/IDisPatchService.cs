/*
 * Declares the dispatch operations: repair dispatches and their opinion records can be added,
 * changed, deleted and shielded. Repair and plan dispatches are read in pages, and the opinions of
 * a dispatch are read by its id.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IDisPatchService
    {
        /// <summary>
        /// Both add methods return an int, while the change and delete methods return a bool.
        /// </summary>
        int AddDispatchOfRepair(ResDispatchInfo info);
        int AddDispatchOpinionInfo(DispatchOpinionInfo info);
        bool ChangeDispatchOfRepairStatus(ResDispatchInfo info);
        bool DeleteDispatchOfRepair(ResDispatchInfo info);
        bool DeleteDispatchOpinionInfo(DispatchOpinionInfo info);
        IEnumerable<DispatchOpinionInfo> GetDispatchOpinionInfos(int dispatchInfoId);
        IEnumerable<ResDispatchInfo> GetDispatchsOfPlanBypage(int pageIndex, int pageSize, ResDispatchInfo info, out int total);
        /// <summary>
        /// The two repair overloads differ in parameter count, with a keyword plus staffId here and
        /// a ResDispatchInfo filter below, so a null third argument still resolves to one of them.
        /// </summary>
        IEnumerable<ResDispatchInfo> GetDispatchsOfRepairBypage(int pageIndex, int pageSize, string keyWord, int staffId, out int total);
        IEnumerable<ResDispatchInfo> GetDispatchsOfRepairBypage(int pageIndex, int pageSize, ResDispatchInfo info, out int total);
        bool ModifyDispatchOfRepair(ResDispatchInfo info);
        /// <summary>
        /// Shields a dispatch: it no longer shows in the lists.
        /// </summary>
        bool ShieldDispatchInfo(ResDispatchInfo info);
    }
}
