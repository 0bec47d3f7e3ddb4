/*
 * Stores certificate records in CertificateInfo through DbHelper: insert, update by Id, batch
 * delete in one transaction, lookup by Id, and a page filtered by system.
 */
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class CertificateInfoService : ICertificateInfoService
    {
        public bool AddCertificateInfo(CertificateInfo certificate)
        {
            // True when the INSERT added a row. Id is not in the column list.
            return DbHelper.Execute("INSERT INTO CertificateInfo (No, ProductionId, SystemId, StaffId, IssueDate, Content, Remark) VALUES (@No, @ProductionId, @SystemId, @StaffId, @IssueDate, @Content, @Remark)", certificate) > 0;
        }

        public bool ModifyCertificateInfo(CertificateInfo certificate)
        {
            // False when no row has the certificate's Id.
            return DbHelper.Execute("UPDATE CertificateInfo SET No = @No, ProductionId = @ProductionId, SystemId = @SystemId, StaffId = @StaffId, IssueDate = @IssueDate, Content = @Content, Remark = @Remark WHERE Id = @Id", certificate) > 0;
        }

        public bool DeleteCertificateInfo(List<CertificateInfo> certificateInfos)
        {
            // Dapper runs the DELETE once per list element inside the transaction. The result is
            // true only when the rows deleted equal the list's count, so an Id that is missing or
            // listed twice gives false; an empty list gives 0 == 0, which is true.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM CertificateInfo WHERE Id = @Id", certificateInfos, transaction) == certificateInfos.Count);
        }

        public CertificateInfo GetCertificateInfoById(int id)
        {
            // Null when no certificate has the id.
            return DbHelper.QueryFirst<CertificateInfo>("SELECT * FROM CertificateInfo WHERE Id = @Id", new { Id = id });
        }

        public IEnumerable<CertificateInfo> GetcertificateInfosByPage(int pageIndex, int pageSize, int systemId, out int totalCount)
        {
            // A systemId of 0 makes the first test true and lists every certificate. Rows are
            // ordered by Id, so pageIndex 2 with pageSize 20 returns rows 21 to 40.
            return DbHelper.Page<CertificateInfo>("*", "CertificateInfo", "@SystemId = 0 OR SystemId = @SystemId", "Id", new { SystemId = systemId }, pageIndex, pageSize, out totalCount);
        }
    }
}
