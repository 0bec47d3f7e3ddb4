using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Document record for clients. The constructor sets IsDelete and Extend to 0, so a new
    /// instance starts as not deleted.
    /// </summary>
    public class ResDocmentInfo : SYLERO.CarManager.ServiceHost.Entity.DocmentInfo
    {
        /// <summary>
        /// DocmentInfo leaves IsDelete and Extend (int?) null; a new instance starts them at 0.
        /// </summary>
        public ResDocmentInfo()
        {
            this.IsDelete = 0;
            Extend = 0;
        }
        /// <summary>
        /// 操作人
        /// </summary>
        public string OperaString { get; set; }
        /// <summary>
        /// 是否为历史记录
        /// </summary>
        public bool IsHistory { get; set; }
    }
}
