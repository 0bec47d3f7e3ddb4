/*
 * A dispatch order for a production problem, which carries the Ids of the task, production,
 * system, project and platform configuration it concerns, together with its submitter, its solver
 * and their opinion and dates.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 派工单（生产问题）
    /// </summary>
    public class DispatchInfo
    {
        public int Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// The name starts with a lower-case letter, unlike the other properties, and it should be
        /// kept as it stands wherever it is matched by name.
        /// </summary>
        public int productionTaskId { get; set; }
        public int ProductionId { get; set; }
        public int ProductionSystemId { get; set; }
        public int ProjectId { get; set; }
        public int PlatformconfigId { get; set; }
        public int StaffId { get; set; }
        public string Difficult { get; set; }
        public int Grade { get; set; }
        public int Status { get; set; }
        public int RepairProblemStatus { get; set; }
        public int SolverId { get; set; }
        public string SolveOpinion { get; set; }
        /// <summary>
        /// SubmintDate is required, so an unset value reads as DateTime.MinValue, while SolveDate
        /// stays null until a solution is recorded.
        /// </summary>
        public DateTime SubmintDate { get; set; }
        public DateTime? SolveDate { get; set; }
        public int Type { get; set; }
    }
}
