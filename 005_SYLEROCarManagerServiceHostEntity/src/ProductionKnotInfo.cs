using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class ProductionKnotInfo
    {
        public int Id { get; set; }
    }
}
