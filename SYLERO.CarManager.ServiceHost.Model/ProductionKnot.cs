/*
 * Extends ProductionKnotInfo with display names for the applicant, the approver and the
 * production, so the names travel with the record; nothing here fills them.
 */
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class ProductionKnot:ProductionKnotInfo
    {
        /// <summary>  
        /// 申请人  
        /// </summary>  
        public string AplicationName { get; set; }

        /// <summary>  
        /// 审批人  
        /// </summary>  
        public string ApproveName { get; set; }
        /// <summary>  
        /// 生产名称  
        /// </summary>  
        public string ProductionName { get; set; }
       
    }
}
