/*
 * Declares list, lookup, name check, add, modify and batch delete for SystemType records, with
 * members named ProductType.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface ISystemTypeService
    {
        IEnumerable<SystemType> GetProductTypes();
        SystemType GetProductTypeById(int id);
        bool IsHaveProductTypeName(string typeName);
        /// <summary>
        /// The new type's id, or -1.
        /// </summary>
        int AddProductType(SystemType systemType);
        bool ModifyProductType(SystemType systemType);
        /// <summary>
        /// Takes a list, so several types are deleted in one call.
        /// </summary>
        bool DeleteProductType(List<SystemType> systemTypes);
    }
}
