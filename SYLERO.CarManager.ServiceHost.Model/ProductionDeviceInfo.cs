using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// One device line inside a production system. Every DateTime field defaults to
    /// DateTime.MinValue when it is not set.
    /// </summary>
    public class ProductionDeviceInfo
    {
        /// <summary>
        /// Id belongs to this line; DeviceId points to the device record and DeviceNo holds its
        /// number as text.
        /// </summary>
        public int Id { get; set; }

        /// <summary>  
        /// 编号  
        /// </summary>  
        public string No { get; set; }

        /// <summary>  
        /// 所属系统ID  
        /// </summary>  
        public int ProductSystemId { get; set; }

       
        /// <summary>  
        /// 设备ID  
        /// </summary>  
        public int DeviceId { get; set; }
        /// <summary>  
        /// 设备编号  
        /// </summary>  
        public string DeviceNo { get; set; }

        /// <summary>  
        /// 设备型号  
        /// </summary>  
        public string DeviceModel { get; set; }

        /// <summary>  
        /// 设备名称  
        /// </summary>  
        public string DeviceName { get; set; }
        /// <summary>  
        /// 产品品牌  
        /// </summary>  
        public string Brand { get; set; }
        /// <summary>  
        /// 产品单位  
        /// </summary>  
        public string Unit { get; set; }
        /// <summary>  
        /// 设备数量  
        /// </summary>  
        public int Num { get; set; }
        /// <summary>  
        /// 状态  
        /// </summary>  
        public ProductStatusEnum Status { get; set; }

        /// <summary>  
        /// 责任人  
        /// </summary>  
        public int StaffId { get; set; }
        /// <summary>  
        /// 责任人  
        /// </summary>  
        public String StaffName { get; set; }

        /// <summary>  
        /// 类别  
        /// </summary>  
        public int InnerTypeId { get; set; }

        /// <summary>  
        /// 开始时间  
        /// </summary>  
        public DateTime StartTime { get; set; }
        /// <summary>  
        /// 结束时间  
        /// </summary>  
        public DateTime EndTime { get; set; }
        /// <summary>  
        /// 是否出库  
        /// </summary>  
        public Boolean IsOutStore { get; set; }

        /// <summary>  
        /// 是否为系统级别  
        /// </summary>  
        public int Extend { get; set; }
        /// <summary>  
        /// 扩展字段  
        /// </summary>  
        public String ExtendEx { get; set; }
    }
}
