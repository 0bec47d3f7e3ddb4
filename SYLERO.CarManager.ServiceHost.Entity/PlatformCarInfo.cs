/*
 * A platform car record that holds only its Id.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    public class PlatformCarInfo
    {
        public int Id { get; set; }
    }
}
