using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// None is -1, so InStorage becomes 0 and is also the default value.
    /// </summary>
    public enum UnqualifiedSource
    {
        None=-1,
        /// <summary>
        /// 表示来自入库单
        /// </summary>
        InStorage,
        /// <summary>
        /// 表示来自维护单
        /// </summary>
        Repair,
    }
}
