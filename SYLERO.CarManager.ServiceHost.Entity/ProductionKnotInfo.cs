using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 生产验结申请
    /// </summary>
    public class ProductionKnotInfo
    {
        public int Id { get; set; }
        public int ProductionId { get; set; }
        public int AplicationId { get; set; }
        public DateTime AplicationDate { get; set; }
        public int ApproveId { get; set; }
        public DateTime? ApproveDate { get; set; }
        /// <summary>
        /// A ProjectStatusEnum value: ApplyKnot when applied, Knot when approved, Rebacke when refused.
        /// </summary>
        public int Status { get; set; }
        public string Remark { get; set; }
        public string RebackReason { get; set; }
    }
}
