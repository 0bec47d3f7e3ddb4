/*
 * A document record with its type, uploader, file size, icon, FTP path and upload time; older
 * versions are rows of this same class that point at their current document.
 */
using System;

namespace SYLERO.CarManager.ServiceHost.Entity
{
    /// <summary>
    /// 文档
    /// </summary>
    public class DocmentInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int TypeId { get; set; }
        /// <summary>
        /// TypeName and StaffName sit beside TypeId and StaffId, and nothing in this class keeps
        /// them in step with those Ids.
        /// </summary>
        public string TypeName { get; set; }
        public int StaffId { get; set; }
        public string StaffName { get; set; }
        public int FileSize { get; set; }
        public string FileIcon { get; set; }
        public string FTPPath { get; set; }
        public string Remark { get; set; }
        public DateTime UpTime { get; set; }
        /// <summary>
        /// Nullable int, so a missing value is null rather than zero.
        /// </summary>
        public int? IsDelete { get; set; }
        public int? Extend { get; set; }
        /// <summary>
        /// 历史版本所属文档的Id（当前版本为0）
        /// </summary>
        public int HistoryDocmentInfoId { get; set; }
    }
}
