using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// Implicit numbering starts at 0 with None, so the default value of an unset field reads as
    /// None. PlatParam is 8. Adding members anywhere but the end changes existing codes.
    /// </summary>
    public enum EquipemtType
    {
        /// <summary>
        /// 未知
        /// </summary>
        None,
        /// <summary>
        /// 设备连同工装
        /// </summary>
        PlatSystemDevice,
        /// <summary>
        /// 设备
        /// </summary>
        PlatDevice,
        /// <summary>
        /// 工装
        /// </summary>
        PlatSystem,
        /// <summary>
        /// 工装文档
        /// </summary>
        PlatSystemDocment,
        /// <summary>
        /// 设备文档
        /// </summary>
        PlatDocment,
        /// <summary>
        /// 工装软件
        /// </summary>
        PlatSysmtenSoftWare,
        /// <summary>
        /// 设备软件
        /// </summary>
        PlatSoftWare,
        /// <summary>
        /// 参数文件
        /// </summary>
        PlatParam
    }
}
