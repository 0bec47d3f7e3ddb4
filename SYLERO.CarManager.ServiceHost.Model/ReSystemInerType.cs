/*
 * Groups a system's devices, software, documents and tasks under one inner type. ReSystemInfo
 * holds a list of these, and the devices here are ReSystemDeive trees rather than flat
 * ProductionDeviceInfo rows.
 */
using SYLERO.CarManager.ServiceHost.Entity;
using System;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class ReSystemInerType
    {
        public ReSystemInerType()
        {
            // All four lists start empty, so callers can add items without creating the lists
            // first.
            ProductionSoftWareInfos = new List<ProductionSoftWareInfo>();
            SystemDevices = new List<ReSystemDeive>();
            SystemDocments = new List<ProductionDocmentInfo>();
            SystemTasks=new List<ProductionTask>();
        }
        public int Id { get; set; }
        public int SystemId { get; set; }
        public string Name { get; set; }
        public bool IsMixed { get; set; }
        public InrgroupType Type { get; set; }
        public List<ReSystemDeive> SystemDevices { get; set; }
        public List<ProductionSoftWareInfo> ProductionSoftWareInfos { get; set; }
        public List<ProductionDocmentInfo> SystemDocments { get; set; }
        public List<ProductionTask> SystemTasks { get; set; }
    }
}
