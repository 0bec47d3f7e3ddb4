using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IProjectService
    {
        IEnumerable<ProjectManagement> GetAllProjectInfos();
    }
}
