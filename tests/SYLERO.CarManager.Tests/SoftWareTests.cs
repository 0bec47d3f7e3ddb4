/*
 * Drives the software and software-type endpoints with a token from Area6.Login, wrapping each
 * body as Token plus Data. The first test takes one type and two programs through add, paging,
 * modification with history, and deletion. Programs must go before their type. The second test
 * checks the refusals: a repeated name and version, a repeated type name, unknown ids and a wrong
 * token. Area6.New supplies names unique to the run, so keyword filters match only these records.
 */
using System.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class SoftWareTests
    {
        readonly Host host;

        public SoftWareTests(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Builds the body for AddSoftWare or ModyfySoftWare. Id 0 is used for new records, and
        /// opera fills OperaString, which a modification stores.
        /// </summary>
        private object Software(string token, int id, string name, string version, int typeId, string opera = null)
        {
            return new { Token = token, Data = new { Id = id, Name = name, Version = version, TypeId = typeId, FileSize = 5, Maintenancer = "m", OperaString = opera } };
        }

        [Fact]
        public void SoftwareAndItsTypesAreAddedPagedModifiedWithHistoryAndDeleted()
        {
            string token = Area6.Login(host, out _);
            string key = Area6.New("sw");
            int typeId = (int)Area6.Ok(host.Post("SoftWareType/AddSoftWareType", new { Token = token, Data = new { TypeName = key + "-type" } }));
            Area6.Ok(host.Post("SoftWareType/ModifySoftWareType", new { Token = token, Data = new { Id = typeId, TypeName = key + "-type2" } }));
            Assert.Equal(key + "-type2", (string)Area6.Ok(host.Get("SoftWareType/GetSoftWareTypeById?id=" + typeId + "&token=" + token))["TypeName"]);
            Assert.Contains(Area6.Ok(host.Get("SoftWareType/GetAllSoftWareTypes?token=" + token)), t => (int)t["Id"] == typeId);

            Area6.Ok(host.Post("SoftWare/AddSoftWare", Software(token, 0, key + "a", "1.0", typeId)));
            Area6.Ok(host.Post("SoftWare/AddSoftWare", Software(token, 0, key + "b", "1.0", typeId)));
            // pageSize is 1, so totalCount still reports both matches while Data holds a single
            // row for Single().
            var page = host.Get("SoftWare/GetSoftWaresByPage?pageIndex=1&pageSize=1&keyWord=" + key + "&typeId=" + typeId + "&token=" + token);
            Assert.Equal(2, (int)page["totalCount"]);
            var first = Area6.Ok(page).Single();
            Assert.Equal(key + "-type2", (string)first["TypeName"]);
            Assert.Equal(0, (int)first["IsDelete"]);
            int id = (int)first["Id"];
            Assert.Equal(2, Area6.Ok(host.Get("SoftWareType/GetSoftWareInfosByTypeId?typeId=" + typeId + "&token=" + token)).Count());

            // Changing the version from 1.0 to 2.0 keeps the earlier state as a history entry
            // marked IsHistory.
            Area6.Ok(host.Post("SoftWare/ModyfySoftWare", Software(token, id, key + "a", "2.0", typeId, "升级")));
            var now = Area6.Ok(host.Get("SoftWare/GetSoftWareById?id=" + id + "&token=" + token));
            Assert.Equal("2.0", (string)now["Version"]);
            Assert.Equal("升级", (string)now["OperaString"]);
            var old = Area6.Ok(host.Get("SoftWare/GetHistorySoftWareInfosBysoftId?pageIndex=1&pageSize=10&id=" + id + "&token=" + token)).Single();
            Assert.Equal("1.0", (string)old["Version"]);
            Assert.True((bool)old["IsHistory"]);

            // A type is kept while software of it exists.
            var deleteType = new { Token = token, Data = new[] { new { Id = typeId } } };
            Area6.Fails(100000003, host.Post("SoftWareType/DeleteSoftWareType", deleteType), "删除软件类型失败");
            // Every program of the type is deleted by the ids listed for it. After that, the same
            // type delete succeeds.
            Area6.Ok(host.Post("SoftWare/DeleteSoftWare", new { Token = token, Data = Area6.Ok(host.Get("SoftWareType/GetSoftWareInfosByTypeId?typeId=" + typeId + "&token=" + token)).Select(s => new { Id = (int)s["Id"] }).ToArray() }));
            Area6.Fails(100000003, host.Get("SoftWare/GetSoftWareById?id=" + id + "&token=" + token), "没有找到Id为" + id);
            Area6.Ok(host.Post("SoftWareType/DeleteSoftWareType", deleteType));
            Area6.Fails(100000003, host.Get("SoftWareType/GetSoftWareTypeById?id=" + typeId + "&token=" + token));
        }

        [Fact]
        public void DuplicatesUnknownIdsAndWrongTokensAreRefused()
        {
            string token = Area6.Login(host, out _);
            string name = Area6.New("sw");
            string type = Area6.New("swt");
            // Type 0 is used for all adds. The same name with 1.0 again is refused, while 1.1 is
            // accepted.
            Area6.Ok(host.Post("SoftWare/AddSoftWare", Software(token, 0, name, "1.0", 0)));
            Area6.Fails(100000003, host.Post("SoftWare/AddSoftWare", Software(token, 0, name, "1.0", 0)), "名称为" + name + "、版本为1.0的软件已存在");
            Area6.Ok(host.Post("SoftWare/AddSoftWare", Software(token, 0, name, "1.1", 0)));
            // The second listed row is changed to version 1.0, which would repeat name and
            // version, so the change is refused.
            int id = (int)Area6.Ok(host.Get("SoftWare/GetSoftWaresByPage?pageIndex=1&pageSize=10&keyWord=" + name + "&typeId=0&token=" + token))[1]["Id"];
            Area6.Fails(100000003, host.Post("SoftWare/ModyfySoftWare", Software(token, id, name, "1.0", 0)), "已存在");
            Area6.Fails(100000003, host.Post("SoftWare/DeleteSoftWare", new { Token = token, Data = new[] { new { Id = -1 } } }), "没找到id为-1的软件");

            Area6.Ok(host.Post("SoftWareType/AddSoftWareType", new { Token = token, Data = new { TypeName = type } }));
            // A repeated type name is refused, with a message that contains the name.
            Area6.Fails(100000003, host.Post("SoftWareType/AddSoftWareType", new { Token = token, Data = new { TypeName = type } }), type);
            Area6.Fails(100000003, host.Post("SoftWareType/DeleteSoftWareType", new { Token = token, Data = new[] { new { Id = -1 } } }), "没找到id为-1的软件类型");

            Area6.Fails(100000005, host.Get("SoftWare/GetSoftWareById?id=" + id + "&token=wrong"));
            Area6.Fails(100000005, host.Get("SoftWareType/GetAllSoftWareTypes?token=wrong"));
        }
    }
}
