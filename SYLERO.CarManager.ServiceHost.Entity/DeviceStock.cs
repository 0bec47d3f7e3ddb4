namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 设备库存: one stocked device, from the in-storage order line that brought it in
    /// </summary>
    public class DeviceStock
    {
        public int Id { get; set; }
        public int InStorageId { get; set; }
        public int DeviceId { get; set; }
        public int InMaterialInfoId { get; set; }
        public bool IsOutStock { get; set; }
        public int ProjectId { get; set; }
        public bool IsScrap { get; set; }
        public decimal Price { get; set; }
        public string DeviceCode { get; set; }
        public int FactoryId { get; set; }
    }
}
