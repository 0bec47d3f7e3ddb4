using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// The default value 0 is None. Workflow states follow from 1 (Add)
    /// up to 11 (Knot). Order is positional, so new states belong at the end.
    /// </summary>
    public enum PlanStatus
    {
        /// <summary>
        /// Zero value, so an unset field or a default struct member resolves here.
        /// </summary>
        None,
        /// <summary>
        /// 制定中
        /// </summary>
        Add,
        /// <summary>
        /// 已返回
        /// </summary>
        Reback,
        /// <summary>
        /// 已经送审
        /// </summary>
        Submit,
        /// <summary>
        /// 已经同意
        /// </summary>
        Agreed,
        /// <summary>
        /// 已划分
        /// </summary>
        Assgined,
        /// <summary>
        /// 任务已划分
        /// </summary>
        AssginTask,
        /// <summary>
        /// 正在进行
        /// </summary>
        Running,
        /// <summary>
        /// 任务已完成
        /// </summary>
        Complected,
        /// <summary>
        /// 已经结项
        /// </summary>
        Finished,
        /// <summary>
        /// 申请结项
        /// </summary>
        ApplyKnot,
        /// <summary>
        /// 退项
        /// </summary>
        Knot
    }
}
