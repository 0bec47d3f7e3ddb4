using SYLERO.CarManager.ServiceHost.Model.Enum;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// A system within a production. The constructor also creates an empty ReSystemInfo, so
    /// SystemInfo is never null unless replaced, and its fields keep their defaults until filled.
    /// </summary>
    public class ProductionSystemInfo
    {
        public ProductionSystemInfo()
        {
            ProductionSystemInerTypeInfos = new List<ProductionSystemInerTypeInfo>();
            ProductionSystemRecodes = new List<ResProductionSystemRecode>();
            // Nested data such as SystemInfo.SystemInerTypes can be read without checking
            // SystemInfo for null first.
            SystemInfo = new ReSystemInfo();
        }
       /// <summary>
       /// Id is the key of this row; SystemId points to the system definition, and SystemInfo is
       /// meant to hold the same definition in full.
       /// </summary>
       public int Id { get; set; }
        /// <summary>  
        /// 编号
        /// </summary>  
        public string No { get; set; }
        /// <summary>  
        /// 记录Id  
        /// </summary>  
        public int RecodId { get; set; }
        /// <summary>  
        /// 系统Id  
        /// </summary>  
        public int SystemId { get; set; }
        /// <summary>  
        /// 系统编码  
        /// </summary>  
        public string SystemNo { get; set; }
        /// <summary>  
        ///系统名称  
        /// </summary>  
        public string SystemName { get; set; }
        /// <summary>  
        /// 所属生产任务  
        /// </summary>  
        public int ProductionId { get; set; }
        /// <summary>  
        /// 生产负责人  
        /// </summary>  
        public int ProductChargerId { get; set; }
        /// <summary>  
        /// 生产负责人  
        /// </summary>  
        public string  ProductChargerName { get; set; }
        /// <summary>  
        /// 装配负责人  
        /// </summary>  
        public int AssembleChargerId { get; set; }

        /// <summary>  
        /// 装配负责人  
        /// </summary>  
        public string AssembleChargerName { get; set; }
        /// <summary>  
        /// 类别Id  
        /// </summary>  
        public int TypeId { get; set; }
        /// <summary>  
        /// 类别名称  
        /// </summary>  
        public string TypeName { get; set; }
        /// <summary>  
        /// 厂家Id  
        /// </summary>  
        public int FactoryId { get; set; }
        /// <summary>  
        /// 厂家名称  
        /// </summary>  
        public string FactoryName { get; set; }
        /// <summary>  
        ///定义人  
        /// </summary>  
        public int DefinePersonId { get; set; }
        /// <summary>  
        /// 定义人  
        /// </summary>  
        public string DefinePersonName { get; set; }
        /// <summary>  
        /// 系统信息  
        /// </summary>  
        public  ReSystemInfo SystemInfo { get; set; }
        /// <summary>  
        /// 状态  
        /// </summary>  
        public ProductStatusEnum ProductStatus { get; set; }
        /// <summary>  
        /// 是否为系统级别  
        /// </summary>  
        public int Extend { get; set; }
        /// <summary>  
        /// 数量  
        /// </summary>  
        public int Number{get;set;}
        /// <summary>
        /// Kept apart from SystemInfo.SystemInerTypes; the two lists are not kept in step by this
        /// class.
        /// </summary>
        public List<ProductionSystemInerTypeInfo> ProductionSystemInerTypeInfos { get; set; }
        /// <summary>  
        /// 生产记录  
        /// </summary>  
        public List<ResProductionSystemRecode> ProductionSystemRecodes { get; set; }
        
    }
}
