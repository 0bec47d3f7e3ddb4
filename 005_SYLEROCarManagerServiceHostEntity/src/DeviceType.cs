namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 设备类型
    /// </summary>
    public class DeviceType
    {
        public int Id { get; set; }
        public string TypeName { get; set; }
    }
}
