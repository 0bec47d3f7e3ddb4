/*
 * Links a device to a factory by their Ids and carries the factory's name beside it.
 */
namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 设备和厂家关系
    /// </summary>
    public class ResDeviceFactoryInfo
    {
        public int Id { get; set; }
        public int DeviceId { get; set; }
        public int FactoryId { get; set; }
        public string FactoryName { get; set; }
    }
}
