using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface ISoftWareTypeService
    {
        IEnumerable<SoftWareType> GetSofrtWareTypes();
        SoftWareType GetSofrtWareTypeById(int id);
        bool IsHaveSofrtWareType(string typeName);
        /// <summary>
        /// The new type's id, or -1.
        /// </summary>
        int AddSofrtWareType(SoftWareType entity);
        bool ModifySofrtWareType(SoftWareType entity);
        /// <summary>
        /// False, deleting nothing, while software of one of the types exists.
        /// </summary>
        bool DeletSofrtWareType(List<SoftWareType> entities);
        IEnumerable<ResSoftWareInfo> GetSoftWareInfosByTypeId(int typeId);
    }
}
