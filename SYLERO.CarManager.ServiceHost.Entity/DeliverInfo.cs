/*
 * A delivery record (发货记录) that holds the Ids of the production, system, certificate, customer and
 * staff it concerns, with a nullable delivery date, an address and a remark.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 发货记录
    /// </summary>
    public class DeliverInfo
    {
        public int Id { get; set; }
        public string No { get; set; }
        public int ProductionId { get; set; }
        public int SystemId { get; set; }
        public int CertificateId { get; set; }
        public int CustomerId { get; set; }
        public int StaffId { get; set; }
        public DateTime? DeliverDate { get; set; }
        public string Address { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// IsSure and the nullable SureDate are set independently, and this class does not tie one
        /// to the other.
        /// </summary>
        public bool IsSure { get; set; }
        public DateTime? SureDate { get; set; }
    }
}
