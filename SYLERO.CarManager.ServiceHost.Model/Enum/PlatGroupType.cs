using System;
using System.Threading.Tasks;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Implicit codes run from None 0 to YearlyItem 7. Insert new groups only at the end to keep
    /// stored values stable.
    /// </summary>
    public enum PlatGroupType
    {
        /// <summary>
        /// 未知
        /// </summary>
        None,
        /// <summary>
        /// 技术参数
        /// </summary>
        Parameter,
        /// <summary>
        /// 设备检查
        /// </summary>
        Device,
        /// <summary>
        /// 文档检查
        /// </summary>
        Docment,
        /// <summary>
        /// 软件检查
        /// </summary>
        SoftWare,
        /// <summary>
        /// 任务检查
        /// </summary>
        Task,
        /// <summary>
        /// 发生变更
        /// </summary>
        ChangeEquipMent,
        /// <summary>
        /// 年审项目
        /// </summary>
        YearlyItem
    }
}
