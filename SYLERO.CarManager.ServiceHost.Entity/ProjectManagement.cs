using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 项目
    /// </summary>
    public class ProjectManagement
    {
        public int Id { get; set; }
        public string ProjectNo { get; set; }
        public string ProjectName { get; set; }
        public int CustomerId { get; set; }
        /// <summary>
        /// The customer's name, read from CustomerInfo (not stored).
        /// </summary>
        public string CustomerName { get; set; }
        /// <summary>
        /// The Id of the staff in charge, as text.
        /// </summary>
        public string PersonInChargeId { get; set; }
        public DateTime? StartDate { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// 结题日期: null or 1900-01-01 while the project is open.
        /// </summary>
        public DateTime? Concludingdate { get; set; }
    }
}
