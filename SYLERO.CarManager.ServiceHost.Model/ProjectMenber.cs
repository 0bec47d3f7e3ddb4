using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// A team member. IsCharger marks a leader, and nothing here stops several members in one team
    /// from being marked.
    /// </summary>
    public  class ProjectMenber
    {
        /// <summary>
        /// 组成员ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 成员ID
        /// </summary>
        public int StaffId { get; set; }

        /// <summary>
        /// 成员名称
        /// </summary>
        public string StaffName { get; set; }

        /// <summary>
        /// 是否为组长
        /// </summary>
        public Boolean IsCharger { get; set; }
        /// <summary>
        /// Spare extension fields, as in the other shapes.
        /// </summary>
        public int Extend { get; set; }
        public string ExtendEx { get; set; }
    }
}
