using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class InStorageFile
    {
        public int Id { get; set; }
    }
}
