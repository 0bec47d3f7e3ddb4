using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class CheckInfo
    {
        public int Id { get; set; }
    }
}
