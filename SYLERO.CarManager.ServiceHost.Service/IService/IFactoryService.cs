/*
 * Declares factory operations over FactoryInfo: a full list, keyword and filter-entity pages,
 * lookups by id, number or name, an existence check by number, and add, modify and list-based
 * delete.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IFactoryService
    {
        IEnumerable<FactoryInfo> GetAllFactoryInfos();
        IEnumerable<FactoryInfo> GetFactoryInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount);
        /// <summary>
        /// The keyword and filter forms have different names, GetFactoryInfosByPage and
        /// QueryFactoryInfosByPage, so a null argument causes no overload ambiguity.
        /// </summary>
        IEnumerable<FactoryInfo> QueryFactoryInfosByPage(int pageIndex, int pageSize, FactoryInfo factoryInfo, out int totalCount);
        FactoryInfo GetFactoryInfoById(int id);
        FactoryInfo GetFactoryInfoByNo(string no);
        FactoryInfo GetFactoryInfoByName(string name);
        bool IsHaveFactory(string factoryNo);
        /// <summary>
        /// The new factory's Id; 0 or less when nothing was added.
        /// </summary>
        int AddFactoryInfo(FactoryInfo factoryInfo);
        /// <summary>
        /// Uses the spelling ModyfyFactoryInfo, which implementations must match exactly.
        /// </summary>
        bool ModyfyFactoryInfo(FactoryInfo factoryInfo);
        bool DeleteFactoryInfo(List<FactoryInfo> factoryInfos);
    }
}
