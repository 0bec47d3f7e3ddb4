/*
 * Adds the uploader's display name to a ProductionTaskImage record.
 */
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class ProductionTaskImageInfo:ProductionTaskImage
    {
        public string UpPersonName { get; set; }
    }
}
