using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Commonly is 0, so an unset grade defaults to the mildest level.
    /// </summary>
    public enum ProblemGrade
    {
        /// <summary>
        /// 一般
        /// </summary>
        Commonly,
        /// <summary>
        /// 严重
        /// </summary>
        Serious,
        /// <summary>
        /// 紧急
        /// </summary>
        Urgent
    }
}
