using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class ProductionService : IProductionService
    {
        public int AddProduction(Production production)
        {
            throw new System.NotImplementedException();
        }

        public bool ChangeProductionsystemRecodeUsed(string no, bool isUsed)
        {
            throw new System.NotImplementedException();
        }

        public bool ChangeStatus(Production production)
        {
            throw new System.NotImplementedException();
        }

        public bool DeleteHistoryProduction(List<Production> productions)
        {
            throw new System.NotImplementedException();
        }

        public bool DeleteProduction(List<Production> productions)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<ProductionDeviceInfo> GetDevicesBySystemId(int systemId)
        {
            throw new System.NotImplementedException();
        }

        public Production GetHistoryProductionById(int id)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetHistoryProductionDevicesOfProductor(int pageIndex, int pageSize, int staffId, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetHistoryProductionsByPage(int pageIndex, int pageSize, Production production, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetHistoryProductionsOfManufactureByCharger(int pageIndex, int pageSize, int staffId, int flag, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public Production GetNearestHistoryProduction(int productionId)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<ProductionSystemInerTypeInfo> GetProductSystemInerType(int systemId)
        {
            throw new System.NotImplementedException();
        }

        public Production GetProductionById(int id)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetProductionDevicesOfProductor(int staffId)
        {
            throw new System.NotImplementedException();
        }

        public string GetProductionNo()
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<ProductionPlatformInfo> GetProductionPlatformInfosByProductionId(int productionId)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<ProductionSoftWareInfo> GetProductionSoftWareInfosByProductionId(int productionId)
        {
            throw new System.NotImplementedException();
        }

        public ProductionSystemInfo GetProductionSystemInfoById(int systemId)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosByProductionId(int productionId)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfBeingInstall(int pageIndex, int pageSize, string keyWord, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfBeingInstall(int pageIndex, int pageSize, ProductionSystemInfo systemInfo, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfCompleted(int pageIndex, int pageSize, string keyWord, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public IEnumerable<ProductionSystemInfo> GetProductionSystemInfosOfCompleted(int pageIndex, int pageSize, ProductionSystemInfo systemInfo, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetProductionsByPage(int pageIndex, int pageSize, string keyWord, ProjectStatusEnum status, int staffId, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetProductionsByPage(int pageIndex, int pageSize, Production production, ProjectStatusEnum status, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetProductionsByProjectId(int projectId)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetProductionsOfManufactureByCharger(int staffId, int flag)
        {
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetproductionsByManager(int pageIndex, int pageSize, int staffId, string keyWord, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public IEnumerable<Production> GetproductionsOfApproved(int pageIndex, int pageSize, string keyWord, out int allCount)
        {
            allCount = 0;
            throw new System.NotImplementedException();
        }

        public bool IsHaveProductionById(int id)
        {
            throw new System.NotImplementedException();
        }

        public bool IsHaveProductionByNoAndName(string no, string name)
        {
            throw new System.NotImplementedException();
        }

        public bool IsproductionSystemComplete(int systemId)
        {
            throw new System.NotImplementedException();
        }

        public bool ModifyProduction(Production production)
        {
            throw new System.NotImplementedException();
        }
    }
}
