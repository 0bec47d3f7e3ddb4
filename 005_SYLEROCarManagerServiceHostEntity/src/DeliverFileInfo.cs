using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class DeliverFileInfo
    {
        public int Id { get; set; }
    }
}
