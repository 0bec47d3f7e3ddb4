using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class CheckService : ICheckService
    {
        private const string Select = "c.*, s.Name AS StaffName, h.Name AS ChargerName";
        private const string From = "CheckInfo c LEFT JOIN StaffInfo s ON s.Id = c.StaffId LEFT JOIN StaffInfo h ON h.Id = c.ChargerId";
        private const string Columns = "CertificateId = @CertificateId, ProductionId = @ProductionId, SystemId = @SystemId, StaffId = @StaffId, ChargerId = @ChargerId, CheckDate = @CheckDate, Result = @Result, Remark = @Remark";
        private const string InsertFile = "INSERT INTO CheckFileInfo (CheckId, FileName, FTPPath, FileSize, UpTime) VALUES (@CheckId, @FileName, @FTPPath, @FileSize, GETDATE())";

        public bool AddCheckInfo(ResCheckInfo check)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                check.Id = conn.ExecuteScalar<int>("INSERT INTO CheckInfo (CertificateId, ProductionId, SystemId, StaffId, ChargerId, CheckDate, Result, Remark, IsSure) VALUES (@CertificateId, @ProductionId, @SystemId, @StaffId, @ChargerId, @CheckDate, @Result, @Remark, 0); SELECT CAST(SCOPE_IDENTITY() AS INT)", check, transaction);
                AddFiles(conn, transaction, check);
                return check.Id > 0;
            });
        }

        public bool ModifyCheckInfo(ResCheckInfo check)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                if (conn.Execute("UPDATE CheckInfo SET " + Columns + " WHERE Id = @Id", check, transaction) == 0)
                    return false;
                conn.Execute("DELETE FROM CheckFileInfo WHERE CheckId = @Id", check, transaction);
                AddFiles(conn, transaction, check);
                return true;
            });
        }

        public bool DeleteCheckInfo(List<ResCheckInfo> checkInfos)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                conn.Execute("DELETE FROM CheckFileInfo WHERE CheckId = @Id", checkInfos, transaction);
                return conn.Execute("DELETE FROM CheckInfo WHERE Id = @Id", checkInfos, transaction) == checkInfos.Count;
            });
        }

        public bool SureChecked(int certificateId)
        {
            return DbHelper.Execute("UPDATE CheckInfo SET IsSure = 1, SureDate = GETDATE() WHERE CertificateId = @CertificateId", new { CertificateId = certificateId }) > 0;
        }

        public ResCheckInfo GetCheckInfoById(int id)
        {
            return WithFiles(DbHelper.Query<ResCheckInfo>("SELECT " + Select + " FROM " + From + " WHERE c.Id = @Id", new { Id = id })).FirstOrDefault();
        }

        public IEnumerable<ResCheckInfo> GetCheckeInfoByPage(int pageIndex, int pageSize, int systemId, out int totalCount)
        {
            return WithFiles(DbHelper.Page<ResCheckInfo>(Select, From, "@SystemId = 0 OR c.SystemId = @SystemId", "c.Id",
                new { SystemId = systemId }, pageIndex, pageSize, out totalCount));
        }

        private static void AddFiles(IDbConnection conn, IDbTransaction transaction, ResCheckInfo check)
        {
            check.CheckFileInfos.ForEach(f => f.CheckId = check.Id);
            conn.Execute(InsertFile, check.CheckFileInfos, transaction);
        }

        private static List<ResCheckInfo> WithFiles(List<ResCheckInfo> checks)
        {
            foreach (var check in checks)
                check.CheckFileInfos = DbHelper.Query<CheckFileInfo>("SELECT * FROM CheckFileInfo WHERE CheckId = @Id ORDER BY Id", check);
            return checks;
        }
    }
}
