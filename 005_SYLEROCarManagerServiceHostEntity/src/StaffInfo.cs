namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 员工
    /// </summary>
    public class StaffInfo
    {
        public int Id { get; set; }
        public string No { get; set; }
        public string Name { get; set; }
    }
}
