/*
 * An acceptance record (验收记录) that holds the Ids of its certificate, production, system, staff and
 * charger as bare integers, with a check date, a result and a remark.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 验收记录
    /// </summary>
    public class CheckInfo
    {
        public int Id { get; set; }
        public int CertificateId { get; set; }
        public int ProductionId { get; set; }
        public int SystemId { get; set; }
        public int StaffId { get; set; }
        public int ChargerId { get; set; }
        public DateTime? CheckDate { get; set; }
        public string Result { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// IsSure and the nullable SureDate are separate properties, and nothing in this class
        /// keeps them in step.
        /// </summary>
        public bool IsSure { get; set; }
        public DateTime? SureDate { get; set; }
    }
}
