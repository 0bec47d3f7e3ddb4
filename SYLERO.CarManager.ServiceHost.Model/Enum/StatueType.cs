using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{   
    /// <summary>
    /// 光盘刻录的状态
    /// </summary>
    public enum StatueType
    {
        /// <summary>
        /// Negative values (-1, -2, -3) mark unknown or void-related states; the others run from
        /// 0 to 10.
        /// </summary>
        None = -1, 
        Add = 0,
        Submit = 1,
        Agree = 2,
        Sure = 3,
        Complete = 4,
        Rebacke = 5,
        PrintNo = 6,
        PrintYes = 7,
        Tovoid = 8,
        /// <summary>
        /// 已检验
        /// </summary>
        QualityTested = 9,
        /// <summary>
        /// 待作废
        /// </summary>  
        ToBeTovoid = -2,
        /// <summary>
        /// 拒绝作废
        /// </summary>
        RefuseToVoid = -3,
        /// <summary>
        /// 已撤回
        /// </summary>
        Abandonment = 10,
    }
}
