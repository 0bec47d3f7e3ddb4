using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// 维护工单工单权限
    /// </summary>
    public enum RepairUserRight
    {
        /// <summary>
        /// 总经理
        /// </summary>
        Admin,
        /// <summary>
        /// 部门经理
        /// </summary>
        DepartmentDirector,
        /// <summary>
        /// 项目总监
        /// </summary>
        ProjectDirector,
        /// <summary>
        /// 项目经理
        /// </summary>
        ProjectManager,
        /// <summary>
        /// 普通员工
        /// </summary>
        Ordinary
    }
}
