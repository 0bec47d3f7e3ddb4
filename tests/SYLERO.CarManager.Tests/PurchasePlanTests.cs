/*
 * Tests purchase plans and their devices through PlanClient. Add creates each plan with two
 * devices numbered from the plan number, so plan "k1" gets devices "k1D1" and "k1D2". The tests
 * list plans by the applicant's loginId, filter with posted objects, modify plans, change plan and
 * device status, and track device details. Deletion depends on the last argument passed to Post:
 * with 7, a batch that includes a submitted plan is refused, and with -1 it succeeds.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class PurchasePlanControllerTests
    {
        readonly PlanClient c;

        public PurchasePlanControllerTests(Host host)
        {
            c = new PlanClient(host);
        }

        JObject Add(string no, int applicant)
        {
            // Two devices are created: 2 at a price of 1.5 and 1 at a price of 9. Their numbers
            // are the plan number plus "D1" and "D2", which later filters rely on.
            var devices = new[] { new { DeviceNo = no + "D1", DeviceName = "电缆", Num = 2, Price = 1.5m, DateOfArrival = new DateTime(2027, 1, 1) }, new { DeviceNo = no + "D2", DeviceName = "开关", Num = 1, Price = 9m, DateOfArrival = new DateTime(2027, 2, 1) } };
            var answer = c.Post("PurchasePlan/AddPurchasePlanInfo", new { No = no, Name = "采购" + no, ApplicationId = applicant, PurchaseType = "常规", PurchasePlanDeviceInfos = devices });
            Assert.Equal(0, (int)answer["Code"]);
            return (JObject)answer["Data"];
        }

        [Fact]
        public void PurchasePlansAddedFoundModifiedApprovedTheirDevicesTrackedAndDeleted()
        {
            string key = PlanClient.Unique();
            int applicant = c.Staff("申请" + key);
            int first = (int)Add(key + "1", applicant)["Id"];
            int second = (int)Add(key + "2", applicant)["Id"];
            var page = c.Get("PurchasePlan/GetPurchasePlanInfosByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&loginId=" + applicant);
            Assert.Equal(2, (int)page["totalCount"]);
            // With loginId set to applicant both plans are listed, and with any other id none are.
            Assert.Equal(0, (int)c.Get("PurchasePlan/GetPurchasePlanInfosByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&loginId=" + (applicant + 1))["totalCount"]);
            // Status -1 is posted along with number key+"2", and only the second plan comes back.
            Assert.Equal(second, (int)c.Post("PurchasePlan/GetPurchasePlanInfosByPage", new { No = key + "2", Status = -1 }, -1)["Data"].Single()["Id"]);

            var plan = (JObject)c.Get("PurchasePlan/GetPurchasePlanInfosbyPlanId?id=" + first)["Data"];
            // Devices come back in the order they were added.
            Assert.Equal(new[] { "电缆", "开关" }, plan["PurchasePlanDeviceInfos"].Select(d => (string)d["DeviceName"]));
            plan["Department"] = "物资部";
            Assert.Equal(0, (int)c.Post("PurchasePlan/ModifyPurchasePlanInfo", plan)["Code"]);
            Assert.Equal(0, (int)c.Post("PurchasePlan/ChangePurchasePlanInfoStatus", new { Id = first, Status = 1 })["Code"]);
            // Status 1 and then status 2 with an approver. The read afterwards shows status 2 and
            // today's date as ApproveDate, comparing only the date part.
            Assert.Equal(0, (int)c.Post("PurchasePlan/ChangePurchasePlanInfoStatus", new { Id = first, Status = 2, ApproveId = 5, ApproveName = "审批" })["Code"]);
            plan = (JObject)c.Get("PurchasePlan/GetPurchasePlanInfosbyPlanId?id=" + first)["Data"];
            Assert.Equal("物资部", (string)plan["Department"]);
            Assert.Equal(2, (int)plan["Status"]);
            Assert.Equal(DateTime.Today, ((DateTime)plan["ApproveDate"]).Date);

            var device = (JObject)plan["PurchasePlanDeviceInfos"][0];
            // The first device of the first plan gets status 3, a contract number and a real
            // arrival date.
            Assert.Equal(0, (int)c.Post("PurchasePlan/ChangePurchasePlanDeviceStatus", new { Id = (int)device["Id"], Status = 3 })["Code"]);
            device["ContractNo"] = "HT" + key;
            device["RealArrivalDate"] = new DateTime(2027, 1, 5);
            Assert.Equal(0, (int)c.Post("PurchasePlan/ModifyPurchasePlanDeviceInfo", device)["Code"]);
            // Searching by contract number with loginId -1 finds that device along with its plan's
            // status, which is 2.
            var found = c.Get("PurchasePlan/GetPurchasePlanDeviceInfos?pageIndex=1&pageSize=10&keyWord=HT" + key + "&loginId=-1")["Data"].Single();
            Assert.Equal(3, (int)found["Status"]);
            Assert.Equal(2, (int)found["PurchasePlanStatus"]);
            Assert.Equal(new DateTime(2027, 1, 5), (DateTime)found["RealArrivalDate"]);
            // With PurchasePlanStatus 0 only the second plan's devices match, since the first plan
            // is now at 2. They are sorted before comparing.
            var byFilter = c.Post("PurchasePlan/GetPurchasePlanDeviceInfos", new { DeviceNo = key, Status = -1, PurchasePlanStatus = 0 }, applicant);
            Assert.Equal(new[] { key + "2D1", key + "2D2" }, byFilter["Data"].Select(d => (string)d["DeviceNo"]).OrderBy(n => n));

            // Both plans are deleted in one call, and their devices disappear from the device
            // search.
            Assert.Equal(0, (int)c.Post("PurchasePlan/DeletePurchasePlanInfos", new[] { new { Id = first }, new { Id = second } }, -1)["Code"]);
            Assert.Equal(100000003, (int)c.Get("PurchasePlan/GetPurchasePlanInfosbyPlanId?id=" + first)["Code"]);
            Assert.Equal(0, (int)c.Get("PurchasePlan/GetPurchasePlanDeviceInfos?pageIndex=1&pageSize=10&keyWord=" + key + "&loginId=-1")["totalCount"]);
        }

        [Fact]
        public void OnlyAnAdminDeletesASubmittedPlanAndWrongTokensOrUnknownIdsAreRefused()
        {
            string key = PlanClient.Unique();
            // Both plans are added with applicant 0. Only the second is moved to status 1.
            int draft = (int)Add(key + "1", 0)["Id"], submitted = (int)Add(key + "2", 0)["Id"];
            c.Post("PurchasePlan/ChangePurchasePlanInfoStatus", new { Id = submitted, Status = 1 });
            // The mixed batch is refused. The draft can still be read afterwards, so nothing was
            // deleted.
            Assert.Equal(100000003, (int)c.Post("PurchasePlan/DeletePurchasePlanInfos", new[] { new { Id = draft }, new { Id = submitted } }, 7)["Code"]);
            Assert.Equal(0, (int)c.Get("PurchasePlan/GetPurchasePlanInfosbyPlanId?id=" + draft)["Code"]);
            // The draft alone can be deleted with 7. The submitted plan needs -1.
            Assert.Equal(0, (int)c.Post("PurchasePlan/DeletePurchasePlanInfos", new[] { new { Id = draft } }, 7)["Code"]);
            Assert.Equal(0, (int)c.Post("PurchasePlan/DeletePurchasePlanInfos", new[] { new { Id = submitted } }, -1)["Code"]);

            // Modifying the deleted draft is refused, as is changing an unknown device.
            Assert.Equal(100000003, (int)c.Post("PurchasePlan/ModifyPurchasePlanInfo", new { Id = draft, No = key })["Code"]);
            Assert.Equal(100000003, (int)c.Post("PurchasePlan/ChangePurchasePlanDeviceStatus", new { Id = -1, Status = 1 })["Code"]);
            // WrongToken gives a client whose requests answer 100000005 on both GET and POST.
            Assert.Equal(100000005, (int)c.WrongToken().Get("PurchasePlan/GetPurchasePlanInfosbyPlanId?id=" + draft)["Code"]);
            Assert.Equal(100000005, (int)c.WrongToken().Post("PurchasePlan/AddPurchasePlanInfo", new { No = key })["Code"]);
        }
    }
}
