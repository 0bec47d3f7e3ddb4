using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class DispatchImage
    {
        public int Id { get; set; }
    }
}
