/*
 * The contract for storing and reading certificate records: adding, modifying and deleting each
 * return a bool, and a paged query returns one page and hands back the total count through an out
 * parameter.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface ICertificateInfoService
    {
        bool AddCertificateInfo(CertificateInfo certificate);
        bool ModifyCertificateInfo(CertificateInfo certificate);
        /// <summary>
        /// Takes a list of records, so several certificates can be deleted in one call.
        /// </summary>
        bool DeleteCertificateInfo(List<CertificateInfo> certificateInfos);
        CertificateInfo GetCertificateInfoById(int id);
        /// <summary>
        /// systemId 0: every system.
        /// </summary>
        IEnumerable<CertificateInfo> GetcertificateInfosByPage(int pageIndex, int pageSize, int systemId, out int totalCount);
    }
}
