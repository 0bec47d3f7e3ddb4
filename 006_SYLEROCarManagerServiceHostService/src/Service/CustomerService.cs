using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class CustomerService : ICustomerService
    {
        public IEnumerable<CustomerInfo> GetAllCustomerInfos()
        {
            return DbHelper.Query<CustomerInfo>("SELECT * FROM CustomerInfo");
        }
    }
}
