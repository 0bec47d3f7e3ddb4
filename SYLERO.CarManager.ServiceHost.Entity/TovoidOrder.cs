using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 作废单: a request to void an in-storage (Type 0) or out-storage order, and its approval
    /// </summary>
    public class TovoidOrder
    {
        public int Id { get; set; }
        public string No { get; set; }
        public int Type { get; set; }
        public int Status { get; set; }
        public string Reason { get; set; }
        public string RebackeReson { get; set; }
        public string AplicationNo { get; set; }
        public DateTime AplicationDate { get; set; }
        public string ApprovalPersonNo { get; set; }
        public DateTime ApprovalDate { get; set; }
    }
}
