/*
 * Stores check records in CheckInfo along with their file rows in CheckFileInfo. Writes go through
 * RecordFiles, which receives the record's SQL, the shared file statements below and the files to
 * insert. Reads join in staff and charger names, then attach each check's files with one extra
 * query per check. FilesOf must stamp CheckId on every file before the file rows are inserted.
 */
using System.Collections.Generic;
using System.Linq;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class CheckService : ICheckService
    {
        /// <summary>
        /// StaffInfo is joined twice: as s for StaffId and as h for ChargerId. LEFT JOIN keeps a
        /// check whose staff row is absent, and its name is then null.
        /// </summary>
        private const string Select = "c.*, s.Name AS StaffName, h.Name AS ChargerName";
        private const string From = "CheckInfo c LEFT JOIN StaffInfo s ON s.Id = c.StaffId LEFT JOIN StaffInfo h ON h.Id = c.ChargerId";
        /// <summary>
        /// UpTime comes from the database server's clock at insert time, not from the client.
        /// </summary>
        private const string InsertFile = "INSERT INTO CheckFileInfo (CheckId, FileName, FTPPath, FileSize, UpTime) VALUES (@CheckId, @FileName, @FTPPath, @FileSize, GETDATE())";
        private const string DeleteFiles = "DELETE FROM CheckFileInfo WHERE CheckId = @Id";

        public bool AddCheckInfo(ResCheckInfo check)
        {
            // New checks start with IsSure set to 0. The lambda, given an id, stamps it as CheckId
            // on each file.
            return RecordFiles.Add("INSERT INTO CheckInfo (CertificateId, ProductionId, SystemId, StaffId, ChargerId, CheckDate, Result, Remark, IsSure) VALUES (@CertificateId, @ProductionId, @SystemId, @StaffId, @ChargerId, @CheckDate, @Result, @Remark, 0)",
                check, InsertFile, id => FilesOf(check, id));
        }

        public bool ModifyCheckInfo(ResCheckInfo check)
        {
            // The files are stamped with check.Id before the call. Both the file delete and the
            // file insert are passed along with the update.
            return RecordFiles.Modify("UPDATE CheckInfo SET CertificateId = @CertificateId, ProductionId = @ProductionId, SystemId = @SystemId, StaffId = @StaffId, ChargerId = @ChargerId, CheckDate = @CheckDate, Result = @Result, Remark = @Remark WHERE Id = @Id",
                check, DeleteFiles, InsertFile, FilesOf(check, check.Id));
        }

        public bool DeleteCheckInfo(List<ResCheckInfo> checkInfos)
        {
            return RecordFiles.Delete(DeleteFiles, "DELETE FROM CheckInfo WHERE Id = @Id", checkInfos);
        }

        public bool SureChecked(int certificateId)
        {
            // Confirms every check of the certificate at once, with SureDate set to the server's
            // current time. Returns false when the certificate has no checks.
            return DbHelper.Execute("UPDATE CheckInfo SET IsSure = 1, SureDate = GETDATE() WHERE CertificateId = @CertificateId", new { CertificateId = certificateId }) > 0;
        }

        public ResCheckInfo GetCheckInfoById(int id)
        {
            // Null when no check has the id.
            return WithFiles(DbHelper.Query<ResCheckInfo>("SELECT " + Select + " FROM " + From + " WHERE c.Id = @Id", new { Id = id })).FirstOrDefault();
        }

        public IEnumerable<ResCheckInfo> GetCheckeInfoByPage(int pageIndex, int pageSize, int systemId, out int totalCount)
        {
            // The filter and order name c.SystemId and c.Id because StaffInfo, joined as s and h,
            // also has an Id column. A systemId of 0 lists all checks.
            return WithFiles(DbHelper.Page<ResCheckInfo>(Select, From, "@SystemId = 0 OR c.SystemId = @SystemId", "c.Id",
                new { SystemId = systemId }, pageIndex, pageSize, out totalCount));
        }

        private static List<CheckFileInfo> FilesOf(ResCheckInfo check, int id)
        {
            // Changes the check's own list in place; a null CheckFileInfos throws here.
            check.CheckFileInfos.ForEach(f => f.CheckId = id);
            return check.CheckFileInfos;
        }

        private static List<ResCheckInfo> WithFiles(List<ResCheckInfo> checks)
        {
            // One query per check, with files in Id order; @Id binds to the check's Id.
            foreach (var check in checks)
                check.CheckFileInfos = DbHelper.Query<CheckFileInfo>("SELECT * FROM CheckFileInfo WHERE CheckId = @Id ORDER BY Id", check);
            return checks;
        }
    }
}
