/*
 * Declares plan operations over ResPlanInfo. Plans can be added, modified, moved to a new status,
 * deleted and checked by number. Current, approved and history plans are read in pages. The plan's
 * configuration tree is read level by level: systems by plan id, inner types by plan system id,
 * devices, documents and software by inner type id, and tasks, documents, equipment, parameters,
 * software, repair equipment and yearly inspection items by group id.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IPlanService
    {
        /// <summary>
        /// Returns a ResPlanInfo rather than a bool or an id, so the caller receives an object back
        /// from the add.
        /// </summary>
        ResPlanInfo AddPlanInfo(ResPlanInfo plan);
        bool ChangePlanInfoStatus(ResPlanInfo plan);
        bool ChangePlatformconfigByPlanChangeEquipment(ResPlanInfo plan);
        bool DeletePlanInfos(List<ResPlanInfo> plans);
        ResPlanInfo GetHistoryPlanInfoById(int historyPlanId);
        /// <summary>
        /// These two history overloads share a parameter count, so a literal null third argument is
        /// ambiguous between string and ResPlanInfo and needs a cast.
        /// </summary>
        IEnumerable<ResPlanInfo> GetHistoryPlanInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount);
        IEnumerable<ResPlanInfo> GetHistoryPlanInfosByPage(int pageIndex, int pageSize, ResPlanInfo plan, out int totalCount);
        ResPlanInfo GetNearrestHistoryPlanInfoById(int planId);
        ResPlanInfo GetPlanInfoById(int id);
        /// <summary>
        /// The keyword form also takes a staffId, and the ResPlanInfo form below does not, so their
        /// parameter counts differ and null does not make them ambiguous.
        /// </summary>
        IEnumerable<ResPlanInfo> GetPlanInfosByPage(int pageIndex, int pageSize, string keyWord, int staffId, out int totalCount);
        IEnumerable<ResPlanInfo> GetPlanInfosByPage(int pageIndex, int pageSize, ResPlanInfo plan, out int totalCount);
        IEnumerable<ResPlanInfo> GetPlanInfosByPageOfApproved(int pageIndex, int pageSize, string keyword, out int totalCount);
        IEnumerable<ResPlanInfo> GetPlanInfosOfChagerByPage(int pageIndex, int pageSize, string keyWord, int staffId, out int totalCount);
        IEnumerable<ResPlanInfo> GetPlanInfosOfTaskChagerByPage(int pageIndex, int pageSize, string keyWord, int staffId, out int totalCount);
        /// <summary>
        /// From here to the last reader, each call returns one level of a plan's tree for the id of
        /// the level above, so a caller walks the tree with one call per level.
        /// </summary>
        IEnumerable<PlatformSystemInerTypeInfo> GetPlanSystemInerTypesByPlanSystemId(int planSystemId);
        IEnumerable<PlatformSystemInfo> GetPlanSystemInfosbyPlanId(int planId);
        IEnumerable<PlanTaskInfo> GetPlanTaskInfosByGroupId(int groupId);
        IEnumerable<PlanGroupInfo> GetPlatformConfigGroupInfosByPlanId(int planId);
        IEnumerable<PlatformDocmentInfo> GetPlatformDocmentInfosByGroupId(int groupId);
        IEnumerable<PlatformEquipmentInfo> GetPlatformEquipmentInfosByGroupId(int groupId);
        IEnumerable<PlatformParameterInfo> GetPlatformParameterInfosByGroupId(int groupId);
        IEnumerable<PlatformSoftWareInfo> GetPlatformSoftWareInfosByGroupId(int groupId);
        IEnumerable<PlatformSystemDeviceInfo> GetPlatformSystemDeviceInfosByInerTypeId(int inerTypeId);
        IEnumerable<PlatformSystemDocmentInfo> GetPlatformSystemDocmentInfosByInerTypeId(int inerTypeId);
        IEnumerable<PlatformSystemSoftWareInfo> GetPlatformSystemSoftWareInfosByInerTypeId(int inerTypeId);
        /// <summary>
        /// The method name is spelled GetRepairEquipmentInfosByGrouId, and that spelling must be
        /// used to call it.
        /// </summary>
        IEnumerable<RepairEquipmentInfo> GetRepairEquipmentInfosByGrouId(int groupId);
        IEnumerable<YearlySpectionItemInfo> GetYearlySpectionItemInfosByGroupId(int groupId);
        bool IsHavePlanInfoOfNo(string no);
        bool ModifyPlanInfo(ResPlanInfo plan);
    }
}
