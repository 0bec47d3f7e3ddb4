/*
 * A customer record of plain string properties keyed by Id; ContractInfo.CustomerId and
 * ProjectManagement.CustomerId refer to it by that Id.
 */
namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 客户
    /// </summary>
    public class CustomerInfo
    {
        public int Id { get; set; }
        public string No { get; set; }
        public string Name { get; set; }
        public string Contact { get; set; }
        public string Phone { get; set; }
        public string Address { get; set; }
        public string Remark { get; set; }
    }
}
