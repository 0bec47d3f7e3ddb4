/*
 * Declares reading the Memorandum records of a production by its id, and adding or deleting one
 * memorandum at a time.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IMemorandumService
    {
        IEnumerable<Memorandum> GetMemorandumInfos(int productionId);
        bool AddMemorandumInfo(Memorandum memorandum);
        bool DeleteMemorandumInfo(Memorandum memorandum);
    }
}
