using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class DeviceService : IDeviceService
    {
        public IEnumerable<DeviceType> GetAllDeviceTypes()
        {
            return DbHelper.Query<DeviceType>("SELECT * FROM DeviceType");
        }
    }
}
