/*
 * Extends ProductionSystemInfo with platform installation data and a list of
 * PlatformSystemInerTypeInfo groups, so a platform system also carries every base member,
 * including the production-side lists the base constructor creates.
 */
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class PlatformSystemInfo : ProductionSystemInfo
    {
        public PlatformSystemInfo()
        {
            // Runs after the base constructor, so both the inherited lists and this platform group
            // list start empty rather than null.
            PlatformSystemInerTypeInfos = new List<PlatformSystemInerTypeInfo>();
        }
        /// <summary>
        /// Kept apart from the inherited Id and ProductionId; this class does not fill it.
        /// </summary>
        public int ProductionSystemId { get; set; }
        /// <summary>  
        /// 型号  
        /// </summary>  
        public int PlatformCarConfigId { get; set; }
        /// <summary>  
        /// 安装人  
        /// </summary>  
        public int InstallPersonId { get; set; }
        /// <summary>  
        /// 安装人
        /// </summary>  
        public String InstallPersonName { get; set; }

        /// <summary>  
        /// 安装日期  
        /// </summary>  
        public DateTime InstallDate { get; set; }
        /// <summary>  
        /// 是否是历史数据  
        /// </summary>  
        public Boolean IsHistory { get; set; }
        /// <summary>  
        /// 历史Id  
        /// </summary>  
        public int HistoryPlatformSystemInfoId { get; set; }
        public List<PlatformSystemInerTypeInfo> PlatformSystemInerTypeInfos { get; set; }
    }
}
