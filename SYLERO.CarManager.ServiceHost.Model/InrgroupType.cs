using System.Threading.Tasks;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 平车组分类
    /// </summary>
    public enum InrgroupType
    {
        /// <summary>
        /// 硬件
        /// </summary>
        Hardware,
        /// <summary>
        /// 软件
        /// </summary>
        Software,
        /// <summary>
        /// 文档
        /// </summary>
        Docment,
        /// <summary>
        /// 任务
        /// </summary>
        Task
    }
}
