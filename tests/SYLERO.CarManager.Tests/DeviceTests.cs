/*
 * Integration tests for the Device endpoints: device types form a parent and child tree, and
 * models and devices are added, paged by keyword, read, modified and deleted. Refusals for
 * duplicates, unknown ids, stocked devices and bad tokens are checked as well. DeviceArea holds
 * helpers shared with the stock tests: unique numbers, answer checks, and builders for stock
 * orders and devices that return the answer's Data. Factories and stock, which these tests do not
 * create through endpoints, are inserted straight into the database.
 */
using System;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;
using static SYLERO.CarManager.Tests.DeviceArea;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// What the device, stock, statistics and void-order tests share: a logged-in user, unique
    /// numbers, a device.
    /// </summary>
    internal static class DeviceArea
    {
        public static string Login(Host host)
        {
            return Accounts.Token(host);
        }

        public static string No(string prefix)
        {
            // Appends the first 12 hex digits of a new GUID, so No("dev") gives dev plus 12 hex
            // characters and a keyword search finds only this test's rows.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Returns the answer so a call can go on to index its Data.
        /// </summary>
        public static JObject Ok(JObject answer)
        {
            Assert.True((int)answer["Code"] == 0, answer.ToString());
            return answer;
        }

        /// <summary>
        /// Code defaults to 100000003, the one the tests expect for refused input; the message is
        /// matched as a substring and only when given.
        /// </summary>
        public static void Fails(JObject answer, string message = null, int code = 100000003)
        {
            Assert.Equal(code, (int)answer["Code"]);
            if (message != null)
                Assert.Contains(message, (string)answer["Message"]);
        }

        /// <summary>
        /// One material line whose single detail line stores the whole quantity at position A-1,
        /// priced at 10.
        /// </summary>
        public static JToken AddIn(Host host, string token, string no, string applicant, int device, int num)
        {
            return Ok(host.Post("Stock/AddInStorageOrder", new
            {
                Token = token,
                Data = new
                {
                    No = no, OrderName = "order", ApplicatUserNo = applicant, ApplicatDate = DateTime.Now,
                    Materials = new[] { new { DeviceId = device, Num = num, Price = 10m, 入库明细 = new[] { new { DeviceId = device, Num = num, Position = "A-1" } } } }
                }
            }))["Data"];
        }

        /// <summary>
        /// Each order gets a fresh out number; contract and customer stay null unless given.
        /// </summary>
        public static JToken AddOut(Host host, string token, string applicant, int device, int num, string project = "P", string contract = null, string customer = null)
        {
            return Ok(host.Post("Stock/AddOutStorageOrder", new
            {
                Token = token,
                Data = new { No = No("out"), ApplicatUserNo = applicant, ProjectNo = project, ProjectName = "name" + project, ContractNo = contract, CustomerNo = customer, OutPersonName = "Carl", DateTime = DateTime.Now, OutMaterials = new[] { new { DeviceId = device, Num = num } } }
            }))["Data"];
        }

        /// <summary>
        /// Sends the order with a new status to Stock/action, as a client does.
        /// </summary>
        public static JObject Change(Host host, string token, string action, JToken order, int statue)
        {
            // This changes the caller's order object too, so a later post of the same object
            // carries this status.
            order["Statue"] = statue;
            return host.Post("Stock/" + action, new { Token = token, Data = (object)order });
        }

        public static int AddDevice(Host host, string token, string no, int typeId = 0)
        {
            return (int)Ok(host.Post("Device/AddDeviceInfo", new { Token = token, Data = new { No = no, Name = "name" + no, Model = "M", TypeId = typeId, Unit = "pcs" } }))["Data"];
        }
    }

    [Collection("host")]
    public class DeviceTests
    {
        readonly Host host;
        readonly string token;

        /// <summary>
        /// xUnit makes a new instance for each test, so each test logs in once.
        /// </summary>
        public DeviceTests(Host host)
        {
            this.host = host;
            token = Login(host);
        }

        JObject Post(string action, object data)
        {
            return host.Post("Device/" + action, new { Token = token, Data = data });
        }

        [Fact]
        public void TypesModelsAndDevicesAreAddedReadModifiedAndDeleted()
        {
            string name = No("type");
            int root = (int)Ok(Post("AddDeviceType", new { TypeName = name }))["Data"];
            int child = (int)Ok(Post("AddDeviceType", new { TypeName = name + "c", ParentId = root }))["Data"];
            // The child shows up in the full list with the root as its parent.
            Assert.Contains(Ok(host.Get("Device/GetAllDeviceTypes?token=" + token))["Data"], t => (int)t["Id"] == child && (int)t["ParentId"] == root);
            Ok(Post("ModyfyDeviceType", new { Id = child, TypeName = name + "x", ParentId = root }));
            Assert.Equal(name + "x", (string)Ok(host.Get("Device/GetDeviceTypeById?id=" + child + "&token=" + token))["Data"]["TypeName"]);

            string model = No("model");
            Ok(Post("AddDeviceModel", new { ModelName = model + "a" }));
            Ok(Post("AddDeviceModel", new { ModelName = model + "b" }));
            var models = Ok(host.Get("Device/GetDeviceModelsByPage?pageIndex=1&pageSize=10&keyWord=" + model + "&token=" + token));
            // Both models share the random prefix, so the keyword matches exactly these two.
            Assert.Equal(2, (int)models["totalCount"]);
            int modelId = (int)models["Data"][0]["Id"];
            Ok(Post("ModyfyDeviceModel", new { Id = modelId, ModelName = model + "c" }));
            Assert.Equal(model + "c", (string)Ok(host.Get("Device/GetDeviceModelById?id=" + modelId + "&token=" + token))["Data"]["ModelName"]);
            Ok(Post("DeleteDeviceModel", new[] { new { Id = modelId } }));
            // Once deleted, reading the model by id fails with the default code.
            Fails(host.Get("Device/GetDeviceModelById?id=" + modelId + "&token=" + token));

            string no = No("dev");
            int factory;
            // No factory endpoint is used here, so the factory row is inserted directly for the
            // device to link to.
            using (var db = host.Db())
                factory = db.ExecuteScalar<int>("INSERT INTO FactoryInfo (FactoryNo, FactoryName) VALUES ('F1', 'Works'); SELECT CAST(SCOPE_IDENTITY() AS INT)");
            int first = (int)Ok(Post("AddDeviceInfo", new { No = no + "a", Name = "pump", TypeId = child, FactoryId = factory, DeviceFactoryInfos = new[] { new { FactoryId = factory } } }))["Data"];
            int second = AddDevice(host, token, no + "b", child);
            var page = Ok(host.Get("Device/GetDevicesByPage?pageIndex=1&pageSize=10&keyWord=" + no + "&typeId=" + child + "&token=" + token));
            Assert.Equal(2, (int)page["totalCount"]);
            var device = Ok(host.Get("Device/GetDeviceInfoByNo?no=" + no + "a&token=" + token))["Data"];
            Assert.Equal(name + "x", (string)device["TypeName"]);
            Assert.Equal("Works", (string)device["DeviceFactoryInfos"][0]["FactoryName"]);
            Assert.Equal(2, Ok(host.Get("Device/GetDeviceInfoByTypeId?typeId=" + child + "&token=" + token))["Data"].Count());
            Ok(Post("ModifyDeviceInfo", new { Id = first, No = no + "a", Name = "valve", TypeId = child }));
            device = Ok(host.Get("Device/GetDeviceInfoById?id=" + first + "&token=" + token))["Data"];
            Assert.Equal("valve", (string)device["Name"]);
            // The modify sent no factory list and the device comes back with none, so the links
            // are replaced by what is posted.
            Assert.Empty(device["DeviceFactoryInfos"]);

            // A type whose sub-type has devices stays; without devices it goes with its sub-types.
            Fails(Post("DeleteDeviceType", new[] { new { Id = root } }), "不能删除");
            Ok(Post("DeleteDeviceInfo", new[] { new { Id = first }, new { Id = second } }));
            Fails(host.Get("Device/GetDeviceInfoById?id=" + first + "&token=" + token));
            // With the child's devices gone, deleting the root succeeds and takes the child with
            // it.
            Ok(Post("DeleteDeviceType", new[] { new { Id = root } }));
            Fails(host.Get("Device/GetDeviceTypeById?id=" + child + "&token=" + token));
        }

        [Fact]
        public void DuplicatesUnknownIdsStockedDevicesAndWrongTokensAreRefused()
        {
            string no = No("dup");
            int device = AddDevice(host, token, no);
            Fails(Post("AddDeviceInfo", new { No = no }), "已经存在编号为" + no);
            Ok(Post("AddDeviceType", new { TypeName = no }));
            Fails(Post("AddDeviceType", new { TypeName = no }), "已将存在名为" + no);
            Ok(Post("AddDeviceModel", new { ModelName = no }));
            Fails(Post("AddDeviceModel", new { ModelName = no }), "已将存在名为" + no);
            Fails(Post("DeleteDeviceInfo", new[] { new { Id = -5 } }), "没找到id为-5的设备");
            Fails(host.Get("Device/GetDeviceInfoByNo?no=none" + no + "&token=" + token), "没有找到编码为");

            using (var db = host.Db())
                db.Execute("INSERT INTO StockInfo (DeviceId, Num) VALUES (@device, 2)", new { device });
            Fails(Post("DeleteDeviceInfo", new[] { new { Id = device } }), "库存中存在该物料的数据");

            // A bad token gives 100000005 for a GET and a POST alike.
            Fails(host.Get("Device/GetAllDeviceTypes?token=wrong"), code: 100000005);
            Fails(host.Post("Device/AddDeviceModel", new { Token = "wrong", Data = new { ModelName = no + "w" } }), code: 100000005);
        }
    }
}
