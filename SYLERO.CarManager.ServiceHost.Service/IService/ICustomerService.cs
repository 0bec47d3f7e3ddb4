/*
 * Declares the customer operations over CustomerInfo: a full list, a keyword page, a page filtered
 * by a CustomerInfo, lookups by id or number, an existence check, and add, modify and list-based
 * delete.
 */
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface ICustomerService
    {
        IEnumerable<CustomerInfo> GetAllCustomerInfos();
        IEnumerable<CustomerInfo> GetCustomerInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount);
        IEnumerable<CustomerInfo> QueryCustomerInfosByPage(int pageIndex, int pageSize, CustomerInfo customer, out int totalCount);
        CustomerInfo GetCustomerInfoById(int id);
        CustomerInfo GetCustomerInfoByNo(string no);
        bool IsHaveCustomer(string no);
        bool AddCustomerInfo(CustomerInfo customer);
        /// <summary>
        /// The member name is spelled ModyfyCustomerInfo, and implementations and callers must use
        /// exactly that spelling to bind to it.
        /// </summary>
        bool ModyfyCustomerInfo(CustomerInfo customer);
        bool DeleteCustomerInfo(List<CustomerInfo> customers);
    }
}
