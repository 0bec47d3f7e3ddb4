using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Device master record plus its links to factories. FactoryId and ManufacturerId are held
    /// apart, so the seller and the maker can differ.
    /// </summary>
    public class ResDeviceInfo
    {
        /// <summary>
        /// Starts the factory-link list empty so it is never null on a new object.
        /// </summary>
        public ResDeviceInfo()
        {
            // An empty list means no extra factory links. FactoryId above still names the owning
            // factory.
            DeviceFactoryInfos = new List<ResDeviceFactoryInfo>();
        }
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 设备编号
        /// </summary>
        public string No { get; set; }

        /// <summary>
        /// 设备类型ID
        /// </summary>
        public int TypeId { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public string Brand { get; set; }

        /// <summary>
        /// 设备类型 
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// 型号
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Describe { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string ExtendEx { get; set; }

        /// <summary>
        /// 是否是组件
        /// </summary>
        public bool IsAssembly { get; set; }

        /// <summary>
        /// 关联组件的设备ID
        /// </summary>
        public int AssemblyId { get; set; }

        /// <summary>
        /// 所属厂家ID
        /// </summary>
        public int FactoryId { get; set; }

        /// <summary>
        /// 所属厂家名称
        /// </summary>
        public string FactoryName { get; set; }

        /// <summary>
        /// 生产厂家ID
        /// </summary>
        public int ManufacturerId { get; set; }

        /// <summary>
        /// 生产厂家名称
        /// </summary>
        public string ManufacturerName { get; set; }

        /// <summary>
        /// 设备主参数
        /// </summary>
        public string MainParameter { get; set; }

        /// <summary>
        /// 显示名称
        /// </summary>
        public string SellName { get; set; }

        /// <summary>
        /// 显示编号
        /// </summary>
        public string SellModel { get; set; }

        /// <summary>
        /// 设备和厂家关系集合
        /// </summary>
        public List<ResDeviceFactoryInfo> DeviceFactoryInfos { get; set; }
    }
}
