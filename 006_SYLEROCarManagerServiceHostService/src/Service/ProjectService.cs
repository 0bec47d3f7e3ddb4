using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class ProjectService : IProjectService
    {
        public IEnumerable<ProjectManagement> GetAllProjectInfos()
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Query<ProjectManagement>("SELECT * FROM ProjectManagement");
            }
        }
    }
}
