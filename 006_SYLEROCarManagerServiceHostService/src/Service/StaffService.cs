using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class StaffService : IStaffService
    {
        public IEnumerable<StaffInfo> GetAllStaffInfos()
        {
            return DbHelper.Query<StaffInfo>("SELECT * FROM StaffInfo");
        }
    }
}
