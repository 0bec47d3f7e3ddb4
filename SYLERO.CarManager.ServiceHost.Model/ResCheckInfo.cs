/*
 * Extends the CheckInfo entity with the inspector's and the owner's display names and the check's
 * files. The constructor starts the file list empty, so files can be added directly.
 */
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Model
{
    public class ResCheckInfo:SYLERO.CarManager.ServiceHost.Entity.CheckInfo
    {

        public ResCheckInfo()
        {
            CheckFileInfos = new List<Entity.CheckFileInfo>();
        }
        /// <summary>
        /// 检测员名称
        /// </summary>
        public string StaffName { get; set; }
        /// <summary>
        /// 检测验结责任人
        /// </summary>
        public string ChargerName { get; set; }
        /// <summary>
        /// 检测文件
        /// </summary>
        public List<Entity.CheckFileInfo> CheckFileInfos { get; set; }
    }
}
