using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IDeliverService
    {
        /// <summary>
        /// Adds the delivery record with its files (Type 0).
        /// </summary>
        bool AddDeliverInfo(ResDeliverInfo info);
        /// <summary>
        /// Updates the delivery record and replaces its files (Type 0) with the given ones; the
        /// received files stay.
        /// </summary>
        bool ModifyDeliverInfo(ResDeliverInfo info);
        bool DeleteDeliverInfos(List<ResDeliverInfo> infos);
        bool SureDeliverInfo(int id);
        /// <summary>
        /// Adds the received files (Type 1) of deliveries; false for an empty list.
        /// </summary>
        bool AddResaveDeliverFiles(List<DeliverFileInfo> infos);
        /// <summary>
        /// The received files (Type 1) of the deliveries of a production.
        /// </summary>
        IEnumerable<DeliverFileInfo> GetRecveDeliverFileInfoBy(int productionId);
        /// <summary>
        /// The delivery record of this id with its files, or null (the controller checks the
        /// records to delete with it).
        /// </summary>
        ResDeliverInfo GetDeliverInfoById(int id);
        /// <summary>
        /// systemId 0: every system.
        /// </summary>
        IEnumerable<ResDeliverInfo> GetDeliverInfosByPage(int pageIndex, int pageSize, int systemId, out int total);
    }
}
