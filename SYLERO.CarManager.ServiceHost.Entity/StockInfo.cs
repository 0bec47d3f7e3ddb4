namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 库存: the number of a device in storage, with the device's names read beside it
    /// </summary>
    public class StockInfo
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public int Num { get; set; }
        public string DeviceNo { get; set; }
        public string DeviceName { get; set; }
        public string Model { get; set; }
        public string Unit { get; set; }
        public int TypeId { get; set; }
        public string TypeName { get; set; }
    }
}
