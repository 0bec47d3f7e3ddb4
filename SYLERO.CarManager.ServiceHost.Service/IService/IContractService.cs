/*
 * Declares the contract operations over ContractInfo entities: full lists, a paged keyword query,
 * lookups by id or by number, an existence check by number, and add, modify, delete and conclude
 * calls that each return a bool.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IContractService
    {
        IEnumerable<ContractInfo> GetAllContractInfos();
        IEnumerable<ContractInfo> GetAllContractInfosOfNoConcluded();
        /// <summary>
        /// The count comes back through the out parameter, so the caller must pass a declared int
        /// variable; the implementation has to assign it before returning.
        /// </summary>
        IEnumerable<ContractInfo> QueryContractInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount);
        ContractInfo GetContractInfoById(int id);
        ContractInfo GetContractInfoByNo(string no);
        bool IsHaveContractInfo(string no);
        bool AddContractInfo(ContractInfo contractInfo);
        bool ModifyContractInfo(ContractInfo contractInfo);
        bool DeleteContractInfo(List<ContractInfo> contractInfos);
        /// <summary>
        /// Stores the contract's Concludingdate: the conclusion date, or 1900-01-01 to reopen it.
        /// </summary>
        bool Concluding(ContractInfo contractInfo);
    }
}
