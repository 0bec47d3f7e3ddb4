/*
 * These are plain data carriers, with no logic besides one constructor. DispatchOpinionInfo holds
 * one opinion on a dispatch order: who created it, who receives it, the text, the submit time and
 * a list of files. Each of the three position classes ties a device id and name to a stock,
 * inbound or outbound record, and each has spare Extend and ExtendEx fields.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 调度指挥单意见 Model
    /// </summary>
    public class DispatchOpinionInfo
    {
        public DispatchOpinionInfo()
        {
            // The list starts empty rather than null, so callers can add files or loop over it
            // without a null check. The public setter can still replace it with null.
            DeliverFileInfos = new List<DeliverFileInfo>();
        }
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 调度指挥单ID
        /// </summary>
        public int DispatchInfoId { get; set; }

        /// <summary>
        /// 创建人Id
        /// </summary>
        public int InitiatorId { get; set; }
        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string InitiatorName { get; set; }
        /// <summary>
        /// 接收人Id
        /// </summary>
        public int ReplyId { get; set; }
        /// <summary>
        /// 接收人姓名
        /// </summary>
        public string ReplyName { get; set; }

        /// <summary>
        /// It has no summary, and as an int it reads 0 until assigned.
        /// </summary>
        public int ParentId { get; set; }

        /// <summary>
        /// 意见备注
        /// </summary>
        public string OpinionContent { get; set; }
        /// <summary>
        /// 提交时间
        /// </summary>
        public System.DateTime SubmitTime { get; set; }

        /// <summary>
        /// 文件集合
        /// </summary>
        public List<DeliverFileInfo> DeliverFileInfos { get; set; }
    }

    public class PositionOfDeviceStoreInfo
    {
        public int Id { get; set; }

        public int DeviceStockId { get; set; }

        public int DeviceId { get; set; }

        public string DeviceName { get; set; }

        public string DeviceCode { get; set; }

        public string Position { get; set; }

        /// <summary>
        /// Num and Extend are nullable here, so null (not set) stays distinct from 0. In
        /// PositionOfInMaterialInfo the same fields are non-nullable.
        /// </summary>
        public int? Num { get; set; }

        public int? Extend { get; set; }

        public string ExtendEx { get; set; }
    }

    public class PositionOfInMaterialInfo
    {
        public int Id { get; set; }

        public int InMaterialInfoId { get; set; }

        public int DeviceId { get; set; }

        public string DeviceName { get; set; }

        public int Num { get; set; }

        public string Position { get; set; }

        public int Extend { get; set; }

        public string ExtendEx { get; set; }
    }

    public class PositionOfOutMateriaInfo
    {
        public int Id { get; set; }

        public int OutMaterialId { get; set; }

        public int DeviceId { get; set; }

        public string DeviceName { get; set; }

        public int Num { get; set; }

        /// <summary>
        /// Unlike the inbound record, this one keeps no Position text, only this int reference.
        /// </summary>
        public int PositionOfDeviceStoreId { get; set; }

        public int Extend { get; set; }

        public string ExtendEx { get; set; }
    }
}
