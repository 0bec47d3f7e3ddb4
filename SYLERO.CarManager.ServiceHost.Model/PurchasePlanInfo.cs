using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Purchase plan header with its device lines. Status, approver and reason fields describe the
    /// approval step.
    /// </summary>
    public class PurchasePlanInfo
    {
        /// <summary>
        /// The line list is never null on a newly built plan, so an empty plan shows up as an empty
        /// list.
        /// </summary>
        public PurchasePlanInfo()
        {
            // An empty list lets callers add lines directly. Whether an empty plan is accepted is
            // left to the code that saves it.
            PurchasePlanDeviceInfos = new List<PurchasePlanDeviceInfo>();
        }
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string No { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 申请部门
        /// </summary>
        public string Department { get; set; }

        /// <summary>
        /// 申请人ID
        /// </summary>
        public int ApplicationId { get; set; }

        /// <summary>
        /// 申请人姓名
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatDate { get; set; }

        /// <summary>
        /// 申请时间
        /// </summary>
        public DateTime ApplicationDate { get; set; }

        /// <summary>
        /// 审批人ID
        /// </summary>
        public int ApproveId { get; set; }

        /// <summary>
        /// 审批人姓名
        /// </summary>
        public string ApproveName { get; set; }

        /// <summary>
        /// 审批时间
        /// </summary>
        public DateTime ApproveDate { get; set; }

        /// <summary>
        /// 申购计划状态
        /// </summary>
        public StatueType Status { get; set; }

        /// <summary>
        /// 退回原因
        /// </summary>
        public string RebackeResion { get; set; }


        /// <summary>
        /// 采购类型
        /// </summary>
        public string PurchaseType { get; set; }

        /// <summary>
        /// 申购设备明细
        /// </summary>
        public List<PurchasePlanDeviceInfo> PurchasePlanDeviceInfos { get; set; }
    }
}
