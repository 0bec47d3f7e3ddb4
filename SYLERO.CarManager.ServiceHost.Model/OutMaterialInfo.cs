/*
 * A material line on an out-storage order, which carries the device's Id along with its number,
 * name, model, type and unit, plus a quantity, a price and an amount.
 */
namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 出库物料
    /// </summary>
    public class OutMaterialInfo
    {
        public int Id { get; set; }
        public int OutStorageId { get; set; }
        public int DeviceId { get; set; }
        public string DeviceNo { get; set; }
        public string DeviceName { get; set; }
        public string ModelName { get; set; }
        public int TypeId { get; set; }
        public string TypeName { get; set; }
        public int Num { get; set; }
        public decimal Price { get; set; }
        public string Unit { get; set; }
        /// <summary>
        /// Amount is stored as its own property, and nothing in this class derives it from Num and
        /// Price.
        /// </summary>
        public decimal Amount { get; set; }
        public string Describe { get; set; }
    }
}
