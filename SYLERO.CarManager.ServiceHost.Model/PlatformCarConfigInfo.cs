/*
 * Carries one platform car configuration on top of the PlatformCarInfo entity: car number, dates,
 * speeds, approval fields, customer and history links, plus its systems and config groups.
 * RepairPlatformCarInfoConfigInfo derives from this class to add repair fields.
 */
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class PlatformCarConfigInfo : PlatformCarInfo
    {
        /// <summary>
        /// Both lists start empty, so callers can add or iterate at once. Assigning through the
        /// public setters can still put null there.
        /// </summary>
        public PlatformCarConfigInfo()
        {
            PlatformSystemInfos = new List<PlatformSystemInfo>();
            // This list is typed as PlatformConfigGroupInfo, so it also accepts PlanGroupInfo
            // objects, which derive from that class.
            PlatformConfigGorupInfos = new List<PlatformConfigGroupInfo>();
        }

        /// <summary>
        /// 平台车Id
        /// </summary>
        public int PlatformCarInfoId { get; set; }

        /// <summary>
        /// 车号
        /// </summary>
        public string CarNo { get; set; }

        /// <summary>
        /// 上次年检日期
        /// </summary>
        public DateTime LastYearlyInspectionDate { get; set; }
        /// <summary>
        /// 出厂日期
        /// </summary>
        public DateTime DateOfProduction { get; set; }

        /// <summary>
        /// 转向架
        /// </summary>
        public string Bogie { get; set; }

        /// <summary>
        ///构造速度
        /// </summary>
        public float TectonicSpeed { get; set; }
        /// <summary>
        /// 最大速度
        /// </summary>
        public float MaximumSpeed { get; set; }


        /// <summary>
        /// Status and CurrentStatus share the ProjectStatusEnum type but are separate properties,
        /// so setting one does not change the other.
        /// </summary>
        public ProjectStatusEnum Status { get; set; }

        public ProjectStatusEnum CurrentStatus { get; set; }

        public int AplicationId { get; set; }

        public string AplicationName { get; set; }

        /// <summary>
        /// DateTime is non-nullable, so an unset date reads as DateTime.MinValue, not null. Check
        /// for that before showing or comparing it.
        /// </summary>
        public DateTime AplictionDate { get; set; }

        public int ApproveId { get; set; }

        public string ApproveName { get; set; }
        /// <summary>
        /// 当状态是批准台的时，该时间表示 最终批准时间
        /// </summary>
        public DateTime ApproveDate { get; set; }

        public int CustomerInfoId { get; set; }
        public string CustomerName { get; set; }

        public string RebackReason { get; set; }
        /// <summary>
        /// 系统集合
        /// </summary>
        public List<PlatformSystemInfo> PlatformSystemInfos { get; set; }
        /// <summary>
        /// 分组
        /// </summary>
        public List<PlatformConfigGroupInfo> PlatformConfigGorupInfos { get; set; }

        /// <summary>
        /// 当前台是否为历史台况  1-是 0不是
        /// </summary>
        public bool IsHistory { get; set; }

        /// <summary>
        /// 当前登陆人员ID
        /// </summary>
        public int LoginStaffId { get; set; }

        /// <summary>
        /// 历史台配置Id
        /// </summary>
        public int HistoryPlatformCarConfigInfoId { get; set; } 
    }
}
