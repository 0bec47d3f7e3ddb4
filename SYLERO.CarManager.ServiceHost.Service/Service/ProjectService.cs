/*
 * Reads and writes project rows, and every read is joined to CustomerInfo so that results carry
 * the customer's name. The shared Select and From fragments feed every listing and lookup. The
 * paged searches hand them to DbHelper.Page together with a WHERE text and p.Id as the order.
 * Writes go straight to ProjectManagement with the entity itself as the Dapper parameter object. A
 * project counts as open while its Concludingdate is NULL or equals the NotConcluded sentinel.
 */
using System;
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class ProjectService : IProjectService
    {
        private const string Select = "p.*, c.Name AS CustomerName";
        /// <summary>
        /// The LEFT JOIN keeps projects whose CustomerId matches no customer, and their
        /// CustomerName reads as NULL.
        /// </summary>
        private const string From = "ProjectManagement p LEFT JOIN CustomerInfo c ON c.Id = p.CustomerId";
        /// <summary>
        /// A CustomerId of zero or an empty PersonInChargeId switches that condition off. COALESCE
        /// lets a NULL ProjectNo or ProjectName still be compared against the pattern as an empty
        /// string.
        /// </summary>
        private const string Filter = "COALESCE(p.ProjectNo, '') LIKE @ProjectNo AND COALESCE(p.ProjectName, '') LIKE @ProjectName"
            + " AND (@CustomerId = 0 OR p.CustomerId = @CustomerId) AND (@PersonInChargeId = '' OR p.PersonInChargeId = @PersonInChargeId)";

        /// <summary>
        /// The Concludingdate of a project that is open again.
        /// </summary>
        private static readonly DateTime NotConcluded = new DateTime(1900, 1, 1);

        public IEnumerable<ProjectManagement> GetAllProjectInfos()
        {
            return DbHelper.Query<ProjectManagement>("SELECT " + Select + " FROM " + From);
        }

        public IEnumerable<ProjectManagement> GetAllProjectsOfNoConcluded()
        {
            // Both NULL and the sentinel mean open, so a project that Concluding set back to
            // NotConcluded appears here again.
            return DbHelper.Query<ProjectManagement>("SELECT " + Select + " FROM " + From + " WHERE p.Concludingdate IS NULL OR p.Concludingdate = @NotConcluded",
                new { NotConcluded });
        }

        public IEnumerable<ProjectManagement> QueryProjectInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount)
        {
            // One keyword pattern is tried against project number, project name and customer name,
            // and any one match keeps the row.
            return DbHelper.Page<ProjectManagement>(Select, From, "p.ProjectNo LIKE @Key OR p.ProjectName LIKE @Key OR c.Name LIKE @Key", "p.Id",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ProjectManagement> QueryProjectInfosByPage(int pageIndex, int pageSize, ProjectManagement project, out int totalCount)
        {
            // A null PersonInChargeId is sent as '', which the Filter treats as no restriction.
            return DbHelper.Page<ProjectManagement>(Select, From, Filter, "p.Id", new
            {
                ProjectNo = DbHelper.Like(project.ProjectNo),
                ProjectName = DbHelper.Like(project.ProjectName),
                project.CustomerId,
                PersonInChargeId = project.PersonInChargeId ?? ""
            }, pageIndex, pageSize, out totalCount);
        }

        public ProjectManagement GetProjectInfoById(int id)
        {
            return DbHelper.QueryFirst<ProjectManagement>("SELECT " + Select + " FROM " + From + " WHERE p.Id = @Id", new { Id = id });
        }

        public ProjectManagement GetProjectInfoByNo(string no)
        {
            return DbHelper.QueryFirst<ProjectManagement>("SELECT " + Select + " FROM " + From + " WHERE p.ProjectNo = @No", new { No = no });
        }

        public bool IsHaveProject(string projectNo)
        {
            // Counts rows with exactly this ProjectNo, so true means at least one exists.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM ProjectManagement WHERE ProjectNo = @No", new { No = projectNo }) > 0;
        }

        public bool AddProjectInfo(ProjectManagement project)
        {
            // Concludingdate is not among the inserted columns, so this call gives a new project
            // none.
            return DbHelper.Execute("INSERT INTO ProjectManagement (ProjectNo, ProjectName, CustomerId, PersonInChargeId, StartDate, Remark) VALUES (@ProjectNo, @ProjectName, @CustomerId, @PersonInChargeId, @StartDate, @Remark)", project) > 0;
        }

        public bool ModyfyProjectInfo(ProjectManagement project)
        {
            // Concludingdate is not in the SET list, so editing a project never changes whether it
            // is concluded.
            return DbHelper.Execute("UPDATE ProjectManagement SET ProjectNo = @ProjectNo, ProjectName = @ProjectName, CustomerId = @CustomerId, PersonInChargeId = @PersonInChargeId, StartDate = @StartDate, Remark = @Remark WHERE Id = @Id", project) > 0;
        }

        public bool DeleteProjectInfo(List<ProjectManagement> projects)
        {
            // Dapper runs the DELETE once per list item inside the transaction and sums the
            // affected rows. The result is true only if each Id removed exactly one row, so an
            // unknown or repeated Id gives false.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM ProjectManagement WHERE Id = @Id", projects, transaction) == projects.Count);
        }

        public bool Concluding(ProjectManagement project)
        {
            // Only Concludingdate changes, and passing NotConcluded marks the project open again.
            return DbHelper.Execute("UPDATE ProjectManagement SET Concludingdate = @Concludingdate WHERE Id = @Id", new { project.Concludingdate, project.Id }) > 0;
        }
    }
}
