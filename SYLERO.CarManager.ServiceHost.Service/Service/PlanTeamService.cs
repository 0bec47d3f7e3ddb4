/*
 * Keeps plan teams and their member lists in PlanTeamInfo and PlanTeamMenber. Creating, changing
 * and deleting a team each run in one DbHelper transaction, and InsertMenbers writes a team's
 * whole member list at once instead of editing rows one by one. Reads join the plan, so a team
 * carries its plan's number and name.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// The team of a plan (one per plan) and its members; IsCharger marks the team's chargers.
    /// </summary>
    public class PlanTeamService : IPlanTeamService
    {
        /// <summary>
        /// CreatTime is written on insert only; ModifyPlanTeamInfo's SET leaves it out.
        /// </summary>
        private const string TeamCols = "PlanId, Name, CreatTime, Extend, ExtendEx";
        private const string MenberCols = "PlanTeamId, StaffId, StaffName, IsCharger, Extend, ExtendEx";
        private const string Select = "g.*, p.No AS PlanNo, p.Name AS PlanName";
        /// <summary>
        /// A left join, so a team whose plan row is missing is still listed, with null PlanNo and
        /// PlanName.
        /// </summary>
        private const string From = "PlanTeamInfo g LEFT JOIN PlanInfo p ON p.Id = g.PlanId";

        public bool AddPlanTeamInfo(PlanTeamInfo planTeam)
        {
            // The creation time comes from the service host's clock, not the database's.
            planTeam.CreatTime = System.DateTime.Now;
            return DbHelper.InTransaction((conn, tx) =>
            {
                int id = DbHelper.Insert(conn, tx, "PlanTeamInfo", TeamCols, DbHelper.Params(planTeam));
                // Members go in under the id just created, inside the same transaction as the team
                // row.
                InsertMenbers(conn, tx, id, planTeam);
                return id > 0;
            });
        }

        public bool ModifyPlanTeamInfo(PlanTeamInfo planTeam)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                // When no team row has this Id, nothing else is touched and false is returned.
                if (conn.Execute("UPDATE PlanTeamInfo SET PlanId = @PlanId, Name = @Name, Extend = @Extend, ExtendEx = @ExtendEx WHERE Id = @Id", DbHelper.Params(planTeam), tx) == 0)
                    return false;
                // The member list is replaced wholesale: every stored member is deleted and the
                // list sent is inserted again, so a member left out of planTeam is removed.
                conn.Execute("DELETE FROM PlanTeamMenber WHERE PlanTeamId = @Id", new { planTeam.Id }, tx);
                InsertMenbers(conn, tx, planTeam.Id, planTeam);
                return true;
            });
        }

        public bool DeletePlanTeamInfo(List<PlanTeamInfo> planTeams)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                // Dapper runs this DELETE once per team in the list; members go first so no member
                // rows are left for a removed team.
                conn.Execute("DELETE FROM PlanTeamMenber WHERE PlanTeamId = @Id", planTeams, tx);
                // True only when the deleted team count equals the list length, so an unknown or
                // repeated id makes it false.
                return conn.Execute("DELETE FROM PlanTeamInfo WHERE Id = @Id", planTeams, tx) == planTeams.Count;
            });
        }

        public PlanTeamInfo GetPlanTeamInfoById(int id)
        {
            var team = DbHelper.QueryFirst<PlanTeamInfo>("SELECT " + Select + " FROM " + From + " WHERE g.Id = @Id", new { Id = id });
            // Members are read only for a team that exists; otherwise null is returned.
            if (team != null)
                team.PlanTeamMenbers = DbHelper.Query<ProjectMenber>("SELECT * FROM PlanTeamMenber WHERE PlanTeamId = @Id ORDER BY Id", new { Id = id });
            return team;
        }

        public bool IsHaveTeamOfPlan(int planId)
        {
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM PlanTeamInfo WHERE PlanId = @PlanId", new { PlanId = planId }) > 0;
        }

        public IEnumerable<PlanTeamInfo> GetPlanTeamInfosByPage(int pageIndex, int pageSize, string keyWord, out int total)
        {
            // One keyword is matched against the team name, plan number or plan name; newest team
            // first.
            return DbHelper.Page<PlanTeamInfo>(Select, From, "g.Name LIKE @Key OR p.No LIKE @Key OR p.Name LIKE @Key", "g.Id DESC",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out total);
        }

        public IEnumerable<PlanTeamInfo> GetPlanTeamInfosByPage(int pageIndex, int pageSize, PlanTeamInfo planTeam, out int total)
        {
            // COALESCE lets a team with no name be compared as an empty string, and a PlanId of
            // zero or less means any plan.
            return DbHelper.Page<PlanTeamInfo>(Select, From, "COALESCE(g.Name, '') LIKE @Name AND (@PlanId <= 0 OR g.PlanId = @PlanId)", "g.Id DESC",
                new { Name = DbHelper.Like(planTeam.Name), planTeam.PlanId }, pageIndex, pageSize, out total);
        }

        private static void InsertMenbers(IDbConnection conn, IDbTransaction tx, int teamId, PlanTeamInfo planTeam)
        {
            // A null member list is treated as empty, so a team can be stored without members.
            foreach (var menber in planTeam.PlanTeamMenbers ?? new List<ProjectMenber>())
                DbHelper.Insert(conn, tx, "PlanTeamMenber", MenberCols, DbHelper.Params(menber, new { PlanTeamId = teamId }));
        }
    }
}
