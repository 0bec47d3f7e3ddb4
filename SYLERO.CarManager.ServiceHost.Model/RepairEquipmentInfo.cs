using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// One device handled on a repair order. The Old and New fields hold the removed part and the
    /// one put in; Operation (OperationType) says whether the device was added, replaced, updated or removed.
    /// </summary>
    public class RepairEquipmentInfo
    {
        /// <summary>
        /// Id is the row key; ObjId and NewObjId identify the devices.
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 生产记录ID
        /// </summary>
        public int PlanTaskId { get; set; }
        /// <summary>
        /// 原设备名称
        /// </summary>
        public string OldeName { get; set; }
        /// <summary>
        /// 新设备名称
        /// </summary>
        public string NewName { get; set; }
        /// <summary>
        /// 原设备编号
        /// </summary>
        public string OldeNo { get; set; }
        /// <summary>
        /// 新设备编号
        /// </summary>
        public string NewNo { get; set; }

        /// <summary>
        /// 新设备型号
        /// </summary>
        public string NewModel { get; set; }
        /// <summary>
        /// 原设备型号
        /// </summary>
        public string OldModel { get; set; }
        /// <summary>
        /// 维修单ID
        /// </summary>
        public int RepairOrderId { get; set; }
        /// <summary>
        /// 原设备标识码
        /// </summary>
        public int ObjId { get; set; }
        /// <summary>
        /// 替换设备标识码
        /// </summary>
        public int NewObjId { get; set; }

        /// <summary>
        /// 原设备品牌
        /// </summary>
        public string OldBrand { get; set; }
        /// <summary>
        /// 替换设备品牌
        /// </summary>
        public string NewBrand { get; set; }
        /// <summary>
        /// NewEquipmentId
        /// </summary>
        public int FK_Id { get; set; }
        /// <summary>
        /// 平台系统ID
        /// </summary>
        public int PlatSystemId { get; set; }
        
        /// <summary>
        /// 生产设备ID
        /// </summary>
        public int InerTypeId { get; set; }

        /// <summary>
        /// 维修分组ID
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// 操作项 替换/维修
        /// </summary>
        public OperationType Operation { get; set; }
        /// <summary>
        /// 维修件/被替件
        /// </summary>
        public EquipemtType Type { get; set; }
        /// <summary>
        /// 新设备序列号
        /// </summary>
        public string NewSerialNumber { get; set; }
        /// <summary>
        /// 原设备序列号
        /// </summary>
        public string OldSerialNumber { get; set; }
        /// <summary>
        /// 主要参数
        /// </summary>
        public string MainParameter { get; set; }
        /// <summary>
        /// 责任人
        /// </summary>
        public int StaffId { get; set; }
    }
}
