/*
 * A file attached to an in-storage order through InStorageId; UpTime is not nullable, so when it
 * is unset it reads as DateTime.MinValue.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 入库单附件
    /// </summary>
    public class InStorageFile
    {
        public int Id { get; set; }
        public int InStorageId { get; set; }
        public string FileName { get; set; }
        public string FTPPath { get; set; }
        public DateTime UpTime { get; set; }
    }
}
