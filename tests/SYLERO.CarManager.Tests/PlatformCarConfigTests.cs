using System;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// The tests of car configurations, repair orders, dispatches and returned devices: each
    /// logs in with a new account and calls the actions below api/{prefix}.
    /// </summary>
    public abstract class RepairArea
    {
        protected readonly Host host;
        protected readonly int UserId;
        protected readonly int StaffId;
        protected readonly string Token;
        private readonly string prefix;

        protected RepairArea(Host host, string prefix)
        {
            this.host = host;
            this.prefix = prefix;
            string name = "r" + Key();
            using (var db = host.Db())
            {
                StaffId = db.ExecuteScalar<int>("INSERT INTO StaffInfo (No, Name) VALUES (@Name, @Name); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { Name = name });
                UserId = db.ExecuteScalar<int>("INSERT INTO UserInfo (UserName, PassWord, StaffId) VALUES (@Name, 'pw', @StaffId); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { Name = name, StaffId });
            }
            Token = (string)host.Login(name, "pw")["Message"];
        }

        protected JObject Post(string path, object data, string token = null)
        {
            return host.Post(prefix + path, new { Token = token ?? Token, Data = data, pageIndex = 1, pageSize = 10 });
        }

        protected JObject Get(string pathAndQuery)
        {
            return host.Get(prefix + pathAndQuery + "&token=" + Token);
        }

        public static string Key()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        /// <summary>
        /// A configuration with one system (one hardware inner type holding device deviceId) and
        /// one parameter group.
        /// </summary>
        public static JObject Config(string carNo, int deviceId)
        {
            return JObject.FromObject(new
            {
                CarNo = carNo,
                Bogie = "转向架A",
                TectonicSpeed = 120,
                DateOfProduction = new DateTime(2020, 1, 1),
                PlatformSystemInfos = new[] { new { SystemNo = "S1", SystemName = "制动系统", PlatformSystemInerTypeInfos = new[] { new { Name = "硬件", Type = 0,
                    PlatformSystemDeviceInfos = new[] { new { DeviceId = deviceId, DeviceName = "阀" + deviceId, DeviceNo = "D" + deviceId } } } } } },
                PlatformConfigGorupInfos = new[] { new { Name = "参数", Type = 1, PlatformParameterInfos = new[] { new { ItemName = "压力", ItemValue = "5" } } } }
            });
        }

        public static JToken Device(JToken config)
        {
            return config["PlatformSystemInfos"][0]["PlatformSystemInerTypeInfos"][0]["PlatformSystemDeviceInfos"][0];
        }
    }

    [Collection("host")]
    public class PlatformCarConfigTests : RepairArea
    {
        public PlatformCarConfigTests(Host host) : base(host, "PlatformCarConfig/")
        {
        }

        JObject Status(JToken config, int status)
        {
            return Post("ChangePlatformCarConfigInfoStatus", new { Id = (int)config["Id"], CurrentStatus = (int)config["Status"], Status = status, LoginStaffId = StaffId, RebackReason = "" });
        }

        [Fact]
        public void ConfigurationsAddedFoundModifiedAndDeleted()
        {
            string key = Key();
            int first = (int)Post("AddPlatformCarConfig", Config(key + "1", 1))["Data"];
            int second = (int)Post("AddPlatformCarConfig", Config(key + "2", 2))["Data"];

            var page = Get("GetPlatformCarConfigsByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&carId=0&staffId=0");
            Assert.Equal(2, (int)page["totalCount"]);
            Assert.Equal(second, (int)Post("GetPlatformCarConfigsByPage", new { CarNo = key + "2" })["Data"].Single()["Id"]);

            var config = Get("GetPlatformCarConfigById?id=" + first)["Data"];
            Assert.Equal("阀1", (string)Device(config)["DeviceName"]);
            Assert.Equal("5", (string)config["PlatformConfigGorupInfos"][0]["PlatformParameterInfos"][0]["ItemValue"]);
            Assert.Equal(first, (int)Get("GetPlatformConfigByCarNo?carNo=" + key + "1")["Data"]["Id"]);

            config["Bogie"] = "转向架B";
            Device(config)["DeviceName"] = "阀1改";
            Assert.Equal(0, (int)Post("ModifyPlatformCarConfig", config)["Code"]);
            Assert.Equal(0, (int)Post("AddPlatformSystem", new { PlatformCarConfigId = first, SystemName = "供电系统", Extend = 3 })["Code"]);
            config = Get("GetPlatformCarConfigById?id=" + first)["Data"];
            Assert.Equal("转向架B", (string)config["Bogie"]);
            Assert.Equal(new[] { "制动系统", "供电系统" }, config["PlatformSystemInfos"].Select(s => (string)s["SystemName"]));
            Assert.Equal("阀1改", (string)Device(config)["DeviceName"]);

            Assert.Equal(0, (int)Post("DeletePlatformCarConfig", page["Data"])["Code"]);
            Assert.Equal(100000003, (int)Get("GetPlatformCarConfigById?id=" + first)["Code"]);
            Assert.Equal(0, (int)Get("GetPlatformCarConfigsByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&carId=0&staffId=0")["totalCount"]);
        }

        [Fact]
        public void ApprovalKeepsTheApprovedVersionAsHistoryWhenModified()
        {
            string key = Key();
            int id = (int)Post("AddPlatformCarConfig", Config(key, 7))["Data"];
            var config = Get("GetPlatformCarConfigById?id=" + id)["Data"];
            Assert.Equal(0, (int)Status(config, 1)["Code"]);
            Assert.Equal(100000003, (int)Status(config, 1)["Code"]);

            config = Get("GetPlatformCarConfigById?id=" + id)["Data"];
            Assert.Equal(0, (int)Post("ModifyPlatformCarConfig", config)["Code"]);
            Assert.Equal(0, (int)Get("GetHistoryPlatformConfigsByPage?pageIndex=1&pageSize=10&keyWord=&platformConfigId=" + id)["totalCount"]);
            Assert.Equal(0, (int)Get("GetPlatformConfigsOfAgreedByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&carId=0&staffId=0")["totalCount"]);

            Assert.Equal(0, (int)Status(config, 2)["Code"]);
            config = Get("GetPlatformCarConfigById?id=" + id)["Data"];
            Assert.Equal(StaffId, (int)config["ApproveId"]);
            Assert.Equal(id, (int)Post("GetPlatformConfigsOfAgreedByPage", new { CarNo = key })["Data"].Single()["Id"]);
            Device(config)["DeviceName"] = "新阀";
            Assert.Equal(0, (int)Post("ModifyPlatformCarConfig", config)["Code"]);

            var history = Get("GetHistoryPlatformConfigsByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&platformConfigId=" + id)["Data"].Single();
            Assert.Equal(id, (int)Post("GetHistoryPlatformConfigsByPage", new { CarNo = key })["Data"].Single()["HistoryPlatformCarConfigInfoId"]);
            Assert.Equal("阀7", (string)Device(Get("GetHistoryPlatformCarConfigInfoById?historyId=" + history["Id"])["Data"])["DeviceName"]);
            Assert.Equal("阀7", (string)Device(Get("GetNearestHistoryPlatformCarConfigInfo?platformConfigId=" + id)["Data"])["DeviceName"]);
            Assert.Equal("新阀", (string)Device(Get("GetPlatformCarConfigById?id=" + id)["Data"])["DeviceName"]);
        }

        [Fact]
        public void DuplicateCarNumbersUnknownIdsAndWrongTokensAreRefused()
        {
            string key = Key();
            int first = (int)Post("AddPlatformCarConfig", Config(key + "1", 1))["Data"];
            Post("AddPlatformCarConfig", Config(key + "2", 1));
            Assert.Equal(100000003, (int)Post("AddPlatformCarConfig", Config(key + "1", 1))["Code"]);
            var config = Get("GetPlatformCarConfigById?id=" + first)["Data"];
            config["CarNo"] = key + "2";
            Assert.Equal(100000003, (int)Post("ModifyPlatformCarConfig", config)["Code"]);

            Assert.Equal(100000003, (int)Post("DeletePlatformCarConfig", new[] { new { Id = first }, new { Id = -1 } })["Code"]);
            Assert.Equal(0, (int)Get("GetPlatformCarConfigById?id=" + first)["Code"]);
            Assert.Equal(100000003, (int)Get("GetNearestHistoryPlatformCarConfigInfo?platformConfigId=" + first)["Code"]);
            Assert.Equal(100000003, (int)Post("AddPlatformSystem", new { PlatformCarConfigId = -1, SystemName = "x" })["Code"]);

            Assert.Equal(100000005, (int)Post("AddPlatformCarConfig", Config(key + "3", 1), "wrong")["Code"]);
            Assert.Equal(100000005, (int)host.Get("PlatformCarConfig/GetPlatformCarConfigById?id=" + first + "&token=wrong")["Code"]);
        }
    }

    [Collection("host")]
    public class RepairPlatformCarInfoConfigTests : RepairArea
    {
        public RepairPlatformCarInfoConfigTests(Host host) : base(host, "RepairPlatformCarInfoConfig/")
        {
        }

        [Fact]
        public void RepairConfigurationSavedReadApprovedAndListed()
        {
            string key = Key();
            int configId = (int)host.Post("PlatformCarConfig/AddPlatformCarConfig", new { Token = Token, Data = Config(key, 3) })["Data"];
            var config = host.Get("PlatformCarConfig/GetPlatformCarConfigById?id=" + configId + "&token=" + Token)["Data"];
            int orderId = new Random().Next(1000000, int.MaxValue);
            config["RepairOrderOrTaskId"] = orderId;
            config["Type"] = 0;
            config["PlatformCarInfoConfigId"] = configId;
            config["RepairStaffId"] = StaffId;
            config["RepairDate"] = new DateTime(2026, 3, 1);
            Device(config)["DeviceName"] = "修后阀";
            Assert.True((int)Post("SaveRepairPlatformCarInfoConfigInfo", config)["Data"] > 0);
            Device(config)["DeviceName"] = "再修阀";
            Assert.Equal(0, (int)Post("SaveRepairPlatformCarInfoConfigInfo", config)["Code"]);

            string query = "GetRepairPlatformCarInfoConfigInfo?repairOrderOrTaskId=" + orderId + "&type=";
            var saved = Get(query + 0)["Data"];
            Assert.Equal("再修阀", (string)Device(saved)["DeviceName"]);
            Assert.Equal(key, (string)saved["CarNo"]);
            Assert.Equal("阀3", (string)Device(host.Get("PlatformCarConfig/GetPlatformCarConfigById?id=" + configId + "&token=" + Token)["Data"])["DeviceName"]);

            var approve = new { RepairOrderOrTaskId = orderId, Type = 0, CurrentStatus = 0, Status = 2, LoginStaffId = StaffId };
            Assert.Equal(0, (int)Post("ChangeRepairPlatformCarInfoStatus", approve)["Code"]);
            Assert.Equal(100000003, (int)Post("ChangeRepairPlatformCarInfoStatus", approve)["Code"]);
            var page = Get("GetRepairPlatformCarInfoConfigInfosOfRepairBypage?pageIndex=1&pageSize=10&platformConfigId=" + configId);
            Assert.Equal(2, (int)page["Data"].Single()["Status"]);
            Assert.Equal(StaffId, (int)page["Data"].Single()["RepairApproveStaffId"]);

            Assert.Equal(100000003, (int)Get(query + 1)["Code"]);
            Assert.Equal(100000003, (int)Post("ChangeRepairPlatformCarInfoStatus", new { RepairOrderOrTaskId = orderId, Type = 1 })["Code"]);
            Assert.Equal(100000003, (int)Post("SaveRepairPlatformCarInfoConfigInfo", config, "wrong")["Code"]);
        }
    }
}
