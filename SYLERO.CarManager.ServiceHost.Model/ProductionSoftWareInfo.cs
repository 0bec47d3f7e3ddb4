/*
 * Links a software item to an inner-type group by SoftWareId and InerTypeId, and may carry the
 * full SoftWareInfo alongside.
 */
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class ProductionSoftWareInfo
    {
        public int Id { get; set; }
        public string SoftWareNo { get; set; }
        public int SoftWareId { get; set; }
        public int InerTypeId { get; set; }
        public int Extend { get; set; }
        public SoftWareInfo SoftWareInfo { get; set; }
    }
}
