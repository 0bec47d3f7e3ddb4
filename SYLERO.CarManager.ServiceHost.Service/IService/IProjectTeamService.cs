/*
 * Declares project-team operations over ProjectTeamInfo: add, modify, list delete, a lookup by id,
 * pages by keyword, filter, production or system, and a team check.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IProjectTeamService
    {
        bool AddProjectTeam(ProjectTeamInfo projectTeam);
        bool DeleteProjectTeam(List<ProjectTeamInfo> projectTeams);
        ProjectTeamInfo GetProjectTeamInfoById(int id);
        /// <summary>
        /// These two overloads share a parameter count, so a literal null third argument will not
        /// compile without a cast.
        /// </summary>
        IEnumerable<ProjectTeamInfo> GetProjectTeamInfosByPage(int pageIndex, int pageSize, string keyWord, out int counts);
        IEnumerable<ProjectTeamInfo> GetProjectTeamInfosByPage(int pageIndex, int pageSize, ProjectTeamInfo projectTeamInfo, out int counts);
        IEnumerable<ProjectTeamInfo> GetProjectTeamInfosByproductionId(int pageIndex, int pageSize, int productionId, out int counts);
        IEnumerable<ProjectTeamInfo> GetProjectTeamInfosSystemId(int pageIndex, int pageSize, int systemId, out int counts);
        /// <summary>
        /// Takes both a production id and a system id to decide whether a team exists.
        /// </summary>
        bool IsHaveTeamOfSystem(int productionId, int systemId);
        bool ModifyProjectTeam(ProjectTeamInfo projectTeam);
    }
}
