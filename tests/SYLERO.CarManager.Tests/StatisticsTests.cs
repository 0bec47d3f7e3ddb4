/*
 * Checks the statistics endpoints against one device's stock history. The test seeds a customer
 * and a contract straight into the database and stocks the device through in-storage status
 * changes. It then issues two out orders, leaves a third unissued, and reads each statistic
 * expecting only the issued quantity. Get is the shared reader: it prefixes the Statistics
 * controller, appends the login token and asserts the row count of Data before returning it.
 */
using System;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;
using static SYLERO.CarManager.Tests.DeviceArea;

namespace SYLERO.CarManager.Tests
{
    [Collection("host")]
    public class StatisticsTests
    {
        /// <summary>
        /// Wide enough that rows stamped with the current date fall inside it.
        /// </summary>
        const string Range = "&startTime=2000-01-01&endTime=2100-01-01";
        readonly Host host;
        readonly string token;

        public StatisticsTests(Host host)
        {
            this.host = host;
            token = Login(host);
        }

        /// <summary>
        /// actionAndQuery must already hold a '?', because the token is appended with '&amp;'; rows
        /// is the exact number of Data entries required.
        /// </summary>
        JToken Get(string actionAndQuery, int rows)
        {
            var data = Ok(host.Get("Statistics/" + actionAndQuery + "&token=" + token))["Data"];
            Assert.Equal(rows, data.Count());
            return data;
        }

        [Fact]
        public void ConfirmedAndIssuedOrdersAreCountedPerDeviceProjectAndContract()
        {
            string no = No("dev"), project = No("p"), contract = No("c"), customerNo = No("cu");
            int device = AddDevice(host, token, no);
            int customer;
            using (var db = host.Db())
            {
                // The customer and contract rows are inserted directly, and SCOPE_IDENTITY in the
                // same batch gives the new customer's Id for the later customerId filters.
                customer = db.ExecuteScalar<int>("INSERT INTO CustomerInfo (No, Name) VALUES (@customerNo, 'Acme'); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { customerNo });
                // Concludingdate is NULL here, and GetAllOrders is expected to return it as
                // DateTime.MinValue.
                db.Execute("INSERT INTO ContractInfo (No, Concludingdate) VALUES (@contract, NULL)", new { contract });
            }
            var stocked = AddIn(host, token, No("in"), "s", device, 3);
            // The order is sent with a current DateTime, which lies inside Range.
            stocked["DateTime"] = DateTime.Now;
            // Status 1 then 3 confirms the in order, putting 3 units in stock before anything is
            // issued.
            Ok(Change(host, token, "ChangeInStorageStaue", stocked, 1));
            Ok(Change(host, token, "ChangeInStorageStaue", stocked, 3));
            // Orders of 2 and 1 each pass statuses 1, 2 and 3, so the issued total is 2 + 1 = 3,
            // which the stocked 3 covers.
            foreach (int num in new[] { 2, 1 })
            {
                var order = AddOut(host, token, "s", device, num, project, contract, customerNo);
                foreach (int statue in new[] { 1, 2, 3 })
                    Ok(Change(host, token, "ChangeOutStorageStaue", order, statue));
            }
            // Not issued: not counted.
            AddOut(host, token, "s", device, 5, project, contract, customerNo);

            // Num 3 is the two issued orders summed; if the unissued order of 5 counted, it would
            // be 8.
            Assert.Equal(3, (int)Get("GetDeviceStatisticByTime?pageIndex=1&pageSize=10&keyword=" + no + Range, 1)[0]["Num"]);
            Assert.Equal(3, (int)Get("DeviceInStorageHistory?pageIndex=1&pageSize=10&deviceId=" + device + Range, 1)[0]["Num"]);
            // Two rows, one per issued out order.
            var history = Get("DeviceOutStorageHistory?pageIndex=1&pageSize=10&deviceId=" + device + Range, 2);
            Assert.Equal("Carl", (string)history[0]["PersonName"]);
            Assert.Equal(customer, (int)history[0]["CustomerId"]);
            var orders = Ok(host.Get("Statistics/GetAllOrders?token=" + token))["Data"];
            Assert.Equal(DateTime.MinValue, (DateTime)orders.Single(o => (string)o["No"] == contract)["Concludingdate"]);

            var perOrder = Get("GetOrderAndProjectOfDeviceStatistic?pageIndex=1&pageSize=10&deviceId=" + device, 1)[0];
            Assert.Equal(contract, (string)perOrder["OrderNo"]);
            Assert.Equal(3, (int)perOrder["Num"]);
            var perProject = Get("GetOutDeviceStatisticByProject?pageIndex=1&pageSize=10&keyword=" + project, 1)[0];
            Assert.Equal(device, (int)perProject["DeviceId"]);
            Assert.Equal(3, (int)perProject["Num"]);
            var perContract = Get("GetOutDeviceStatisticByOrderNo?pageIndex=1&pageSize=10&contractNo=" + contract + "&customerId=" + customer, 1)[0];
            Assert.Equal(no, (string)perContract["DeviceCode"]);
            Assert.Equal(3, (int)perContract["Num"]);
            Assert.Equal("Acme", (string)Get("GetOutDeviceStatisticsGoupByType?deviceId=" + device + "&projectNo=" + project, 1)[0]["CustomerName"]);
            Get("GetHistoryOutDeviceStatisticsGoupByType?deviceId=" + device + "&contractNo=" + contract + "&customerId=" + customer, 2);
            // A customer Id of -1 matches no rows, so the same device and contract give none.
            Get("GetHistoryOutDeviceStatisticsGoupByType?deviceId=" + device + "&contractNo=" + contract + "&customerId=-1", 0);

            // 100000005 is the code that every wrong-token request in these tests is expected to
            // return.
            Fails(host.Get("Statistics/GetAllOrders?token=wrong"), code: 100000005);
        }
    }
}
