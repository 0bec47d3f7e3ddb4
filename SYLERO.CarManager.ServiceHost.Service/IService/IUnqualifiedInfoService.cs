using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IUnqualifiedInfoService
    {
        /// <summary>
        /// Writes the new Status with the inspector, the two contents and the inspection date (now);
        /// false when no record has the Id.
        /// </summary>
        bool ChangeUnqualifiedInfoStatus(UnqualifiedInfo info);
        UnqualifiedInfo GetUnqualifiedInfoById(int id);
        /// <summary>
        /// key: part of the device's name, model or number, of the factory's or of the platform's.
        /// </summary>
        IEnumerable<UnqualifiedInfo> GetUnqualifiedInfoByPages(int pageIndex, int pageSize, string key, out int totalCount);
        /// <summary>
        /// Filters on the texts the model holds (contained), the ids above 0 and Status when not 0.
        /// </summary>
        IEnumerable<UnqualifiedInfo> GetUnqualifiedInfoByPages(int pageIndex, int pageSize, UnqualifiedInfo model, out int totalCount);
    }
}
