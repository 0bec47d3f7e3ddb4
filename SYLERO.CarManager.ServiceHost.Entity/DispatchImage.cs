/*
 * An image attached to a dispatch order through DispatchInfoId, with its file name, path, uploader
 * Id and upload time.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 派工单图片
    /// </summary>
    public class DispatchImage
    {
        public int Id { get; set; }
        public int DispatchInfoId { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public int UpPersonId { get; set; }
        /// <summary>
        /// UpTime is not nullable, so an unset value reads as DateTime.MinValue.
        /// </summary>
        public DateTime UpTime { get; set; }
    }
}
