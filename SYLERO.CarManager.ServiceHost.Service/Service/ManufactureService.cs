/*
 * Stores and queries production tasks, the files attached to them, and the production problems
 * reported against them. Every statement goes through DbHelper, and its SQL is built from the
 * constant fragments below. A task list joins an ownership fragment (tasks assigned to the staff
 * member, or tasks in systems he is charger of) with the shared system/status filter and then with
 * either the running or the done fragment. History lists are paged; running lists come back whole
 * through Tasks. Writes that touch several tables run in one DbHelper.InTransaction callback, and
 * every statement in it uses that callback's connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Production tasks (assigned to a charger, who runs them and attaches files) and the problems
    /// reported on them (DispatchInfo rows of type ProductionProblem, with their DispatchImage
    /// files), solved by a manager.
    /// A worker's tasks are those assigned to him; a system charger's (ProductChargerId) those of
    /// his systems. History lists hold the finished tasks (COMPLETE, FINISH), the others the rest;
    /// status UNKNOWN means any status.
    /// </summary>
    public class ManufactureService : IManufactureService
    {
        private const string TaskSelect = "x.*, st.Name AS ChargerName";
        /// <summary>
        /// Task queries alias ProductionTask as x. The LEFT JOIN keeps tasks that have no charger
        /// or a ChargerId matching no staff row; their ChargerName is null.
        /// </summary>
        private const string TaskFrom = "ProductionTask x LEFT JOIN StaffInfo st ON st.Id = x.ChargerId";
        /// <summary>
        /// InsertImages writes these columns. Id is not among them.
        /// </summary>
        private const string ImageColumns = "ProductionTaskId, Name, FTPPath, UpPersonId, UpTime";
        private const string OfStaff = "x.ChargerId = @StaffId";
        /// <summary>
        /// Selects tasks by the charger of their production system, whoever the task itself is
        /// assigned to.
        /// </summary>
        private const string OfCharger = "x.ProductionSystemId IN (SELECT Id FROM ProductionSystemInfo WHERE ProductChargerId = @StaffId)";
        /// <summary>
        /// A SystemId of 0 skips the system condition, and a Status of 16777215 skips the status
        /// condition. A NULL ProductStatus is compared as 0. For example, systemId 0 with status
        /// 16777215 keeps every task the ownership fragment selects.
        /// </summary>
        private const string TaskFilter = " AND (@SystemId = 0 OR x.ProductionSystemId = @SystemId) AND (@Status = 16777215 OR COALESCE(x.ProductStatus, 0) = @Status)";
        /// <summary>
        /// Running and Done split tasks on the same COALESCE expression, so each task lands in
        /// exactly one of the two lists. A task with no status yet counts as running.
        /// </summary>
        private const string Running = " AND COALESCE(x.ProductStatus, 0) NOT IN (2, 4)";
        private const string Done = " AND COALESCE(x.ProductStatus, 0) IN (2, 4)";

        /// <summary>
        /// ReportedProblem inserts these columns. Id is absent.
        /// </summary>
        private const string DispatchColumns = "Title, productionTaskId, ProductionId, ProductionSystemId, ProjectId, PlatformconfigId, StaffId, Difficult, Grade, Status, RepairProblemStatus, SolverId, SolveOpinion, SubmintDate, SolveDate, Type";
        /// <summary>
        /// Problem queries alias DispatchInfo as d. staffName comes from the submitter (StaffId)
        /// and SolvingName from the solver (SolverId). The LEFT JOINs keep problems whose
        /// references match no row.
        /// </summary>
        private const string DispatchSelect = "d.*, t.Name AS productionTaskName, st.Name AS staffName, so.Name AS SolvingName, pm.ProjectName, p.Name AS ProductionName, s.SystemName AS ProductionSystemName";
        private const string DispatchFrom = "DispatchInfo d LEFT JOIN ProductionTask t ON t.Id = d.productionTaskId LEFT JOIN StaffInfo st ON st.Id = d.StaffId LEFT JOIN StaffInfo so ON so.Id = d.SolverId "
            + "LEFT JOIN ProjectManagement pm ON pm.Id = d.ProjectId LEFT JOIN Production p ON p.Id = d.ProductionId LEFT JOIN ProductionSystemInfo s ON s.Id = d.ProductionSystemId";
        // DispatchType.ProductionProblem = 0; RepairProblemStatus.Finish = 4; DispatchStatus.Delete = 3.
        private const string Problems = "d.Type = 0 AND (@ProductionId = 0 OR d.ProductionId = @ProductionId) AND (@TaskId = 0 OR d.productionTaskId = @TaskId)";
        /// <summary>
        /// Unlike Problems, this fragment has no parameters. That is why
        /// GetDispatchingInfosbySupervisor can pass null arguments to it.
        /// </summary>
        private const string Unsolved = "d.Type = 0 AND d.RepairProblemStatus <> 4 AND d.Status <> 3";

        /// <summary>
        /// String.Format fills {0} with an extra condition on the team member row. Because the
        /// filter is an IN subquery, a staff member in several teams of the same system is returned
        /// only once.
        /// </summary>
        private const string StaffOfSystem = "SELECT s.* FROM StaffInfo s WHERE s.Id IN (SELECT m.StaffId FROM ProjectMenber m JOIN ProjectTeamInfo t ON t.Id = m.ProjectTeamId WHERE t.SystemId = @Id{0}) ORDER BY s.Id";

        public bool AddProductionTask(ProductionTask task)
        {
            // A missing status defaults to UNSTART; a status the caller set is kept.
            task.ProductStatus = task.ProductStatus ?? (int)ProductStatusEnum.UNSTART;
            // Returns true when at least one row was inserted.
            return DbHelper.Execute(DbHelper.InsertSql("ProductionTask", ProductionService.TaskColumns), task) > 0;
        }

        public bool DeleteProductionTask(List<ProductionTask> tasks)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                // Dapper runs each statement once per list element and binds that element's Id.
                // Files are deleted before their tasks so that no file row is left pointing at a
                // removed task.
                conn.Execute("DELETE FROM ProductionTaskImage WHERE ProductionTaskId = @Id", tasks, tx);
                // Only task rows are counted. For example, deleting three tasks when one id no
                // longer exists affects 2 rows, not 3, and returns false.
                return conn.Execute("DELETE FROM ProductionTask WHERE Id = @Id", tasks, tx) == tasks.Count;
            });
        }

        public bool AssignTasks(int taskId, int chargerId, DateTime planStartTime, DateTime planEndTime)
        {
            // Overwrites the charger and both planned dates. Returns false when no task has the
            // id.
            return DbHelper.Execute("UPDATE ProductionTask SET ChargerId = @ChargerId, PlanStartTime = @Start, PlanEndTime = @End WHERE Id = @Id",
                new { Id = taskId, ChargerId = chargerId, Start = planStartTime, End = planEndTime }) > 0;
        }

        /// <summary>
        /// Writes the new status, the start time when it starts running and the end time when it
        /// is complete or finished, and stores the files the task carries.
        /// </summary>
        public bool ChangeTasksStatus(ResProductionTask task, ProductStatusEnum status)
        {
            // Status 1 stamps StartTime and status 2 or 4 stamps EndTime; any other status leaves
            // both times alone. Repeating a status moves its time forward: setting 1 twice leaves
            // StartTime at the second call.
            const string sql = "UPDATE ProductionTask SET ProductStatus = @Status, StartTime = CASE WHEN @Status = 1 THEN @Now ELSE StartTime END, "
                + "EndTime = CASE WHEN @Status IN (2, 4) THEN @Now ELSE EndTime END WHERE Id = @Id";
            return DbHelper.InTransaction((conn, tx) =>
            {
                // Zero rows means no task has this id. The method then returns false before any
                // file is inserted.
                if (conn.Execute(sql, new { task.Id, Status = (int)status, Now = DateTime.Now }, tx) == 0)
                    return false;
                // A null file list counts as empty. The Select overwrites ProductionTaskId on the
                // caller's file objects so that each file points at this task. The number of files
                // inserted is not checked.
                InsertImages(conn, tx, (task.ProductionTaskImages ?? new List<ProductionTaskImage>()).Select(i => { i.ProductionTaskId = task.Id; return i; }).ToList());
                return true;
            });
        }

        public bool AddTaskFiles(List<ProductionTaskImage> files)
        {
            // The files must already carry their ProductionTaskId. An empty list inserts nothing,
            // and 0 == 0 returns true.
            return DbHelper.InTransaction((conn, tx) => InsertImages(conn, tx, files) == files.Count);
        }

        public bool RemoveTaskFiles(List<ProductionTaskImage> files)
        {
            // Deletes files by their own Id. Returns false if any id matched no row.
            return DbHelper.InTransaction((conn, tx) => conn.Execute("DELETE FROM ProductionTaskImage WHERE Id = @Id", files, tx) == files.Count);
        }

        public ProductionTaskInfo GetProductionTaskInfoById(int id)
        {
            // When no task has the id, the null check skips the file query and null is returned.
            var task = DbHelper.QueryFirst<ProductionTaskInfo>("SELECT " + TaskSelect + " FROM " + TaskFrom + " WHERE x.Id = @Id", new { Id = id });
            if (task != null)
            {
                // The files come ordered by Id, each with the uploader's name, or null when no
                // staff row matches.
                task.ProductionTaskImages = DbHelper.Query<ProductionTaskImageInfo>("SELECT i.*, s.Name AS UpPersonName FROM ProductionTaskImage i LEFT JOIN StaffInfo s ON s.Id = i.UpPersonId WHERE i.ProductionTaskId = @Id ORDER BY i.Id",
                    new { Id = id });
            }
            return task;
        }

        public IEnumerable<ResProductionTask> GetProductionTasksByStaff(int staffId, int systemId, ProductStatusEnum status)
        {
            // Running tasks assigned to the staff member, unpaged and ordered by x.Id.
            return Tasks(OfStaff + TaskFilter + Running, staffId, systemId, status);
        }

        public IEnumerable<ResProductionTask> GetProductionTasksByCharger(int staffId, int systemId, ProductStatusEnum status)
        {
            return Tasks(OfCharger + TaskFilter + Running, staffId, systemId, status);
        }

        public IEnumerable<ResProductionTask> GetHistoryProductionTasksByStaff(int pageIndex, int pageSize, int staffId, int systemId, ProductStatusEnum status, out int totalCount)
        {
            // DbHelper.Page returns one page ordered by x.Id and sets totalCount.
            return DbHelper.Page<ResProductionTask>(TaskSelect, TaskFrom, OfStaff + TaskFilter + Done, "x.Id", TaskArgs(staffId, systemId, status), pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<ResProductionTask> GetHistoryProductionTasksByCharger(int pageIndex, int pageSize, int staffId, int systemId, ProductStatusEnum status, out int totalCount)
        {
            return DbHelper.Page<ResProductionTask>(TaskSelect, TaskFrom, OfCharger + TaskFilter + Done, "x.Id", TaskArgs(staffId, systemId, status), pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<StaffInfo> GetStaffsBySystemId(int systemId)
        {
            // With an empty {0}, every member of any team on the system is returned.
            return DbHelper.Query<StaffInfo>(string.Format(StaffOfSystem, ""), new { Id = systemId });
        }

        public IEnumerable<StaffInfo> GetStaffsOfProductionSystemCharger(int systemId)
        {
            // Keeps only members flagged IsCharger.
            return DbHelper.Query<StaffInfo>(string.Format(StaffOfSystem, " AND m.IsCharger = 1"), new { Id = systemId });
        }

        /// <summary>
        /// Stores a problem as a production problem waiting for the manager.
        /// </summary>
        public bool ReportedProblem(ResDispatchInfo problem)
        {
            // These four assignments overwrite whatever the caller set, so every report starts in
            // the same state.
            problem.Type = DispatchType.ProductionProblem;
            problem.Status = DispatchStatus.Manager;
            problem.RepairProblemStatus = RepairProblemStatus.Submit;
            problem.SubmintDate = DateTime.Now;
            return DbHelper.InTransaction((conn, tx) =>
            {
                // The insert runs before SaveImages, so the problem already carries its new Id
                // when its images are saved.
                problem.Id = DbHelper.Insert(conn, tx, "DispatchInfo", DispatchColumns, DbHelper.Params(problem));
                DisPatchService.SaveImages(conn, tx, problem);
                return problem.Id > 0;
            });
        }

        /// <summary>
        /// Writes the solution of a problem not solved yet.
        /// </summary>
        public bool SolveProblem(ResDispatchInfo problem)
        {
            // The RepairProblemStatus guard makes a second solve of the same problem match no row
            // and return false. An unknown id returns false as well.
            return DbHelper.Execute("UPDATE DispatchInfo SET SolverId = @SolverId, SolveOpinion = @SolveOpinion, SolveDate = @Now, Status = @Dealed, RepairProblemStatus = @Finish WHERE Id = @Id AND RepairProblemStatus <> @Finish",
                new { problem.Id, problem.SolverId, problem.SolveOpinion, Now = DateTime.Now, Dealed = (int)DispatchStatus.Dealed, Finish = (int)RepairProblemStatus.Finish }) > 0;
        }

        public bool DeleteProblems(List<DispatchInfo> problems)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                // Images go first, then the problems. As with tasks, the result is false when
                // fewer problem rows are deleted than were passed.
                conn.Execute("DELETE FROM DispatchImage WHERE DispatchInfoId = @Id", problems, tx);
                return conn.Execute("DELETE FROM DispatchInfo WHERE Id = @Id", problems, tx) == problems.Count;
            });
        }

        public IEnumerable<ResDispatchInfo> GetDispatchInfos(int pageIndex, int pageSize, int productionId, int taskId, int staffId, DispatchStatus status, out int totalRecord)
        {
            // A StaffId of 0 or a Status of -1 skips that condition; ProductionId and TaskId of 0
            // do the same inside Problems. Passing 0, 0, 0 and -1 pages through every production
            // problem.
            return DisPatchService.WithImages(DbHelper.Page<ResDispatchInfo>(DispatchSelect, DispatchFrom, Problems + " AND (@StaffId = 0 OR d.StaffId = @StaffId) AND (@Status = -1 OR d.Status = @Status)", "d.Id",
                new { ProductionId = productionId, TaskId = taskId, StaffId = staffId, Status = (int)status }, pageIndex, pageSize, out totalRecord));
        }

        public IEnumerable<ResDispatchInfo> GetDispatchInfosbySubmintId(int staffId, int productionId, int taskId)
        {
            // Unlike GetDispatchInfos, the StaffId condition has no zero bypass. A productionId or
            // taskId of 0 still means any.
            return Dispatchs(Problems + " AND d.StaffId = @StaffId", new { StaffId = staffId, ProductionId = productionId, TaskId = taskId });
        }

        public IEnumerable<ResDispatchInfo> GetDispatchingInfosbySolverId(int staffId)
        {
            // Open problems assigned to this solver.
            return Dispatchs(Unsolved + " AND d.SolverId = @StaffId", new { StaffId = staffId });
        }

        public IEnumerable<ResDispatchInfo> GetDispatchingInfosbySupervisor()
        {
            return Dispatchs(Unsolved, null);
        }

        private static List<ResDispatchInfo> Dispatchs(string where, object param)
        {
            // The WHERE text comes only from the constants above; values travel as parameters.
            // Rows are ordered by d.Id, passed to DisPatchService.WithImages and returned unpaged.
            return DisPatchService.WithImages(DbHelper.Query<ResDispatchInfo>("SELECT " + DispatchSelect + " FROM " + DispatchFrom + " WHERE " + where + " ORDER BY d.Id", param));
        }

        private static List<ResProductionTask> Tasks(string where, int staffId, int systemId, ProductStatusEnum status)
        {
            return DbHelper.Query<ResProductionTask>("SELECT " + TaskSelect + " FROM " + TaskFrom + " WHERE " + where + " ORDER BY x.Id", TaskArgs(staffId, systemId, status));
        }

        private static object TaskArgs(int staffId, int systemId, ProductStatusEnum status)
        {
            // The status is cast to int so it compares with the numeric ProductStatus column and
            // with the 16777215 sentinel in TaskFilter.
            return new { StaffId = staffId, SystemId = systemId, Status = (int)status };
        }

        private static int InsertImages(IDbConnection conn, IDbTransaction tx, List<ProductionTaskImage> files)
        {
            // Files still holding DateTime.MinValue get the current time; any other UpTime is
            // kept. The caller's objects are changed.
            foreach (var file in files.Where(f => f.UpTime == DateTime.MinValue))
                file.UpTime = DateTime.Now;
            // Dapper inserts once per element and returns the summed row count. An empty list
            // gives 0.
            return conn.Execute(DbHelper.InsertSql("ProductionTaskImage", ImageColumns), files, tx);
        }
    }
}
