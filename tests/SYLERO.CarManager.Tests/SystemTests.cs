/*
 * Exercises the System and SystemType controllers through the Area6 helpers, which supply the
 * token, unique keys, a staff row and the Ok and Fails assertions. The first test follows one
 * system from add through paging, modification with a kept history entry, submission, approval
 * naming the approver, and deletion. The second checks that duplicate numbers or names, unknown
 * ids and wrong tokens are refused with code 100000003 or 100000005. System builds the request
 * body both tests post, so each system's name and remark derive from its number and Id.
 */
using System.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class SystemTests
    {
        readonly Host host;

        public SystemTests(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Id 0 is passed for adds; for a modify it names the row to change. With no = "k" and id =
        /// 5, the body has Name "k-name" and ReviseRemark "r5".
        /// </summary>
        private object System(string token, int id, string no, int typeId, int staffId)
        {
            return new { Token = token, Data = new { Id = id, No = no, Name = no + "-name", Model = "X", TypeId = typeId, DefinePersonId = staffId, IsEnable = true, ReviseRemark = "r" + id } };
        }

        [Fact]
        public void SystemsAreAddedPagedModifiedWithHistoryApprovedAndDeleted()
        {
            string token = Area6.Login(host, out _);
            string key = Area6.New("sys");
            int staffId = Area6.Staff(host, key + "-staff");
            // AddSystemType answers the new type's Id. The type is renamed before use, so the
            // paging below must show the new name.
            int typeId = (int)Area6.Ok(host.Post("SystemType/AddSystemType", new { Token = token, Data = new { TypeName = key + "-type" } }));
            Area6.Ok(host.Post("SystemType/ModifySystemType", new { Token = token, Data = new { Id = typeId, TypeName = key + "-type2" } }));
            Assert.Contains(Area6.Ok(host.Get("SystemType/GetSystemTypes?token=" + token)), t => (string)t["TypeName"] == key + "-type2");

            int id = (int)Area6.Ok(host.Post("System/AddSystemInfo", System(token, 0, key + "a", typeId, staffId)));
            int other = (int)Area6.Ok(host.Post("System/AddSystemInfo", System(token, 0, key + "b", typeId, staffId)));
            // Filters by key, type and staff together; both systems match.
            string query = "pageIndex=1&pageSize=10&keyWord=" + key + "&typeId=" + typeId + "&staffId=" + staffId + "&token=" + token;
            var page = host.Get("System/GetSystemInfosByPage?" + query);
            Assert.Equal(2, (int)page["totalCount"]);
            Assert.Equal(key + "-type2", (string)Area6.Ok(page)[0]["TypeName"]);
            Assert.Equal(key + "-staff", (string)Area6.Ok(page)[0]["DefinePersonName"]);

            // Changes No from key + "a" to key + "c"; the earlier row is kept as the single
            // history entry read below.
            Area6.Ok(host.Post("System/ModifySystemInfo", System(token, id, key + "c", typeId, staffId)));
            Assert.Equal(key + "c", (string)Area6.Ok(host.Get("System/GetSystemInfoById?id=" + id + "&token=" + token))["No"]);
            var history = host.Get("System/GetHistorySystemInfosBySystemId?pageIndex=1&pageSize=10&key=&systemId=" + id + "&token=" + token);
            var old = Area6.Ok(history).Single();
            Assert.Equal(key + "a", (string)old["No"]);
            Assert.Equal(id, (int)old["SystemId"]);
            Assert.Equal(key + "a", (string)Area6.Ok(host.Get("System/GetNearHistorySystemInfo?systemId=" + id + "&token=" + token))["No"]);
            Assert.Equal(key + "a", (string)Area6.Ok(host.Get("System/GetHistorySystemInfoById?id=" + (int)old["Id"] + "&token=" + token))["No"]);

            // Another manager sees a system once it is submitted; the approval names the approver.
            string manager = "pageIndex=1&pageSize=10&keyWord=" + key + "&typeId=0&staffId=-1&token=" + token;
            // The manager view, with typeId 0 and staffId -1, shows nothing until the system is
            // submitted with status 1.
            Assert.Equal(0, (int)host.Get("System/GetSystemInfosByPageOfManager?" + manager)["totalCount"]);
            Area6.Ok(host.Post("System/ChangSystemStatus", new { Token = token, Data = new { Id = id, Status = 1 } }));
            Assert.Equal(id, (int)Area6.Ok(host.Get("System/GetSystemInfosByPageOfManager?" + manager)).Single()["Id"]);
            // Status 2 with ApproverId approves the system; the read-back gives Status 2 and the
            // approver's staff name.
            Area6.Ok(host.Post("System/ChangSystemStatus", new { Token = token, Data = new { Id = id, Status = 2, ApproverId = staffId } }));
            var agreed = Area6.Ok(host.Get("System/GetSystemInfoById?id=" + id + "&token=" + token));
            Assert.Equal(2, (int)agreed["Status"]);
            Assert.Equal(key + "-staff", (string)agreed["AppriverName"]);

            // Both systems are deleted in one call; afterwards paging finds none and the history
            // lookup fails.
            Area6.Ok(host.Post("System/DeleteSystemInfo", new { Token = token, Data = new[] { new { Id = id }, new { Id = other } } }));
            Assert.Equal(0, (int)host.Get("System/GetSystemInfosByPage?" + query)["totalCount"]);
            Area6.Fails(100000003, host.Get("System/GetNearHistorySystemInfo?systemId=" + id + "&token=" + token));
            // The type is deleted last, after the systems that used it.
            Area6.Ok(host.Post("SystemType/DeleteSystemType", new { Token = token, Data = new[] { new { Id = typeId } } }));
        }

        [Fact]
        public void DuplicatesUnknownIdsAndWrongTokensAreRefused()
        {
            string token = Area6.Login(host, out _);
            string no = Area6.New("sys");
            int id = (int)Area6.Ok(host.Post("System/AddSystemInfo", System(token, 0, no, 0, 0)));
            // The same No is refused on add, and below on modifying a different row to it.
            Area6.Fails(100000003, host.Post("System/AddSystemInfo", System(token, 0, no, 0, 0)), "已经存在编号为" + no);
            int other = (int)Area6.Ok(host.Post("System/AddSystemInfo", System(token, 0, no + "b", 0, 0)));
            Area6.Fails(100000003, host.Post("System/ModifySystemInfo", System(token, other, no, 0, 0)), "已经存在编号为" + no);
            Area6.Fails(100000003, host.Get("System/GetSystemInfoById?id=-1&token=" + token), "没有找到Id为-1的系统");
            // One unknown Id in the list makes the call fail with a message naming -1.
            Area6.Fails(100000003, host.Post("System/DeleteSystemInfo", new { Token = token, Data = new[] { new { Id = id }, new { Id = -1 } } }), "没找到id为-1的系统");
            Area6.Fails(100000003, host.Post("System/ChangSystemStatus", new { Token = token, Data = new { Id = -1, Status = 1 } }));

            Area6.Ok(host.Post("SystemType/AddSystemType", new { Token = token, Data = new { TypeName = no } }));
            Area6.Fails(100000003, host.Post("SystemType/AddSystemType", new { Token = token, Data = new { TypeName = no } }), "已经存在名称为" + no);
            // Renaming a type that does not exist fails, and an unknown type gives an empty
            // software list.
            Area6.Fails(100000003, host.Post("SystemType/ModifySystemType", new { Token = token, Data = new { Id = -1, TypeName = no } }), "已经不存在");
            Area6.Fails(100000003, host.Post("SystemType/DeleteSystemType", new { Token = token, Data = new[] { new { Id = -1 } } }), "没找到id为-1的系统类型");
            Assert.Empty(Area6.Ok(host.Get("SystemType/GetSoftWareInfosByTypeId?typeId=-1&token=" + token)));

            // Wrong tokens are refused with 100000005 on both controllers.
            Area6.Fails(100000005, host.Get("System/GetSystemInfoById?id=" + id + "&token=wrong"));
            Area6.Fails(100000005, host.Get("SystemType/GetSystemTypes?token=wrong"));
        }
    }
}
