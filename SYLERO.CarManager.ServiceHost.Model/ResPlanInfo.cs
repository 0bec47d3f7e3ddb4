using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// A plan with its systems and groups. Both lists start empty, so a new plan sends empty lists
    /// rather than null.
    /// </summary>
    public class ResPlanInfo
    {
        /// <summary>
        /// Systems and groups can be added at once without a null check.
        /// </summary>
        public ResPlanInfo()
        {
            PlatformSystemInfos =new List<PlatformSystemInfo>();
            PlanGroupInfos = new List<PlanGroupInfo>();
        }
         /// <summary>
         /// 主键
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
        /// No编号  
        /// </summary>  
        public string No { get; set; }
        /// <summary>  
        /// 计划名称  
        /// </summary>  
        public string Name { get; set; }
        /// <summary>  
        /// 车型  
        /// </summary>  
        public int PlatformCarConfigId { get; set; }
        /// <summary>  
        /// 车型  
        /// </summary>  
        public string CarNo { get; set; }

        /// <summary>  
        /// 申请人  
        /// </summary>  
        public int AplicationId { get; set; }
        /// <summary>  
        /// 申请人  
        /// </summary>  
        public string AplicationName { get; set; }
        /// <summary>  
        /// 申请时间  
        /// </summary>  
        public DateTime ApplicationDate { get; set; }
        /// <summary>  
        /// 计划开始时间  
        /// </summary>  
        public DateTime PlanStartTime { get; set; }
        /// <summary>  
        /// 计划结束时间  
        /// </summary>  
        public DateTime PlanEndTime { get; set; }
        /// <summary>  
        /// 结束时间  
        /// </summary>  
        public DateTime EndTime { get; set; }
        /// <summary>  
        /// 审批人  
        /// </summary>  
        public int ApproveId { get; set; }
        /// <summary>  
        /// 审批人  
        /// </summary>  
        public string ApproveName { get; set; }  
        /// <summary>  
        /// 审批时间  
        /// </summary>  
        public DateTime ApproveDate { get; set; }
        /// <summary>  
        /// 计划类型 部件/系统  
        /// </summary>  
        public PlanType Type { get; set; }
        /// <summary>  
        /// 预估工作量  
        /// </summary>  
        public int EstimateWorkload { get; set; }
        /// <summary>  
        /// 状态  
        /// </summary>  
        public PlanStatus Status { get; set; }
        /// <summary>
        /// Carries the caller's id in the request; it is not plan data.
        /// </summary>
        public int LoginStaffId { get; set; }
        /// <summary>
        ///  是否历史记录
        /// </summary>
        public bool IsHistory { get; set; }
        /// <summary>  
        /// 历史Id 
        /// </summary>  
        public int HistoryPlanId { get; set; }
        /// <summary>
        /// 拒绝理由
        /// </summary>
        public string RebackReason { get; set; } 
        /// <summary>  
        /// 验结理由 
        /// </summary> 
        public string ApplyKnotRemark { get; set; }
        /// <summary>  
        /// 验结拒绝理由 
        /// </summary> 
        public string KnotRebackReason { get; set; }
        /// <summary>  
        /// 创建时间
        /// </summary> 
        public DateTime CreatDate { get; set; }
        /// <summary>  
        /// 验结时间
        /// </summary> 
        public DateTime KnotTime { get; set; }
        /// <summary>  
        /// 系统信息
        /// </summary> 
        public List<PlatformSystemInfo> PlatformSystemInfos { get; set; }
        /// <summary>
        /// Plan groups kept apart from the systems; their size is not checked against
        /// PlatformSystemInfos.
        /// </summary>
        public List<PlanGroupInfo> PlanGroupInfos { get; set; }

        /// <summary>
        /// Spare extension fields, as in the other shapes.
        /// </summary>
        public int Extend { get; set; }
        public String ExtendEx { get; set; }


    }
}
