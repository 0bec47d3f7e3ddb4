/*
 * Describes a device in a system's inner-type group as a tree: each node holds its child devices
 * in 子件集 and also carries a ParentId.
 */
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
  public  class ReSystemDeive
    {
        public ReSystemDeive()
        {
            // The child list starts empty, so a leaf device has an empty list rather than null.
            子件集 = new List<ReSystemDeive>();
        }
        public int Id { get; set; }
        public int InerTypeId { get; set; }
        public string  No { get; set; }
        public int DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string Brand { get; set; }
        public string DeviceModel { get; set; }
        public string Unit { get; set; }
        public int Num { get; set; }
        public int ParentId { get; set; }
        public List<ReSystemDeive> 子件集
        {
            get;
            set;
        }

        public bool IsPurchase { get; set; }
    }
}
