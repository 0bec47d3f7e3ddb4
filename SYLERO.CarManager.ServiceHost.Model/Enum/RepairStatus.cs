using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// 维护工单状态
    /// </summary>
    public enum RepairStatus
    {
        /// <summary>
        /// 默认值
        /// </summary>
        None = 0,
        /// <summary>
        /// 忽略
        /// </summary>
        ignore = 65535,
        /// <summary>
        /// 制定工单
        /// </summary>
        Add = 1,
        /// <summary>
        /// 待划分
        /// </summary>
        BeingAssign = 2,
        /// <summary>
        /// 已经划分
        /// </summary>
        Assgined = 3,
        /// <summary>
        /// 已经保存
        /// </summary>
        DealSave = 4,
        /// <summary>
        /// 已经确认
        /// </summary>
        Solved = 5,
        /// <summary>
        /// 完成
        /// </summary>
        Complete = 6,

    }
}
