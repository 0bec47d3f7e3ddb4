namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 库存: the number of a device in storage
    /// </summary>
    public class StockInfo
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public int Num { get; set; }
    }
}
