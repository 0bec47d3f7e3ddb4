using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Root of a production task. Only the system list is filled by the constructor, so
    /// DocmentInfos and PlatformCarInfo stay null until a caller sets them.
    /// </summary>
    public class Production
    {
        /// <summary>
        /// Callers can add systems at once, but must check DocmentInfos for null before use.
        /// </summary>
        public Production()
        {
            ProductionSystemInfos = new List<ProductionSystemInfo>();
        }
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string No { get; set; }
        /// <summary>
        /// 生产任务
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 项目ID
        /// </summary>
        public int ProjectId { get; set; }
        /// <summary>  
        /// 项目名称  
        /// </summary>  
        public String ProjectName { get; set; }
        /// <summary>  
        /// 客户ID  
        /// </summary>  
        public int CustomerId { get; set; }
        /// <summary>  
        /// 客户名称
        /// </summary>  
        public String CustomerName { get; set; }
        /// <summary>  
        /// 责任人  
        /// </summary>  
        public int ChargerId { get; set; }
        /// <summary>  
        /// 责任人
        /// </summary>  
        public String ChargerName { get; set; }
        /// <summary>  
        /// 创建时间  
        /// </summary>  
        public DateTime CreateTime { get; set; }
        /// <summary>  
        /// 申请人  
        /// </summary>  
        public int ApplicatId { get; set; }
        /// <summary>  
        /// 申请人  
        /// </summary>  
        public String ApplicatName { get; set; }
        /// <summary>  
        /// 审批人  
        /// </summary>  
        public int ApprovalPersonId { get; set; }
        /// <summary>  
        /// 审批人  
        /// </summary>  
        public String ApprovalPersonName { get; set; }
        /// <summary>  
        /// 申请时间
        /// </summary>  
        public DateTime ApplicatDate { get; set; }
        /// <summary>  
        /// 审批时间  
        /// </summary>  
        public DateTime ApprovalDate { get; set; }
        /// <summary>
        /// Status and CurentStatus share one enum type but are set apart, so one can differ from
        /// the other.
        /// </summary>
        public ProjectStatusEnum Status { get; set; }
        public ProjectStatusEnum CurentStatus { get; set; }
        /// <summary>  
        /// 拒绝理由  
        /// </summary>  
        public String RebackReason { get; set; }
        /// <summary>  
        /// 修改内容  
        /// </summary>  
        public String ModifyContent { get; set; }
        /// <summary>  
        /// 最后生产日期  
        /// </summary>  
        public DateTime LastProductDate { get; set; }
        /// <summary>  
        /// 延后的生产日期  
        /// </summary>  
        public DateTime DelayLastProdutDate { get; set; }
        /// <summary>  
        /// 最后检测  
        /// </summary>  
        public DateTime LastCheckDate { get; set; }
        /// <summary>  
        /// 延后的检测日期  
        /// </summary>  
        public DateTime DelayLastCheckDate { get; set; }
        /// <summary>  
        /// 计划生产日期  
        /// </summary>  
        public DateTime PlanManufactureDate { get; set; }
        /// <summary>  
        /// 生产验结  
        /// </summary>  
        public DateTime ProductionKnotTime { get; set; }
        /// <summary>  
        /// 真实制作日期  
        /// </summary>  
        public DateTime RealManuFactureDate { get; set; }
        /// <summary>  
        /// 历史数据数量  
        /// </summary>  
        public int HistoryCount { get; set; }
        /// <summary>  
        /// 是否历史数据  
        /// </summary>  
        public Boolean IsHistory { get; set; }
        /// <summary>  
        /// 实际验结日期  
        /// </summary>  
        public DateTime RealKnotTime { get; set; }
        /// <summary>  
        /// 生产id  
        /// </summary>  
        public int ProductionId { get; set; }
        /// <summary>  
        /// 是否为系统级别  
        /// </summary>  
        public int Extend { get; set; }
        /// <summary>  
        /// 扩展字段  
        /// </summary>  
        public String ExtendEx { get; set; }
        /// <summary>
        /// Null unless set, because the constructor does not create it.
        /// </summary>
        public ProductionPlatformInfo PlatformCarInfo { get; set; }
        public List<ProductionSystemInfo> ProductionSystemInfos { get; set; }
        /// <summary>
        /// Not filled by the constructor; a consumer that loops over it without a null check throws
        /// NullReferenceException.
        /// </summary>
        public List<DocmentInfo> DocmentInfos { get; set; }
    }
}
