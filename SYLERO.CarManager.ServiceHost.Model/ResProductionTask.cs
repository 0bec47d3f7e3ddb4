/*
 * Extends ProductionTask with its assembly images. Unlike ProductionTaskInfo, this list starts
 * empty here and holds plain ProductionTaskImage items.
 */
using SYLERO.CarManager.ServiceHost.Entity;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
   public class ResProductionTask:ProductionTask
    {
        public ResProductionTask()
        {
            ProductionTaskImages = new List<ProductionTaskImage>();
        }
        /// <summary>
        /// 装配图
        /// </summary>
        public List<ProductionTaskImage> ProductionTaskImages { get; set; }
    }
}
