/*
 * Keeps the SystemType list by passing each call unchanged to TypeTable<SystemType>, which runs it
 * on the table named SystemType; ProductType in the method names still means these rows.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class SystemTypeService : ISystemTypeService
    {
        public IEnumerable<SystemType> GetProductTypes()
        {
            return TypeTable<SystemType>.GetAll();
        }

        public SystemType GetProductTypeById(int id)
        {
            return TypeTable<SystemType>.GetById(id);
        }

        public bool IsHaveProductTypeName(string typeName)
        {
            return TypeTable<SystemType>.IsHave(typeName);
        }

        public int AddProductType(SystemType systemType)
        {
            return TypeTable<SystemType>.Add(systemType);
        }

        public bool ModifyProductType(SystemType systemType)
        {
            return TypeTable<SystemType>.Modify(systemType);
        }

        public bool DeleteProductType(List<SystemType> systemTypes)
        {
            // No usage query is passed, so TypeTable skips the in-use check and deletes every
            // listed type it finds.
            return TypeTable<SystemType>.Delete(systemTypes);
        }
    }
}
