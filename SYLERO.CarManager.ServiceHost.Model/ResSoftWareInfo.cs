using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Software record for clients. The constructor resets IsDelete, Extend and StaffId to 0.
    /// </summary>
    public class ResSoftWareInfo:SoftWareInfo
    {
        /// <summary>
        /// SoftWareInfo leaves IsDelete and Extend (int?) null; a new instance starts them at 0.
        /// </summary>
        public ResSoftWareInfo()
        {
            this.IsDelete = 0;
            this.Extend = 0;
            this.StaffId = 0;
        }

        /// <summary>
        /// 操作人
        /// </summary>
        public string OperaString { get; set; }
        /// <summary>
        /// 是否为历史记录
        /// </summary>
        public bool IsHistory { get; set; }

        /// <summary>
        /// Display names filled alongside the base ids.
        /// </summary>
        public string StaffName { get; set; }
        public string TypeName { get; set; }
    }
}
