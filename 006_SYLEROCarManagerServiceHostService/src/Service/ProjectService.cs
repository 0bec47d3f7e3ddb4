using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class ProjectService : IProjectService
    {
        public IEnumerable<ProjectManagement> GetAllProjectInfos()
        {
            return DbHelper.Query<ProjectManagement>("SELECT * FROM ProjectManagement");
        }
    }
}
