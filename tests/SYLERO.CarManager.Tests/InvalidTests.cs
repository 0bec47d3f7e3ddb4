using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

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
            token = DeviceArea.Login(host);
        }

        JObject Post(string action, object data)
        {
            return host.Post("Invalid/" + action, new { Token = token, Data = data });
        }

        JToken Get(string actionAndQuery)
        {
            return DeviceArea.Ok(host.Get("Invalid/" + actionAndQuery + "&token=" + token))["Data"];
        }

        [Fact]
        public void VoidRequestsAreAppliedForReappliedApprovedRejectedAndDeleted()
        {
            string staff = DeviceArea.No("st");
            using (var db = host.Db())
                db.Execute("INSERT INTO StaffInfo (No, Name) VALUES (@staff, 'Ann')", new { staff });
            int device = DeviceArea.AddDevice(host, token, DeviceArea.No("dev"));
            string inNo = DeviceArea.No("in");
            int inId = (int)DeviceArea.AddIn(host, token, inNo, staff, device, 1)["Id"];
            string outNo = (string)DeviceArea.AddOut(host, token, staff, device, 1)["No"];

            DeviceArea.Ok(Post("ApllicateInvalidOperationMode", new { Type = 0, No = inNo, AplicationNo = staff, AplicationName = "Ann", Reason = "typo" }));
            DeviceArea.Ok(Post("ApllicateInvalidOperationMode", new { Type = 0, No = inNo, AplicationNo = staff, AplicationName = "Ann", Reason = "wrong device" }));
            DeviceArea.Ok(Post("ApllicateInvalidOperationMode", new { Type = 1, No = outNo, AplicationNo = staff, AplicationName = "Ann", Reason = "cancelled" }));
            var page = DeviceArea.Ok(host.Post("Invalid/QueryInvalidOperationModesByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { AplicationNo = staff } }));
            Assert.Equal(2, (int)page["totalCount"]);
            var request = Get("GetInvalidOperationModeByTypeAndNo?type=0&no=" + inNo);
            Assert.Equal("wrong device", (string)request["Reason"]);
            Assert.Equal("Ann", (string)request["AplicationName"]);
            Assert.Contains("Ann提交了一个单号为" + inNo + "的入库单的作废申请", host.Log());

            request["Status"] = 1;
            request["ApprovalPersonNo"] = staff;
            request["ApprovalPersonName"] = "Ann";
            DeviceArea.Ok(Post("ChangeInvalidOperationModeStatus", request));
            Assert.Equal(1, (int)Get("GetInvalidOperationModeById?id=" + request["Id"])["Status"]);
            Assert.Equal(1, (int)DeviceArea.Ok(host.Get("Stock/GetInStorageOrderById?id=" + inId + "&token=" + token))["Data"]["IsToTovoid"]);
            Assert.Contains("Ann审批通过了单号为" + inNo + "的入库单的作废申请", host.Log());

            var other = Get("GetInvalidOperationModeByTypeAndNo?type=1&no=" + outNo);
            other["Status"] = 2;
            other["RebackeReson"] = "needed";
            other["ApprovalPersonName"] = "Ann";
            DeviceArea.Ok(Post("ChangeInvalidOperationModeStatus", other));
            Assert.Equal("needed", (string)Get("GetInvalidOperationModeById?id=" + other["Id"])["RebackeReson"]);
            Assert.Contains("Ann拒绝了单号为" + outNo + "的出库单的作废申请", host.Log());

            DeviceArea.Ok(Post("DelteInvalid", new[] { new { Id = (int)request["Id"] }, new { Id = (int)other["Id"] } }));
            DeviceArea.Fails(host.Get("Invalid/GetInvalidOperationModeById?id=" + request["Id"] + "&token=" + token));
        }

        [Fact]
        public void UnknownRequestsAndWrongTokensAreRefused()
        {
            DeviceArea.Fails(Post("DelteInvalid", new[] { new { Id = -1 } }), "没找到id为-1的作废单");
            DeviceArea.Fails(Post("ChangeInvalidOperationModeStatus", new { Id = -1, Status = 1 }));
            DeviceArea.Fails(host.Get("Invalid/GetInvalidOperationModeByTypeAndNo?type=0&no=none&token=" + token));
            DeviceArea.Fails(host.Post("Invalid/ApllicateInvalidOperationMode", new { Token = "wrong", Data = new { No = "x" } }), code: 100000005);
        }
    }
}
