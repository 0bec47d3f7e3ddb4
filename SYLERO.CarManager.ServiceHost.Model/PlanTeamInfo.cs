/*
 * A team formed for a plan task book, which carries the plan's Id, number and name, the team name,
 * its creation time and its member list.
 */
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 计划任务书小组
    /// </summary>
    public class PlanTeamInfo
    {
        public PlanTeamInfo()
        {
            // The list starts empty, so members can be added right after construction, but the
            // setter can still replace it with null.
            PlanTeamMenbers = new List<ProjectMenber>();
        }
        public int Id { get; set; }
        public int PlanId { get; set; }
        public string PlanNo { get; set; }
        public string PlanName { get; set; }
        public string Name { get; set; }
        public DateTime CreatTime { get; set; }
        public List<ProjectMenber> PlanTeamMenbers { get; set; }
        public int Extend { get; set; }
        public string ExtendEx { get; set; }
    }
}
