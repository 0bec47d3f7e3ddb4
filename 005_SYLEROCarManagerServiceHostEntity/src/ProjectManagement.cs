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
        public string PersonInChargeId { get; set; }
        public DateTime? Concludingdate { get; set; }
    }
}
