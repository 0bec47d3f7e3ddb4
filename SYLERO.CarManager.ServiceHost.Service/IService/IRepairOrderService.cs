using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IRepairOrderService
    {
        int AddRepairOrderInfo(RepairOrderInfo entity);
        /// <summary>
        /// Writes the new status and the dealing fields, and adds a deal record of the step.
        /// </summary>
        bool ChangeStatus(RepairOrderInfo entity);
        bool DeleteRepairOrder(List<RepairOrderInfo> entities);
        IEnumerable<RepairOrderDealRecodeInfo> GetRepairOrderDealRecodeInfos(int repairOrderId);
        IEnumerable<RepairOrderInfo> GetRepairOrderInfoByDispatchId(int pageIndex, int pageSize, int dispatchId, out int total);
        RepairOrderInfo GetRepairOrderInfoById(int id);
        IEnumerable<RepairOrderInfo> GetRepairOrderInfoByPage(int pageIndex, int pageSize, int staffId, string keyWord, out int total);
        IEnumerable<RepairOrderInfo> GetRepairOrderInfoByPage(int pageIndex, int pageSize, RepairOrderInfo entity, out int total);
        bool IsHaveRepairOrderInfo(string no);
        /// <summary>
        /// Puts the new equipment of the order's replacements into the car's configuration,
        /// keeping the configuration as it was as a history row.
        /// </summary>
        bool ModifyPlatformConfigByRepairOrderInfo(RepairOrderInfo entity);
        bool ModifyRepairOrderInfo(RepairOrderInfo entity);
        int OrderMaxId();
    }
}
