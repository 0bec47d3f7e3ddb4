/*
 * Stores production teams and their member rows, using DbHelper transactions to keep the two
 * tables in step. Adding inserts the team first to get its new Id, then inserts each member
 * stamped with that Id. Modifying updates the team and, only if a row matched, replaces all its
 * members. Deleting removes members before teams. Every read goes through WithMenbers, which loads
 * the members of all returned teams in one query and hands each team its own list. The paged reads
 * share one private Page helper that joins project and production names and orders by t.Id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Production teams, one per production and system (SystemId 0: the whole production), with
    /// their members (ProjectMenber rows linked by ProjectTeamId).
    /// </summary>
    public class ProjectTeamService : IProjectTeamService
    {
        private const string Select = "t.*, pm.ProjectName, p.Name AS ProductionName";
        private const string From = "ProjectTeamInfo t LEFT JOIN ProjectManagement pm ON pm.Id = t.ProjectId LEFT JOIN Production p ON p.Id = t.ProductionId";
        /// <summary>
        /// Serves as the INSERT column list and, through SetSql, as the UPDATE list, so a column
        /// added here is written by both.
        /// </summary>
        private const string TeamColumns = "ProjectId, ProductionId, SystemId, Type, GroupName, Status, Extend, ExtendEx, StartDate, EndDate";
        private const string MenberColumns = "ProjectTeamId, StaffId, IsCharger, Extend, ExtendEx";

        public bool IsHaveTeamOfSystem(int productionId, int systemId)
        {
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM ProjectTeamInfo WHERE ProductionId = @ProductionId AND SystemId = @SystemId",
                new { ProductionId = productionId, SystemId = systemId }) > 0;
        }

        public bool AddProjectTeam(ProjectTeamInfo projectTeam)
        {
            // CreatTime is set only on add. It is not in TeamColumns, so ModifyProjectTeam leaves
            // it as stored.
            projectTeam.CreatTime = DateTime.Now;
            return DbHelper.InTransaction((conn, tx) =>
            {
                // The Id must be assigned before InsertMenbers runs, because that method copies it
                // into each member's ProjectTeamId.
                projectTeam.Id = DbHelper.Insert(conn, tx, "ProjectTeamInfo", TeamColumns + ", CreatTime", DbHelper.Params(projectTeam));
                InsertMenbers(conn, tx, projectTeam);
                return projectTeam.Id > 0;
            });
        }

        public bool ModifyProjectTeam(ProjectTeamInfo projectTeam)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                // When no team has this Id, the members are left untouched and false is returned.
                if (conn.Execute("UPDATE ProjectTeamInfo SET " + DbHelper.SetSql(TeamColumns) + " WHERE Id = @Id", DbHelper.Params(projectTeam), tx) == 0)
                    return false;
                // Members are replaced wholesale: all old rows go, then the current ProjectMenbers
                // list is inserted. A null or empty list therefore leaves the team with no
                // members.
                conn.Execute("DELETE FROM ProjectMenber WHERE ProjectTeamId = @Id", new { projectTeam.Id }, tx);
                InsertMenbers(conn, tx, projectTeam);
                return true;
            });
        }

        public bool DeleteProjectTeam(List<ProjectTeamInfo> projectTeams)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                // Members go first so that no member row is left pointing at a deleted team. Both
                // statements run once per team in the list.
                conn.Execute("DELETE FROM ProjectMenber WHERE ProjectTeamId = @Id", projectTeams, tx);
                // The result is true only if each listed team removed exactly one row. A repeated
                // or unknown Id makes the total fall short.
                return conn.Execute("DELETE FROM ProjectTeamInfo WHERE Id = @Id", projectTeams, tx) == projectTeams.Count;
            });
        }

        public ProjectTeamInfo GetProjectTeamInfoById(int id)
        {
            // FirstOrDefault yields null when the query returns no team.
            return WithMenbers(DbHelper.Query<ProjectTeamInfo>("SELECT " + Select + " FROM " + From + " WHERE t.Id = @Id", new { Id = id })).FirstOrDefault();
        }

        public IEnumerable<ProjectTeamInfo> GetProjectTeamInfosByPage(int pageIndex, int pageSize, string keyWord, out int counts)
        {
            // COALESCE makes a NULL group, production or project name compare as '', so the row
            // can still match on another column.
            return Page("COALESCE(t.GroupName, '') LIKE @Key OR COALESCE(p.Name, '') LIKE @Key OR COALESCE(pm.ProjectName, '') LIKE @Key",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out counts);
        }

        public IEnumerable<ProjectTeamInfo> GetProjectTeamInfosByPage(int pageIndex, int pageSize, ProjectTeamInfo projectTeamInfo, out int counts)
        {
            // A zero ProjectId, ProductionId or SystemId drops that condition, so those fields act
            // as optional filters alongside the name pattern.
            return Page("COALESCE(t.GroupName, '') LIKE @Name AND (@ProjectId = 0 OR t.ProjectId = @ProjectId) AND (@ProductionId = 0 OR t.ProductionId = @ProductionId) AND (@SystemId = 0 OR t.SystemId = @SystemId)",
                new { Name = DbHelper.Like(projectTeamInfo.GroupName), projectTeamInfo.ProjectId, projectTeamInfo.ProductionId, projectTeamInfo.SystemId }, pageIndex, pageSize, out counts);
        }

        public IEnumerable<ProjectTeamInfo> GetProjectTeamInfosByproductionId(int pageIndex, int pageSize, int productionId, out int counts)
        {
            return Page("t.ProductionId = @Id", new { Id = productionId }, pageIndex, pageSize, out counts);
        }

        public IEnumerable<ProjectTeamInfo> GetProjectTeamInfosSystemId(int pageIndex, int pageSize, int systemId, out int counts)
        {
            return Page("t.SystemId = @Id", new { Id = systemId }, pageIndex, pageSize, out counts);
        }

        private static List<ProjectTeamInfo> Page(string where, object param, int pageIndex, int pageSize, out int counts)
        {
            return WithMenbers(DbHelper.Page<ProjectTeamInfo>(Select, From, where, "t.Id", param, pageIndex, pageSize, out counts));
        }

        private static void InsertMenbers(IDbConnection conn, IDbTransaction tx, ProjectTeamInfo projectTeam)
        {
            // A null ProjectMenbers is treated as empty. Each member is inserted with
            // ProjectTeamId taken from the team, not from the member object.
            foreach (var menber in projectTeam.ProjectMenbers ?? new List<ProjectMenber>())
                conn.Execute(DbHelper.InsertSql("ProjectMenber", MenberColumns), DbHelper.Params(menber, new { ProjectTeamId = projectTeam.Id }), tx);
        }

        private static List<ProjectTeamInfo> WithMenbers(List<ProjectTeamInfo> teams)
        {
            // Returning early skips the member query when there are no teams.
            if (teams.Count == 0)
                return teams;
            // One query serves all teams: Dapper expands @Ids into an IN list, so teams 3 and 7
            // give IN (3, 7). ORDER BY m.Id keeps each team's members in ascending Id order.
            var menbers = DbHelper.Query<TeamMenber>("SELECT m.*, s.Name AS StaffName FROM ProjectMenber m LEFT JOIN StaffInfo s ON s.Id = m.StaffId WHERE m.ProjectTeamId IN @Ids ORDER BY m.Id",
                new { Ids = teams.Select(t => t.Id).ToList() });
            foreach (var team in teams)
                team.ProjectMenbers = menbers.Where(m => m.ProjectTeamId == team.Id).Cast<ProjectMenber>().ToList();
            return teams;
        }

        /// <summary>
        /// A member row as read, with the team it belongs to.
        /// </summary>
        private class TeamMenber : ProjectMenber
        {
            /// <summary>
            /// Holds the foreign key read back from ProjectMenber rows so that WithMenbers can
            /// group members by team.
            /// </summary>
            public int ProjectTeamId { get; set; }
        }
    }
}
