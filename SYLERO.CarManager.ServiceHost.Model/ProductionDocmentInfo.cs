using SYLERO.CarManager.ServiceHost.Entity;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Links a production to a document. DocmentInfo is null unless the caller fills it, while
    /// DocmentId always carries a number.
    /// </summary>
    public class ProductionDocmentInfo
    {
        /// <summary>
        /// The record's own key, kept apart from DocmentId.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 编号
        /// </summary>
        public string No { get; set; }
        /// <summary>  
        /// 生产ID 
        /// </summary>  
        public int ProductionId { get; set; }
        /// <summary>  
        /// 文档ID  
        /// </summary>  
        public int DocmentId { get; set; }
        /// <summary>  
        /// 类别id  
        /// </summary>  
        public int InerTypeId { get; set; }
        /// <summary>  
        /// 文档  
        /// </summary>  
        public DocmentInfo DocmentInfo { get; set; }
        /// <summary>  
        /// 扩展字段  
        /// </summary>  
        public int Extend { get; set; }
        /// <summary>  
        /// 扩展内容  
        /// </summary>  
        public String  ExtendEx { get; set; }
    }
}
