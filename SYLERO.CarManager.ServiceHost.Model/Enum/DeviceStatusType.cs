using System;

namespace SYLERO.CarManager.ServiceHost.Model.Enum
{
    /// <summary>
    /// 设备状态枚举
    /// </summary>
    public enum DeviceStatusType
    {
        /// <summary>
        /// 状态未知
        /// </summary>
        None = -1,
        /// <summary>
        /// (待)签合同
        /// </summary>
        ContractFile = 0,
        /// <summary>
        /// 报价中
        /// </summary>
        Processing = 1,
        /// <summary>
        /// (待)审归档
        /// </summary>
        ContractSigning = 2,
        /// <summary>
        /// (待)做工单
        /// </summary>
        OrderGeneration = 3,
        /// <summary>
        /// 草拟合同
        /// </summary>
        ContractNegotiation = 4,
        /// <summary>
        /// 草稿
        /// </summary>
        Draft = 5,
        /// <summary>
        /// 取消
        /// </summary>
        Cancel = 6,
        /// <summary>
        /// 暂停
        /// </summary>
        Pause = 7,
        /// <summary>
        /// 招标中
        /// </summary>
        Tendering = 8,  
    }
}
