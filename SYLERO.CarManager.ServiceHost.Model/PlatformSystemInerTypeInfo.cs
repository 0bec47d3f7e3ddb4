/*
 * Holds one inner-type group of a platform system, with its devices, software and documents as
 * child lists. PlatformSystemInfo keeps a list of these groups, so together they form a system,
 * group and item tree.
 */
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class PlatformSystemInerTypeInfo
    {
        public PlatformSystemInerTypeInfo()
        {
            // All three child lists start empty, so loading code can add items without creating
            // them first; the public setters can still put null back.
            PlatformSystemDeviceInfos = new List<PlatformSystemDeviceInfo>();
            PlatformSystemDocmentInfos = new List<PlatformSystemDocmentInfo>();
            PlatformSystemSoftWareInfos = new List<PlatformSystemSoftWareInfo>();
        }
        public int Id
        {
            get;
            set;
        }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public int PlatformSystemInfoId { get; set; }

        public int platSystemId { get; set; }
        public InrgroupType Type { get; set; }
        public List<PlatformSystemDeviceInfo> PlatformSystemDeviceInfos { get; set; }
        public List<PlatformSystemSoftWareInfo> PlatformSystemSoftWareInfos { get; set; }
        public List<PlatformSystemDocmentInfo> PlatformSystemDocmentInfos { get; set; }
        public Boolean IsHistory { get; set; }
        public int HistoryPlatformSystemInerTypeInfoId { get; set; }
        public int Extend { get; set; }
        public string ExtendEx { get; set; }


    }
}
