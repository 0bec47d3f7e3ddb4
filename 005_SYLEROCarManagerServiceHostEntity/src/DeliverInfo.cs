using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class DeliverInfo
    {
        public int Id { get; set; }
    }
}
