using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class FactoryService : IFactoryService
    {
        public IEnumerable<FactoryInfo> GetAllFactoryInfos()
        {
            return DbHelper.Query<FactoryInfo>("SELECT * FROM FactoryInfo");
        }
    }
}
