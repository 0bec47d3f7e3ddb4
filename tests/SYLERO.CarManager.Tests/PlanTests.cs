/*
 * Integration tests of the plan actions, run against the Host that xUnit passes in. PlanClient
 * wraps every call in the token envelope the server reads. PlanControllerTests drives plans
 * through creation, reading, modification with history, status changes and deletion. Each test
 * tags its plan numbers and names with a fresh random key, so keyword searches and duplicate
 * checks match only the rows it made. PlanClient.AddPlan builds the full plan tree that the read
 * tests then check kind by kind. Staff writes a staff row straight to the database for the
 * approver and charger queries.
 */
using System;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// A logged-in client of the plan area: its token, unique keys, staff rows and a plan to work on.
    /// </summary>
    public class PlanClient
    {
        /// <summary>
        /// Token shared by every PlanClient built with the public constructor. The first such
        /// client fetches it from Accounts.Token, and later clients reuse it because nothing resets
        /// the static field.
        /// </summary>
        static string token;
        readonly Host host;
        public readonly string Token;

        /// <summary>
        /// Takes the token exactly as given and skips the shared static token; only WrongToken uses
        /// this constructor.
        /// </summary>
        PlanClient(Host host, string token)
        {
            this.host = host;
            Token = token;
        }

        /// <summary>
        /// The same client with a token the host never made.
        /// </summary>
        public PlanClient WrongToken()
        {
            return new PlanClient(host, "wrong");
        }

        public PlanClient(Host host)
        {
            this.host = host;
            // The lock makes the null check and the fetch one step, so two clients constructed at
            // the same time do not both sign in.
            lock (typeof(PlanClient))
            {
                if (token == null)
                {
                    token = Accounts.Token(host);
                }
            }
            Token = token;
        }

        /// <summary>
        /// Ten hex digits from a new GUID; the N format is 32 hex digits with no hyphens. The tests
        /// put this key into plan numbers and names so that searches find only their own rows.
        /// </summary>
        public static string Unique()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// Wraps data in the request envelope: the shared Token, the payload under Data, the first
        /// page of ten rows, and a UserId that defaults to 0. The whole server answer is returned,
        /// so callers read Code, Message, Data or totalCount from it.
        /// </summary>
        public JObject Post(string path, object data, int userId = 0)
        {
            return host.Post(path, new { Token, Data = data, pageIndex = 1, pageSize = 10, UserId = userId });
        }

        /// <summary>
        /// The token is appended with '&amp;', so pathAndQuery must already contain a '?' and at
        /// least one parameter, as every call here does.
        /// </summary>
        public JObject Get(string pathAndQuery)
        {
            return host.Get(pathAndQuery + "&token=" + Token);
        }

        /// <summary>
        /// Inserts a StaffInfo row with both No and Name set to name and returns the new identity.
        /// SCOPE_IDENTITY yields a decimal, hence the CAST to INT. The connection is disposed once
        /// the statement returns.
        /// </summary>
        public int Staff(string name)
        {
            using (var db = host.Db())
                return db.ExecuteScalar<int>("INSERT INTO StaffInfo (No, Name) VALUES (@name, @name); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { name });
        }

        /// <summary>
        /// Adds a plan of the given type with one group of each kind (PlatGroupType 1..7) and one
        /// system whose three inner types (InrgroupType 0..2) hold one item each.
        /// </summary>
        public JObject AddPlan(string no, int type = 1)
        {
            // Every group gets all five item lists, whatever its kind.
            // EachGroupKindIsReadWithItsOwnItemsAndTasksNamedByThePlanType checks which lists the
            // server returns for each kind.
            var groups = Enumerable.Range(1, 7).Select(kind => new
            {
                Type = kind,
                Name = "组" + kind,
                PlatformEquipmentInfos = new[] { new { DeviceId = 100, Name = "旧设备", No = "E1", ServiceTime = new DateTime(2026, 1, 2) } },
                PlatformParameterInfos = new[] { new { ItemName = "电压", ItemValue = "220" } },
                DocmentInfos = new[] { new { Name = "手册" } },
                SoftWareInfos = new[] { new { Name = "固件", Version = "1.0" } },
                YearlySpectionItemInfos = new[] { new { ItemName = "外观", Content = "完好" } }
            });
            // Likewise, each of the three inner types carries a device, a document and a software
            // item, and SystemId 99999 is sent as is.
            var system = new
            {
                SystemId = 99999,
                SystemName = "系统",
                PlatformSystemInerTypeInfos = Enumerable.Range(0, 3).Select(kind => new
                {
                    Type = kind,
                    Name = "类" + kind,
                    PlatformSystemDeviceInfos = new[] { new { DeviceName = "子设备" } },
                    PlatformSystemDocmentInfos = new[] { new { Name = "子文档" } },
                    PlatformSystemSoftWareInfos = new[] { new { Name = "子软件" } }
                })
            };
            // PlanStartTime is today's date. The test fails unless Code is 0, and the returned
            // Data is the saved plan, whose Id the tests read.
            var answer = Post("Plan/AddPlanInfo", new { No = no, Name = "计划" + no, Type = type, PlanStartTime = DateTime.Today, PlanGroupInfos = groups, PlatformSystemInfos = new[] { system } });
            Assert.Equal(0, (int)answer["Code"]);
            return (JObject)answer["Data"];
        }
    }

    /// <summary>
    /// Classes in the same xUnit collection never run in parallel with each other, and this one
    /// receives the Host through its constructor.
    /// </summary>
    [Collection("host")]
    public class PlanControllerTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own client, but they all
        /// carry the one shared token.
        /// </summary>
        readonly PlanClient c;

        public PlanControllerTests(Host host)
        {
            c = new PlanClient(host);
        }

        [Fact]
        public void PlansAddedReadModifiedWithHistoryMovedThroughTheirStatusesAndDeleted()
        {
            // Both plan numbers contain key, so the keyword search below matches exactly these two
            // plans.
            string key = PlanClient.Unique();
            int first = (int)c.AddPlan(key + "1")["Id"];
            int second = (int)c.AddPlan(key + "2")["Id"];
            var page = c.Get("Plan/GetPlanInfosByPage?pageIndex=1&pageSize=10&staffId=0&keyWord=" + key);
            Assert.Equal(2, (int)page["totalCount"]);
            // Newly added plans come back with Status 1.
            Assert.All(page["Data"], p => Assert.Equal(1, (int)p["Status"]));
            // Posting a filter object instead of query parameters narrows by plan number, so key +
            // "2" matches only the second plan.
            Assert.Equal(second, (int)c.Post("Plan/GetPlanInfosByPage", new { No = key + "2" })["Data"].Single()["Id"]);

            var plan = (JObject)c.Get("Plan/GetPlanInfoById?id=" + first)["Data"];
            Assert.Equal("计划" + key + "1", (string)plan["Name"]);
            // AddPlan sends one system with three inner types, so three come back.
            Assert.Equal(3, plan["PlatformSystemInfos"][0]["PlatformSystemInerTypeInfos"].Count());

            // The plan as read is sent back as the modification, renamed and with its first group
            // removed, so seven groups become six.
            plan["Name"] = "改" + key;
            ((JArray)plan["PlanGroupInfos"]).RemoveAt(0);
            Assert.Equal(0, (int)c.Post("Plan/ModifyPlanInfo", plan)["Code"]);
            Assert.Equal("改" + key, (string)c.Get("Plan/GetPlanInfoById?id=" + first)["Data"]["Name"]);
            Assert.Equal(6, c.Get("Plan/GetPlanInfoById?id=" + first)["Data"]["PlanGroupInfos"].Count());

            // The nearest history is the version from before the modification: the original name,
            // all seven groups and the nested system items.
            var history = (JObject)c.Get("Plan/GetNearrestHistoryPlanInfoById?planId=" + first)["Data"];
            Assert.Equal("计划" + key + "1", (string)history["Name"]);
            Assert.Equal(7, history["PlanGroupInfos"].Count());
            Assert.Equal("子设备", (string)history["PlatformSystemInfos"][0]["PlatformSystemInerTypeInfos"][0]["PlatformSystemDeviceInfos"][0]["DeviceName"]);
            int historyId = (int)history["Id"];
            // The history row is found both by searching the old name and by HistoryPlanId, which
            // holds the live plan's id.
            Assert.Equal(historyId, (int)c.Get("Plan/GetHistoryPlanInfosByPage?pageIndex=1&pageSize=10&keyWord=计划" + key + "1")["Data"].Single()["Id"]);
            Assert.Equal(historyId, (int)c.Post("Plan/GetHistoryPlanInfosByPage", new { HistoryPlanId = first })["Data"].Single()["Id"]);
            Assert.Equal(first, (int)c.Get("Plan/GetHistoryPlanInfoById?historyPlanId=" + historyId)["Data"]["HistoryPlanId"]);

            // The approver is a fresh staff row. The status goes to 3 and then to 4 with the
            // approver's id and name. The asserts that follow show an approval date of today, the
            // plan in the approved list, and the plan listed by GetPlanInfosOfChagerByPage for
            // that staff id.
            int approver = c.Staff("审批" + key);
            Assert.Equal(0, (int)c.Post("Plan/ChangePlanInfoStatus", new { Id = first, Status = 3 })["Code"]);
            Assert.Equal(0, (int)c.Post("Plan/ChangePlanInfoStatus", new { Id = first, Status = 4, ApproveId = approver, ApproveName = "审批" })["Code"]);
            var approved = c.Get("Plan/GetPlanInfoById?id=" + first)["Data"];
            Assert.Equal(4, (int)approved["Status"]);
            Assert.Equal(DateTime.Today, ((DateTime)approved["ApproveDate"]).Date);
            Assert.Equal(first, (int)c.Get("Plan/GetPlanInfosByPageOfApproved?pageIndex=1&pageSize=10&keyword=" + key)["Data"].Single()["Id"]);
            Assert.Equal(first, (int)c.Get("Plan/GetPlanInfosOfChagerByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&staffId=" + approver)["Data"].Single()["Id"]);

            // DeletePlanInfos takes an array of id objects and removes both plans in one call,
            // leaving the keyword search empty.
            Assert.Equal(0, (int)c.Post("Plan/DeletePlanInfos", new[] { new { Id = first }, new { Id = second } })["Code"]);
            Assert.Equal(0, (int)c.Get("Plan/GetPlanInfosByPage?pageIndex=1&pageSize=10&staffId=0&keyWord=" + key)["totalCount"]);
        }

        [Fact]
        public void EachGroupKindIsReadWithItsOwnItemsAndTasksNamedByThePlanType()
        {
            string key = PlanClient.Unique();
            // Plan type 4 is used because the task added next gets its TaskType from the plan
            // type, which group kind 5 is checked against.
            int id = (int)c.AddPlan(key, 4)["Id"];
            Assert.Equal(0, (int)c.Post("PlanTask/AddPlanTask", new { PlanId = id, Name = "任务" + key })["Code"]);

            var plan = c.Get("Plan/GetPlanInfoById?id=" + id)["Data"];
            // Finds the single group of a kind; Single fails the test if the server returns none
            // or several.
            Func<int, JToken> group = kind => plan["PlanGroupInfos"].Single(g => (int)g["Type"] == kind);
            // Each kind keeps only its own list: kind 1 its parameters, 2 its equipment, 3 its
            // documents, 4 its software, 5 the plan's tasks and 7 its YearlySpectionItemInfos. The
            // lists AddPlan sent for other kinds come back empty, as the Empty checks show.
            Assert.Equal("旧设备", (string)group(2)["PlatformEquipmentInfos"].Single()["Name"]);
            Assert.Empty(group(2)["DocmentInfos"]);
            Assert.Equal("220", (string)group(1)["PlatformParameterInfos"].Single()["ItemValue"]);
            Assert.Equal("手册", (string)group(3)["DocmentInfos"].Single()["Name"]);
            Assert.Equal("1.0", (string)group(4)["SoftWareInfos"].Single()["Version"]);
            Assert.Equal("维护任务", (string)group(5)["PlanTaskInfos"].Single()["TaskType"]);
            Assert.Equal("完好", (string)group(7)["YearlySpectionItemInfos"].Single()["Content"]);
            Assert.Empty(group(7)["PlatformEquipmentInfos"]);
            // Inner types are read by position: type 0 keeps its devices, 1 its software and 2 its
            // documents. The Empty check on type 0 shows the documents sent to it were dropped.
            var inerTypes = plan["PlatformSystemInfos"].Single()["PlatformSystemInerTypeInfos"];
            Assert.Equal("子设备", (string)inerTypes[0]["PlatformSystemDeviceInfos"].Single()["DeviceName"]);
            Assert.Equal("子软件", (string)inerTypes[1]["PlatformSystemSoftWareInfos"].Single()["Name"]);
            Assert.Equal("子文档", (string)inerTypes[2]["PlatformSystemDocmentInfos"].Single()["Name"]);
            Assert.Empty(inerTypes[0]["PlatformSystemDocmentInfos"]);
        }

        [Fact]
        public void ATasksChangedEquipmentUpdatesTheCarConfigurationAndKeepsTheOldOne()
        {
            string key = PlanClient.Unique();
            // The configuration holds device 11 in its system and, through the added group of Type
            // 2, device 13 as equipment.
            var config = RepairArea.Config(key, 11);
            ((JArray)config["PlatformConfigGorupInfos"]).Add(JObject.FromObject(new { Name = "设备", Type = 2, PlatformEquipmentInfos = new[] { new { DeviceId = 13, Name = "旧设备" } } }));
            int configId = (int)c.Post("PlatformCarConfig/AddPlatformCarConfig", config)["Data"];
            // The plan is tied to that configuration by PlatformCarConfigId rather than built by
            // AddPlan.
            int id = (int)c.Post("Plan/AddPlanInfo", new { No = key, Name = "计划" + key, PlatformCarConfigId = configId })["Data"]["Id"];
            // The task lists the equipment changes. The asserts below show their effect: 11 is
            // replaced by 12 named 新阀, 13 is taken out, and 14 is added to the Type 2 group.
            c.Post("PlanTask/AddPlanTask", new { PlanId = id, Name = "换件", RepairEquipmentInfos = new object[] {
                new { ObjId = 11, NewObjId = 12, NewName = "新阀", NewNo = "D12", Operation = 2 }, new { ObjId = 13, Operation = 4 }, new { NewObjId = 14, NewName = "加装", Operation = 1 } } });
            // Applying the plan's changes rewrites the configuration and keeps the former version
            // as its nearest history, which still holds 11 and 13.
            Assert.Equal(0, (int)c.Post("Plan/ChangePlatformconfigByPlanChangeEquipment", new { Id = id })["Code"]);

            var live = c.Get("PlatformCarConfig/GetPlatformCarConfigById?id=" + configId)["Data"];
            Assert.Equal("新阀", (string)RepairArea.Device(live)["DeviceName"]);
            Assert.Equal(12, (int)RepairArea.Device(live)["DeviceId"]);
            Assert.Equal(14, (int)live["PlatformConfigGorupInfos"].Single(g => (int)g["Type"] == 2)["PlatformEquipmentInfos"].Single()["DeviceId"]);
            var old = c.Get("PlatformCarConfig/GetNearestHistoryPlatformCarConfigInfo?platformConfigId=" + configId)["Data"];
            Assert.Equal(11, (int)RepairArea.Device(old)["DeviceId"]);
            Assert.Equal(13, (int)old["PlatformConfigGorupInfos"].Single(g => (int)g["Type"] == 2)["PlatformEquipmentInfos"].Single()["DeviceId"]);
            // A plan made by AddPlan has no configuration, so applying its changes is refused with
            // 100000003.
            Assert.Equal(100000003, (int)c.Post("Plan/ChangePlatformconfigByPlanChangeEquipment", new { Id = (int)c.AddPlan(key + "2")["Id"] })["Code"]);
        }

        [Fact]
        public void DuplicateNumbersUnknownIdsAndWrongTokensAreRefused()
        {
            string key = PlanClient.Unique();
            c.AddPlan(key + "1");
            var second = c.AddPlan(key + "2");
            // A plan number already in use is refused with 100000003 and a message naming that
            // number. A modification that gives the second plan the first plan's number is refused
            // the same way.
            var duplicate = c.Post("Plan/AddPlanInfo", new { No = key + "1", Name = "重复" });
            Assert.Equal(100000003, (int)duplicate["Code"]);
            Assert.Contains(key + "1", (string)duplicate["Message"]);
            second["No"] = key + "1";
            Assert.Equal(100000003, (int)c.Post("Plan/ModifyPlanInfo", second)["Code"]);

            // An unknown id is refused. A plan that was never modified has no history, and the
            // message asserted below reports this.
            Assert.Equal(100000003, (int)c.Get("Plan/GetPlanInfoById?id=-5")["Code"]);
            Assert.Equal("没有历史记录", (string)c.Get("Plan/GetNearrestHistoryPlanInfoById?planId=" + second["Id"])["Message"]);
            Assert.Equal(100000003, (int)c.Post("Plan/ChangePlanInfoStatus", new { Id = -5, Status = 3 })["Code"]);

            // The same calls made with a token the host never issued return 100000005, for GET and
            // POST alike.
            Assert.Equal(100000005, (int)c.WrongToken().Get("Plan/GetPlanInfoById?id=" + second["Id"])["Code"]);
            Assert.Equal(100000005, (int)c.WrongToken().Post("Plan/AddPlanInfo", new { No = key + "3" })["Code"]);
        }
    }
}
