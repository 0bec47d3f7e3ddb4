namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 设备类型: a node of the device-type tree (ParentId 0 for a root)
    /// </summary>
    public class DeviceType
    {
        public int Id { get; set; }
        public string TypeName { get; set; }
        public int ParentId { get; set; }
    }
}
