using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 计划任务
    /// </summary>
    public class PlanTaskInfo
    {
        /// <summary>
        /// Both lists start empty.
        /// </summary>
        public PlanTaskInfo()
        {
            // Both lists start empty so a task with no files or parts is never null.
            PlanTaskFileInfos = new List<PlanTaskFileInfo>();
            // Parts tied to this task, apart from those on the group.
            RepairEquipmentInfos = new List<RepairEquipmentInfo>();
        }
        /// <summary>
        /// 计划任务ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 修改计划ID
        /// </summary>
        public int PlanId { get; set; }

        /// <summary>
        /// 修改计划名称
        /// </summary>
        public string PlanName { get; set; }

        /// <summary>
        /// 修改计划编号
        /// </summary>
        public string PlanNo { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Describe { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public double FileSize { get; set; }
        /// <summary>
        /// 文件图标
        /// </summary>
        public byte[] FileIcon { get; set; }

        /// <summary>
        /// 分配人ID
        /// </summary>
        public int AssignPersonId { get; set; }
        /// <summary>
        /// 分配人名称
        /// </summary>
        public string AssignPersonName { get; set; }
        /// <summary>
        /// 分配时间
        /// </summary>
        public DateTime AssignDate { get; set; }
        /// <summary>
        /// 修改计划负责人ID
        /// </summary>
        public int ChargerId { get; set; }
        /// <summary>
        /// 修改计划负责人姓名
        /// </summary>
        public string ChargerName { get; set; }

        /// <summary>
        /// 计划开始日期
        /// </summary>
        public DateTime PlanStartDate { get; set; }

        /// <summary>
        /// 计划结束日期
        /// </summary>
        public DateTime PlanEndDate { get; set; }
        /// <summary>
        /// 实际开始日期
        /// </summary>
        public DateTime StartData { get; set; }
        /// <summary>
        /// 实际结束日期
        /// </summary>
        public DateTime EndDate { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public ProductStatusEnum Status { get; set; }

        /// <summary>
        /// 驳回原因
        /// </summary>
        public string RejectReason { get; set; }
        /// <summary>
        /// 计划任务是否已经删除
        /// </summary>
        public bool IsDelete { get; set; }


        /// <summary>
        /// 是不是任务变更(1是，0不是)
        /// </summary>
        public bool IsChangeTask { get; set; }

        /// <summary>
        /// 附件集合
        /// </summary>
        public List<PlanTaskFileInfo> PlanTaskFileInfos { get; set; }

        /// <summary>
        /// 系列件集合
        /// </summary>
        public List<RepairEquipmentInfo> RepairEquipmentInfos { get; set; }

        /// <summary>
        /// 历史计划ID
        /// 计划任务ID 历史表ID
        /// </summary>
        public int HistoryId { get; set; }


        /// <summary>
        /// 地点
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        ///任务类型
        /// </summary>
        public string TaskType { get; set; }
        /// <summary>
        /// 是否通用 1通用 0不通用
        /// </summary>
        public int Extend { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string ExtendEx { get; set; }


    }
}
