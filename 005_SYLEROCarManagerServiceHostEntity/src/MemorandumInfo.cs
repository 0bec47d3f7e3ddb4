using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class MemorandumInfo
    {
        public int Id { get; set; }
    }
}
