/*
 * Declares purchase-plan operations: plans are added, modified, moved to a new status and deleted,
 * and their device rows are modified or moved to a new status. Plans and device rows are read in
 * pages by keyword or by filter entity, always with the caller's loginId.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IPurchasePlanService
    {
        /// <summary>
        /// Returns a PurchasePlanInfo rather than a bool or an id.
        /// </summary>
        PurchasePlanInfo AddPurchasePlanInfo(PurchasePlanInfo info);
        bool ChangePurchasePlanDeviceStatus(PurchasePlanDeviceInfo info);
        bool ChangePurchasePlanInfoStatus(PurchasePlanInfo info);
        /// <summary>
        /// Besides the list, takes an isAdmin flag that the caller supplies.
        /// </summary>
        bool DeletePurchasePlanInfos(List<PurchasePlanInfo> infos, bool isAdmin);
        /// <summary>
        /// Both device overloads and both plan-page overloads below have matching parameter counts,
        /// so a literal null filter is ambiguous in each pair.
        /// </summary>
        IEnumerable<PurchasePlanDeviceInfo> GetPurchasePlanDeviceInfos(int pageIndex, int pageSize, string keyWord, int loginId, out int totalCount);
        IEnumerable<PurchasePlanDeviceInfo> GetPurchasePlanDeviceInfos(int pageIndex, int pageSize, PurchasePlanDeviceInfo info, int loginId, out int totalCount);
        IEnumerable<PurchasePlanInfo> GetPurchasePlanInfosByPage(int pageIndex, int pageSize, PurchasePlanInfo info, int loginId, out int totalCount);
        IEnumerable<PurchasePlanInfo> GetPurchasePlanInfosByPage(int pageIndex, int pageSize, string keyWord, int loginId, out int totalCount);
        PurchasePlanInfo GetPurchasePlanInfosbyPlanId(int id);
        bool ModifyPurchasePlanDeviceInfo(PurchasePlanDeviceInfo info);
        bool ModifyPurchasePlanInfo(PurchasePlanInfo info);
    }
}
