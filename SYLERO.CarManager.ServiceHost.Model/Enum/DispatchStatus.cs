using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Members without explicit values are numbered 0 to 3 in declaration order, so reordering them
    /// changes stored codes. None is -1.
    /// </summary>
    public enum DispatchStatus
    {
        /// <summary>
        /// 待经理审批
        /// </summary>
        Manager,
        /// <summary>
        /// 待总监审批
        /// </summary>
        director,
        /// <summary>
        /// 总监待处理
        /// </summary>
        Dealed,
        /// <summary>
        /// 作废
        /// </summary>
        Delete,
        /// <summary>
        /// 未知
        /// </summary>
        None = -1,
    }
}
