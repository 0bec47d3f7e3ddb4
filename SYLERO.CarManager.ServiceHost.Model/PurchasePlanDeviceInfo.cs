using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// One device line in a purchase plan. It copies device, factory, project, applicant and
    /// supplier names next to their ids, so the names can drift from the source records.
    /// </summary>
    public class PurchasePlanDeviceInfo
    {
        public int Id { get; set; }

        public int PurchasePlanId { get; set; }

        /// <summary>
        /// 设备类型ID
        /// </summary>
        public int DeviceTypeId { get; set; }

        /// <summary>
        /// 设备类型
        /// </summary>
        public string DeviceType { get; set; }

        /// <summary>
        /// 物料编号
        /// </summary>
        public string DeviceNo { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// 品牌
        /// </summary>
        public string Brand { get; set; }

        /// <summary>
        /// 厂家id
        /// </summary>
        public int FactoryId { get; set; }

        /// <summary>
        /// 厂家
        /// </summary>
        public string FactoryName { get; set; }

        /// <summary>
        /// 物料型号
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// 技术参数
        /// </summary>
        public string TechnicalConditions { get; set; }

        /// <summary>
        /// 单位
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// 含税单价
        /// </summary>
         public decimal Price { get; set; }
         /// <summary>
         /// 申购数量
         /// </summary>
         public int Num { get; set; }

        /// <summary>
        /// 含税总价
        /// </summary>
         public decimal TotalPrice { get; set; }

        /// <summary>
        /// 交货地点
        /// </summary>
         public string ArrivalAddress { get; set; }

        /// <summary>
        /// 交货日期
        /// </summary>
         public DateTime DateOfArrival { get; set; }

        /// <summary>
        /// 项目Id
        /// </summary>
        public int ProjectId { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
         public string ProjecetName { get; set; }

        /// <summary>
        /// 项目编号
        /// </summary>
        public string ProjectNo { get; set; }

        /// <summary>
        /// 申请人id
        /// </summary>
        public int ApplictionId { get; set; }

        /// <summary>
        /// 申请人姓名
        /// </summary>
        public string ApplictionName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string ReMark { get; set; }

        /// <summary>
        /// 供应商id
        /// </summary>
        public int PotentialSuppliersId { get; set; }

        /// <summary>
        /// 潜在供应商名称
        /// </summary>
        public string PotentialSuppliers { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string PotentialSuppliersContact { get; set; }

        /// <summary>
        /// 联系电话
        /// </summary>
        public string PotentialSuppliersPhone { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public DeviceStatusType Status { get; set; }

        /// <summary>
        /// Status of the parent plan carried on each line, next to the line's own Status, so a line
        /// can be filtered by either one.
        /// </summary>
        public StatueType PurchasePlanStatus { get; set; }

        /// <summary>
        /// 合同号
        /// </summary>
        public string ContractNo { get; set; }

        /// <summary>
        /// Held separately from ContractNo, and nothing here keeps the two in step.
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 实际到货日期
        /// </summary>
        public DateTime RealArrivalDate { get; set; }
    }
}
