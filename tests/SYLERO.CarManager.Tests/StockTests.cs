/*
 * Drives the Stock controller through whole order lifecycles. In orders are added, queried,
 * edited, submitted and confirmed, which raises the device's stock; out orders are submitted,
 * approved and issued, which lowers it. An issue larger than the stock fails without changing it.
 * The Post and Get helpers add the login token taken in the constructor, and StockOf reads the
 * current quantity so each step can be checked against the running total. Status changes go
 * through the shared Change helper, and a change sent from an outdated or deleted order is refused
 * with its own message.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using static SYLERO.CarManager.Tests.DeviceArea;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class StockTests
    {
        const string Range = "&startTime=2000-01-01&endTime=2100-01-01";
        readonly Host host;
        readonly string token;

        public StockTests(Host host)
        {
            this.host = host;
            token = Login(host);
        }

        /// <summary>
        /// Wraps the payload as Data next to the Token, the body shape every Stock POST here uses.
        /// </summary>
        JObject Post(string action, object data)
        {
            return host.Post("Stock/" + action, new { Token = token, Data = data });
        }

        /// <summary>
        /// The query must already contain '?'. For an action with no parameters, pass "Action?" so
        /// the result is "Action?&amp;token=...".
        /// </summary>
        JObject Get(string actionAndQuery)
        {
            return host.Get("Stock/" + actionAndQuery + "&token=" + token);
        }

        /// <summary>
        /// Reads Num from the device's stock record, the quantity the later assertions track.
        /// </summary>
        int StockOf(int device)
        {
            return (int)Ok(Get("GetStorageOrderByDeviceId?deviceId=" + device))["Data"]["Num"];
        }

        [Fact]
        public void InStorageOrdersAreWrittenQueriedAndAddToTheStockWhenConfirmed()
        {
            string applicant = No("s");
            int device = AddDevice(host, token, No("dev"));
            string no = No("in");
            int id = (int)AddIn(host, token, no, applicant, device, 3)["Id"];
            // A second order for the same applicant, numbered no + "b", so the listings below find
            // two orders.
            int other = (int)AddIn(host, token, no + "b", applicant, device, 1)["Id"];
            // Reusing an existing No is refused with a message naming that number.
            Fails(Post("AddInStorageOrder", new { No = no }), "已经存在编号为" + no);

            Assert.Equal(2, (int)Ok(Get("GetInStorageOrdersOfCreatDateByPage?pageIndex=1&pageSize=10&applicatNo=" + applicant + Range))["totalCount"]);
            // Zero by in-storage date, because neither order has been confirmed yet.
            Assert.Equal(0, (int)Ok(Get("GetInStorageOrdersOfInStorDateByPage?pageIndex=1&pageSize=10&applicatNo=" + applicant + Range))["totalCount"]);
            var query = host.Post("Stock/QueryInStorageOrdersByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { No = no } });
            // Two results: the filter on No also finds the order numbered no + "b".
            Assert.Equal(2, (int)Ok(query)["totalCount"]);

            var order = Ok(Get("GetInStorageOrderById?id=" + id))["Data"];
            int material = (int)order["Materials"][0]["Id"];
            order["OrderName"] = "renamed";
            Ok(Post("ModifyInStorageOrder", order));
            order = Ok(Get("GetInStorageOrderById?id=" + id))["Data"];
            Assert.Equal("renamed", (string)order["OrderName"]);
            // After the header edit the single material keeps its Id, so modifying the order does
            // not recreate its materials.
            Assert.Equal(material, (int)order["Materials"].Single()["Id"]);
            Assert.Equal("A-1", (string)order["Materials"][0]["入库明细"].Single()["Position"]);

            // Submitted once; a second submit finds the status changed (3); confirming adds 3.
            Ok(Change(host, token, "ChangeInStorageStaue", order, 1));
            Fails(Change(host, token, "ChangeInStorageStaue", order, 1), "该入库单状态已经被他人修改");
            // Only the submitted order (status 1) of this applicant matches; the other was never
            // submitted.
            var submitted = host.Post("Stock/StorageQueryInStorages", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { Statue = 1, ApplicatUserNo = applicant } });
            Assert.Equal(id, (int)Ok(submitted)["Data"].Single()["Id"]);
            Ok(Change(host, token, "ChangeInStorageStaue", order, 3));
            // Confirming adds the order's 3 units to a stock that started at 0.
            Assert.Equal(3, StockOf(device));
            // The log is expected to hold one entry for the submit and one for the confirm, each
            // naming the order number.
            Assert.Contains("提交了一个入库单号为" + no + "的入库申请", host.Log());
            Assert.Contains("确认了一个入库单号为" + no + "的入库申请", host.Log());

            // The devices it brought in, one record each: scrapping one takes it from the stock.
            var records = Ok(Get("GetResDeviceStockExtendByInMaterialInfoId?inMaterialInfoId=" + material))["Data"];
            // One record per unit brought in: the confirmed quantity of 3 gives 3 records.
            Assert.Equal(3, records.Count());
            records[0]["DeviceCode"] = "SN1";
            records[0]["IsScrap"] = true;
            // Saving the record with IsScrap true also stores its new code, and the stock drops
            // from 3 to 2.
            Ok(Post("ModifyDeviceStockExtend", records[0]));
            Assert.Equal("SN1", (string)Ok(Get("GetResDeviceStockExtendByInMaterialInfoId?inMaterialInfoId=" + material))["Data"][0]["DeviceCode"]);
            Assert.Equal(2, StockOf(device));
            // A new record for the same material adds one back: 2 + 1 = 3.
            Ok(Post("AddDeviceStockExtend", new { DeviceId = device, InStorageId = id, InMaterialInfoId = material, DeviceCode = "SN4" }));
            Assert.Equal(3, StockOf(device));

            // ChangeIsInput answers true in Data, and the flag is then read back from the order.
            Assert.True((bool)Ok(Post("ChangeIsInput", new { Id = id, IsInput = true }))["Data"]);
            Assert.True((bool)Ok(Get("GetInStorageOrderById?id=" + id))["Data"]["IsInput"]);

            // A deleted order: gone for readers, and its status change answers 2.
            var deleted = Ok(Get("GetInStorageOrderById?id=" + other))["Data"];
            // Delete takes a list of Ids. Afterwards a read fails, and a status change sent from
            // the earlier copy gets the deleted message rather than the changed one.
            Ok(Post("DeleteInStorageOrder", new[] { new { Id = other } }));
            Fails(Get("GetInStorageOrderById?id=" + other), "没有找到Id为" + other);
            Fails(Change(host, token, "ChangeInStorageStaue", deleted, 1), "该入库单已经被他人删除");
        }

        [Fact]
        public void OutStorageOrdersTakeFromTheStockWhenIssuedAndFailWhenItIsShort()
        {
            string applicant = No("s");
            int device = AddDevice(host, token, No("dev"));
            var stocked = AddIn(host, token, No("in"), applicant, device, 3);
            Ok(Change(host, token, "ChangeInStorageStaue", stocked, 1));
            Ok(Change(host, token, "ChangeInStorageStaue", stocked, 3));
            // After confirmation the device has a single stock row holding 3.
            var stock = host.Post("Stock/QueryStorageOrdersByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { DeviceId = device } });
            Assert.Equal(3, (int)Ok(stock)["Data"].Single()["Num"]);

            var order = AddOut(host, token, applicant, device, 2);
            // Asks for 5 units against a stock of 3; this order is kept to show the refused issue
            // later.
            var shortOrder = AddOut(host, token, applicant, device, 5);
            // Searching by the order's No returns just this order.
            Assert.Equal((int)order["Id"], (int)Ok(Get("GetOutStorageOrdersByPage?pageIndex=1&pageSize=10&keyWord=" + order["No"]))["Data"].Single()["Id"]);
            // Both out orders of this applicant count by creation date.
            Assert.Equal(2, (int)Ok(Get("GetOutStorageOrdersOfCreatDateByPage?pageIndex=1&pageSize=10&applicatNo=" + applicant + Range))["totalCount"]);
            var query = host.Post("Stock/QueryOutStorageOrdersByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { No = (string)order["No"] } });
            Assert.Equal((int)order["Id"], (int)Ok(query)["Data"].Single()["Id"]);
            order["Remark"] = "urgent";
            Ok(Post("ModifyOutStorageOrder", order));
            order = Ok(Get("GetOutStorageOrderById?id=" + order["Id"]))["Data"];
            Assert.Equal("urgent", (string)order["Remark"]);
            // The material line keeps its quantity of 2 after the header edit.
            Assert.Equal(2, (int)order["OutMaterials"].Single()["Num"]);

            // Issuing before approval finds another status (3); submitted orders await approval.
            Fails(Change(host, token, "ChangeOutStorageStaue", order, 3), "该出库单状态已经被他人修改");
            Ok(Change(host, token, "ChangeOutStorageStaue", order, 1));
            Ok(Change(host, token, "ChangeOutStorageStaue", shortOrder, 1));
            // Both submitted orders wait for approval, so the count is 2.
            var waiting = host.Post("Stock/QueryAllOutStarageByStatus", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { ApplicatUserNo = applicant } });
            Assert.Equal(2, (int)Ok(waiting)["totalCount"]);
            Ok(Change(host, token, "ChangeOutStorageStaue", order, 2));
            // Only the first order has been approved, so the store's list holds just that one.
            var approved = host.Post("Stock/QueryOutStorageByStatusOfStore", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { ApplicatUserNo = applicant } });
            Assert.Equal((int)order["Id"], (int)Ok(approved)["Data"].Single()["Id"]);
            Ok(Change(host, token, "ChangeOutStorageStaue", order, 3));
            // Issuing 2 from 3 leaves 1.
            Assert.Equal(1, StockOf(device));
            Assert.Contains("审核出库了一个出库单号为" + order["No"] + "的出库单", host.Log());

            Ok(Change(host, token, "ChangeOutStorageStaue", shortOrder, 2));
            // Issuing 5 with 1 in stock is refused with a generic message, and the stock stays at
            // 1.
            var refused = Change(host, token, "ChangeOutStorageStaue", shortOrder, 3);
            Fails(refused);
            Assert.Equal("操作失败", (string)refused["Message"]);
            Assert.Equal(1, StockOf(device));

            Assert.True((bool)Ok(Post("ChangeoutIsInput", new { Id = (int)shortOrder["Id"], IsInput = true }))["Data"]);
            // After deletion, reading the order fails and a status change from the old copy gets
            // the deleted message.
            Ok(Post("DeleteOutStorageOrder", new[] { new { Id = (int)shortOrder["Id"] } }));
            Fails(Get("GetOutStorageOrderById?id=" + shortOrder["Id"]), "没有找到Id为");
            Fails(Change(host, token, "ChangeOutStorageStaue", shortOrder, 1), "该出库单已经被他人删除");
        }

        [Fact]
        public void StockPositionsAndFilesAreKept()
        {
            string no = No("dev");
            int device = AddDevice(host, token, no);
            var order = AddIn(host, token, No("in"), "x", device, 2);
            Ok(Change(host, token, "ChangeInStorageStaue", order, 1));
            Ok(Change(host, token, "ChangeInStorageStaue", order, 3));
            // deviceTypeId=0 with the keyword picks this device's single stock row. Its Num is the
            // 2 just confirmed, and DeviceName is "name" + the device number.
            var page = Ok(Get("GetStorageOrdersByPage?pageIndex=1&pageSize=10&deviceTypeId=0&keyWord=" + no))["Data"].Single();
            Assert.Equal(2, (int)page["Num"]);
            Assert.Equal("name" + no, (string)page["DeviceName"]);
            Assert.Equal(device, (int)Ok(Get("GetStorageOrderById?id=" + page["Id"]))["Data"]["DeviceId"]);
            Assert.Contains(Ok(Get("GetAllStockHaveNums?"))["Data"], s => (int)s["DeviceId"] == device);

            // Add answers the stored position record, which is then edited and deleted whole.
            var position = Ok(Post("AddPostionOfStockInfo", new { DeviceId = device, Position = "B-2", Num = 2 }))["Data"];
            position["Position"] = "B-3";
            Ok(Post("ModifyPostionOfStockInfo", position));
            Assert.Equal("B-3", (string)Ok(Get("GetPositionOfDeviceStoreInfosByDeviceId?deviceId=" + device))["Data"].Single()["Position"]);
            Ok(Post("DeletePostionOfStockInfo", position));
            Assert.Empty(Ok(Get("GetPositionOfDeviceStoreInfosByDeviceId?deviceId=" + device))["Data"]);

            // Adding a file answers its new Id, which then appears both in the file list and in
            // the order's InStorageFileInfos.
            int file = (int)Ok(Post("AddInStorageFile", new { InStorageId = (int)order["Id"], FileName = "a.pdf", FTPPath = "/in/a.pdf" }))["Data"];
            Assert.Equal("a.pdf", (string)Ok(Get("GetInStorageFilesByInstorageId?instorageId=" + order["Id"]))["Data"].Single()["FileName"]);
            Assert.Equal(file, (int)Ok(Get("GetInStorageOrderById?id=" + order["Id"]))["Data"]["InStorageFileInfos"].Single()["Id"]);
            Ok(Post("DeleteInStorageFile", new { Id = file }));
            // A second delete of the same Id is refused.
            Fails(Post("DeleteInStorageFile", new { Id = file }));
        }

        [Fact]
        public void UnknownIdsAndWrongTokensAreRefused()
        {
            // -1 is used as an id with no row; each call is expected to fail, with messages naming
            // -1 where given.
            Fails(Get("GetStorageOrderByDeviceId?deviceId=-1"), "没有找到物料Id为-1的库存信息");
            Fails(Post("DeleteInStorageOrder", new[] { new { Id = -1 } }), "没找到id为-1的入库单");
            Fails(Post("ModifyPostionOfStockInfo", new { Id = -1, Position = "x" }));
            // A wrong token gets 100000005 on both GET and POST requests.
            Fails(host.Get("Stock/GetAllStockHaveNums?token=wrong"), code: 100000005);
            Fails(host.Post("Stock/AddInStorageOrder", new { Token = "wrong", Data = new { No = No("in") } }), code: 100000005);
        }
    }
}
