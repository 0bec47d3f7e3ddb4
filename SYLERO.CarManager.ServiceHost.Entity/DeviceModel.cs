/*
 * A device model, with nothing but an Id and its model name.
 */
namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 设备型号
    /// </summary>
    public class DeviceModel
    {
        public int Id { get; set; }
        public string ModelName { get; set; }
    }
}
