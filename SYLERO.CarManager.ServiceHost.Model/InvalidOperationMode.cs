using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;


namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    ///  虚拟仓储实体
    /// </summary>
    public class InvalidOperationMode
    {
        /// <summary>
        /// 虚拟ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 类型（0待处理 1仓储 2库存）
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 编号
        /// </summary>
        public string No { get; set; }
        /// <summary>
        /// 申请人编号
        /// </summary>
        public string AplicationNo { get; set; }
        /// <summary>
        /// 申请人
        /// </summary>
        public string AplicationName { get; set; }

        /// <summary>
        /// 申请时间
        /// </summary>
        public DateTime AplicationDate { get; set; }
        /// <summary>
        /// 审批人编号
        /// </summary>
        public string ApprovalPersonNo { get; set; }
        /// <summary>
        /// 审批人
        /// </summary>
        public string ApprovalPersonName { get; set; }

        /// <summary>
        /// 审批时间
        /// </summary>
        public DateTime ApprovalDate { get; set; }

        /// <summary>
        /// 作废原因
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// 退回原因
        /// </summary>
        public string RebackeReson { get; set; }

        /// <summary>
        /// 状态 （0 待审批  1审批通过 2审批退回 ）
        /// </summary>
        public VoidOrderStatus Status { get; set; }
    }
}
