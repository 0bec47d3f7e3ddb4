/*
 * Declares operations on TovoidOrder records: an existence check by type and number, add, modify,
 * a status change and list delete. It also declares reads of InvalidOperationMode by id, by type
 * and number, or in filtered pages.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IInvalidService
    {
        bool IsHaveInvalid(int type, string no);
        bool AddInvalid(TovoidOrder order);
        bool ModifyInvalid(TovoidOrder order);
        bool ChangeStaues(TovoidOrder order);
        bool DelteInvalid(List<TovoidOrder> orders);
        InvalidOperationMode GetInvalidOperationMode(int id);
        InvalidOperationMode GetInvalidOperationMode(int type, string no);
        /// <summary>
        /// Returns a List rather than an IEnumerable, so callers get Count and indexing directly.
        /// </summary>
        List<InvalidOperationMode> QueryInvalids(int pageIndex, int pageSize, InvalidOperationMode model, out int totalCount);
    }
}
