using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class FactoryService : IFactoryService
    {
        public IEnumerable<FactoryInfo> GetAllFactoryInfos()
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Query<FactoryInfo>("SELECT * FROM FactoryInfo");
            }
        }
    }
}
