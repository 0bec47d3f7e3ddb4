using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// A repair order. The constructor starts the three child lists empty, so new orders serialize
    /// them as empty lists, not null.
    /// </summary>
    public class RepairOrderInfo
    {
        /// <summary>
        /// Lists start empty, so an order with no files, deal records or equipment is still a valid
        /// shape.
        /// </summary>
        public RepairOrderInfo()
        {
            FileInfos = new List<RepairOrderFileInfo>();
            DealRecodeInfos = new List<RepairOrderDealRecodeInfo>();
            RepairEquipmentInfos = new List<RepairEquipmentInfo>();
        }

        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 派工单ID
        /// </summary>
        public int DispatchInfoId { get; set; }
        /// <summary>  
        /// 编号
        /// </summary>  
        public string No { get; set; }

        /// <summary>  
        /// 标题 
        /// </summary>  
        public string Name { get; set; }
        /// <summary>  
        /// 平台系统ID 
        /// </summary>  
        public int PlatformSystemId { get; set; }
        /// <summary>  
        /// 平台系统 
        /// </summary>  
        public string PlatformSystemName { get; set; }
        /// <summary>  
        /// 平台系统 
        /// </summary>  
        public string platformSystemNo { get; set; }
        /// <summary>  
        /// 客户ID 
        /// </summary>  
        public int CustomerInfoId { get; set; }
        /// <summary>  
        /// 客户名称 
        /// </summary>  
        public string CustomerName { get; set; }
        /// <summary>  
        /// 车型 
        /// </summary>  
        public int PlatCarConfigId { get; set; }
        /// <summary>  
        /// 车型 
        /// </summary>  
        public string CarNo { get; set; }

        /// <summary>  
        /// 联系人
        /// </summary>  
        public string Contacts { get; set; }

        /// <summary>  
        /// 联系方式1
        /// </summary>  
        public string ContactWayOne { get; set; }

        /// <summary>  
        /// 联系方式2
        /// </summary>  
        public string ContactWayTwo { get; set; }
        /// <summary>  
        /// 状态
        /// </summary>  
        public RepairStatus Status { get; set; }

        /// <summary>  
        /// 状况描述
        /// </summary>  
        public string Description { get; set; }
        /// <summary>  
        /// 备注
        /// </summary>  
        public string Remake { get; set; }
        /// <summary>  
        /// 提交人ID
        /// </summary>  
        public int SubmitStaffId { get; set; }
        /// <summary>  
        /// 提交人  
        /// </summary>  
        public string SubmitStaffName { get; set; }
        /// <summary>  
        /// 提交日期
        /// </summary>  
        public DateTime SubmitDate { get; set; }

        /// <summary>  
        /// 指派人ID
        /// </summary>  
        public int AssignorId { get; set; }

        /// <summary>  
        /// 指派人  
        /// </summary>  
        public string AssignorName { get; set; }
        /// <summary>  
        /// 指派日期
        /// </summary>  
        public DateTime AssignorDate { get; set; }

        /// <summary>  
        /// 处理人ID
        /// </summary>  
        public int DealStaffId { get; set; }

        /// <summary>  
        /// 处理人
        /// </summary>  
        public string DealStaffName { get; set; }
        /// <summary>  
        /// 计划处理时间开始
        /// </summary>  
        public DateTime PlanDealStartDate { get; set; }
        /// <summary>  
        /// 计划处理时间结束
        /// </summary>  
        public DateTime PlanDealEndDate { get; set; }
        /// <summary>  
        /// 实际结束时间
        /// </summary>  
        public DateTime ActualEndDate { get; set; }
        /// <summary>  
        /// 实际开始时间
        /// </summary>  
        public DateTime ActualStartDate { get; set; }
        /// <summary>  
        /// 处理备注
        /// </summary>  
        public string DealRemrk { get; set; }
        /// <summary>  
        /// 登录人ID
        /// </summary>  
        public int LoginStaffId { get; set; }
        /// <summary>  
        /// 文件信息
        /// </summary>  
        public List<RepairOrderFileInfo> FileInfos { get; set; }

        /// <summary>
        /// 处理记录
        /// </summary>
        public List<RepairOrderDealRecodeInfo> DealRecodeInfos { get; set; }

        /// <summary>
        /// 处理设备
        /// </summary>
        public List<RepairEquipmentInfo> RepairEquipmentInfos { get; set; }

    }
}
