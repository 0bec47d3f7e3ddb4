using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// One step in a repair order's history; Status records the state the step set.
    /// </summary>
    public class RepairOrderDealRecodeInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 维修单ID
        /// </summary>
        public int RepairOrderId { get; set; }
        /// <summary>
        /// 处理人ID
        /// </summary>
        public int DealPersonId { get; set; }
        /// <summary>
        /// 处理人名称
        /// </summary>
        public string DealPersonName { get; set; }
        /// <summary>
        /// 处理时间
        /// </summary>
        public DateTime DealDate { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        public RepairStatus Status { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remake { get; set; }
        /// <summary>
        /// 拒绝原因
        /// </summary>
        public string Reason { get; set; }
        /// <summary>
        /// 是否为系统级别
        /// </summary>
        public int Extend { get; set; }
        /// <summary>
        /// 扩展内容
        /// </summary>
        public string ExtendEx { get; set; }
    }
}
