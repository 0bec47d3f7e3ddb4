namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 生产合作厂商
    /// </summary>
    public class FactoryInfo
    {
        public int Id { get; set; }
        public string FactoryNo { get; set; }
        public string FactoryName { get; set; }
    }
}
