/*
 * Declares plan-task operations: tasks are added, assigned a person, moved to a new status and
 * deleted, and task files are added or deleted in lists. It also covers staff reads by plan, task
 * reads, and saving or deleting a replaced-equipment record.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IPlanTaskService
    {
        bool AddPlanTask(PlanTaskInfo task);
        bool AddTaskFiles(List<PlanTaskFileInfo> files);
        bool AssginTaskPerson(PlanTaskInfo task);
        bool ChangeTaskStatus(PlanTaskInfo task);
        bool DeletePlanChangeEquipMent(int id);
        bool DeletePlanTasks(List<PlanTaskInfo> tasks);
        bool DeleteTaskFiles(List<PlanTaskFileInfo> files);
        IEnumerable<StaffInfo> GetGroupStaffsByPlanId(int planId);
        IEnumerable<PlanTaskInfo> GetMyWorkingTask(int chargerId);
        PlanTaskInfo GetPlanTaskInfoById(int id);
        /// <summary>
        /// Besides the plan id, this query takes both a chargerId and a loginId, and it returns the
        /// row count through rowCount.
        /// </summary>
        IEnumerable<PlanTaskInfo> GetPlanTasksByPlanInfoId(int pageIndex, int pageSize, int planInfoId, int chargerId, int loginId, out int rowCount);
        IEnumerable<PlanTaskInfo> GetPlanTasksDetailesByPlanId(int pageIndex, int pageSize, int planInfoId, out int rowCount);
        IEnumerable<StaffInfo> GetStaffsOfPlanTeamCharger(int planId);
        bool IsHavePlanTaskOfId(int id);
        /// <summary>
        /// Saves a RepairEquipmentInfo, while DeletePlanChangeEquipMent removes one by its int id.
        /// </summary>
        bool SavePlanChangeEquipMent(RepairEquipmentInfo equipment);
    }
}
