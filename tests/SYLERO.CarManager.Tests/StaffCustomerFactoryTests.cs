/*
 * Covers staff, customer and factory records through their web endpoints, plus the notification a
 * connected socket client receives. The constructor gets a token through Accounts.Token for each
 * test instance. Post wraps every body with that token, page 1 and a page size, so only paged
 * queries need to pass a size. Each test uses Accounts.Unique() as a key so keyword searches count
 * just its own records. The tests then add, find, modify and delete, and a separate test gathers
 * the refusal cases.
 */
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class StaffCustomerFactoryTests
    {
        readonly Host host;
        readonly string token;

        public StaffCustomerFactoryTests(Host host)
        {
            this.host = host;
            token = Accounts.Token(host);
        }

        /// <summary>
        /// pageSize defaults to 0 for adds, modifications and deletes; paged queries pass 10.
        /// </summary>
        JObject Post(string path, object data, int pageSize = 0)
        {
            return host.Post(path, new { Token = token, Data = data, pageIndex = 1, pageSize });
        }

        [Fact]
        public void StaffAddedFoundModifiedAndDeleted()
        {
            string key = Accounts.Unique();
            Assert.True((bool)Post("Staff/AddStaffInfo", new { No = key + "1", Name = "张" + key, Department = "售后" })["Data"]);
            Assert.True((bool)Post("Staff/AddStaffInfo", new { No = key + "2", Name = "李" + key, Department = "研发" })["Data"]);

            // Both staff carry key in their number and name, so the keyword search counts 2. Its
            // Data is reused for the delete.
            var page = host.Get("Staff/GetStaffsByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&token=" + token);
            Assert.Equal(2, (int)page["totalCount"]);
            // Name matches on the key fragment, and Department narrows the result to the second
            // staff alone.
            var query = Post("Staff/QueryStaffsByPage", new { Name = key, Department = "研发" }, 10);
            var staff = (JObject)query["Data"].Single();
            Assert.Equal(key + "2", (string)staff["No"]);
            int id = (int)staff["Id"];
            Assert.Equal(id, (int)host.Get("Staff/GetStaffInfoByNo?no=" + key + "2&token=" + token)["Data"]["Id"]);
            Assert.Equal(id, (int)host.Get("Staff/GetStaffInfoByName?name=李" + key + "&token=" + token)["Data"]["Id"]);

            // The staff object as read is posted back with a new Phone, so every other field goes
            // back unchanged.
            staff["Phone"] = "123";
            Assert.Equal(0, (int)Post("Staff/ModifyStaffInfo", staff)["Code"]);
            Assert.Equal("123", (string)host.Get("Staff/GetStaffInfoById?id=" + id + "&token=" + token)["Data"]["Phone"]);

            Assert.Equal(0, (int)Post("Staff/DeleteStaffInfo", page["Data"])["Code"]);
            Assert.Equal(100000003, (int)host.Get("Staff/GetStaffInfoById?id=" + id + "&token=" + token)["Code"]);
        }

        [Fact]
        public void CustomerAddedFoundModifiedAndDeleted()
        {
            string key = Accounts.Unique();
            Assert.Equal(0, (int)Post("Customer/AddCustomer", new { No = key + "1", Name = "客户" + key, Address = "北京" })["Code"]);
            Assert.Equal(0, (int)Post("Customer/AddCustomer", new { No = key + "2", Name = "客户" + key, Address = "上海" })["Code"]);

            var page = host.Get("Customer/GetCustomersByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&token=" + token);
            Assert.Equal(2, (int)page["totalCount"]);
            // The address filter picks the second customer out of the two sharing key.
            var customer = (JObject)Post("Customer/QueryCustomersByPage", new { Name = key, Address = "上海" }, 10)["Data"].Single();
            int id = (int)customer["Id"];
            Assert.Equal(id, (int)host.Get("Customer/GetCustomerInfoByNo?no=" + key + "2&token=" + token)["Data"]["Id"]);

            customer["Contact"] = "王";
            // Customer changes and deletes go through the Customer/ModifyFactory and
            // Customer/DeleteFactory paths as named.
            Assert.Equal(0, (int)Post("Customer/ModifyFactory", customer)["Code"]);
            Assert.Equal("王", (string)host.Get("Customer/GetCustomerInfoById?id=" + id + "&token=" + token)["Data"]["Contact"]);

            Assert.Equal(0, (int)Post("Customer/DeleteFactory", page["Data"])["Code"]);
            // After deletion the keyword search counts 0.
            Assert.Equal(0, (int)host.Get("Customer/GetCustomersByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&token=" + token)["totalCount"]);
        }

        [Fact]
        public void FactoryAddedFoundModifiedAndDeleted()
        {
            string key = Accounts.Unique();
            int id = (int)Post("Factory/AddFactory", new { FactoryNo = key + "1", FactoryName = "厂" + key + "1" })["Data"];
            // The second add returns an id above the first.
            Assert.True((int)Post("Factory/AddFactory", new { FactoryNo = key + "2", FactoryName = "厂" + key + "2" })["Data"] > id);

            var page = host.Get("Factory/GetFactorysByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&token=" + token);
            Assert.Equal(2, (int)page["totalCount"]);
            Assert.Equal(key + "1", (string)Post("Factory/QueryFactorysByPage", new { FactoryNo = key + "1" }, 10)["Data"].Single()["FactoryNo"]);
            Assert.Equal(id, (int)host.Get("Factory/GetFactoryByNo?no=" + key + "1&token=" + token)["Data"]["Id"]);
            Assert.Equal(id, (int)host.Get("Factory/GetFactoryInfoByName?name=厂" + key + "1&token=" + token)["Data"]["Id"]);

            var factory = (JObject)host.Get("Factory/GetFactoryById?id=" + id + "&token=" + token)["Data"];
            // Changing FactoryNo and looking up by the new number returns the same id.
            factory["FactoryNo"] = key + "3";
            Assert.Equal(0, (int)Post("Factory/ModifyFactory", factory)["Code"]);
            Assert.Equal(id, (int)host.Get("Factory/GetFactoryByNo?no=" + key + "3&token=" + token)["Data"]["Id"]);

            // The listing is read again, so the delete posts the rows as they now stand, including
            // the new number.
            page = host.Get("Factory/GetFactorysByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&token=" + token);
            Assert.Equal(0, (int)Post("Factory/DeleteFactory", page["Data"])["Code"]);
            Assert.Equal(100000003, (int)host.Get("Factory/GetFactoryById?id=" + id + "&token=" + token)["Code"]);
        }

        [Fact]
        public void DuplicateNumbersUnknownRecordsAndWrongTokensAreRefused()
        {
            string key = Accounts.Unique();
            Post("Staff/AddStaffInfo", new { No = key, Name = "n" });
            var duplicate = Post("Staff/AddStaffInfo", new { No = key, Name = "m" });
            // Code and message are compared in one assertion, so a failure shows both.
            Assert.Equal(new object[] { 100000003, "已经存在编号为" + key + "的员工了" }, new object[] { (int)duplicate["Code"], (string)duplicate["Message"] });
            Assert.Equal(100000003, (int)Post("Staff/ModifyStaffInfo", new { Id = -1, No = key })["Code"]);
            Assert.Equal(100000003, (int)Post("Staff/DeleteStaffInfo", new[] { new { Id = -1 } })["Code"]);

            Post("Customer/AddCustomer", new { No = key + "1", Name = "c" });
            Post("Customer/AddCustomer", new { No = key + "2", Name = "c" });
            var second = host.Get("Customer/GetCustomerInfoByNo?no=" + key + "2&token=" + token)["Data"];
            // Giving the second customer the first customer's number is refused.
            second["No"] = key + "1";
            Assert.Equal(100000003, (int)Post("Customer/ModifyFactory", second)["Code"]);
            Assert.Equal(100000003, (int)Post("Customer/DeleteFactory", new[] { new { No = key + "x" } })["Code"]);

            Post("Factory/AddFactory", new { FactoryNo = key, FactoryName = "f" });
            // A repeated factory number is refused.
            Assert.Equal(100000003, (int)Post("Factory/AddFactory", new { FactoryNo = key, FactoryName = "g" })["Code"]);
            Assert.Equal(100000003, (int)host.Get("Factory/GetFactoryByNo?no=" + key + "x&token=" + token)["Code"]);
            Assert.Equal(100000005, (int)host.Get("Factory/GetFactorysByPage?pageIndex=1&pageSize=10&keyWord=&token=wrong")["Code"]);
            Assert.Equal(100000005, (int)host.Post("Customer/AddCustomer", new { Token = "wrong", Data = new { No = key + "3" } })["Code"]);
        }

        [Fact]
        public void ConnectedClientsHearOfChanges()
        {
            var login = Accounts.SignIn(host);
            using (var client = new TcpClient(host.Ip, host.Port + 1))
            {
                var stream = client.GetStream();
                // Registers with "FF01" and the signed-in user's id. The login's Message holds the
                // token used for the adds below.
                var hello = System.Text.Encoding.ASCII.GetBytes("FF01" + (int)login["Data"]["Id"] + "\n");
                stream.Write(hello, 0, hello.Length);
                stream.ReadTimeout = 20000;
                var reader = new StreamReader(stream);
                // Adds a factory repeatedly until bytes arrive, so the test does not depend on
                // when the server finishes registering the client. The 20-second read timeout
                // bounds the final ReadLine.
                Host.Until(() =>
                {
                    host.Post("Factory/AddFactory", new { Token = (string)login["Message"], Data = new { FactoryNo = Accounts.Unique() } });
                    return client.Available > 0;
                }, "a notification");
                Assert.Equal("FF0501", reader.ReadLine());
            }
        }
    }
}
