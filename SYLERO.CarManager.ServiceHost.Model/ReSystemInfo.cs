using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
   /// <summary>
   /// A system definition with its inner types. The list starts empty, so a definition with no
   /// inner types is still a valid shape.
   /// </summary>
   public class ReSystemInfo
    {
        /// <summary>
        /// Inner types can be added at once without a null check.
        /// </summary>
        public ReSystemInfo()
        {
            SystemInerTypes = new List<ReSystemInerType>();
        }
        /// <summary>
        /// Id and SystemId are separate fields, and both are kept.
        /// </summary>
        public int Id { get; set; }
        /// <summary>  
        /// 编号
        /// </summary>  
        public string No { get; set; }

        /// <summary>  
        /// 名称  
        /// </summary>  
        public string Name { get; set; }
        /// <summary>  
        /// 型号  
        /// </summary>  
        public string Model { get; set; }
        /// <summary>  
        /// 类别  
        /// </summary>  
        public int TypeId { get; set; }
        /// <summary>  
        /// 类别  
        /// </summary>  
        public string TypeName { get; set; }
        /// <summary>  
        /// 厂家  
        /// </summary>  
        public int FactoryId { get; set; }
        /// <summary>  
        /// 厂家  
        /// </summary>  
        public string FactoryName { get; set; }
        /// <summary>  
        /// 定义人 
        /// </summary>  
        public int DefinePersonId { get; set; }
        /// <summary>  
        /// 定义人  
        /// </summary>  
        public string DefinePersonName { get; set; }
        /// <summary>  
        /// 申请日期  
        /// </summary>  
        public DateTime AplicateDate { get; set; }
        /// <summary>  
        /// 审批人 
        /// </summary>  
        public int ApproverId { get; set; }
        /// <summary>  
        /// 审批人  
        /// </summary>  
        public string AppriverName { get; set; }
        /// <summary>  
        /// 审批日期
        /// </summary>  
        public DateTime ApproveDate { get; set; }
        /// <summary>  
        /// 拒绝理由  
        /// </summary>  
        public string RebackeReson { get; set; }
        /// <summary>  
        /// 修改内容  
        /// </summary>  
        public string ReviseRemark { get; set; }
        /// <summary>  
        /// 是否启用  
        /// </summary>  
        public bool IsEnable { get; set; }
        /// <summary>  
        /// 系统Id  
        /// </summary>  
        public int SystemId { get; set; }
        /// <summary>  
        ///状态
        /// </summary>  
        public ProjectStatusEnum Status { get; set; }
        /// <summary>
        /// The inner types of this definition; each one carries its own SystemId.
        /// </summary>
        public List<ReSystemInerType> SystemInerTypes { get; set; }
    }
}
