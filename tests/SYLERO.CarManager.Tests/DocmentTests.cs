using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// What the tests of documents, software, platforms and systems share: a logged-in user,
    /// unique names, a staff row and the check of a successful answer.
    /// </summary>
    internal static class Area6
    {
        public static string Login(Host host, out int userId)
        {
            string name = New("user");
            using (var db = host.Db())
                db.Execute("INSERT INTO UserInfo (UserName, PassWord, StaffId) VALUES (@name, 'pw', 0)", new { name });
            var answer = host.Login(name, "pw");
            userId = (int)Ok(answer)["Id"];
            return (string)answer["Message"];
        }

        public static string New(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        public static int Staff(Host host, string name)
        {
            using (var db = host.Db())
                return db.ExecuteScalar<int>("INSERT INTO StaffInfo (No, Name) VALUES (@name, @name); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { name });
        }

        public static JToken Ok(JObject answer)
        {
            Assert.True((int)answer["Code"] == 0, answer.ToString());
            return answer["Data"];
        }

        public static void Fails(int code, JObject answer, string message = null)
        {
            Assert.Equal(code, (int)answer["Code"]);
            if (message != null)
                Assert.Contains(message, (string)answer["Message"]);
        }
    }

    [Collection("host")]
    public class DocmentTests
    {
        readonly Host host;

        public DocmentTests(Host host)
        {
            this.host = host;
        }

        [Fact]
        public void DocumentsAreAddedPagedModifiedWithHistoryAndDeleted()
        {
            string token = Area6.Login(host, out _);
            string key = Area6.New("doc");
            int staffId = Area6.Staff(host, key + "-staff");
            int typeId = (int)Area6.Ok(host.Post("Docment/AddDocmentType", new { Token = token, Data = new { TypeName = key + "-type" } }));
            foreach (var n in new[] { "a", "b" })
                Assert.True((bool)Area6.Ok(host.Post("Docment/AddDocmentInfo", new { Token = token, Data = new { Name = key + n, TypeId = typeId, StaffId = staffId, FileSize = 10, FTPPath = "/docs/" + n } })));

            string pageUrl = "Docment/GetDocmentInfosByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&token=" + token;
            var page = host.Get(pageUrl);
            Assert.Equal(2, (int)page["totalCount"]);
            var first = Area6.Ok(page)[0];
            Assert.Equal(key + "-type", (string)first["TypeName"]);
            Assert.Equal(key + "-staff", (string)first["StaffName"]);
            int id = (int)first["Id"];
            var filtered = host.Post("Docment/GetDocmentInfosByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { Name = key + "b", TypeId = typeId } });
            Assert.Equal(key + "b", (string)Area6.Ok(filtered).Single()["Name"]);
            Assert.Contains(Area6.Ok(host.Get("Docment/GetAllDocmentInfos?token=" + token)), d => (string)d["Name"] == key + "a");

            Area6.Ok(host.Post("Docment/ModifyDocmentInfo", new { Token = token, Data = new { Id = id, Name = key + "a2", TypeId = typeId, StaffId = staffId } }));
            var history = host.Get("Docment/GetHistoryDocmentsByDocId?pageIndex=1&pageSize=10&id=" + id + "&token=" + token);
            var old = Area6.Ok(history).Single();
            Assert.Equal(key + "a", (string)old["Name"]);
            Assert.Equal("/docs/a", (string)old["FTPPath"]);
            Assert.True((bool)old["IsHistory"]);
            Assert.Equal(new[] { key + "a2", key + "b" }, Area6.Ok(host.Get(pageUrl)).Select(d => (string)d["Name"]));

            var delete = new { Token = token, Data = new[] { new { Id = id } } };
            Area6.Ok(host.Post("Docment/DeleteDocmentInfos", delete));
            Assert.Equal(1, (int)host.Get(pageUrl)["totalCount"]);
            Area6.Fails(100000003, host.Post("Docment/DeleteDocmentInfos", delete), "没找到Id为" + id);

            Area6.Ok(host.Post("Docment/ModifyDocmentType", new { Token = token, Data = new { Id = typeId, TypeName = key + "-type2" } }));
            Assert.Contains(Area6.Ok(host.Get("Docment/GetAllDocmentTypes?token=" + token)), t => (string)t["TypeName"] == key + "-type2");
            var deleteType = new { Token = token, Data = new[] { new { Id = typeId } } };
            Area6.Ok(host.Post("Docment/DeleteDocmentTypes", deleteType));
            Area6.Fails(100000003, host.Post("Docment/DeleteDocmentTypes", deleteType));
        }

        [Fact]
        public void ChangesReachConnectedClientsAndAWrongTokenIsRefused()
        {
            string token = Area6.Login(host, out int userId);
            using (var client = new TcpClient(host.Ip, host.Port + 1) { ReceiveTimeout = 10000 })
            {
                var reader = new StreamReader(client.GetStream(), Encoding.UTF8);
                byte[] hello = Encoding.UTF8.GetBytes("FF01" + userId + "\n");
                client.GetStream().Write(hello, 0, hello.Length);
                Thread.Sleep(1000);
                Area6.Ok(host.Post("Docment/AddDocmentType", new { Token = token, Data = new { TypeName = Area6.New("t") } }));
                string line;
                while ((line = reader.ReadLine()) != "FF0F01")
                    Assert.NotNull(line);
            }
            Area6.Fails(100000005, host.Get("Docment/GetAllDocmentTypes?token=wrong"), "安全验证失败");
            Area6.Fails(100000005, host.Post("Docment/AddDocmentInfo", new { Token = "wrong", Data = new { Name = "x" } }));
        }
    }
}
