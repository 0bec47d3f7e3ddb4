/*
 * Runs the void request endpoints under Invalid/ with one login per test class instance. Post
 * wraps data with that token, and Get appends the token and returns the Data of the answer passed
 * through Ok. The first fact asks to void an in-storage order twice and an out-storage order once.
 * It then approves one request, rejects the other, checks the stored rows, the order and the host
 * log, and deletes both. The second fact checks that unknown ids and a wrong token are refused.
 */
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;
using static SYLERO.CarManager.Tests.DeviceArea;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class InvalidTests
    {
        readonly Host host;
        readonly string token;

        public InvalidTests(Host host)
        {
            this.host = host;
            // Login, Ok, Fails, No, AddDevice, AddIn and AddOut come from DeviceArea through the
            // using static.
            token = Login(host);
        }

        JObject Post(string action, object data)
        {
            return host.Post("Invalid/" + action, new { Token = token, Data = data });
        }

        JToken Get(string actionAndQuery)
        {
            // The query must already contain '?', since the token is appended with '&'.
            return Ok(host.Get("Invalid/" + actionAndQuery + "&token=" + token))["Data"];
        }

        [Fact]
        public void VoidRequestsAreAppliedForReappliedApprovedRejectedAndDeleted()
        {
            string staff = No("st");
            using (var db = host.Db())
                db.Execute("INSERT INTO StaffInfo (No, Name) VALUES (@staff, 'Ann')", new { staff });
            int device = AddDevice(host, token, No("dev"));
            string inNo = No("in");
            int inId = (int)AddIn(host, token, inNo, staff, device, 1)["Id"];
            string outNo = (string)AddOut(host, token, staff, device, 1)["No"];

            Ok(Post("ApllicateInvalidOperationMode", new { Type = 0, No = inNo, AplicationNo = staff, AplicationName = "Ann", Reason = "typo" }));
            // Three requests are posted, yet the page below counts 2. The request read back for
            // the in-storage order holds the second Reason.
            Ok(Post("ApllicateInvalidOperationMode", new { Type = 0, No = inNo, AplicationNo = staff, AplicationName = "Ann", Reason = "wrong device" }));
            Ok(Post("ApllicateInvalidOperationMode", new { Type = 1, No = outNo, AplicationNo = staff, AplicationName = "Ann", Reason = "cancelled" }));
            var page = Ok(host.Post("Invalid/QueryInvalidOperationModesByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { AplicationNo = staff } }));
            Assert.Equal(2, (int)page["totalCount"]);
            var request = Get("GetInvalidOperationModeByTypeAndNo?type=0&no=" + inNo);
            Assert.Equal("wrong device", (string)request["Reason"]);
            Assert.Equal("Ann", (string)request["AplicationName"]);
            Assert.Contains("Ann提交了一个单号为" + inNo + "的入库单的作废申请", host.Log());

            // The stored request is posted back with only the status and approver changed, so its
            // other fields are sent as read.
            request["Status"] = 1;
            request["ApprovalPersonNo"] = staff;
            request["ApprovalPersonName"] = "Ann";
            Ok(Post("ChangeInvalidOperationModeStatus", request));
            Assert.Equal(1, (int)Get("GetInvalidOperationModeById?id=" + request["Id"])["Status"]);
            // Approval shows on the in-storage order itself as IsToTovoid 1.
            Assert.Equal(1, (int)Ok(host.Get("Stock/GetInStorageOrderById?id=" + inId + "&token=" + token))["Data"]["IsToTovoid"]);
            Assert.Contains("Ann审批通过了单号为" + inNo + "的入库单的作废申请", host.Log());

            var other = Get("GetInvalidOperationModeByTypeAndNo?type=1&no=" + outNo);
            // Status 2 with RebackeReson records a rejection, and the reason is read back below.
            other["Status"] = 2;
            other["RebackeReson"] = "needed";
            other["ApprovalPersonName"] = "Ann";
            Ok(Post("ChangeInvalidOperationModeStatus", other));
            Assert.Equal("needed", (string)Get("GetInvalidOperationModeById?id=" + other["Id"])["RebackeReson"]);
            Assert.Contains("Ann拒绝了单号为" + outNo + "的出库单的作废申请", host.Log());

            // Both requests are deleted in one call, after which fetching the first one fails.
            Ok(Post("DelteInvalid", new[] { new { Id = (int)request["Id"] }, new { Id = (int)other["Id"] } }));
            Fails(host.Get("Invalid/GetInvalidOperationModeById?id=" + request["Id"] + "&token=" + token));
        }

        [Fact]
        public void UnknownRequestsAndWrongTokensAreRefused()
        {
            Fails(Post("DelteInvalid", new[] { new { Id = -1 } }), "没找到id为-1的作废单");
            Fails(Post("ChangeInvalidOperationModeStatus", new { Id = -1, Status = 1 }));
            Fails(host.Get("Invalid/GetInvalidOperationModeByTypeAndNo?type=0&no=none&token=" + token));
            // A wrong token must be answered with code 100000005.
            Fails(host.Post("Invalid/ApllicateInvalidOperationMode", new { Token = "wrong", Data = new { No = "x" } }), code: 100000005);
        }
    }
}
