using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Values are implicit, so ProductionProblem is 0 and Yearly is 4. Inserting or reordering
    /// members shifts persisted codes.
    /// </summary>
    public enum DispatchType
    {
        /// <summary>
        /// 生产问题
        /// </summary>
        ProductionProblem,
        /// <summary>
        /// 维修
        /// </summary>
        Repair,
        /// <summary>
        /// 安装做路
        /// </summary>
        Install,
        /// <summary>
        /// 维护
        /// </summary>
        Maintenance,
        /// <summary>
        /// 年检问题
        /// </summary>
        Yearly
    }
}
