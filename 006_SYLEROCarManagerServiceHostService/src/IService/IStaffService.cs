using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IStaffService
    {
        IEnumerable<StaffInfo> GetAllStaffInfos();
    }
}
