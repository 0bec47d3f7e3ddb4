using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class ProductionTask
    {
        public int Id { get; set; }
    }
}
