/*
 * Hands every platform car type operation to the generic TypeTable<PlatformCarType>, and lists the
 * cars of one type through PlatformCarInfoService, so those rows carry the same factory and type
 * names as the car searches.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class PlatformCarTypeService : IPlatformCarTypeService
    {
        public IEnumerable<PlatformCarType> GetPlatformCarTypes()
        {
            return TypeTable<PlatformCarType>.GetAll();
        }

        public PlatformCarType GetPlatformCarTypeById(int id)
        {
            return TypeTable<PlatformCarType>.GetById(id);
        }

        public bool IsHavePlatformCarType(string typeName)
        {
            return TypeTable<PlatformCarType>.IsHave(typeName);
        }

        public int AddPlatformCarType(PlatformCarType platformType)
        {
            return TypeTable<PlatformCarType>.Add(platformType);
        }

        public bool ModifyPlatformCarType(PlatformCarType platformType)
        {
            return TypeTable<PlatformCarType>.Modify(platformType);
        }

        public bool DeletPlatformCarType(List<PlatformCarType> platformTypes)
        {
            // The query counts the platform cars whose TypeId equals a type's id, and is handed to
            // TypeTable.Delete together with the types.
            return TypeTable<PlatformCarType>.Delete(platformTypes, "SELECT COUNT(*) FROM PlatformCarInfo WHERE TypeId = @Id");
        }

        public IEnumerable<ResPlatformCarInfo> GetPlatformCarInfoByTypeId(int typeId)
        {
            return PlatformCarInfoService.GetByTypeId(typeId);
        }
    }
}
