/*
 * A software record with its name, version, type, uploader, file data, FTP path and maintainer
 * contacts; older versions are rows of this class that point at the current one.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 软件
    /// </summary>
    public class SoftWareInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Version is free text, so comparing versions here means comparing strings, not numbers.
        /// </summary>
        public string Version { get; set; }
        public int TypeId { get; set; }
        public int StaffId { get; set; }
        public int FileSize { get; set; }
        public string FileIcon { get; set; }
        public string FTPPath { get; set; }
        public string Describe { get; set; }
        /// <summary>
        /// Maintenancer, Phone and MobilePhone are free text about whoever maintains the software,
        /// and none of them refers to a StaffInfo.
        /// </summary>
        public string Maintenancer { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        /// <summary>
        /// Nullable int, so a missing value is null rather than zero.
        /// </summary>
        public int? IsDelete { get; set; }
        public int? Extend { get; set; }
        /// <summary>
        /// 历史版本所属软件的Id（当前版本为0）
        /// </summary>
        public int HistorySoftWareInfoId { get; set; }
    }
}
