/*
 * Extends the DeliverInfo entity with a list of its acceptance files, which the constructor starts
 * empty rather than null.
 */
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class ResDeliverInfo:SYLERO.CarManager.ServiceHost.Entity.DeliverInfo
    {
        public ResDeliverInfo()
        {
            DeliverFileInfoes = new List<Entity.DeliverFileInfo>();
        }
        /// <summary>
        /// 验收文件
        /// </summary>
        public List<Entity.DeliverFileInfo> DeliverFileInfoes { get; set; }
    }
}
