using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 合同（项目订单）
    /// </summary>
    public class ContractInfo
    {
        public int Id { get; set; }
        public string No { get; set; }
        public string Name { get; set; }
        public int ProjectId { get; set; }
        /// <summary>
        /// The project's name, read from ProjectManagement (not stored).
        /// </summary>
        public string ProjectName { get; set; }
        public int CustomerId { get; set; }
        /// <summary>
        /// The customer's name, read from CustomerInfo (not stored).
        /// </summary>
        public string CustomerName { get; set; }
        public decimal Amount { get; set; }
        public DateTime? SigningDate { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 结题日期: null or 1900-01-01 while the contract is open.
        /// </summary>
        public DateTime? Concludingdate { get; set; }
    }
}
