/*
 * A manufacturing partner (生产合作厂商) kept as plain string properties keyed by Id;
 * Session.AllFactoryInfos holds a list of them.
 */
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
        public string Contact { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string Remark { get; set; }
    }
}
