using SYLERO.CarManager.ServiceHost.Model.Enum;
using System;

namespace SYLERO.CarManager.ServiceHost.Model
{
    /// <summary>
    /// 改造任务附件
    /// </summary>
    public class PlanTaskFileInfo
    {
        /// <summary>
        /// 附件ID
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// 上传人ID
        /// </summary>
        public int UpPersonId { get; set; }
        /// <summary>
        /// 上传人姓名
        /// </summary>
        public string UpPersonName { get; set; }
        /// <summary>
        /// 修改任务ID
        /// </summary>
        public int PlanTaskId { get; set; }

        /// <summary>
        /// 修改任务名称
        /// </summary>
        public string PlanTaskName { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        public double FileSize { get; set; }

        /// <summary>
        /// 文件图标
        /// </summary>
        public byte[] FileIcon { get; set; }

        /// <summary>
        /// 0：邮件 1：文档
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 文件存放路径
        /// </summary>
        public string FilePath { get; set; }
        /// <summary>
        /// 附件是否已经删除 0：没有 1 已经删除
        /// </summary>
        public int IsDelete { get; set; }

        /// <summary>
        /// 历史修改任务ID
        /// 计划任务ID 历史表ID
        /// </summary>
        public int HistoryId { get; set; }
    }
}
