/*
 * Declares production operations over Production and its systems. Productions can be added,
 * modified, moved to a new status, deleted and checked by id or by number and name. Current and
 * history productions are read in pages, by project, by manager, by charger, by producer or when
 * approved. System reads come by production or system id, and systems are paged by install stage.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IProductionService
    {
        /// <summary>
        /// Returns an int, while ModifyProduction and ChangeStatus return a bool.
        /// </summary>
        int AddProduction(Production production);
        /// <summary>
        /// Selects the record by a string number and sets the used flag to the given bool.
        /// </summary>
        bool ChangeProductionsystemRecodeUsed(string no, bool isUsed);
        bool ChangeStatus(Production production);
        /// <summary>
        /// History rows and current productions are deleted by separate calls, each taking a list.
        /// </summary>
        bool DeleteHistoryProduction(List<Production> productions);
        bool DeleteProduction(List<Production> productions);
        IEnumerable<ProductionDeviceInfo> GetDevicesBySystemId(int systemId);
        Production GetHistoryProductionById(int id);
        IEnumerable<Production> GetHistoryProductionDevicesOfProductor(int pageIndex, int pageSize, int staffId, out int allCount);
        IEnumerable<Production> GetHistoryProductionsByPage(int pageIndex, int pageSize, Production production, out int allCount);
        /// <summary>
        /// Takes an int flag as well as the staff id, and GetProductionsOfManufactureByCharger
        /// takes the same pair without paging.
        /// </summary>
        IEnumerable<Production> GetHistoryProductionsOfManufactureByCharger(int pageIndex, int pageSize, int staffId, int flag, out int allCount);
        Production GetNearestHistoryProduction(int productionId);
        IEnumerable<ProductionSystemInerTypeInfo> GetProductSystemInerType(int systemId);
        Production GetProductionById(int id);
        IEnumerable<Production> GetProductionDevicesOfProductor(int staffId);
        /// <summary>
        /// Takes no input and returns a production number as a string.
        /// </summary>
        string GetProductionNo();
        IEnumerable<ProductionPlatformInfo> GetProductionPlatformInfosByProductionId(int productionId);
        IEnumerable<ProductionSoftWareInfo> GetProductionSoftWareInfosByProductionId(int productionId);
        ProductionSystemInfo GetProductionSystemInfoById(int systemId);
        IEnumerable<ProductionSystemInfo> GetProductionSystemInfosByProductionId(int productionId);
        /// <summary>
        /// The two being-installed overloads share a parameter count, as do the completed overloads
        /// below, so a literal null third argument is ambiguous in both pairs.
        /// </summary>
        IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfBeingInstall(int pageIndex, int pageSize, string keyWord, out int allCount);
        IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfBeingInstall(int pageIndex, int pageSize, ProductionSystemInfo systemInfo, out int allCount);
        IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfCompleted(int pageIndex, int pageSize, string keyWord, out int allCount);
        IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfCompleted(int pageIndex, int pageSize, ProductionSystemInfo systemInfo, out int allCount);
        /// <summary>
        /// The keyword form takes a staffId and the Production form does not, so these two differ
        /// in parameter count; both take a ProjectStatusEnum status.
        /// </summary>
        IEnumerable<Production> GetProductionsByPage(int pageIndex, int pageSize, string keyWord, ProjectStatusEnum status, int staffId, out int allCount);
        IEnumerable<Production> GetProductionsByPage(int pageIndex, int pageSize, Production production, ProjectStatusEnum status, out int allCount);
        IEnumerable<Production> GetProductionsByProjectId(int projectId);
        IEnumerable<Production> GetProductionsOfManufactureByCharger(int staffId, int flag);
        IEnumerable<Production> GetproductionsByManager(int pageIndex, int pageSize, int staffId, string keyWord, out int allCount);
        IEnumerable<Production> GetproductionsOfApproved(int pageIndex, int pageSize, string keyWord, out int allCount);
        bool IsHaveProductionById(int id);
        bool IsHaveProductionByNoAndName(string no, string name);
        /// <summary>
        /// Answers for one production system, selected by its id.
        /// </summary>
        bool IsproductionSystemComplete(int systemId);
        bool ModifyProduction(Production production);
    }
}
