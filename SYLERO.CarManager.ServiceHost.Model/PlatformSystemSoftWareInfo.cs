/*
 * Adds to SoftWareInfo the ids that place a software item in an inner-type group of a platform
 * system, plus history fields; PlatformSystemInerTypeInfo holds lists of it.
 */
using SYLERO.CarManager.ServiceHost.Entity;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class PlatformSystemSoftWareInfo : SoftWareInfo
    {
        /// <summary>
        /// 类别
        /// </summary>
        public int InerTypeId { get; set; }
        public int ProductionSoftWareId { get; set; }
        public int SoftWareId { get; set; }
        /// <summary>
        /// 是否历史记录
        /// </summary>
        public Boolean IsHistory { get; set; }
        /// <summary>
        /// 历史Id
        /// </summary>
        public int HistoryPlatformSystemSoftWareInfoId { get; set; }
    }
}
