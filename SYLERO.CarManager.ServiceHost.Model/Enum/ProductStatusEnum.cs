using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// UNKNOWN and REJECT sit far above the normal 0 to 8 range, so they cannot collide with
    /// workflow states added later in sequence.
    /// </summary>
    public enum ProductStatusEnum
    {
        /// <summary>
        /// 0x00FFFFFF equals 16777215.
        /// </summary>
        UNKNOWN = 0x00FFFFFF,
        /// <summary>
        /// 0x00FFFFF1 equals 16777201, fourteen below UNKNOWN.
        /// </summary>
        REJECT = 0x00FFFFF1,
        /// <summary>
        /// 未开始
        /// </summary>
        UNSTART = 0,
        /// <summary>
        /// 进行中
        /// </summary>
        RUNNING = 1,
        /// <summary>
        /// 已完成
        /// </summary>
        COMPLETE = 2,
        /// <summary>
        /// 已中断
        /// </summary>
        STOP = 3,
        /// <summary>
        /// 已结束
        /// </summary>
        FINISH = 4,
        /// <summary>
        /// 已检出
        /// </summary>
        Checked = 5,
        /// <summary>
        /// 已移交
        /// </summary>
        Delivered = 6,
        /// <summary>
        /// 已终检
        /// </summary>
        SureChecked = 7,
        /// <summary>
        /// 已经安装
        /// </summary>
        Installed = 8
    }
}
