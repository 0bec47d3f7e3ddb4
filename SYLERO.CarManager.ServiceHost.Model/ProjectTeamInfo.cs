using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// One project team. Type is a plain int with values 0, 1 and 2, as the field comment lists,
    /// and no check stops other values.
    /// </summary>
    public class ProjectTeamInfo
    {
        /// <summary>
        /// Starts the member list empty, so a new team has no members rather than a null list.
        /// </summary>
        public ProjectTeamInfo()
        {
            ProjectMenbers = new List<ProjectMenber>();
        }
        /// <summary>
        /// 小组ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 项目ID
        /// </summary>
        public int ProjectId { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 生产任务ID
        /// </summary>
        public int ProductionId { get; set; }

        /// <summary>
        /// 生产任务名称
        /// </summary>
        public string ProductionName { get; set; }

        /// <summary>
        /// 系统ID
        /// </summary>
        public int SystemId { get; set; }

        /// <summary>
        /// 小组类型 0：系统组、1：装配组、2：检测组
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 小组名称
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatTime { get; set; }

        /// <summary>
        /// 组成员
        /// </summary>
        public List<ProjectMenber> ProjectMenbers { get; set; }
        /// <summary>
        /// 生产任务状态
        /// </summary>
        public ProductStatusEnum Status { get; set; }
        /// <summary>
        /// 扩展字段
        /// </summary>
        public int Extend { get; set; }
        /// <summary>
        /// 扩展字段
        /// </summary>
        public string ExtendEx { get; set; }
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime StartDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime EndDate { get; set; }
    }
}
