/*
 * A production task, which belongs to a production and a system by their Ids and has an optional
 * charger, planned and actual start and end times, and a status.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 生产任务
    /// </summary>
    public class ProductionTask
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int ProductionId { get; set; }
        public int ProductionSystemId { get; set; }
        public int InerTypeId { get; set; }
        /// <summary>
        /// Nullable, so a task can exist without a charger; in that case ChargerName has nothing to
        /// be read from.
        /// </summary>
        public int? ChargerId { get; set; }
        /// <summary>
        /// Read from StaffInfo, not stored.
        /// </summary>
        public string ChargerName { get; set; }
        /// <summary>
        /// The planned times and the actual times are separate, nullable pairs, so a task can have
        /// a plan and no actual times yet.
        /// </summary>
        public DateTime? PlanStartTime { get; set; }
        public DateTime? PlanEndTime { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// A ProductStatusEnum value.
        /// </summary>
        public int? ProductStatus { get; set; }
        public string Remark { get; set; }
    }
}
