/*
 * Declares plan-team operations over PlanTeamInfo: add, modify, list delete, a lookup by id, pages
 * by keyword or filter entity, and a check for whether a plan has a team.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IPlanTeamService
    {
        bool AddPlanTeamInfo(PlanTeamInfo planTeam);
        bool DeletePlanTeamInfo(List<PlanTeamInfo> planTeams);
        PlanTeamInfo GetPlanTeamInfoById(int id);
        /// <summary>
        /// The two page overloads have the same parameter count, so a literal null third argument
        /// is ambiguous and needs a cast.
        /// </summary>
        IEnumerable<PlanTeamInfo> GetPlanTeamInfosByPage(int pageIndex, int pageSize, string keyWord, out int total);
        IEnumerable<PlanTeamInfo> GetPlanTeamInfosByPage(int pageIndex, int pageSize, PlanTeamInfo planTeam, out int total);
        bool IsHaveTeamOfPlan(int planId);
        bool ModifyPlanTeamInfo(PlanTeamInfo planTeam);
    }
}
