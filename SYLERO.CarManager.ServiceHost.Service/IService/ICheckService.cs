using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface ICheckService
    {
        /// <summary>
        /// Adds the check record with its files.
        /// </summary>
        bool AddCheckInfo(ResCheckInfo check);
        /// <summary>
        /// Updates the check record and replaces its files with the given ones.
        /// </summary>
        bool ModifyCheckInfo(ResCheckInfo check);
        bool DeleteCheckInfo(List<ResCheckInfo> checkInfos);
        /// <summary>
        /// Confirms every check record of the certificate; false when it has none.
        /// </summary>
        bool SureChecked(int certificateId);
        ResCheckInfo GetCheckInfoById(int id);
        /// <summary>
        /// systemId 0: every system.
        /// </summary>
        IEnumerable<ResCheckInfo> GetCheckeInfoByPage(int pageIndex, int pageSize, int systemId, out int totalCount);
    }
}
