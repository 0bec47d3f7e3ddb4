/*
 * Extends ProductionTask with its images; there is no constructor here, so the list starts null.
 */
using SYLERO.CarManager.ServiceHost.Entity;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class ProductionTaskInfo:ProductionTask
    {
        public List<ProductionTaskImageInfo> ProductionTaskImages { get; set; }
    }
}
