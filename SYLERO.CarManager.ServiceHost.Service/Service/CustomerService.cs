/*
 * Keeps customer records in CustomerInfo: a list of all customers, two paged searches, lookups by
 * Id and by No, and insert, update and batch delete. The free search matches one key against No or
 * Name. The field search requires each of five fields to contain its own pattern.
 */
using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class CustomerService : ICustomerService
    {
        private const string Filter = "COALESCE(No, '') LIKE @No AND COALESCE(Name, '') LIKE @Name AND COALESCE(Contact, '') LIKE @Contact"
            + " AND COALESCE(Phone, '') LIKE @Phone AND COALESCE(Address, '') LIKE @Address";

        public IEnumerable<CustomerInfo> GetAllCustomerInfos()
        {
            return DbHelper.Query<CustomerInfo>("SELECT * FROM CustomerInfo");
        }

        public IEnumerable<CustomerInfo> GetCustomerInfosByPage(int pageIndex, int pageSize, string keyWord, out int totalCount)
        {
            // A null or empty key gives '%%', which matches every customer whose No or Name is not
            // NULL.
            return DbHelper.Page<CustomerInfo>("*", "CustomerInfo", "No LIKE @Key OR Name LIKE @Key", "Id",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<CustomerInfo> QueryCustomerInfosByPage(int pageIndex, int pageSize, CustomerInfo customer, out int totalCount)
        {
            // customer must not be null. Each field becomes a containment pattern; for example, a
            // Name of "li" gives '%li%'.
            return DbHelper.Page<CustomerInfo>("*", "CustomerInfo", Filter, "Id", new
            {
                No = DbHelper.Like(customer.No),
                Name = DbHelper.Like(customer.Name),
                Contact = DbHelper.Like(customer.Contact),
                Phone = DbHelper.Like(customer.Phone),
                Address = DbHelper.Like(customer.Address)
            }, pageIndex, pageSize, out totalCount);
        }

        public CustomerInfo GetCustomerInfoById(int id)
        {
            return DbHelper.QueryFirst<CustomerInfo>("SELECT * FROM CustomerInfo WHERE Id = @Id", new { Id = id });
        }

        public CustomerInfo GetCustomerInfoByNo(string no)
        {
            // Null when no customer has the number.
            return DbHelper.QueryFirst<CustomerInfo>("SELECT * FROM CustomerInfo WHERE No = @No", new { No = no });
        }

        public bool IsHaveCustomer(string no)
        {
            // True when any row has the number, found by loading it through GetCustomerInfoByNo.
            return GetCustomerInfoByNo(no) != null;
        }

        public bool AddCustomerInfo(CustomerInfo customer)
        {
            return DbHelper.Execute("INSERT INTO CustomerInfo (No, Name, Contact, Phone, Address, Remark) VALUES (@No, @Name, @Contact, @Phone, @Address, @Remark)", customer) > 0;
        }

        public bool ModyfyCustomerInfo(CustomerInfo customer)
        {
            // False when no row has the customer's Id.
            return DbHelper.Execute("UPDATE CustomerInfo SET No = @No, Name = @Name, Contact = @Contact, Phone = @Phone, Address = @Address, Remark = @Remark WHERE Id = @Id", customer) > 0;
        }

        public bool DeleteCustomerInfo(List<CustomerInfo> customers)
        {
            // One DELETE per element; true only when the rows deleted equal the list's count, so
            // an Id listed twice gives false.
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM CustomerInfo WHERE Id = @Id", customers, transaction) == customers.Count);
        }
    }
}
