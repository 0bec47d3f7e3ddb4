/*
 * Extends the platform config group with a plan id and three lists: repair equipment, plan tasks
 * and yearly inspection items.
 */
using SYLERO.CarManager.ServiceHost.Model.Enum;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class PlanGroupInfo : PlatformConfigGroupInfo
    {
        /// <summary>
        /// The base constructor runs first and creates its four lists, so a new instance starts
        /// with seven empty lists.
        /// </summary>
        public PlanGroupInfo()
        {
            RepairEquipmentInfos = new List<RepairEquipmentInfo>();
            PlanTaskInfos = new List<PlanTaskInfo>();
            YearlySpectionItemInfos = new List<YearlySpectionItemInfo>();
        }

        public int PlanId { get; set; }
        /// <summary>
        /// 系列件集合
        /// </summary>
        public List<RepairEquipmentInfo> RepairEquipmentInfos { get; set; }

        /// <summary>
        /// 对应的修改任务
        /// </summary>
        public List<PlanTaskInfo> PlanTaskInfos { get; set; }

        /// <summary>
        /// 对应的作业检测项
        /// </summary>
        public List<YearlySpectionItemInfo> YearlySpectionItemInfos { get; set; }
    }
}
