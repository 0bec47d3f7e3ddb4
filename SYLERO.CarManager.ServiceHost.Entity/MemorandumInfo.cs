using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 备忘录
    /// </summary>
    public class MemorandumInfo
    {
        public int Id { get; set; }
        /// <summary>
        /// 生产系统Id
        /// </summary>
        public int ProductionId { get; set; }
        /// <summary>
        /// The publishing staff's Id.
        /// </summary>
        public int PublisherId { get; set; }
        public string Content { get; set; }
        public DateTime PublishTime { get; set; }
    }
}
