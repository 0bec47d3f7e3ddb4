using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// Group within a car configuration, typed by PlatGroupType. Documents, software, parameters
    /// and equipment hang under it.
    /// </summary>
    public class PlatformConfigGroupInfo
    {
        /// <summary>
        /// All four child lists start empty so a new group is never null-checked before use.
        /// </summary>
        public PlatformConfigGroupInfo()
        {
            // Each child refers back to this group by its own group-id field.
            DocmentInfos = new List<PlatformDocmentInfo>();
            // Software list, set up together with the document list.
            SoftWareInfos = new List<PlatformSoftWareInfo>();
            // Parameter list.
            PlatformParameterInfos = new List<PlatformParameterInfo>();
            // Equipment list.
            PlatformEquipmentInfos = new List<PlatformEquipmentInfo>();
        }
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 平台车详情ID
        /// </summary>
        public int PlatformCarConfigId { get; set; }

        /// <summary>
        /// 类型 1天窗修 2云统 4年检
        /// </summary>
        public PlatGroupType Type { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 当前台是否为历史台况  1-是 0不是
        /// </summary>
        public bool IsHistory { get; set; }

        /// <summary>
        /// 历史分组ID
        /// </summary>
        public int HistoryPlatformConfigGroupInfoId { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public int Extend { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string ExtendEx { get; set; }
        /// <summary>
        /// 系统下文档集合
        /// </summary>
        public List<PlatformDocmentInfo> DocmentInfos { get; set; }
        /// <summary>
        /// 系统下软件集合
        /// </summary>
        public List<PlatformSoftWareInfo> SoftWareInfos { get; set; }
        /// <summary>
        /// 系统下参数集合
        /// </summary>
        public List<PlatformParameterInfo> PlatformParameterInfos { get; set; }
        /// <summary>
        /// 天窗修台配置状态表
        /// </summary>
        public List<PlatformEquipmentInfo> PlatformEquipmentInfos { get; set; }
    }
}
