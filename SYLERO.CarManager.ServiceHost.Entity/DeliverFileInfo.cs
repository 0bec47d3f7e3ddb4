/*
 * A file attached to a delivery record through DeliverId, with its name, FTP path, size and a
 * nullable upload time.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 发货文件：Type 0 为发货时的文件，1 为收货确认文件
    /// </summary>
    public class DeliverFileInfo
    {
        public int Id { get; set; }
        public int DeliverId { get; set; }
        public int Type { get; set; }
        public string FileName { get; set; }
        public string FTPPath { get; set; }
        public int FileSize { get; set; }
        public DateTime? UpTime { get; set; }
    }
}
