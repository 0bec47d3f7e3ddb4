using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class StaffService : IStaffService
    {
        public IEnumerable<StaffInfo> GetAllStaffInfos()
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Query<StaffInfo>("SELECT * FROM StaffInfo");
            }
        }
    }
}
