using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Goods-out document with its material lines. It holds receiver, issuer, approver and customer
    /// fields as strings, with a single BorrowPersonId as an int.
    /// </summary>
    public class OutStorageInfo
    {
        /// <summary>
        /// The material list starts empty. Because the property is virtual, a subclass may supply
        /// it instead.
        /// </summary>
        public OutStorageInfo()
        {
            // Never null right after construction.
            OutMaterials = new List<OutMaterialInfo>();
        }
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        ///  出库凭证
        /// </summary>
        public string DeviceVoucher { get; set; }

        /// <summary>
        /// 出库单号
        /// </summary>
        public string No { get; set; }

        /// <summary>
        /// 合同号
        /// </summary>
        public string ContractNo { get; set; }

        /// <summary>
        /// 领料人标识符
        /// </summary>
        public string OutPersonNo { get; set; }
        /// <summary>
        /// 领料人姓名
        /// </summary>
        public string OutPersonName { get; set; }

        /// <summary>
        /// 领用日期
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// 发料人标识符
        /// </summary>
        public string StockPersonNo { get; set; }
        /// <summary>
        /// 发料人姓名
        /// </summary>
        public string StockPersonName { get; set; }

        /// <summary>
        /// 申请人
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
        /// 审批人编号
        /// </summary>
        public string ApprovalPersonNo { get; set; }
        /// <summary>
        /// 审批人姓名
        /// </summary>
        public string ApprovalPersonName { get; set; }

        /// <summary>
        /// 申请日期
        /// </summary>
        public DateTime ApplicatDate { get; set; }

        /// <summary>
        ///  审批日期
        /// </summary>
        public DateTime ApprovalDate { get; set; }

        /// <summary>
        /// 客户标识
        /// </summary>
        public string CustomerNo { get; set; }
        /// <summary>
        /// 客户名称
        /// </summary>
        public string CustomerName { get; set; }

        /// <summary>
        /// 出库状态
        /// </summary>
        public int Statue { get; set; }

        /// <summary>
        /// 验收结论
        /// </summary>
        public int Conclusion { get; set; }

        /// <summary>
        /// 厂家
        /// </summary>
        public string FactoryName { get; set; }

        /// <summary>
        /// 出库类型
        /// </summary>
        public string MoveType { get; set; }

        /// <summary>
        /// Free text. No format is enforced here.
        /// </summary>
        public string ReceivingAddress { get; set; }

        /// <summary>
        /// 项目编号
        /// </summary>
        public string ProjectNo { get; set; }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 负责人
        /// </summary>
        public string ChargerName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreatDate { get; set; }

        /// <summary>
        /// 联系人
        /// </summary>
        public string Contacts { get; set; }

        /// <summary>
        /// 联系人方式
        /// </summary>
        public string ContactsWay { get; set; }

        /// <summary>
        /// 总金额
        /// </summary>
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// 出库物料集合
        /// </summary>
        public virtual List<OutMaterialInfo> OutMaterials { get; set; }


        /// <summary>
        /// A string kept apart from No and ContractNo.
        /// </summary>
        public string ProductionNo { get; set; }

        /// <summary>
        /// 退回原因
        /// </summary>
        public string RebackeReason { get; set; }
        /// <summary>
        ///  是否已作废 1已作废 0未作废
        /// </summary>
        public int IsToTovoid { get; set; }

        /// <summary>
        /// 出库单类型
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 可否编辑
        /// </summary>
        public bool IsInput { get; set; }

        /// <summary>
        /// 归还时间
        /// </summary>
        public DateTime RebackDate { get; set; }
    }
}
