/*
 * A file attached to a production task through ProductionTaskId, with its name, FTP path, uploader
 * Id and upload time.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 生产任务文件
    /// </summary>
    public class ProductionTaskImage
    {
        public int Id { get; set; }
        public int ProductionTaskId { get; set; }
        public string Name { get; set; }
        public string FTPPath { get; set; }
        public int UpPersonId { get; set; }
        public DateTime UpTime { get; set; }
    }
}
