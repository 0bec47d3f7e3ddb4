namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 系统类型
    /// </summary>
    public class SystemType
    {
        /// <summary>
        /// Key for a system type.
        /// </summary>
        public int Id { get; set; }
        public string TypeName { get; set; }
    }
}
