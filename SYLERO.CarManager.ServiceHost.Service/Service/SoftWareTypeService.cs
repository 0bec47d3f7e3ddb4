/*
 * Serves software types through the generic TypeTable<SoftWareType> and returns each call's result
 * unchanged. Deleting passes a count of current software using the type. Listing a type's software
 * goes to SoftWareService, so both services answer with the same rows.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class SoftWareTypeService : ISoftWareTypeService
    {
        public IEnumerable<SoftWareType> GetSofrtWareTypes()
        {
            return TypeTable<SoftWareType>.GetAll();
        }

        public SoftWareType GetSofrtWareTypeById(int id)
        {
            return TypeTable<SoftWareType>.GetById(id);
        }

        public bool IsHaveSofrtWareType(string typeName)
        {
            return TypeTable<SoftWareType>.IsHave(typeName);
        }

        public int AddSofrtWareType(SoftWareType entity)
        {
            return TypeTable<SoftWareType>.Add(entity);
        }

        public bool ModifySofrtWareType(SoftWareType entity)
        {
            return TypeTable<SoftWareType>.Modify(entity);
        }

        public bool DeletSofrtWareType(List<SoftWareType> entities)
        {
            // The count takes the type's id as @Id and counts only current software, so history or
            // deleted rows of the type are not included.
            return TypeTable<SoftWareType>.Delete(entities, "SELECT COUNT(*) FROM SoftWareInfo WHERE TypeId = @Id AND IsHistory = 0 AND IsDelete = 0");
        }

        public IEnumerable<ResSoftWareInfo> GetSoftWareInfosByTypeId(int typeId)
        {
            return SoftWareService.GetByTypeId(typeId);
        }
    }
}
