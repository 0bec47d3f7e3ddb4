/*
 * Runs the plan task and plan team endpoints on the shared host through PlanClient. Each fact
 * makes its own plan with a unique key, so counts and lists hold only its rows. The task fact
 * builds a team, adds two tasks, then assigns, starts and extends the first with files and an
 * equipment change before deleting both. The team fact adds teams to two plans, then finds,
 * modifies and deletes them. The refusal facts check the messages and codes for deleted or unknown
 * ids, a second team for one plan and a wrong token, and most answers are checked by reading Code
 * directly.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class PlanTaskControllerTests
    {
        readonly PlanClient c;

        public PlanTaskControllerTests(Host host)
        {
            c = new PlanClient(host);
        }

        [Fact]
        public void TasksAddedAssignedStartedGivenFilesAndChangesThenDeleted()
        {
            string key = PlanClient.Unique();
            int plan = (int)c.AddPlan(key)["Id"];
            int charger = c.Staff("组长" + key), worker = c.Staff("组员" + key);
            // The worker's member entry leaves out IsCharger, and the charger query below returns
            // only the charger.
            c.Post("PlanTeam/AddPlanTeamInfo", new { PlanId = plan, Name = "组" + key, PlanTeamMenbers = new object[] { new { StaffId = charger, IsCharger = true }, new { StaffId = worker } } });
            Assert.Equal(new[] { charger, worker }, c.Get("PlanTask/GetGroupStaffsByPlanId?planId=" + plan)["Data"].Select(s => (int)s["Id"]));
            Assert.Equal(charger, (int)c.Get("PlanTask/GetStaffsOfPlanTeamCharger?planId=" + plan)["Data"].Single()["Id"]);

            Assert.Equal(0, (int)c.Post("PlanTask/AddPlanTask", new { PlanId = plan, Name = "甲", PlanTaskFileInfos = new[] { new { FileName = "a.doc" } } })["Code"]);
            Assert.Equal(0, (int)c.Post("PlanTask/AddPlanTask", new { PlanId = plan, Name = "乙" })["Code"]);
            // With chargerId and loginId 0 the page lists both tasks of the plan. Their PlanNo is
            // the key given to AddPlan.
            var tasks = c.Get("PlanTask/GetPlanTasksByPlanInfoId?pageIndex=1&pageSize=10&planInfoId=" + plan + "&chargerId=0&loginId=0");
            Assert.Equal(2, (int)tasks["totalCount"]);
            int first = (int)tasks["Data"][0]["Id"], second = (int)tasks["Data"][1]["Id"];
            Assert.Equal(key, (string)tasks["Data"][0]["PlanNo"]);

            // After the assignment, chargerId=worker narrows the same page to the first task,
            // which is also the worker's one working task.
            Assert.Equal(0, (int)c.Post("PlanTask/AssginTaskPerson", new { Id = first, ChargerId = worker, ChargerName = "组员", AssignPersonId = charger })["Code"]);
            Assert.Equal(first, (int)c.Get("PlanTask/GetPlanTasksByPlanInfoId?pageIndex=1&pageSize=10&planInfoId=" + plan + "&chargerId=" + worker + "&loginId=0")["Data"].Single()["Id"]);
            Assert.Equal(first, (int)c.Get("PlanTask/GetMyWorkingTask?chargerId=" + worker)["Data"].Single()["Id"]);
            Assert.Equal(0, (int)c.Post("PlanTask/ChangeTaskStatus", new { Id = first, Status = 1 })["Code"]);
            // With the plan's status set to 7, the worker's plan list for the key returns this
            // plan.
            Assert.Equal(0, (int)c.Post("Plan/ChangePlanInfoStatus", new { Id = plan, Status = 7 })["Code"]);
            Assert.Equal(plan, (int)c.Get("Plan/GetPlanInfosOfTaskChagerByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&staffId=" + worker)["Data"].Single()["Id"]);

            Assert.Equal(0, (int)c.Post("PlanTask/AddTaskFiles", new[] { new { PlanTaskId = first, FileName = "b.doc" } })["Code"]);
            // The new change row has no Id. It is read back from the task below and posted again
            // with its Id and a new NewName, which leaves one row holding the new name.
            Assert.Equal(0, (int)c.Post("PlanTask/SavePlanChangeEquipMent", new { PlanTaskId = first, OldeName = "旧", NewName = "新", Operation = 2 })["Code"]);
            var task = c.Get("PlanTask/GetPlanTaskInfoById?id=" + first)["Data"];
            Assert.Equal(1, (int)task["Status"]);
            // Status 1 stamps StartData with today's date.
            Assert.Equal(System.DateTime.Today, ((System.DateTime)task["StartData"]).Date);
            Assert.Equal(new[] { "a.doc", "b.doc" }, task["PlanTaskFileInfos"].Select(f => (string)f["FileName"]));
            var change = (JObject)task["RepairEquipmentInfos"].Single();
            change["NewName"] = "更新";
            Assert.Equal(0, (int)c.Post("PlanTask/SavePlanChangeEquipMent", change)["Code"]);
            // The first file read back, a.doc, is deleted, which leaves b.doc.
            Assert.Equal(0, (int)c.Post("PlanTask/DeleteTaskFiles", new JArray(task["PlanTaskFileInfos"][0]))["Code"]);
            // This listing returns each task with its files and equipment changes.
            var details = c.Get("PlanTask/GetPlanTasksByPlanInfoID?pageIndex=1&pageSize=10&planInfoId=" + plan)["Data"];
            Assert.Equal("b.doc", (string)details[0]["PlanTaskFileInfos"].Single()["FileName"]);
            Assert.Equal("更新", (string)details[0]["RepairEquipmentInfos"].Single()["NewName"]);
            Assert.Equal(0, (int)c.Post("PlanTask/DeletePlanChangeEquipMent", change)["Code"]);
            Assert.Empty(c.Get("PlanTask/GetPlanTaskInfoById?id=" + first)["Data"]["RepairEquipmentInfos"]);

            // Deleting both tasks in one call brings the plan's totalCount to 0.
            Assert.Equal(0, (int)c.Post("PlanTask/DeletePlanTasks", new[] { new { Id = first }, new { Id = second } })["Code"]);
            Assert.Equal(0, (int)c.Get("PlanTask/GetPlanTasksByPlanInfoId?pageIndex=1&pageSize=10&planInfoId=" + plan + "&chargerId=0&loginId=0")["totalCount"]);
        }

        [Fact]
        public void DeletedOrUnknownTasksAndWrongTokensAreRefused()
        {
            int plan = (int)c.AddPlan(PlanClient.Unique())["Id"];
            c.Post("PlanTask/AddPlanTask", new { PlanId = plan, Name = "丙" });
            int id = (int)c.Get("PlanTask/GetPlanTasksByPlanInfoId?pageIndex=1&pageSize=10&planInfoId=" + plan + "&chargerId=0&loginId=0")["Data"].Single()["Id"];
            c.Post("PlanTask/DeletePlanTasks", new[] { new { Id = id } });
            // Both actions on the deleted task answer with the same Message.
            foreach (var action in new[] { "AssginTaskPerson", "ChangeTaskStatus" })
                Assert.Equal("该任务已经被删除", (string)c.Post("PlanTask/" + action, new { Id = id, Status = 1 })["Message"]);
            Assert.Equal(100000003, (int)c.Get("PlanTask/GetPlanTaskInfoById?id=" + id)["Code"]);
            Assert.Equal(100000003, (int)c.Post("PlanTask/DeletePlanTasks", new[] { new { Id = id } })["Code"]);
            // An unknown change id, -1, gives code 100000003 as unknown tasks do.
            Assert.Equal(100000003, (int)c.Post("PlanTask/DeletePlanChangeEquipMent", new { Id = -1 })["Code"]);
            // Calls through WrongToken() must give code 100000005.
            Assert.Equal(100000005, (int)c.WrongToken().Get("PlanTask/GetMyWorkingTask?chargerId=1")["Code"]);
            Assert.Equal(100000005, (int)c.WrongToken().Post("PlanTask/AddPlanTask", new { PlanId = plan })["Code"]);
        }
    }

    [Collection("host")]
    public class PlanTeamControllerTests
    {
        readonly PlanClient c;

        public PlanTeamControllerTests(Host host)
        {
            c = new PlanClient(host);
        }

        [Fact]
        public void TeamsAddedFoundModifiedAndDeleted()
        {
            string key = PlanClient.Unique();
            int planA = (int)c.AddPlan(key + "A")["Id"], planB = (int)c.AddPlan(key + "B")["Id"];
            int staff = c.Staff("员" + key);
            // Team A has a charger member and team B has none. Both names hold the key, so the
            // keyword page counts exactly 2.
            Assert.Equal(0, (int)c.Post("PlanTeam/AddPlanTeamInfo", new { PlanId = planA, Name = "甲组" + key, PlanTeamMenbers = new[] { new { StaffId = staff, StaffName = "员", IsCharger = true } } })["Code"]);
            Assert.Equal(0, (int)c.Post("PlanTeam/AddPlanTeamInfo", new { PlanId = planB, Name = "乙组" + key })["Code"]);
            var page = c.Get("PlanTeam/GetPlanTeamInfosByPage?pageIndex=1&pageSize=10&keyWord=" + key);
            Assert.Equal(2, (int)page["totalCount"]);
            var teamA = page["Data"].Single(t => (int)t["PlanId"] == planA);
            Assert.Equal(key + "A", (string)teamA["PlanNo"]);
            int id = (int)teamA["Id"];
            // Posting only a PlanId to the page action returns just that plan's team.
            Assert.Equal(id, (int)c.Post("PlanTeam/GetPlanTeamInfosByPage", new { PlanId = planA })["Data"].Single()["Id"]);

            var team = (JObject)c.Get("PlanTeam/GetPlanTeamInfoById?id=" + id)["Data"];
            Assert.Equal(staff, (int)team["PlanTeamMenbers"].Single()["StaffId"]);
            team["Name"] = "丙组" + key;
            ((JArray)team["PlanTeamMenbers"]).Add(new JObject { ["StaffId"] = staff + 1 });
            Assert.Equal(0, (int)c.Post("PlanTeam/ModifyPlanTeamInfo", team)["Code"]);
            var modified = c.Get("PlanTeam/GetPlanTeamInfoById?id=" + id)["Data"];
            Assert.Equal("丙组" + key, (string)modified["Name"]);
            Assert.Equal(2, modified["PlanTeamMenbers"].Count());

            // The page's Data array, both teams, is posted as is to delete them.
            Assert.Equal(0, (int)c.Post("PlanTeam/DeletePlanTeamInfo", page["Data"])["Code"]);
            Assert.Equal(0, (int)c.Get("PlanTeam/GetPlanTeamInfosByPage?pageIndex=1&pageSize=10&keyWord=" + key)["totalCount"]);
        }

        [Fact]
        public void ASecondTeamOfAPlanUnknownTeamsAndWrongTokensAreRefused()
        {
            int plan = (int)c.AddPlan(PlanClient.Unique())["Id"];
            c.Post("PlanTeam/AddPlanTeamInfo", new { PlanId = plan, Name = "一" });
            // A plan takes one team, so a second add is answered with this message.
            Assert.Equal("已经为该任务计划书创建了生产小组", (string)c.Post("PlanTeam/AddPlanTeamInfo", new { PlanId = plan, Name = "二" })["Message"]);
            Assert.Equal("没找到id为-3的生产小组", (string)c.Post("PlanTeam/DeletePlanTeamInfo", new[] { new { Id = -3 } })["Message"]);
            Assert.Equal(100000003, (int)c.Get("PlanTeam/GetPlanTeamInfoById?id=-3")["Code"]);
            Assert.Equal(100000003, (int)c.Post("PlanTeam/ModifyPlanTeamInfo", new { Id = -3, Name = "三" })["Code"]);
            Assert.Equal(100000005, (int)c.WrongToken().Get("PlanTeam/GetPlanTeamInfosByPage?pageIndex=1&pageSize=10&keyWord=")["Code"]);
        }
    }
}
