using System;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model.Enum;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Flat row describing one issue of a device to a person, project and customer, with the
    /// approver and the apply and operate times. Num is a plain int and nothing here checks its
    /// range.
    /// </summary>
    public class DeviceHistory
    {
        /// <summary>
        /// 设备ID
        /// </summary>
        public int DeviceId { get; set; }
        /// <summary>
        /// 领料人姓名
        /// </summary>
        public string PersonName { get; set; }
        /// <summary>
        /// 审批人姓名
        /// </summary>
        public string ApprovalPersonName { get; set; }
        /// <summary>
        /// 操作时间
        /// </summary>
        public DateTime OperTime { get; set; }
        /// <summary>
        /// 申请时间
        /// </summary>
        public DateTime AplicateTime { get; set; }
        /// <summary>
        /// 仓储单号
        /// </summary>
        public string StoragerNo { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Num { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }
        /// <summary>
        /// 合同号
        /// </summary>
        public string OrderNo { get; set; }
        /// <summary>
        /// 客户ID
        /// </summary>
        public int CustomerId { get; set; }
        /// <summary>
        /// 客户姓名
        /// </summary>
        public string CustomerName { get; set; }
    }

}
