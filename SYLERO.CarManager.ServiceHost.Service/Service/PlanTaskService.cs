/*
 * Reads and writes plan tasks, the files attached to them and the equipment changes recorded for
 * them, using the PlanTaskInfo, PlanTaskFileInfo and PlanChangeEquipMentInfo tables through
 * DbHelper. Adding a task runs in one transaction: the task row goes in first, then its files and
 * equipment, each given the new task's id through a setter. Every task query filters on IsDelete =
 * 0, while equipment rows are removed with DELETE. The single-task read and the detailed page read
 * pass their tasks through WithDetails, which runs two more queries per task to attach files and
 * equipment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// The tasks of a plan, their files and the equipment they change. A deleted task or file
    /// stays as a row with IsDelete set.
    /// </summary>
    public class PlanTaskService : IPlanTaskService
    {
        /// <summary>
        /// Columns written when a task is inserted; Id is left out, and Insert hands back the new
        /// row's id.
        /// </summary>
        private const string TaskCols = "PlanId, Name, Describe, FileName, FilePath, FileSize, ChargerId, ChargerName, PlanStartDate, PlanEndDate, Status, IsDelete, IsChangeTask, HistoryId, Address, Extend, ExtendEx";
        private const string FileCols = "PlanTaskId, UpPersonId, UpPersonName, FileName, FileSize, Type, FilePath, IsDelete, HistoryId";
        private const string EquipmentCols = "PlanTaskId, GroupId, OldeName, NewName, OldeNo, NewNo, OldModel, NewModel, ObjId, NewObjId, OldBrand, NewBrand, FK_Id, PlatSystemId, InerTypeId, Operation, Type, OldSerialNumber, NewSerialNumber, MainParameter, StaffId";
        /// <summary>
        /// Every task read adds the plan's name and number as PlanName and PlanNo.
        /// </summary>
        private const string Select = "t.*, p.Name AS PlanName, p.No AS PlanNo";
        /// <summary>
        /// An inner join, so a task whose PlanId has no PlanInfo row is never returned by the reads
        /// built on this.
        /// </summary>
        private const string From = "PlanTaskInfo t JOIN PlanInfo p ON p.Id = t.PlanId";
        /// <summary>
        /// The subquery is left open: GetGroupStaffsByPlanId appends the closing parenthesis, and
        /// GetStaffsOfPlanTeamCharger appends an IsCharger condition before it, so any further
        /// condition must also go before the parenthesis.
        /// </summary>
        private const string TeamStaffs = "SELECT s.* FROM StaffInfo s WHERE s.Id IN (SELECT m.StaffId FROM PlanTeamMenber m JOIN PlanTeamInfo g ON g.Id = m.PlanTeamId WHERE g.PlanId = @PlanId";

        public bool AddPlanTask(PlanTaskInfo task)
        {
            // A new task always starts as not deleted, whatever the caller sent.
            task.IsDelete = false;
            return DbHelper.InTransaction((conn, tx) =>
            {
                int id = DbHelper.Insert(conn, tx, "PlanTaskInfo", TaskCols, DbHelper.Params(task));
                // The setter gives each file the id of the task row just inserted, so files sent
                // with an unsaved task link to it.
                PlanDb.InsertAll(conn, tx, "PlanTaskFileInfo", FileCols, task.PlanTaskFileInfos, f => f.PlanTaskId = id);
                PlanDb.InsertAll(conn, tx, "PlanChangeEquipMentInfo", EquipmentCols, task.RepairEquipmentInfos, e => e.PlanTaskId = id);
                // Success is judged only by the task's id; the file and equipment inserts are not
                // counted.
                return id > 0;
            });
        }

        public bool DeletePlanTasks(List<PlanTaskInfo> tasks)
        {
            // True only when the count Execute returns equals the number of tasks given; because
            // of the IsDelete = 0 filter, a task already deleted is not updated again and so
            // lowers the count.
            return DbHelper.Execute("UPDATE PlanTaskInfo SET IsDelete = 1 WHERE Id = @Id AND IsDelete = 0", tasks) == tasks.Count;
        }

        public bool IsHavePlanTaskOfId(int id)
        {
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM PlanTaskInfo WHERE Id = @Id AND IsDelete = 0", new { Id = id }) > 0;
        }

        public bool AssginTaskPerson(PlanTaskInfo task)
        {
            // Records the charger and the assigning person and stamps AssignDate with the database
            // server's clock; a deleted or unknown task gives false.
            return DbHelper.Execute("UPDATE PlanTaskInfo SET ChargerId = @ChargerId, ChargerName = @ChargerName, AssignPersonId = @AssignPersonId, AssignPersonName = @AssignPersonName, AssignDate = GETDATE() WHERE Id = @Id AND IsDelete = 0", DbHelper.Params(task)) > 0;
        }

        public bool ChangeTaskStatus(PlanTaskInfo task)
        {
            // Only RUNNING and COMPLETE stamp a date: RUNNING sets StartData, COMPLETE sets
            // EndDate, and any other status, such as UNSTART, changes just Status and
            // RejectReason.
            string dates = task.Status == ProductStatusEnum.RUNNING ? ", StartData = GETDATE()"
                : task.Status == ProductStatusEnum.COMPLETE ? ", EndDate = GETDATE()" : "";
            return DbHelper.Execute("UPDATE PlanTaskInfo SET Status = @Status, RejectReason = @RejectReason" + dates + " WHERE Id = @Id AND IsDelete = 0", DbHelper.Params(task)) > 0;
        }

        public PlanTaskInfo GetPlanTaskInfoById(int id)
        {
            var task = DbHelper.QueryFirst<PlanTaskInfo>("SELECT " + Select + " FROM " + From + " WHERE t.Id = @Id AND t.IsDelete = 0", new { Id = id });
            // When no live task has this id, null is returned without running the detail queries.
            return task == null ? null : WithDetails(new List<PlanTaskInfo> { task }).First();
        }

        public IEnumerable<PlanTaskInfo> GetPlanTasksByPlanInfoId(int pageIndex, int pageSize, int planInfoId, int chargerId, int loginId, out int rowCount)
        {
            // A chargerId or loginId of zero or less switches its filter off; for example
            // chargerId 0 and loginId 7 return the plan's tasks charged to staff 7 or assigned by
            // staff 7. Rows come without files or equipment.
            return DbHelper.Page<PlanTaskInfo>(Select, From,
                "t.PlanId = @PlanId AND t.IsDelete = 0 AND (@ChargerId <= 0 OR t.ChargerId = @ChargerId) AND (@LoginId <= 0 OR t.ChargerId = @LoginId OR t.AssignPersonId = @LoginId)", "t.Id",
                new { PlanId = planInfoId, ChargerId = chargerId, LoginId = loginId }, pageIndex, pageSize, out rowCount);
        }

        public IEnumerable<PlanTaskInfo> GetPlanTasksDetailesByPlanId(int pageIndex, int pageSize, int planInfoId, out int rowCount)
        {
            // Only the tasks on the requested page are given their files and equipment.
            return WithDetails(DbHelper.Page<PlanTaskInfo>(Select, From, "t.PlanId = @PlanId AND t.IsDelete = 0", "t.Id",
                new { PlanId = planInfoId }, pageIndex, pageSize, out rowCount));
        }

        public IEnumerable<PlanTaskInfo> GetMyWorkingTask(int chargerId)
        {
            // Only tasks still unstarted or running count as working, passed as the enums' int
            // values; no files or equipment are loaded.
            return DbHelper.Query<PlanTaskInfo>("SELECT " + Select + " FROM " + From + " WHERE t.ChargerId = @ChargerId AND t.IsDelete = 0 AND t.Status IN (@Unstart, @Running) ORDER BY t.Id",
                new { ChargerId = chargerId, Unstart = (int)ProductStatusEnum.UNSTART, Running = (int)ProductStatusEnum.RUNNING });
        }

        public IEnumerable<StaffInfo> GetGroupStaffsByPlanId(int planId)
        {
            // All staff in any team of the plan; the IN subquery lists a person once even when
            // they sit in several teams.
            return DbHelper.Query<StaffInfo>(TeamStaffs + ") ORDER BY s.Id", new { PlanId = planId });
        }

        public IEnumerable<StaffInfo> GetStaffsOfPlanTeamCharger(int planId)
        {
            // Only members flagged IsCharger = 1.
            return DbHelper.Query<StaffInfo>(TeamStaffs + " AND m.IsCharger = 1) ORDER BY s.Id", new { PlanId = planId });
        }

        public bool AddTaskFiles(List<PlanTaskFileInfo> files)
        {
            return DbHelper.InTransaction((conn, tx) =>
            {
                // Files are stored as not deleted; unlike AddPlanTask, the setter does not touch
                // PlanTaskId, so the caller must have set it.
                PlanDb.InsertAll(conn, tx, "PlanTaskFileInfo", FileCols, files, f => f.IsDelete = 0);
                // Returns true without checking how many rows were inserted.
                return true;
            });
        }

        public bool DeleteTaskFiles(List<PlanTaskFileInfo> files)
        {
            // Same counting rule as DeletePlanTasks: an already deleted file lowers the count and
            // makes the result false.
            return DbHelper.Execute("UPDATE PlanTaskFileInfo SET IsDelete = 1 WHERE Id = @Id AND IsDelete = 0", files) == files.Count;
        }

        public bool SavePlanChangeEquipMent(RepairEquipmentInfo equipment)
        {
            // An Id above zero means an existing row, overwritten with every column in
            // EquipmentCols; zero or less inserts a new row.
            if (equipment.Id > 0)
                return DbHelper.Execute("UPDATE PlanChangeEquipMentInfo SET " + DbHelper.SetSql(EquipmentCols) + " WHERE Id = @Id", DbHelper.Params(equipment)) > 0;
            return DbHelper.InTransaction((conn, tx) => DbHelper.Insert(conn, tx, "PlanChangeEquipMentInfo", EquipmentCols, DbHelper.Params(equipment)) > 0);
        }

        public bool DeletePlanChangeEquipMent(int id)
        {
            // Equipment rows are removed outright, with no IsDelete flag.
            return DbHelper.Execute("DELETE FROM PlanChangeEquipMentInfo WHERE Id = @Id", new { Id = id }) > 0;
        }

        /// <summary>
        /// The tasks with their files that are not deleted and the equipment they change.
        /// </summary>
        private static List<PlanTaskInfo> WithDetails(List<PlanTaskInfo> tasks)
        {
            // Runs two queries per task, so a page of 10 tasks costs 20 more queries.
            foreach (var task in tasks)
            {
                // Deleted files are skipped, and the join to PlanTaskInfo fills each file's
                // PlanTaskName.
                task.PlanTaskFileInfos = DbHelper.Query<PlanTaskFileInfo>("SELECT f.*, t.Name AS PlanTaskName FROM PlanTaskFileInfo f JOIN PlanTaskInfo t ON t.Id = f.PlanTaskId WHERE f.PlanTaskId = @Id AND f.IsDelete = 0 ORDER BY f.Id", new { task.Id });
                // Every equipment row of the task is taken, as EquipmentCols holds no delete flag.
                task.RepairEquipmentInfos = DbHelper.Query<RepairEquipmentInfo>("SELECT * FROM PlanChangeEquipMentInfo WHERE PlanTaskId = @Id ORDER BY Id", new { task.Id });
            }
            return tasks;
        }
    }
}
