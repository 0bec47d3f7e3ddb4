using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// None is 0, the default. Repair is 4 and stands for a maintenance plan despite its name.
    /// </summary>
    public enum PlanType
    {
        /// <summary>
        /// 未知
        /// </summary>
        None,
        /// <summary>
        /// 安装计划
        /// </summary>
        InstallPlan,
        /// <summary>
        /// 年检
        /// </summary>
        YearInspection,
        /// <summary>
        /// 大修计划
        /// </summary>
        Overhaul,
        /// <summary>
        /// 维护计划
        /// </summary>
        Repair
    }
}
