/*
 * A certificate record (合格证) kept as plain settable properties; ProductionId, SystemId and StaffId
 * are bare integers, and IssueDate is nullable, so it may be unset.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 合格证
    /// </summary>
    public class CertificateInfo
    {
        public int Id { get; set; }
        public string No { get; set; }
        public int ProductionId { get; set; }
        public int SystemId { get; set; }
        public int StaffId { get; set; }
        public DateTime? IssueDate { get; set; }
        public string Content { get; set; }
        public string Remark { get; set; }
    }
}
