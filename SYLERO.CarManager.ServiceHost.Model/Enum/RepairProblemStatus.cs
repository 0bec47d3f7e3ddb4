using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// None is -1, so Add takes 0 and the default value of an unset field reads as Add. Finish is
    /// 4.
    /// </summary>
    public enum RepairProblemStatus
    {
        /// <summary>
        /// 未知
        /// </summary>
        None = -1,
        /// <summary>
        /// 添加
        /// </summary>
        Add,
        /// <summary>
        /// 已提交
        /// </summary>
        Submit,
        /// <summary>
        /// 已生成工单
        /// </summary>
        CreateOder,
        /// <summary>
        /// 已经分配
        /// </summary>
        Dealed,
        /// <summary>
        /// 已经完成
        /// </summary>
        Finish
    }
}
