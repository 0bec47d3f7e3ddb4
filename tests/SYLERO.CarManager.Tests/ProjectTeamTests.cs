/*
 * Tests production teams for a production created through ProductionSeed. One team covers the
 * whole production (SystemId 0) and one covers its single system. A second team for the same
 * production or system is refused. Teams are listed by keyword, production and system. A modify is
 * also checked for its broadcast over a raw TCP connection to the port after the HTTP one, and
 * teams are deleted in batches.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class ProjectTeamTests
    {
        readonly Host host;

        public ProjectTeamTests(Host host)
        {
            this.host = host;
        }

        JObject Post(string action, string token, object data, int pageIndex = 1, int pageSize = 10)
        {
            // Wraps the data in the token and paging envelope under the ProjectTeam prefix.
            return host.Post("ProjectTeam/" + action, new { Token = token, Data = data, pageIndex, pageSize });
        }

        [Fact]
        public void TeamsOfAProductionAndItsSystemsWithTheirMembers()
        {
            string token = ProductionSeed.Token(host), key = Guid.NewGuid().ToString("N");
            int lead = ProductionSeed.Staff(host, "组长" + key), member = ProductionSeed.Staff(host, "组员" + key);
            // Posts the production envelope without paging fields. Its staff are the lead as
            // charger and the member as worker.
            var production = ProductionSeed.Ok(host.Post("Production/AddProductionInfo", new { Token = token, Data = ProductionSeed.Production(key, "小组", lead, member) }));
            int productionId = (int)production["Id"], systemId = (int)production["ProductionSystemInfos"][0]["Id"];
            // The spelling ProjectMenbers and StaffId match the fields the actions read and
            // return.
            var menbers = new[] { new { StaffId = lead, IsCharger = true }, new { StaffId = member, IsCharger = false } };

            // SystemId 0 marks the team for the whole production and gets both members. The system
            // team gets only the lead.
            Assert.True((bool)ProductionSeed.Ok(Post("AddProjectTeamInfo", token, new { ProductionId = productionId, SystemId = 0, GroupName = "总装" + key, ProjectMenbers = menbers })));
            Assert.True((bool)ProductionSeed.Ok(Post("AddProjectTeamInfo", token, new { ProductionId = productionId, SystemId = systemId, GroupName = "系统" + key, ProjectMenbers = menbers.Take(1) })));
            // A second team for the same production or the same system is refused with a fixed
            // message.
            Assert.Equal("已经为该产品创建了生产小组", (string)Post("AddProjectTeamInfo", token, new { ProductionId = productionId, SystemId = 0, GroupName = "重复" })["Message"]);
            Assert.Equal("已经为该系统创建了生产小组", (string)Post("AddProjectTeamInfo", token, new { ProductionId = productionId, SystemId = systemId, GroupName = "重复" })["Message"]);

            var page = host.Get("ProjectTeam/GetProjectTeamInfosByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&token=" + token);
            Assert.Equal(2, (int)page["totalCount"]);
            // The production-level team is picked by SystemId 0. Its members come back in the
            // order they were added, with names resolved.
            var team = page["Data"].Single(t => (int)t["SystemId"] == 0);
            Assert.Equal("小组", (string)team["ProductionName"]);
            Assert.Equal(new[] { "组长" + key, "组员" + key }, team["ProjectMenbers"].Select(m => (string)m["StaffName"]));
            int teamId = (int)team["Id"];
            Assert.Equal("系统" + key, (string)ProductionSeed.Ok(Post("QueryProjectTeamInfosByPage", token, new { GroupName = key, SystemId = systemId })).Single()["GroupName"]);
            // Listing by production id counts both teams.
            Assert.Equal(2, (int)host.Get("ProjectTeam/GetProjectTeamInfosByProductionId?pageIndex=1&pageSize=10&productionId=" + productionId + "&token=" + token)["totalCount"]);
            Assert.Equal("系统" + key, (string)ProductionSeed.Ok(host.Get("ProjectTeam/GetProjectTeamInfosBySystemId?pageIndex=1&pageSize=10&systemId=" + systemId + "&token=" + token)).Single()["GroupName"]);

            // Modifying replaces the members and is broadcast to a connected client.
            using (var client = new TcpClient(host.Ip, host.Port + 1))
            {
                var stream = client.GetStream();
                // The client announces itself in ASCII as "FF01", followed by the lead's staff id
                // and a newline.
                var connect = System.Text.Encoding.ASCII.GetBytes("FF01" + lead + "\n");
                stream.Write(connect, 0, connect.Length);
                // The half-second pause gives the server time to take the connection before the
                // modify triggers the broadcast.
                System.Threading.Thread.Sleep(500);
                team["GroupName"] = "改名" + key;
                // The member list is replaced by the single member, now flagged as charger.
                team["ProjectMenbers"] = new JArray(new JObject { ["StaffId"] = member, ["IsCharger"] = true });
                Assert.True((bool)ProductionSeed.Ok(Post("ModifyProjectTeamInfo", token, team)));
                // A ten-second read timeout makes a missing broadcast fail the test instead of
                // hanging it. The expected line is "FF1E02" followed by the team id.
                client.ReceiveTimeout = 10000;
                Assert.Equal("FF1E02" + teamId, new StreamReader(stream).ReadLine());
            }
            var read = ProductionSeed.Ok(host.Get("ProjectTeam/GetProjectTeamInfoById?id=" + teamId + "&token=" + token));
            Assert.Equal("改名" + key, (string)read["GroupName"]);
            Assert.Equal(member, (int)read["ProjectMenbers"].Single()["StaffId"]);

            // A batch that includes the unknown id -3 is refused, with a message naming it.
            Assert.Equal("没找到id为-3的生产小组", (string)Post("DeleteProjectTeamInfo", token, new[] { new { Id = teamId }, new { Id = -3 } })["Message"]);
            var all = ProductionSeed.Ok(host.Get("ProjectTeam/GetProjectTeamInfosByProductionId?pageIndex=1&pageSize=10&productionId=" + productionId + "&token=" + token));
            // Every team of the production is then deleted in one call, so the team can no longer
            // be read.
            Assert.True((bool)ProductionSeed.Ok(Post("DeleteProjectTeamInfo", token, all.Select(t => new { Id = (int)t["Id"] }))));
            ProductionSeed.Fails(host.Get("ProjectTeam/GetProjectTeamInfoById?id=" + teamId + "&token=" + token));
            ProductionSeed.Fails(host.Get("ProjectTeam/GetProjectTeamInfoById?id=" + teamId + "&token=wrong"), 100000005);
        }
    }
}
