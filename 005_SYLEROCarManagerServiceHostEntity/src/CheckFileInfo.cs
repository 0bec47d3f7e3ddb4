using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class CheckFileInfo
    {
        public int Id { get; set; }
    }
}
