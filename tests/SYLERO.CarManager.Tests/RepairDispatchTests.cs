using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class RepairDispatchTests : RepairArea
    {
        public RepairDispatchTests(Host host) : base(host, "")
        {
        }

        object Order(string no, int dispatchId, params object[] equipments)
        {
            return new { No = no, Name = "维修" + no, DispatchInfoId = dispatchId, Status = 1, SubmitStaffId = StaffId, SubmitDate = DateTime.Now,
                FileInfos = new[] { new { FileName = "a.jpg", FilePath = "/a.jpg", FileSize = 1.5 } }, RepairEquipmentInfos = equipments };
        }

        [Fact]
        public void RepairOrdersAddedFoundDealtWithAndDeleted()
        {
            string key = Key();
            int dispatchId = new Random().Next(1000000, int.MaxValue);
            int first = (int)Post("RepairOrder/AddRepairOrderInfo", Order(key + "1", dispatchId))["Data"];
            Post("RepairOrder/AddRepairOrderInfo", Order(key + "2", 0));
            Assert.Equal(100000003, (int)Post("RepairOrder/AddRepairOrderInfo", Order(key + "1", 0))["Code"]);
            Assert.True((int)Get("RepairOrder/OrderMaxId?")["Data"] > first);

            var page = Get("RepairOrder/GetRepairOrderInfoByPage?pageIndex=1&pageSize=10&staffId=" + StaffId + "&keyWord=" + key);
            Assert.Equal(2, (int)page["totalCount"]);
            Assert.Equal(key + "2", (string)Post("RepairOrder/QueryRepairOrderInfoByPage", new { No = key + "2" })["Data"].Single()["No"]);
            Assert.Equal(first, (int)Get("RepairOrder/GetRepairOrderInfoByDispatchId?pageIndex=1&pageSize=10&dispatchId=" + dispatchId)["Data"].Single()["Id"]);

            var order = Get("RepairOrder/GetRepairOrderInfoById?id=" + first)["Data"];
            Assert.Equal("a.jpg", (string)order["FileInfos"].Single()["FileName"]);
            order["Contacts"] = "王";
            Assert.True((bool)Post("RepairOrder/ModifyRepairOrderInfo", order)["Data"]);
            order["Status"] = 3;
            order["DealStaffId"] = StaffId;
            order["LoginStaffId"] = StaffId;
            order["DealRemrk"] = "已指派";
            Assert.True((bool)Post("RepairOrder/ChangeStatus", order)["Data"]);
            order = Get("RepairOrder/GetRepairOrderInfoById?id=" + first)["Data"];
            Assert.Equal("王", (string)order["Contacts"]);
            Assert.Equal(3, (int)order["Status"]);
            var recode = Get("RepairOrder/GetRepairOrderDealRecodeInfos?repairOrderId=" + first)["Data"].Single();
            Assert.Equal(3, (int)recode["Status"]);
            Assert.Equal("已指派", (string)recode["Remake"]);
            Assert.StartsWith("r", (string)recode["DealPersonName"]);

            Assert.True((bool)Post("RepairOrder/DeleteRepairOrders", page["Data"])["Data"]);
            Assert.Equal(100000003, (int)Get("RepairOrder/GetRepairOrderInfoById?id=" + first)["Code"]);
            Assert.Equal(100000003, (int)Post("RepairOrder/ModifyRepairOrderInfo", order)["Code"]);
            Assert.Equal(100000005, (int)Post("RepairOrder/AddRepairOrderInfo", Order(key + "3", 0), "wrong")["Code"]);
            Assert.Equal(100000003, (int)host.Get("RepairOrder/GetRepairOrderInfoById?id=1&token=wrong")["Code"]);
        }

        [Fact]
        public void ARepairReplacesTheDeviceInTheCarConfigurationAndKeepsTheOldOne()
        {
            string key = Key();
            int configId = (int)Post("PlatformCarConfig/AddPlatformCarConfig", Config(key, 5))["Data"];
            int typeId = (int)Device(Get("PlatformCarConfig/GetPlatformCarConfigById?id=" + configId)["Data"])["InnerTypeId"];
            var replace = new { Operation = 2, InerTypeId = typeId, ObjId = 5, NewObjId = 6, NewName = "新阀", NewNo = "D6", OldeName = "阀5" };
            var order = JObject.FromObject(Order(key, 0, replace));
            order["PlatCarConfigId"] = configId;
            order["CustomerInfoId"] = 0;
            Assert.Equal(0, (int)Post("RepairOrder/ModifyPlatformConfigByRepairOrderInfo", order)["Code"]);

            var device = Device(Get("PlatformCarConfig/GetPlatformCarConfigById?id=" + configId)["Data"]);
            Assert.Equal("新阀", (string)device["DeviceName"]);
            Assert.Equal(6, (int)device["DeviceId"]);
            Assert.Equal("阀5", (string)Device(Get("PlatformCarConfig/GetNearestHistoryPlatformCarConfigInfo?platformConfigId=" + configId)["Data"])["DeviceName"]);
            Assert.Equal(100000003, (int)Post("RepairOrder/ModifyPlatformConfigByRepairOrderInfo", order)["Code"]);
        }

        [Fact]
        public void DispatchesAddedListedDiscussedShieldedAndDeleted()
        {
            string key = Key();
            int first = (int)Post("Dispatch/AddDispatchOfRepair", new { Title = key + "制动异响", StaffId = StaffId, Grade = 1,
                DispatchImageInfos = new[] { new { FileName = "p.png", FilePath = "/p.png", UpPersonId = StaffId } } })["Data"];
            int second = (int)Post("Dispatch/AddDispatchOfRepair", new { Title = key + "车门故障", StaffId = StaffId })["Data"];
            using (var db = host.Db())
                db.Execute("INSERT INTO DispatchInfo (Title, StaffId, Type, IsShield) VALUES (@Title, 0, 3, 0)", new { Title = key + "维护" });

            var page = Get("Dispatch/GetDispatchsOfRepairBypage?pageIndex=1&pageSize=10&keWord=" + key + "&staffId=" + StaffId);
            Assert.Equal(2, (int)page["totalCount"]);
            var dispatch = (JObject)Post("Dispatch/QueryDispatchsOfRepairBypage", new { Title = "制动", StaffId = StaffId })["Data"].Single();
            Assert.Equal("严重", (string)dispatch["strGrade"]);
            Assert.Equal("p.png", (string)dispatch["DispatchImageInfos"].Single()["FileName"]);
            Assert.Equal(key + "维护", (string)Post("Dispatch/GetDispatchsOfPlanBypage", new { Title = key })["Data"].Single()["Title"]);

            dispatch["Difficult"] = "难";
            Assert.Equal(0, (int)Post("Dispatch/ModifyDispatchOfRepair", dispatch)["Code"]);
            dispatch["Status"] = 2;
            dispatch["SolverId"] = StaffId;
            dispatch["SolveOpinion"] = "更换阀门";
            Assert.Equal(0, (int)Post("Dispatch/ChangeDispatchOfRepairStatus", dispatch)["Code"]);
            dispatch = (JObject)Post("Dispatch/QueryDispatchsOfRepairBypage", new { Title = "制动", SolverId = StaffId })["Data"].Single();
            Assert.Equal("难", (string)dispatch["Difficult"]);
            Assert.Equal("更换阀门", (string)dispatch["SolveOpinion"]);

            int opinion = (int)Post("Dispatch/AddDispatchOpinionInfo", new { DispatchInfoId = first, InitiatorId = StaffId, OpinionContent = "先查管路" })["Data"];
            Post("Dispatch/AddDispatchOpinionInfo", new { DispatchInfoId = first, InitiatorId = StaffId, ParentId = opinion, OpinionContent = "已查" });
            var opinions = Get("Dispatch/GetDispatchOpinionInfos?dispatchInfoId=" + first)["Data"];
            Assert.Equal(new[] { "先查管路", "已查" }, opinions.Select(o => (string)o["OpinionContent"]));
            Assert.Equal(0, (int)Post("Dispatch/DeleteDispatchOpinionInfo", new { Id = opinion })["Code"]);
            Assert.Empty(Get("Dispatch/GetDispatchOpinionInfos?dispatchInfoId=" + first)["Data"]);
            Assert.Equal(100000003, (int)Post("Dispatch/DeleteDispatchOpinionInfo", new { Id = opinion })["Code"]);

            Assert.Equal(0, (int)Post("Dispatch/ShieldDispatchInfo", new { Id = second })["Code"]);
            Assert.Equal(first, (int)Get("Dispatch/GetDispatchsOfRepairBypage?pageIndex=1&pageSize=10&keWord=" + key + "&staffId=0")["Data"].Single()["Id"]);
            Assert.Equal(0, (int)Post("Dispatch/DeleteDispatchOfRepair", new { Id = first })["Code"]);
            foreach (var action in new[] { "DeleteDispatchOfRepair", "ModifyDispatchOfRepair", "ChangeDispatchOfRepairStatus", "ShieldDispatchInfo" })
                Assert.Equal(100000003, (int)Post("Dispatch/" + action, new { Id = first })["Code"]);
            Assert.Equal(100000005, (int)Post("Dispatch/AddDispatchOfRepair", new { Title = key }, "wrong")["Code"]);
            Assert.Equal(100000005, (int)host.Get("Dispatch/GetDispatchOpinionInfos?dispatchInfoId=1&token=wrong")["Code"]);
        }

        [Fact]
        public void ReturnedDevicesAreStoredNotifiedAndRepairsCounted()
        {
            string key = Key();
            int fkId = new Random().Next(1000000, int.MaxValue);
            using (var client = new TcpClient(host.Ip, host.Port + 1))
            {
                var stream = client.GetStream();
                var writer = new StreamWriter(stream) { AutoFlush = true };
                writer.Write("FF01" + UserId + "\n");
                System.Threading.Thread.Sleep(500);
                var devices = new[] { new { Type = 1, F_KId = fkId, DeviceName = "阀", DeviceNo = key + "1", Num = 1 }, new { Type = 1, F_KId = fkId, DeviceName = "泵", DeviceNo = key + "2", Num = 2 } };
                Assert.True((bool)Post("RebackDeviceInfo/AddRebackDeviceInfo", devices)["Data"]);
                client.ReceiveTimeout = 10000;
                Assert.Equal("FF1601", new StreamReader(stream).ReadLine());
            }
            string query = "RebackDeviceInfo/GetRebackDeviceInfosByPage?pageIndex=1&pageSize=10&type=1&fkId=" + fkId;
            var page = (JArray)Get(query)["Data"];
            Assert.Equal(new[] { key + "1", key + "2" }, page.Select(d => (string)d["DeviceNo"]));
            page[1]["IsBackToPurchase"] = true;
            Assert.True((bool)Post("RebackDeviceInfo/ModifyRebackDeviceInfo", page)["Data"]);
            Assert.True((bool)Get(query)["Data"][1]["IsBackToPurchase"]);
            Assert.Equal(100000003, (int)Post("RebackDeviceInfo/ModifyRebackDeviceInfo", new[] { new { Id = -1 } })["Code"]);

            var old = new { Operation = 2, ObjId = fkId, OldeName = "旧" + key, OldModel = "M1" };
            Post("RepairOrder/AddRepairOrderInfo", Order(key + "1", 0, old));
            Post("RepairOrder/AddRepairOrderInfo", Order(key + "2", 0, old));
            string statistics = "RebackDeviceInfo/GetRepairStaticInfos?pageIndex=1&pageSize=1000&startTime=2000-01-01&endtime=2100-01-01&statickey=";
            var device = Get(statistics + 3)["Data"].Single(d => (int)d["DeviceId"] == fkId);
            Assert.Equal(2, (int)device["Num"]);
            Assert.Equal("旧" + key, (string)device["DeviceName"]);
            Assert.Equal(0, (int)Get(statistics + 0)["Code"]);
            Assert.Equal(100000003, (int)Get(statistics + 9)["Code"]);
            Assert.Equal(100000005, (int)host.Get(query + "&token=wrong")["Code"]);
        }
    }
}
