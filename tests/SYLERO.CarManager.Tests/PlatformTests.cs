/*
 * Integration tests of platform cars and platform types that call the host directly with the token
 * envelope and check the answers through the Area6 helpers. One test takes a type and two cars
 * through adding, paging, modification and deletion, including the rule that a type cannot be
 * deleted while cars of it exist. The other test checks duplicate names, unknown ids and wrong
 * tokens.
 */
using System.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class PlatformTests
    {
        readonly Host host;

        public PlatformTests(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Builds a whole AddPlatform or ModifyPlatform request: Id 0 for a new car, a number
        /// derived from the name as name + "-no", and fixed dates sent as ISO strings.
        /// </summary>
        private object Platform(string token, int id, string name, int typeId)
        {
            return new { Token = token, Data = new { Id = id, No = name + "-no", Name = name, TypeId = typeId, Model = "M1", PlatPurchaseDate = "2020-05-01T00:00:00", RepairDay = "2021-05-01T00:00:00" } };
        }

        [Fact]
        public void PlatformCarsAndTheirTypesAreAddedPagedModifiedAndDeleted()
        {
            string token = Area6.Login(host, out _);
            // The key from Area6.New tags the type and car names, so the keyword page holds only
            // this test's two cars.
            string key = Area6.New("pc");
            // The value Area6.Ok returns for AddPlatformType is used as the new type's id.
            int typeId = (int)Area6.Ok(host.Post("PlatformType/AddPlatformType", new { Token = token, Data = new { TypeName = key + "-type" } }));
            Area6.Ok(host.Post("PlatformType/ModifyPlatformType", new { Token = token, Data = new { Id = typeId, TypeName = key + "-type2" } }));
            Assert.Equal(key + "-type2", (string)Area6.Ok(host.Get("PlatformType/GetPlatformTypeById?id=" + typeId + "&token=" + token))["TypeName"]);
            Assert.Contains(Area6.Ok(host.Get("PlatformType/GetAllPlatformTypes?token=" + token)), t => (int)t["Id"] == typeId);

            Area6.Ok(host.Post("Platform/AddPlatform", Platform(token, 0, key + "a", typeId)));
            Area6.Ok(host.Post("Platform/AddPlatform", Platform(token, 0, key + "b", typeId)));
            var page = host.Get("Platform/GetPlatformsByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&typeId=" + typeId + "&token=" + token);
            Assert.Equal(2, (int)page["totalCount"]);
            // Filtering by a posted TypeId also counts two, because only this test's cars have the
            // new type.
            Assert.Equal(2, (int)host.Post("Platform/GetPlatformsByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { TypeId = typeId } })["totalCount"]);
            var first = Area6.Ok(page)[0];
            // Page rows carry the type's current name, the one set by ModifyPlatformType.
            Assert.Equal(key + "-type2", (string)first["PlatTypeName"]);
            int id = (int)first["Id"];

            Area6.Ok(host.Post("Platform/ModifyPlatform", Platform(token, id, key + "c", typeId)));
            var car = Area6.Ok(host.Get("Platform/GetPlatformById?id=" + id + "&token=" + token));
            Assert.Equal(key + "c", (string)car["Name"]);
            // The date is compared as its compact JSON text with the quotes trimmed, which checks
            // the exact stored form.
            Assert.Equal("2020-05-01T00:00:00", car["PlatPurchaseDate"].ToString(Newtonsoft.Json.Formatting.None).Trim('"'));
            var byType = Area6.Ok(host.Get("PlatformType/GetPlatformCarInfoByTypeId?typeId=" + typeId + "&token=" + token));
            // The by-type list holds the modified car c and car b, in that order.
            Assert.Equal(new[] { key + "c", key + "b" }, byType.Select(c => (string)c["Name"]));

            // A type is kept while platform cars of it exist.
            var deleteType = new { Token = token, Data = new[] { new { Id = typeId } } };
            Area6.Fails(100000003, host.Post("PlatformType/DeletePlatformType", deleteType), "请先删除子节点");
            // Deleting both cars by the ids from the by-type list frees the type, which can then
            // be deleted and can no longer be read.
            Area6.Ok(host.Post("Platform/DeletePlatform", new { Token = token, Data = byType.Select(c => new { Id = (int)c["Id"] }).ToArray() }));
            Area6.Fails(100000003, host.Get("Platform/GetPlatformById?id=" + id + "&token=" + token), "没有找到Id为" + id);
            Area6.Ok(host.Post("PlatformType/DeletePlatformType", deleteType));
            Area6.Fails(100000003, host.Get("PlatformType/GetPlatformTypeById?id=" + typeId + "&token=" + token));
        }

        [Fact]
        public void DuplicatesUnknownIdsAndWrongTokensAreRefused()
        {
            string token = Area6.Login(host, out _);
            string name = Area6.New("pc");
            // These cars use TypeId 0. Adding the same name twice is refused with a message naming
            // it, and duplicate type names are refused the same way.
            Area6.Ok(host.Post("Platform/AddPlatform", Platform(token, 0, name, 0)));
            Area6.Fails(100000003, host.Post("Platform/AddPlatform", Platform(token, 0, name, 0)), "已经存在名称为" + name);
            Area6.Fails(100000003, host.Post("Platform/DeletePlatform", new { Token = token, Data = new[] { new { Id = -1 } } }), "没找到id为-1的平台车");
            Area6.Ok(host.Post("PlatformType/AddPlatformType", new { Token = token, Data = new { TypeName = name } }));
            Area6.Fails(100000003, host.Post("PlatformType/AddPlatformType", new { Token = token, Data = new { TypeName = name } }), name);
            Area6.Fails(100000003, host.Post("PlatformType/DeletePlatformType", new { Token = token, Data = new[] { new { Id = -1 } } }), "没找到id为-1");

            // A wrong token is refused with 100000005 for GET and POST.
            Area6.Fails(100000005, host.Get("Platform/GetPlatformsByPage?pageIndex=1&pageSize=10&keyWord=&typeId=0&token=wrong"));
            Area6.Fails(100000005, host.Post("PlatformType/AddPlatformType", new { Token = "wrong", Data = new { TypeName = name + "x" } }));
        }
    }
}
