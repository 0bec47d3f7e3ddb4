/*
 * Exercises the project, contract and memorandum actions with helpers that attach the test's token
 * to every request. Post wraps data with page 1 and a given page size, and Get appends the token
 * to a path that already holds a query. Open treats a record as unconcluded when Concludingdate
 * equals DateTime.MinValue; the conclude and cancel calls switch it between the two states.
 * Numbers come from Accounts.Unique so tests sharing the host do not collide.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class ProjectContractMemorandumTests
    {
        readonly Host host;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test logs in once through the
        /// constructor.
        /// </summary>
        readonly string token;

        public ProjectContractMemorandumTests(Host host)
        {
            this.host = host;
            token = Accounts.Token(host);
        }

        /// <summary>
        /// pageSize defaults to 0. Query calls that must return rows pass 10.
        /// </summary>
        JObject Post(string path, object data, int pageSize = 0)
        {
            return host.Post(path, new { Token = token, Data = data, pageIndex = 1, pageSize });
        }

        /// <summary>
        /// The path must already contain '?'. That is why the unparameterised calls below end in a
        /// bare "?".
        /// </summary>
        JObject Get(string pathAndQuery)
        {
            return host.Get(pathAndQuery + "&token=" + token);
        }

        /// <summary>
        /// The add answer is ignored. The customer's id is found again by its number.
        /// </summary>
        int AddCustomer(string key)
        {
            Post("Customer/AddCustomer", new { No = key, Name = "客户" + key });
            return (int)Get("Customer/GetCustomerInfoByNo?no=" + key)["Data"]["Id"];
        }

        static bool Open(JToken record)
        {
            return (DateTime)record["Concludingdate"] == DateTime.MinValue;
        }

        [Fact]
        public void ProjectAddedFoundModifiedConcludedReopenedAndDeleted()
        {
            string key = Accounts.Unique();
            int customer = AddCustomer(key);
            // Only the first project gets PersonInChargeId, and it is sent as the string "7".
            Assert.Equal(0, (int)Post("Project/AddProject", new { ProjectNo = key + "1", ProjectName = "项目" + key, CustomerId = customer, PersonInChargeId = "7" })["Code"]);
            Assert.Equal(0, (int)Post("Project/AddProject", new { ProjectNo = key + "2", ProjectName = "项目" + key, CustomerId = customer })["Code"]);

            var page = Get("Project/GetProjectsByPage?pageIndex=1&pageSize=10&keyWord=" + key);
            Assert.Equal(2, (int)page["totalCount"]);
            Assert.All(page["Data"], p => Assert.True(Open(p) && (string)p["CustomerName"] == "客户" + key));
            var second = (JObject)Post("Project/QueryProjectsByPage", new { ProjectNo = key + "2", CustomerId = customer }, 10)["Data"].Single();
            // The second project, added without a person in charge, reads back an empty string
            // rather than null.
            Assert.Equal("", (string)second["PersonInChargeId"]);
            Assert.Equal("7", (string)Post("Project/QueryProjectsByPage", new { PersonInChargeId = "7", ProjectName = key }, 10)["Data"].Single()["PersonInChargeId"]);
            int id = (int)second["Id"];
            Assert.Equal(id, (int)Get("Project/GetProjectInfoByNo?no=" + key + "2")["Data"]["Id"]);

            second["ProjectName"] = "新" + key;
            // The whole read-back object is posted, with only its name changed.
            Assert.Equal(0, (int)Post("Project/ModyfyProject", second)["Code"]);
            Assert.Equal("新" + key, (string)Get("Project/GetProjectInfoById?id=" + id)["Data"]["ProjectName"]);

            // Membership in the unconcluded list. Concluding removes the project from it, and
            // cancelling brings it back.
            Func<bool> listedOpen = () => Get("Project/GetProjectInfosOfNoConcluded?")["Data"].Any(p => (int)p["Id"] == id);
            Assert.Equal(0, (int)Post("Project/ConcludingProject", new { Id = id })["Code"]);
            Assert.False(Open(Get("Project/GetProjectInfoById?id=" + id)["Data"]));
            Assert.False(listedOpen());
            Assert.Equal(0, (int)Post("Project/CancelConcludingProject", new { Id = id })["Code"]);
            Assert.True(Open(Get("Project/GetProjectInfoById?id=" + id)["Data"]));
            Assert.True(listedOpen());

            // The page's Data array is posted as read, deleting both projects in one call. A read
            // by id then answers 100000003.
            Assert.Equal(0, (int)Post("Project/DeleteProject", page["Data"])["Code"]);
            Assert.Equal(100000003, (int)Get("Project/GetProjectInfoById?id=" + id)["Code"]);
        }

        [Fact]
        public void ContractAddedFoundModifiedConcludedReopenedAndDeleted()
        {
            string key = Accounts.Unique();
            int customer = AddCustomer(key);
            Post("Project/AddProject", new { ProjectNo = key, ProjectName = "项目" + key, CustomerId = customer });
            int project = (int)Get("Project/GetProjectInfoByNo?no=" + key)["Data"]["Id"];
            foreach (var no in new[] { key + "1", key + "2" })
            {
                // Both contracts share the same project, customer, amount and signing date. Only
                // the numbers key+"1" and key+"2" differ.
                var added = Post("Contract/AddContractInfo", new { No = no, Name = "合同", ProjectId = project, CustomerId = customer, Amount = 1234.5m, SigningDate = new DateTime(2026, 3, 1) });
                Assert.Equal(0, (int)added["Code"]);
            }

            var page = Get("Contract/GetContractInfosByPage?pageIndex=1&pageSize=10&keyWord=" + key);
            Assert.Equal(2, (int)page["totalCount"]);
            var first = (JObject)page["Data"].First;
            // One assertion compares resolved project and customer names, the amount and the open
            // state as an object array.
            Assert.Equal(new object[] { "项目" + key, "客户" + key, 1234.5m, true }, new object[] { (string)first["ProjectName"], (string)first["CustomerName"], (decimal)first["Amount"], Open(first) });
            int id = (int)Get("Contract/GetContractInfoByNo?no=" + key + "2")["Data"]["Id"];
            // This list is unpaged. Only contracts whose number starts with key are counted,
            // leaving out rows from other tests.
            Assert.Equal(2, Get("Contract/GetAllContractInfos?")["Data"].Count(c => ((string)c["No"]).StartsWith(key)));

            var contract = (JObject)Get("Contract/GetContractInfoById?id=" + id)["Data"];
            // Only the amount is changed before the whole object is posted back.
            contract["Amount"] = 99m;
            Assert.Equal(0, (int)Post("Contract/ModifyContractInfo", contract)["Code"]);
            Assert.Equal(99m, (decimal)Get("Contract/GetContractInfoById?id=" + id)["Data"]["Amount"]);

            Func<bool> listedOpen = () => Get("Contract/GetAllContractInfosOfNoConcluded?")["Data"].Any(c => (int)c["Id"] == id);
            Assert.Equal(0, (int)Post("Contract/ConcludingContractInfo", new { Id = id })["Code"]);
            Assert.False(Open(Get("Contract/GetContractInfoById?id=" + id)["Data"]));
            Assert.False(listedOpen());
            Assert.Equal(0, (int)Post("Contract/CancelConcludingContractInfo", new { Id = id })["Code"]);
            Assert.True(listedOpen());

            // Both contracts are deleted in one call by posting the page's rows, after which the
            // keyword count is 0.
            Assert.Equal(0, (int)Post("Contract/DeleteContractInfos", page["Data"])["Code"]);
            Assert.Equal(0, (int)Get("Contract/GetContractInfosByPage?pageIndex=1&pageSize=10&keyWord=" + key)["totalCount"]);
        }

        [Fact]
        public void MemorandumsOfAProductionAddedListedAndDeleted()
        {
            // A random id from 1,000,000 to 1,999,999 groups this test's memorandums. No
            // production with that id is added.
            int production = new Random().Next(1000000, 2000000);
            int staff = Accounts.AddStaff(host, "记录人");
            Assert.Equal(0, (int)Post("Memorandum/AddMemorandumInfo", new { ProductionId = production, PublisherId = staff, Content = "一" })["Code"]);
            Assert.Equal(0, (int)Post("Memorandum/AddMemorandumInfo", new { ProductionId = production, PublisherId = staff, Content = "二" })["Code"]);

            var list = Get("Memorandum/GetMemorandumInfos?productionId=" + production)["Data"];
            // The second memorandum added comes first in the list.
            Assert.Equal(new[] { "二", "一" }, list.Select(m => (string)m["Content"]));
            Assert.All(list, m => Assert.Equal("记录人", (string)m["PublisherName"]));

            // The first listed row, the later one, is posted whole to be deleted.
            Assert.Equal(0, (int)Post("Memorandum/DeleteMemorandumInfo", list.First)["Code"]);
            Assert.Equal("一", (string)Get("Memorandum/GetMemorandumInfos?productionId=" + production)["Data"].Single()["Content"]);
        }

        [Fact]
        public void DuplicateNumbersAndUnknownRecordsAreRefused()
        {
            string key = Accounts.Unique();
            // The first project has no customer. The second add with the same number is refused.
            Post("Project/AddProject", new { ProjectNo = key, ProjectName = "p" });
            Assert.Equal(100000003, (int)Post("Project/AddProject", new { ProjectNo = key, ProjectName = "q" })["Code"]);
            Assert.Equal(100000003, (int)Post("Project/ConcludingProject", new { Id = -1 })["Code"]);
            // Deleting by a number that does not exist is refused.
            Assert.Equal(100000003, (int)Post("Project/DeleteProject", new[] { new { ProjectNo = key + "x" } })["Code"]);

            Post("Contract/AddContractInfo", new { No = key, Name = "c" });
            var duplicate = Post("Contract/AddContractInfo", new { No = key, Name = "d" });
            // The exact message for a duplicate contract number is checked, not just the code.
            Assert.Equal(new object[] { 100000003, "已经存在编号为" + key + "的合同了" }, new object[] { (int)duplicate["Code"], (string)duplicate["Message"] });
            Assert.Equal(100000003, (int)Post("Contract/ModifyContractInfo", new { Id = -1, No = key + "y" })["Code"]);
            Assert.Equal(100000003, (int)Post("Contract/DeleteContractInfos", new[] { new { Id = -1 } })["Code"]);
            Assert.Equal(100000003, (int)Get("Contract/GetContractInfoByNo?no=" + key + "z")["Code"]);

            Assert.Equal(100000003, (int)Post("Memorandum/DeleteMemorandumInfo", new { Id = -1 })["Code"]);
            // host.Get is called directly because the helper Get would append the real token.
            Assert.Equal(100000005, (int)host.Get("Memorandum/GetMemorandumInfos?productionId=1&token=wrong")["Code"]);
        }
    }
}
