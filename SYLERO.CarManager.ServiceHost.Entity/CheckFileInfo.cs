/*
 * A file attached to an acceptance record through CheckId, with its name, FTP path, size and a
 * nullable upload time.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 验收文件
    /// </summary>
    public class CheckFileInfo
    {
        public int Id { get; set; }
        public int CheckId { get; set; }
        public string FileName { get; set; }
        public string FTPPath { get; set; }
        public int FileSize { get; set; }
        public DateTime? UpTime { get; set; }
    }
}
