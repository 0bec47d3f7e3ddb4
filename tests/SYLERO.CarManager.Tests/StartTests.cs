/*
 * Tests start-up on a host fixture of its own instead of the shared collection one. StockedHost
 * passes Host a callback that seeds stock rows. The first test waits for the stock check to
 * rewrite the seeded counts, then checks CORS on a preflight and on a plain request. The others
 * check file upload and what happens when the same user registers twice on the socket one port
 * above the web port.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Dapper;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// Start's start-up as Program joins it: the database reached, the stock checked, the Web API
    /// open with CORS, the upload and the notification socket.
    /// </summary>
    public class StartTests : IClassFixture<StartTests.StockedHost>
    {
        /// <summary>
        /// A host started over a database that already holds stock records: device 1 has three
        /// records, one out of storage and one scrapped; device 2 has a stock row of 99 and none.
        /// </summary>
        public class StockedHost : Host
        {
            /// <summary>
            /// The callback writes the stock rows through host.Db(), giving the stock check records
            /// to count.
            /// </summary>
            public StockedHost() : base(host =>
            {
                using (var db = host.Db())
                {
                    db.Execute("INSERT INTO DeviceStock (DeviceId, IsOutStock, IsScrap) VALUES (1, 0, 0), (1, 1, 0), (1, 0, 1)");
                    db.Execute("INSERT INTO StockInfo (DeviceId, Num) VALUES (2, 99)");
                }
            })
            {
            }
        }

        private readonly StockedHost host;

        public StartTests(StockedHost host)
        {
            this.host = host;
        }

        [Fact]
        public void StartUpChecksTheStockAndOpensTheWebApiWithCors()
        {
            Assert.Contains("连接数据库成功", host.Log());
            Assert.Contains("IsServiceStart1", host.Log());
            using (var db = host.Db())
            {
                // Polls until device 2's 99 becomes 0, since it has no DeviceStock records. Device
                // 1 ends at 1: three records, less the one out of stock and the one scrapped.
                Host.Until(() => db.Query<int>("SELECT Num FROM StockInfo WHERE DeviceId = 2").Single() == 0, "the stock check");
                Assert.Equal(1, db.Query<int>("SELECT Num FROM StockInfo WHERE DeviceId = 1").Single());
            }

            // The preflight answer allows any origin and echoes the requested method and header.
            var preflight = new HttpRequestMessage(HttpMethod.Options, host.Url("User/GetTokenTimespan"));
            preflight.Headers.Add("Origin", "http://client.example");
            preflight.Headers.Add("Access-Control-Request-Method", "GET");
            preflight.Headers.Add("Access-Control-Request-Headers", "content-type");
            var answer = host.Http.SendAsync(preflight).Result;
            Assert.Equal("*", answer.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Equal("GET", answer.Headers.GetValues("Access-Control-Allow-Methods").Single());
            Assert.Equal("content-type", answer.Headers.GetValues("Access-Control-Allow-Headers").Single());

            var get = new HttpRequestMessage(HttpMethod.Get, host.Url("User/GetTokenTimespan"));
            get.Headers.Add("Origin", "http://client.example");
            answer = host.Http.SendAsync(get).Result;
            // The plain GET returns a positive number as its body and also carries the
            // allow-origin header.
            Assert.True(long.Parse(answer.Content.ReadAsStringAsync().Result) > 0);
            Assert.Equal("*", answer.Headers.GetValues("Access-Control-Allow-Origin").Single());
        }

        [Fact]
        public void UpFileStoresTheUploadUnderAppDataWithItsOwnName()
        {
            // Posts text as a multipart file named report.txt and returns the status. The query
            // carries the token or is empty.
            Func<string, string, System.Net.HttpStatusCode> upload = (query, text) =>
            {
                var form = new MultipartFormDataContent();
                form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(text)), "file", "report.txt");
                return host.Http.PostAsync(host.Url("File/UpFile" + query), form).Result.StatusCode;
            };
            // Without a token the upload gets 401 and nothing is written.
            Assert.Equal(System.Net.HttpStatusCode.Unauthorized, upload("", "检测报告"));
            Assert.False(File.Exists(Path.Combine(host.Dir, "App_Data", "report.txt")));
            string token = Accounts.Token(host);
            Assert.Equal(System.Net.HttpStatusCode.OK, upload("?token=" + token, "检测报告"));
            // A second upload under the same name replaces the first, so the file holds the later
            // text.
            Assert.Equal(System.Net.HttpStatusCode.OK, upload("?token=" + token, "检测报告二"));
            Assert.Equal("检测报告二", File.ReadAllText(Path.Combine(host.Dir, "App_Data", "report.txt")));
        }

        [Fact]
        public void ASecondLoginOfTheSameUserSendsOtherLoginToTheFirst()
        {
            using (var first = Connect(7))
            using (var second = Connect(7))
            {
                // Registering user 7 a second time sends "FF02" to the first connection, while the
                // second stays connected.
                Assert.Equal("FF02", new StreamReader(first.GetStream()).ReadLine());
                Assert.True(second.Connected);
            }
        }

        /// <summary>
        /// Opens a socket one port above the web port and registers userId. The 10-second timeout
        /// bounds reads, and the pause lets the server register the client before the caller goes
        /// on.
        /// </summary>
        private TcpClient Connect(int userId)
        {
            var client = new TcpClient(host.Ip, host.Port + 1);
            client.ReceiveTimeout = 10000;
            byte[] register = Encoding.UTF8.GetBytes("FF01" + userId + "\n");
            client.GetStream().Write(register, 0, register.Length);
            System.Threading.Thread.Sleep(500);
            return client;
        }
    }
}
