using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
   /// <summary>
   /// A dispatch order as sent to clients. The image list starts empty; the other links default to
   /// 0.
   /// </summary>
   public class ResDispatchInfo
    {
        /// <summary>
        /// Images can be added at once without a null check.
        /// </summary>
        public ResDispatchInfo()
        {
            DispatchImageInfos = new List<DispatchImageInfo>();
        }
         /// <summary>
         /// 主键
         /// </summary>
         public int Id { get; set; }
        /// <summary>  
        /// 标题  
        /// </summary>  
        public string Title { get; set; }
        /// <summary>  
        /// 生产任务ID  
        /// </summary>  
        public int productionTaskId { get; set; }
        /// <summary>  
        /// 生产任务  
        /// </summary>  
        public string productionTaskName { get; set; }
        /// <summary>  
        /// 制作ID  
        /// </summary>  
        public int ProductionId { get; set; }
        /// <summary>  
        /// 员工ID  
        /// </summary>  
        public int StaffId { get; set; }
        /// <summary>  
        /// 员工名称  
        /// </summary>  
        public string staffName { get; set; }
        /// <summary>  
        /// 难度  
        /// </summary>  
        public string Difficult { get; set; }
        /// <summary>  
        /// 等级  
        /// </summary>  
        public ProblemGrade Grade { get; set; }
        /// <summary>
        /// Display text for Grade, computed on every read with nothing stored. Grade values outside
        /// the three cases give an empty string, so an unknown grade shows blank instead of
        /// throwing.
        /// </summary>
        public string strGrade
        {
            get {

                // Serializers that write getter-only properties will send this text along with
                // Grade.
                switch(Grade)
                {
                    case ProblemGrade.Commonly: return "一般";
                    case ProblemGrade.Serious: return "严重";
                    case ProblemGrade.Urgent: return "紧急";
                    default: return string.Empty;
                }

            }
        }
        /// <summary>  
        /// 状态  
        /// </summary>  
        public DispatchStatus Status { get; set; }
        /// <summary>  
        /// 修复状态  
        /// </summary>  
        public RepairProblemStatus RepairProblemStatus { get; set; }
        /// <summary>  
        /// 解决人ID  
        /// </summary>  
        public int SolverId { get; set; }
        /// <summary>  
        /// 解决人名称  
        /// </summary>  
        public string SolvingName { get; set; }
        /// <summary>  
        /// 解决方案  
        /// </summary>  
        public string SolveOpinion { get; set; }
        /// <summary>  
        /// 提交时间  
        /// </summary>  
        public DateTime SubmintDate { get; set; }
        /// <summary>  
        /// 解决时间  
        /// </summary>  
        public DateTime SolveDate { get; set; }

        /// <summary>  
        /// 项目ID  
        /// </summary>  
        public int ProjectId { get; set; }

        /// <summary>  
        /// 项目名称  
        /// </summary>  
        public string ProjectName { get; set; }
        /// <summary>  
        /// 生产名称  
        /// </summary>  
        public string ProductionName { get; set; }
        /// <summary>  
        /// 装配系统名称  
        /// </summary>  
        public string ProductionSystemName { get; set; }
        /// <summary>  
        /// 派工类别
        /// </summary>  
        public DispatchType Type { get; set; }

        /// <summary>  
        /// 派工文件  
        /// </summary>  
        public List<DispatchImageInfo> DispatchImageInfos { get; set; }
        /// <summary>
        /// Fields taken from the request; the code here does not check them.
        /// </summary>
        public int RightType { get; set; }
        public int LoginStaffId { get; set; }

        /// <summary>
        /// The spelling PlatformconfigId must stay as it is, since clients bind by property name.
        /// </summary>
        public int PlatformconfigId { get; set; }
        public int ProductionSystemId { get; set; }
    }
}
