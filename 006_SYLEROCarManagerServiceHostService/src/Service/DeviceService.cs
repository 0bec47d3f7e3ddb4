using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class DeviceService : IDeviceService
    {
        public IEnumerable<DeviceType> GetAllDeviceTypes()
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Query<DeviceType>("SELECT * FROM DeviceType");
            }
        }
    }
}
