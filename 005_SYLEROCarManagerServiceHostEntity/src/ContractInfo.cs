using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 合同
    /// </summary>
    public class ContractInfo
    {
        public int Id { get; set; }
        public string No { get; set; }
        public DateTime? Concludingdate { get; set; }
    }
}
