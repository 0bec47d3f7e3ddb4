/*
 * Drives the yearly inspection template and unqualified-record endpoints of a shared Host over
 * HTTP, reading the JSON replies through Newtonsoft's JObject and using Dapper to seed or inspect
 * the database directly. Each test logs in for a token, then scopes its data to its own rows,
 * either with a fresh system id from Inspection.NewId or with a GUID-suffixed device name. The
 * steps run in a fixed order: save, read, page, update, read history, change status, delete. The
 * refusal tests check the numeric Code field of each reply for unknown ids and for a wrong token.
 */
using System;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// Every class in the "host" collection receives the same Host through its constructor, and
    /// xUnit does not run those classes in parallel. The database is therefore shared, so queries
    /// filter by the test's own ids instead of expecting empty tables.
    /// </summary>
    [Collection("host")]
    public class YearlySpectionOfTemplateTests
    {
        readonly Host host;
        public YearlySpectionOfTemplateTests(Host host) { this.host = host; }

        /// <summary>
        /// Builds an anonymous save payload holding one group named "Brakes", with one item per
        /// entry in items, each item's content being "check " plus its name. Id 0 creates a
        /// template, while an existing Id updates that template, as the second save in the first
        /// test shows by returning the same id. Both No and Name take the name argument.
        /// </summary>
        static object Template(int id, int systemId, string name, params string[] items)
        {
            return new { Id = id, No = name, Name = name, SystemId = systemId, ProductionSystemName = "Line " + systemId, ApplicationId = 3,
                YearlyInspectionGroupInfos = new[] { new { Name = "Brakes", YearlySpectionItemInfos = items.Select(i => new { ItemName = i, Content = "check " + i }) } } };
        }

        /// <summary>
        /// The query is joined with the token and the reply goes to Inspection.Ok before being
        /// returned. The whole reply comes back, so callers index "Data" or "totalCount"
        /// themselves.
        /// </summary>
        JObject Get(string action, string query, string token)
        {
            var answer = host.Get($"YearlySpectionOfTemplate/{action}?{query}&token={token}");
            Inspection.Ok(answer);
            return answer;
        }

        [Fact]
        public void TemplatesKeepTheirHistoryAndChangeStatus()
        {
            string token = Inspection.Login(host);
            int systemId = Inspection.NewId();
            // ToArray forces both saves to run now, in order, so ids[0] is the id returned for T1
            // and ids[1] the one for T2.
            var ids = new[] { "T1", "T2" }.Select(name =>
            {
                var saved = host.Post("YearlySpectionOfTemplate/SaveYearlySpectionOfTemplateInfo", new { Token = token, Data = Template(0, systemId, name, "pads", "discs") });
                Inspection.Ok(saved);
                return (int)saved["Data"];
            }).ToArray();
            var template = (JObject)Get("GetYearlySpectionOfTemplateInfoById", "id=" + ids[0], token)["Data"];
            Assert.Equal("T1", (string)template["Name"]);
            Assert.Equal(new[] { "pads", "discs" }, template["YearlyInspectionGroupInfos"].Single()["YearlySpectionItemInfos"].Select(i => (string)i["ItemName"]));

            // The GET form filters by systemId and key "T", which both names contain, so both rows
            // are counted. The POST form takes its filter from the Data object, so Name "T2"
            // narrows the result to one row.
            var page = Get("GetYearlySpectionOfTemplateInfosByPage", $"pageIndex=1&pageSize=10&systemId={systemId}&staffId=3&key=T", token);
            Assert.Equal(2, (int)page["totalCount"]);
            page = host.Post("YearlySpectionOfTemplate/GetYearlySpectionOfTemplateInfosByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { Name = "T2", SystemId = systemId } });
            Assert.Equal(ids[1], (int)page["Data"].Single()["Id"]);

            // Saving again with ids[0] replaces both the name and the item list: the read that
            // follows finds only "hoses", and the earlier version appears as a history row.
            Assert.Equal(ids[0], (int)host.Post("YearlySpectionOfTemplate/SaveYearlySpectionOfTemplateInfo", new { Token = token, Data = Template(ids[0], systemId, "T1 2027", "hoses") })["Data"]);
            template = (JObject)Get("GetYearlySpectionOfTemplateInfoById", "id=" + ids[0], token)["Data"];
            Assert.Equal("T1 2027", (string)template["Name"]);
            Assert.Equal("hoses", (string)template["YearlyInspectionGroupInfos"].Single()["YearlySpectionItemInfos"].Single()["ItemName"]);

            // The history row keeps the old name T1, and its HistoryId points at the live template
            // id while its own Id is separate. Reading that Id returns the two original items, and
            // the nearest-history call returns the same row.
            var history = Get("GetHistoryYearlySpectionOfTemplateInfosByPage", $"pageIndex=1&pageSize=10&yearlySpectionOfTemplateId={ids[0]}&key=", token)["Data"].Single();
            Assert.Equal("T1", (string)history["Name"]);
            Assert.Equal(ids[0], (int)history["HistoryId"]);
            var old = Get("getHistoyYearlySpectionOfTemplateInfo", "id=" + history["Id"], token)["Data"];
            Assert.Equal(2, old["YearlyInspectionGroupInfos"].Single()["YearlySpectionItemInfos"].Count());
            Assert.Equal((int)history["Id"], (int)Get("GetNearestHistoyYearlySpectionOfTemplateInfo", "yearlySpectionOfTemplateId=" + ids[0], token)["Data"]["Id"]);
            page = host.Post("YearlySpectionOfTemplate/GetHistoryYearlySpectionOfTemplateInfosByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { HistoryId = ids[0], Name = "T1" } });
            Assert.Equal((int)history["Id"], (int)page["Data"].Single()["Id"]);

            // The first call, with Status 1, carries application fields and the second, with
            // Status 5, carries approval fields and a reason. The read back shows both sets kept,
            // so the second call left ApplicationName in place, and ApproveDate falls within the
            // last day.
            Inspection.Ok(host.Post("YearlySpectionOfTemplate/ChangeStausYearlySpectionOfTemplateInfo", new { Token = token, Data = new { Id = ids[0], SystemId = systemId, Status = 1, ApplicationId = 4, ApplicationName = "Ann" } }));
            Inspection.Ok(host.Post("YearlySpectionOfTemplate/ChangeStausYearlySpectionOfTemplateInfo", new { Token = token, Data = new { Id = ids[0], SystemId = systemId, Status = 5, ApproveId = 5, ApproveName = "Bob", RebackReasson = "no photos" } }));
            template = (JObject)Get("GetYearlySpectionOfTemplateInfoById", "id=" + ids[0], token)["Data"];
            Assert.Equal(new object[] { 5, "Ann", "Bob", "no photos" }, new object[] { (int)template["Status"], (string)template["ApplicationName"], (string)template["ApproveName"], (string)template["RebackReasson"] });
            Assert.True((DateTime)template["ApproveDate"] > DateTime.Now.AddDays(-1));
            page = host.Post("YearlySpectionOfTemplate/GetYearlySpectionOfTemplateInfosByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { SystemId = systemId, Status = 5 } });
            Assert.Equal(ids[0], (int)page["Data"].Single()["Id"]);

            // After both deletes, reading the history row returns 100000003. The SQL counts items
            // with this test's names whose GroupId matches no group, and zero means none were left
            // behind.
            foreach (int id in ids)
                Inspection.Ok(host.Post("YearlySpectionOfTemplate/DeleteYearlySpectionOfTemplateInfo", new { Token = token, Data = new { Id = id } }));
            Assert.Equal(100000003, (int)host.Get($"YearlySpectionOfTemplate/getHistoyYearlySpectionOfTemplateInfo?id={history["Id"]}&token={token}")["Code"]);
            using (var db = host.Db())
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM YearlySpectionItemInfo WHERE ItemName IN ('pads', 'discs', 'hoses') AND GroupId NOT IN (SELECT Id FROM YearlyInspectionGroupInfo)"));
        }

        [Fact]
        public void UnknownTemplatesSystemsAndWrongTokensAreRefused()
        {
            string token = Inspection.Login(host);
            int systemId = Inspection.NewId();
            // An id of -1 on read and on delete, int.MaxValue on save, and id 1 with a fresh
            // systemId on status change all return 100000003. A wrong token returns 100000005.
            Assert.Equal(100000003, (int)host.Get($"YearlySpectionOfTemplate/GetYearlySpectionOfTemplateInfoById?id=-1&token={token}")["Code"]);
            Assert.Equal(100000003, (int)host.Post("YearlySpectionOfTemplate/SaveYearlySpectionOfTemplateInfo", new { Token = token, Data = Template(int.MaxValue, systemId, "none") })["Code"]);
            Assert.Equal(100000003, (int)host.Post("YearlySpectionOfTemplate/ChangeStausYearlySpectionOfTemplateInfo", new { Token = token, Data = new { Id = 1, SystemId = systemId, Status = 1 } })["Code"]);
            Assert.Equal(100000003, (int)host.Post("YearlySpectionOfTemplate/DeleteYearlySpectionOfTemplateInfo", new { Token = token, Data = new { Id = -1 } })["Code"]);
            Assert.Equal(100000005, (int)host.Get("YearlySpectionOfTemplate/GetNearestHistoyYearlySpectionOfTemplateInfo?yearlySpectionOfTemplateId=1&token=wrong")["Code"]);
        }
    }

    [Collection("host")]
    public class UnqualifiedInfoTests
    {
        readonly Host host;
        public UnqualifiedInfoTests(Host host) { this.host = host; }

        [Fact]
        public void UnqualifiedRecordsAreFoundAndChangeStatus()
        {
            string token = Inspection.Login(host);
            // Dapper's Execute runs the insert once for each element of the parameter sequence,
            // giving two rows with DeviceNo A and B, Status 0 and Source 1. The GUID in the name
            // keeps the key search limited to these rows.
            string device = "Pump " + Guid.NewGuid().ToString("N");
            using (var db = host.Db())
                db.Execute("INSERT INTO UnqualifiedInfo (DeviceName, DeviceNo, Status, Source, Num, CreateDateTime) VALUES (@device, @no, 0, 1, 2, @now)",
                    new[] { "A", "B" }.Select(no => new { device, no, now = DateTime.Now }));
            var page = host.Get($"UnqualifiedInfo/GetUnqualifiedInfoByPages?pageIndex=1&pageSize=10&key={device}&token={token}");
            Inspection.Ok(page);
            // The assertion expects A before B, so the page order matches insertion order here,
            // and index 1 picks B's row.
            Assert.Equal(new[] { "A", "B" }, page["Data"].Select(r => (string)r["DeviceNo"]));
            int id = (int)page["Data"][1]["Id"];

            Inspection.Ok(host.Post("UnqualifiedInfo/ChangUnqualifiedInfoStatus", new { Token = token, Data = new { Id = id, Status = -1, QualityInspectorId = 8, QualityInspectorName = "Eve", QulityContent = "leaks" } }));
            var record = host.Get($"UnqualifiedInfo/GetUnqualifiedInfoById?id={id}&token={token}")["Data"];
            // Source still reads 1 after the change, so the status call leaves it untouched, and
            // the call sets QualityDateTime.
            Assert.Equal(new object[] { -1, "Eve", "leaks", 1 }, new object[] { (int)record["Status"], (string)record["QualityInspectorName"], (string)record["QulityContent"], (int)record["Source"] });
            Assert.True((DateTime)record["QualityDateTime"] > DateTime.Now.AddDays(-1));

            // Filtering by both device name and Status -1 leaves only the changed row, so
            // totalCount is 1.
            page = host.Post("UnqualifiedInfo/GetUnqualifiedInfoByPages", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { DeviceName = device, Status = -1 } });
            Assert.Equal(id, (int)page["Data"].Single()["Id"]);
            Assert.Equal(1, (int)page["totalCount"]);
        }

        [Fact]
        public void UnknownIdsAndWrongTokensAreRefused()
        {
            string token = Inspection.Login(host);
            // An unknown id on the status change returns 100000003, and the test checks the exact
            // message text as well. The read by id -3 gives the same code, and a wrong token gives
            // 100000005.
            var change = host.Post("UnqualifiedInfo/ChangUnqualifiedInfoStatus", new { Token = token, Data = new { Id = -3, Status = -1 } });
            Assert.Equal(100000003, (int)change["Code"]);
            Assert.Equal("读取数据时发生异常", (string)change["Message"]);
            Assert.Equal(100000003, (int)host.Get($"UnqualifiedInfo/GetUnqualifiedInfoById?id=-3&token={token}")["Code"]);
            Assert.Equal(100000005, (int)host.Get("UnqualifiedInfo/GetUnqualifiedInfoById?id=1&token=wrong")["Code"]);
        }
    }
}
