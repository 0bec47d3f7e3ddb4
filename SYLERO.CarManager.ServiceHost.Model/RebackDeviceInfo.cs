using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 归还单详情
    /// </summary>
    public class RebackDeviceInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 设备的类型 （0 生产系统 1配属台配置系统 ）
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 如果type=0  则对应生产系统的  如果type=1 则对应平台下的某一系统ID
        /// </summary>
        public int F_KId { get; set; }

        /// <summary>
        /// 台配置Id
        /// </summary>
        public int PlatformConfigId { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public int DeviceId { get; set; }
        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// 设备型号
        /// </summary>
        public string DeviceModel { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public string DeviceNo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Describe { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int Num { get; set; }
        /// <summary>
        /// 所属厂家Id
        /// </summary>
        public int ManufacturerId { get; set; }
        /// <summary>
        /// 所属厂家
        /// </summary>
        public string ManufacturerName { get; set; }
        /// <summary>
        /// 库存位置Id
        /// </summary>
        public int FactoryInfoId { get; set; }
        /// <summary>
        /// 库存位置
        /// </summary>
        public string FactoryInfoName { get; set; }
        /// <summary>
        /// 是否退修
        /// </summary>
        public bool IsBackToPurchase { get; set; }

        /// <summary>
        /// Stored as a string next to DeviceNo. Nothing here requires it to be unique or filled in.
        /// </summary>
        public string XulieNo { get; set; }
    }
}
