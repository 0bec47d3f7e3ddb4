using System.Collections.Generic;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class CustomerService : ICustomerService
    {
        public IEnumerable<CustomerInfo> GetAllCustomerInfos()
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Query<CustomerInfo>("SELECT * FROM CustomerInfo");
            }
        }
    }
}
