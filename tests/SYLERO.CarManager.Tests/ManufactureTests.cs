/*
 * Drives one production through the Manufacture endpoints. ProductionSeed supplies the token,
 * staff rows and the production body. Post wraps data with a token, and Get passes the answer of a
 * query through ProductionSeed.Ok. The fact forms a team for the production's first system, adds a
 * task, assigns it, starts it and completes it with files. A problem is then reported and solved
 * once, and the problem and task are deleted. Each step is checked through another query, so the
 * steps depend on their order.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class ManufactureTests
    {
        readonly Host host;

        public ManufactureTests(Host host)
        {
            this.host = host;
        }

        JObject Post(string action, string token, object data)
        {
            return host.Post("Manufacture/" + action, new { Token = token, Data = data });
        }

        JToken Get(string action, string query)
        {
            // The query must carry the token itself, so callers end it with t.
            return ProductionSeed.Ok(host.Get("Manufacture/" + action + "?" + query));
        }

        [Fact]
        public void TasksAreAssignedRunWithFilesAndProblemsAreReportedAndSolved()
        {
            // The Guid key keeps staff, production and task names apart from other tests on the
            // shared host.
            string token = ProductionSeed.Token(host), key = Guid.NewGuid().ToString("N");
            int charger = ProductionSeed.Staff(host, "负责" + key), worker = ProductionSeed.Staff(host, "工人" + key), manager = ProductionSeed.Staff(host, "经理" + key);
            var production = ProductionSeed.Ok(host.Post("Production/AddProductionInfo", new { Token = token, Data = ProductionSeed.Production(key, "制造", charger, worker) }));
            // The production's id and its first system's id are used by every call below.
            int productionId = (int)production["Id"], systemId = (int)production["ProductionSystemInfos"][0]["Id"];
            string t = "&token=" + token;

            // The system's team: its charger and a worker.
            ProductionSeed.Ok(host.Post("ProjectTeam/AddProjectTeamInfo", new { Token = token, Data = new { ProductionId = productionId, SystemId = systemId, ProjectMenbers = new[] { new { StaffId = charger, IsCharger = true }, new { StaffId = worker, IsCharger = false } } } }));
            // Members come back in the order charger, then worker, and the charger query returns
            // only the one marked IsCharger.
            Assert.Equal(new[] { charger, worker }, Get("GetStaffsBySystemId", "systemId=" + systemId + t).Select(s => (int)s["Id"]));
            Assert.Equal("负责" + key, (string)Get("GetStaffsOfProductionSystemCharger", "systemId=" + systemId + t).Single()["Name"]);

            Assert.True((bool)ProductionSeed.Ok(Post("AddProductionTask", token, new { Name = "布线" + key, ProductionId = productionId, ProductionSystemId = systemId })));
            // With status=UNKNOWN the charger sees the task named 装配 plus the key ahead of the one
            // just added, so tasks[1] is the new task.
            var tasks = Get("GetProductionTasksByCharger", "staffId=" + charger + "&systemId=" + systemId + "&status=UNKNOWN" + t);
            Assert.Equal(new[] { "装配" + key, "布线" + key }, tasks.Select(x => (string)x["Name"]));
            int taskId = (int)tasks[1]["Id"];

            Assert.True((bool)ProductionSeed.Ok(Post("AssignTasks", token, new { Id = taskId, ChargerId = worker, PlanStartTime = DateTime.Today, PlanEndTime = DateTime.Today.AddDays(3) })));
            // Once assigned, the task is the only one in the worker's UNSTART list, with systemId
            // 0 covering all systems.
            Assert.Equal(taskId, (int)Get("GetProductionTasksByStaff", "staffId=" + worker + "&systemId=0&status=UNSTART" + t).Single()["Id"]);
            Assert.True((bool)ProductionSeed.Ok(Post("ChangeTasksStatus", token, new { Id = taskId, ProductStatus = 1 })));
            Assert.True((bool)ProductionSeed.Ok(Post("AddTaskFiles", token, new[] { new { ProductionTaskId = taskId, Name = "a.jpg", UpPersonId = worker }, new { ProductionTaskId = taskId, Name = "b.jpg", UpPersonId = worker } })));
            var info = Get("GetProductionTaskInfoById", "id=" + taskId + t);
            Assert.Equal("工人" + key, (string)info["ChargerName"]);
            Assert.Equal("工人" + key, (string)info["ProductionTaskImages"][0]["UpPersonName"]);
            // Removing the first image, a.jpg, leaves b.jpg. The status 2 change then adds
            // done.jpg, giving the two names checked below.
            Assert.True((bool)ProductionSeed.Ok(Post("RemoveTaskFiles", token, new[] { new { Id = (int)info["ProductionTaskImages"][0]["Id"] } })));
            Assert.True((bool)ProductionSeed.Ok(Post("ChangeTasksStatus", token, new { Id = taskId, ProductStatus = 2, ProductionTaskImages = new[] { new { Name = "done.jpg", UpPersonId = worker } } })));
            info = Get("GetProductionTaskInfoById", "id=" + taskId + t);
            Assert.Equal(new[] { "b.jpg", "done.jpg" }, info["ProductionTaskImages"].Select(i => (string)i["Name"]));
            // Both times are set after the two status changes, 1 and then 2.
            Assert.NotNull((DateTime?)info["StartTime"]);
            Assert.NotNull((DateTime?)info["EndTime"]);
            // Once completed, the task drops out of the worker's current list even for UNKNOWN. It
            // shows in the history list for COMPLETE with totalCount 1.
            Assert.Empty(Get("GetProductionTasksByStaff", "staffId=" + worker + "&systemId=0&status=UNKNOWN" + t));
            var history = host.Get("Manufacture/GetHistoryProductionTasksByStaff?pageIndex=1&pageSize=10&staffId=" + worker + "&systemId=" + systemId + "&status=COMPLETE" + t);
            Assert.Equal(taskId, (int)ProductionSeed.Ok(history).Single()["Id"]);
            Assert.Equal(1, (int)history["totalCount"]);
            // The charger's history finds the same task with systemId 0 and status UNKNOWN.
            history = host.Get("Manufacture/GetHistoryProductionTasksByCharger?pageIndex=1&pageSize=10&staffId=" + charger + "&systemId=0&status=UNKNOWN" + t);
            Assert.Equal(taskId, (int)ProductionSeed.Ok(history).Single()["Id"]);
            Assert.Equal(1, (int)history["totalCount"]);

            // A problem goes to the supervisor and the solver until it is solved, once.
            Assert.True((bool)ProductionSeed.Ok(Post("ReportedProblem", token, new { Title = "缺线" + key, productionTaskId = taskId, ProductionId = productionId, StaffId = worker, SolverId = manager, Grade = 2, DispatchImageInfos = new[] { new { FileName = "p.jpg", UpPersonId = worker } } })));
            var problem = Get("GetDispatchInfosbySubmintId", "staffId=" + worker + "&produtionId=" + productionId + "&taskId=0" + t).Single();
            Assert.Equal("布线" + key, (string)problem["productionTaskName"]);
            Assert.Equal("紧急", (string)problem["strGrade"]);
            Assert.Equal("工人" + key, (string)problem["DispatchImageInfos"].Single()["UpPersonName"]);
            int problemId = (int)problem["Id"];
            // The supervisor list for this token contains the problem, and the manager's solver
            // list holds only it.
            Assert.Contains(problemId, Get("GetDispatchingInfosbySupervisor", "token=" + token).Select(p => (int)p["Id"]));
            Assert.Equal(problemId, (int)Get("GetDispatchingInfosbySolverId", "staffId=" + manager + t).Single()["Id"]);
            Assert.True((bool)ProductionSeed.Ok(Post("SolveProblem", token, new { Id = problemId, SolverId = manager, SolveOpinion = "补线" })));
            // A second solve of the same problem is refused.
            ProductionSeed.Fails(Post("SolveProblem", token, new { Id = problemId, SolverId = manager, SolveOpinion = "再补" }));
            // After solving, the manager's open list is empty, and the Dealed filter returns the
            // problem with its opinion and solver name.
            Assert.Empty(Get("GetDispatchingInfosbySolverId", "staffId=" + manager + t));
            var solved = Get("GetDispatchInfos", "pageIndex=1&pageSize=10&productionId=" + productionId + "&taskId=" + taskId + "&staffId=0&status=Dealed" + t).Single();
            Assert.Equal("补线", (string)solved["SolveOpinion"]);
            Assert.Equal("经理" + key, (string)solved["SolvingName"]);

            Assert.True((bool)ProductionSeed.Ok(Post("DeleteProblems", token, new[] { new { Id = problemId } })));
            Assert.True((bool)ProductionSeed.Ok(Post("DeleteProductionTask", token, new[] { new { Id = taskId } })));
            // After deletion, reading or assigning the task fails, and deleting the problem again
            // fails.
            ProductionSeed.Fails(host.Get("Manufacture/GetProductionTaskInfoById?id=" + taskId + t));
            ProductionSeed.Fails(Post("AssignTasks", token, new { Id = taskId, ChargerId = worker, PlanStartTime = DateTime.Today, PlanEndTime = DateTime.Today }));
            ProductionSeed.Fails(Post("DeleteProblems", token, new[] { new { Id = problemId } }));
            // A wrong token must give code 100000005.
            ProductionSeed.Fails(Post("AddProductionTask", "wrong", new { Name = "x" }), 100000005);
        }
    }
}
