using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class ProductionTaskImage
    {
        public int Id { get; set; }
    }
}
