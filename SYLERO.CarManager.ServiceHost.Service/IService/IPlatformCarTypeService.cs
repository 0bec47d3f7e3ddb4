using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IPlatformCarTypeService
    {
        IEnumerable<PlatformCarType> GetPlatformCarTypes();
        PlatformCarType GetPlatformCarTypeById(int id);
        bool IsHavePlatformCarType(string typeName);
        /// <summary>
        /// The new type's id, or -1.
        /// </summary>
        int AddPlatformCarType(PlatformCarType platformType);
        bool ModifyPlatformCarType(PlatformCarType platformType);
        /// <summary>
        /// False, deleting nothing, while platform cars of one of the types exist.
        /// </summary>
        bool DeletPlatformCarType(List<PlatformCarType> platformTypes);
        IEnumerable<ResPlatformCarInfo> GetPlatformCarInfoByTypeId(int typeId);
    }
}
