using SYLERO.CarManager.ServiceHost.Entity;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// One set parameter value for a production system within a group, with an optional attachment.
    /// ItemValue is text, so numbers are not checked here.
    /// </summary>
    public class PlatformParameterInfo
    {
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 台配置组ID
        /// </summary>
        public int PlatformConfigGroupId { get; set; }
        
        /// <summary>
        /// 生产系统编号
        /// </summary>
        public string ProductionSystemNo { get; set; }

        /// <summary>
        /// 生产系统名称
        /// </summary>
        public string ProductionSystemName { get; set; }

        /// <summary>
        /// 设备名称
        /// </summary>
        public string EquipmentName { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public string EquipmentNo { get; set; }
        /// <summary>
        /// 项目名称
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 设定值
        /// </summary>
        public string ItemValue { get; set; }


        /// <summary>
        /// 设定人编号
        /// </summary>
        public int DefineStaffId { get; set; }
        /// <summary>
        /// 设定日期
        /// </summary>
        public DateTime SetDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }



        /// <summary>
        /// 当前台是否为历史台况  1-是 0不是
        /// </summary>
        public bool IsHistory { get; set; }

        /// <summary>
        /// 附件名称
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 附件路径
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 文件图标
        /// </summary>
        public byte[] FileIcon { get; set; }

        /// <summary>
        /// 附件大小
        /// </summary>
        public double FileSize { get; set; }


        /// <summary>
        /// 历史台参数ID
        /// </summary>
        public int HistoryPlatformParameterInfoId { get; set; }
    }
}
