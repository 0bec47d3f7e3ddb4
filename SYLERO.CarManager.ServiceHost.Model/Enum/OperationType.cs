using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// 事物状态枚举
    /// </summary>
    public enum OperationType
    {   
        /// <summary>
        /// 插入事物
        /// </summary>
        Add = 1,
        /// <summary>
        /// 替换事物
        /// </summary>
        Replace = 2,
        /// <summary>
        /// 编辑事物
        /// </summary>
        Update = 3,
        /// <summary>
        /// 删除事物
        /// </summary>
        Delete = 4
    }
}
