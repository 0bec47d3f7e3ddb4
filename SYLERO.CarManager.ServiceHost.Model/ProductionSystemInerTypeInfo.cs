/*
 * Holds one inner-type group of a production system: its devices, software, documents and tasks.
 * ProductionSystemInfo keeps a list of these groups, giving a production, system, group and item
 * tree.
 */
using SYLERO.CarManager.ServiceHost.Entity;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class ProductionSystemInerTypeInfo
    { public ProductionSystemInerTypeInfo()
        {
            // All four child lists start empty, so loading code can add to them at once; unlike
            // the platform group, this one also carries tasks.
            ProductionDeviceInfos = new List<ProductionDeviceInfo>();
            ProductionSoftWareInfos = new List<ProductionSoftWareInfo>();
            ProductionDocments = new List<ProductionDocmentInfo>();
            ProductionTasks = new List<ProductionTask>();
        }
        /// <summary>
        /// 主键
        /// </summary>
        public int Id { get; set; }
        public string TypeName { get; set; }
        public int ProductionId { get; set; }
        public int  ProductionSystemId { get; set; }
        public int Extend { get; set; }
        public string ExtendEx { get; set; }
        public Boolean IsMixed { get; set; }

        public InrgroupType Type { get; set; }
        public List<ProductionDeviceInfo> ProductionDeviceInfos{get;set;}
        public List<ProductionSoftWareInfo> ProductionSoftWareInfos { get; set; }
        public List<ProductionDocmentInfo> ProductionDocments { get; set; }
        public List<ProductionTask> ProductionTasks { get; set; }
    }
}
