using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;
namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Goods-in document holding its material lines and files. DeviceVoucher, Contract and Statue
    /// are strings or ints whose allowed values the readers define.
    /// </summary>
    public class InStorageInfo
    {
        /// <summary>
        /// Both collections start empty so a new document serializes with empty arrays, not nulls.
        /// </summary>
        public InStorageInfo()
        {
            // Each material line carries its own list of shelf positions.
            Materials = new List<Material>();
            // Attachments are kept apart from the material lines.
            InStorageFileInfos = new List<InStorageFile>();
        }
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 入库凭证类型（1 凭证入库 2手动入库）
        /// </summary>
        public string DeviceVoucher { get; set; }

        /// <summary>
        /// 入库单号
        /// </summary>
        public string No { get; set; }

        /// <summary>
        /// 订单单号
        /// </summary>
        public string OrderNo { get; set; }

        /// <summary>
        /// 订单名称
        /// </summary>
        public string OrderName { get; set; }
        /// <summary>
        /// 下单日期
        /// </summary>
        public DateTime OrderDate { get; set; }
        /// <summary>
        /// 订单厂家
        /// </summary>
        public string FactoryName { get; set; }

        /// <summary>
        /// 采购人姓名
        /// </summary>
        public string PurchaseName { get; set; }

        /// <summary>
        /// 采购人电话
        /// </summary>
        public string PurchasePhone { get; set; }

        /// <summary>
        /// 采购方式
        /// </summary>
        public string PurchaseWay { get; set; }

        /// <summary>
        /// 是否关联合同(是/否)
        /// </summary>
        public string Contract { get; set; }
        /// <summary>
        /// 合同号
        /// </summary>
        public string ContractNo { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime CreatDate { get; set; }

        /// <summary>
        /// 申请人编号
        /// </summary>
        public string ApplicatUserNo { get; set; }

        /// <summary>
        /// 借用人Id
        /// </summary>
        public int BorrowPersonId { get; set; }
        /// <summary>
        /// 申请人姓名
        /// </summary>
        public string ApplicatUserName { get; set; }

        /// <summary>
        /// 申请日期
        /// </summary>
        public DateTime ApplicatDate { get; set; }

        /// <summary>
        /// 入库人编号
        /// </summary>
        public string InPersonNo { get; set; }
        /// <summary>
        /// 入库人名称
        /// </summary>
        public string InPersonName { get; set; }
        /// <summary>
        /// 入库时间
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// 保管人编号
        /// </summary>
        public string StockPersonNo { get; set; }

        /// <summary>
        ///  保管人名称
        /// </summary>
        public string StockPersonName { get; set; }

        /// <summary>
        /// 状态 
        /// </summary>
        public int Statue { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal TaxAmount { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// 入库物料
        /// </summary>
        public List<Material> Materials { get; set; }


        /// <summary>
        /// 退回原因
        /// </summary>
        public string RebackeReason { get; set; }
        /// <summary>
        /// 是否已作废 1已作废 0未作废
        /// </summary>
        public int IsToTovoid { get; set; }

        /// <summary>
        /// 质检员身份证号
        /// </summary>
        public int QualityInspectorId { get; set; }
        /// <summary>
        /// 质检员姓名
        /// </summary>
        public string QualityInspectorName { get; set; }
        /// <summary>
        /// 质检员签收时间
        /// </summary>
        public DateTime QualityDate { get; set; }

        /// <summary>
        /// 入库类型
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 可否编辑
        /// </summary>
        public bool IsInput { get; set; }

        /// <summary>
        /// 入库详情附件
        /// </summary>
        public List<InStorageFile> InStorageFileInfos { get; set; }
    }
    /// <summary>
    /// One material line on a goods-in document. The quantity can be split over several shelf
    /// positions, and after inspection it can be split into qualified and returned counts.
    /// </summary>
    public class Material
    {
        /// <summary>
        /// The position list starts empty so a line not yet shelved has no positions.
        /// </summary>
        public Material()
        {
            // A non-ASCII member name. Serializers and queries must use this exact identifier.
            入库明细 = new List<PositionOfInMaterialInfo>();
        }
        /// <summary>
        /// Key of this line. InStorageId ties it to its header.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Id of the InStorageInfo document this line belongs to.
        /// </summary>
        public int InStorageId { get; set; }

        /// <summary>
        /// DeviceNo and DeviceName are copied beside this id for display.
        /// </summary>
        public int DeviceId { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public string DeviceNo { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string DeviceName { get; set; }
        /// <summary>
        /// 型号
        /// </summary>
        public string ModelName { get; set; }


        /// <summary>
        /// Id of the device type, with its name held in TypeName.
        /// </summary>
        public int TypeId { get; set; }
        /// <summary>
        /// 设备类型
        /// </summary>
        public string TypeName { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public int Num { get; set; }
        /// <summary>
        /// 台账单价
        /// </summary>
        public decimal Price { get; set; }
        /// <summary>
        /// 计量单位
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// 金额
        /// </summary>
        public decimal TaxAmount { get; set; }
        /// <summary>
        /// 台账金额
        /// </summary>
        public decimal Amount { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Describe { get; set; }

        /// <summary>
        /// 是否创建记录
        /// </summary>
        public bool IsCreatRecord { get; set; }

        /// <summary>
        /// 物料入库明细集合
        /// </summary>
        public List<PositionOfInMaterialInfo> 入库明细 { get; set; }

        /// <summary>
        /// 合格数量
        /// </summary>
        public int? QualifiedNum { get; set; }
        /// <summary>
        /// 不合格数量
        /// </summary>
        public int? BackNum { get; set; }

        /// <summary>
        /// 设备厂家ID
        /// </summary>
        public int FactoryId { get; set; }
    }

}
