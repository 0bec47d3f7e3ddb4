using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Aplication is 0, so a new void request defaults to the application state.
    /// </summary>
    public enum VoidOrderStatus
    {
        /// <summary>
        /// 表示申请状态
        /// </summary>
        Aplication,
        /// <summary>
        /// 表示同意
        /// </summary>
        Agreed,
        /// <summary>
        /// 表示拒绝
        /// </summary>
        Rejust,
    }
}
