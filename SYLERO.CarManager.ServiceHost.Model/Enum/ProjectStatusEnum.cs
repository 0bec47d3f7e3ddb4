using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Explicit hex codes run from 0x0 to 0xB; 商务, 审批 and 制造 follow Knot implicitly as 12, 13, 14,
    /// so they must stay last. None is -1, so the default value 0 reads as Add, not None.
    /// </summary>
    public enum ProjectStatusEnum
    {
        /// <summary>
        /// The unknown state is negative, so it stays outside the 0-based workflow range.
        /// </summary>
        None = -1,
        /// <summary>
        /// 开辟 
        /// </summary>
        Add = 0x0,
        /// <summary>
        /// 送审
        /// </summary>
        Submit = 0x1,
        /// <summary>
        /// 经理已批准
        /// </summary>
        Agree = 0x2,
        /// <summary>
        /// 已分配（下发从任务）
        /// </summary>
        Assign = 0x3,
        /// <summary>
        /// 生产中
        /// </summary>
        prodct = 0x4,
        /// <summary>
        /// 返回
        /// </summary>
        Rebacke = 0x5,
        /// <summary>
        /// 下发状态为完成
        /// </summary>
        Completed = 0x6,
        /// <summary>
        /// 已结项
        /// </summary>
        Checked =0x7,
        /// <summary>
        /// 已移交
        /// </summary>
        Delivered = 0x8,
        /// <summary>
        /// 已经终检
        /// </summary>
        SureChecked = 0x9,
        /// <summary>
        /// 已申请结项
        /// </summary>
        ApplyKnot = 0xA,
        /// <summary>
        /// 已经退项
        /// </summary>
        Knot = 0xB,
        商务,
        审批,
        制造

    }
}
