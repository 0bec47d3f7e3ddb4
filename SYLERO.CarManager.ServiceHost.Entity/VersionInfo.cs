/*
 * A client version entry with a type, a version string, an FTP path and an upload time that is not
 * nullable.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 客户端版本
    /// </summary>
    public class VersionInfo
    {
        public int Id { get; set; }
        public int Type { get; set; }
        public string Version { get; set; }
        public string FTPPath { get; set; }
        public DateTime UpTime { get; set; }
    }
}
