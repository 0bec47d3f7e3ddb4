using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// A document attached to a car system. InerTypeId follows the type codes in its comment, and
    /// ProductionDocmentId links back to the production document.
    /// </summary>
    public class PlatformSystemDocmentInfo : DocmentInfo
    {
        /// <summary>
        /// 文档ID
        /// </summary>
        public int DocmmentId { get; set; }

        /// <summary>
        /// 文档类型 类型转换（手册0 附图1 软件2 任务书3）
        /// </summary>
        public int InerTypeId { get; set; }

        /// <summary>
        /// 生产文档Id
        /// </summary>
        public int ProductionDocmentId { get; set; }

        /// <summary>
        /// 当前台是否为历史台况  1-是 0不是
        /// </summary>
        public bool IsHistory { get; set; }

        /// <summary>
        /// 历史台系统文档ID
        /// </summary>
        public int HistoryPlatformSystemDocmentInfoId { get; set; }
    }
}
