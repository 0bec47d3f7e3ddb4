using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// 判断平车是上线，差异，试样装的确认单
    /// </summary>
    public enum RepairPlatformCarInfoConfigType
    {
        /// <summary>
        /// 来自检测工单
        /// </summary>
        RepairOrder,
        /// <summary>
        /// 是来自考核任务
        /// </summary>
        PlanTask,
    }
}
