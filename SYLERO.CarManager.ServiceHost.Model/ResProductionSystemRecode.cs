namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// One production record of a system. IsScrap is an int here, unlike the bool IsScrap used for
    /// stock.
    /// </summary>
    public class ResProductionSystemRecode
    {
        /// <summary>  
        /// 主键
        /// </summary>  
        public int Id { get; set; }

        /// <summary>  
        /// ProductionSystemId  
        /// </summary>  
        public int ProductionSystemId { get; set; }
        /// <summary>  
        ///生产系统名称  
        /// </summary>  
        public string ProductionsystemName { get; set; }
        /// <summary>  
        ///生产系统编号  
        /// </summary>  
        public string ProductionSystemNo{get;set;}
        /// <summary>  
        ///生产系统编号  
        /// </summary>  
        public string No { get; set; }
        /// <summary>
        /// An int flag, so values other than 0 and 1 are not ruled out.
        /// </summary>
        public int IsScrap { get; set; }
        public int ProductionSystemRecodeId { get; set; }
    }
}
