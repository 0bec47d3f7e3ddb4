/*
 * Declares the production-task and problem operations. Tasks are added, assigned, moved to a
 * ProductStatusEnum status, deleted and given or stripped of image files. Problems are carried as
 * DispatchInfo or ResDispatchInfo records and can be reported, solved, deleted and listed by
 * submitter, solver or supervisor. Staff lists come by system id.
 */
using System;
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IManufactureService
    {
        bool AddProductionTask(ProductionTask task);
        bool AddTaskFiles(List<ProductionTaskImage> files);
        /// <summary>
        /// Takes plain ids and the planned start and end times instead of a task entity.
        /// </summary>
        bool AssignTasks(int taskId, int chargerId, DateTime planStartTime, DateTime planEndTime);
        /// <summary>
        /// The target status is a separate ProductStatusEnum argument, not a field read from the
        /// task.
        /// </summary>
        bool ChangeTasksStatus(ResProductionTask task, ProductStatusEnum status);
        /// <summary>
        /// Problems are deleted as DispatchInfo entities, while reporting and solving take
        /// ResDispatchInfo.
        /// </summary>
        bool DeleteProblems(List<DispatchInfo> problems);
        bool DeleteProductionTask(List<ProductionTask> tasks);
        /// <summary>
        /// Filters by production, task, staff and a DispatchStatus value at once, and returns the
        /// count through totalRecord.
        /// </summary>
        IEnumerable<ResDispatchInfo> GetDispatchInfos(int pageIndex, int pageSize, int productionId, int taskId, int staffId, DispatchStatus status, out int totalRecord);
        IEnumerable<ResDispatchInfo> GetDispatchInfosbySubmintId(int staffId, int productionId, int taskId);
        IEnumerable<ResDispatchInfo> GetDispatchingInfosbySolverId(int staffId);
        IEnumerable<ResDispatchInfo> GetDispatchingInfosbySupervisor();
        /// <summary>
        /// The history forms take paging and an out count, while the current-task forms below take
        /// only staff, system and status and return everything that matches.
        /// </summary>
        IEnumerable<ResProductionTask> GetHistoryProductionTasksByCharger(int pageIndex, int pageSize, int staffId, int systemId, ProductStatusEnum status, out int totalCount);
        IEnumerable<ResProductionTask> GetHistoryProductionTasksByStaff(int pageIndex, int pageSize, int staffId, int systemId, ProductStatusEnum status, out int totalCount);
        ProductionTaskInfo GetProductionTaskInfoById(int id);
        IEnumerable<ResProductionTask> GetProductionTasksByCharger(int staffId, int systemId, ProductStatusEnum status);
        IEnumerable<ResProductionTask> GetProductionTasksByStaff(int staffId, int systemId, ProductStatusEnum status);
        IEnumerable<StaffInfo> GetStaffsBySystemId(int systemId);
        IEnumerable<StaffInfo> GetStaffsOfProductionSystemCharger(int systemId);
        bool RemoveTaskFiles(List<ProductionTaskImage> files);
        bool ReportedProblem(ResDispatchInfo problem);
        bool SolveProblem(ResDispatchInfo problem);
    }
}
