/*
 * Drives the production area of the service over HTTP and checks the JSON answers. Each test logs
 * in, adds staff whose names carry a fresh GUID key, and posts productions built by
 * ProductionSeed.Production. It then reads them back through many query actions, changes them, and
 * deletes them. ProductionSeed.Ok and Fails decide pass or fail from the Code field of every
 * answer, and Ok hands the Data part to the next step. All tests share one Host, so every number,
 * name and keyword carries the key; that keeps counts such as totalCount limited to the test's own
 * rows. Steps inside a test must run in order, because later calls use ids returned by earlier
 * ones.
 */
using System;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// Rows the production area's tests need and have no API of their own here: staff and a user
    /// to log in with.
    /// </summary>
    public static class ProductionSeed
    {
        /// <summary>
        /// Returns the id that Accounts.AddStaff gives. The name passed here is what later answers
        /// are expected to echo as ChargerName, StaffName, ApplicatName and the like.
        /// </summary>
        public static int Staff(Host host, string name)
        {
            return Accounts.AddStaff(host, name);
        }

        /// <summary>
        /// Every Production request in these tests sends this token. Requests sent with the literal
        /// token "wrong" are expected to fail with a different code.
        /// </summary>
        public static string Token(Host host)
        {
            return Accounts.Token(host);
        }

        /// <summary>
        /// Asserts that Code is 0 and passes the whole answer as the failure message, so the
        /// server's text appears when the assertion fails. Returns Data, which is an object, an
        /// array or a plain value depending on the action.
        /// </summary>
        public static JToken Ok(JObject answer)
        {
            Assert.True((int)answer["Code"] == 0, answer.ToString());
            return answer["Data"];
        }

        /// <summary>
        /// Checks only the code. The default 100000003 is what these tests expect for duplicates
        /// and unknown ids, and wrong-token calls pass 100000005. Callers that care about the
        /// message check it themselves.
        /// </summary>
        public static void Fails(JObject answer, int code = 100000003)
        {
            Assert.Equal(code, (int)answer["Code"]);
        }

        /// <summary>
        /// A production with one system (one inner type holding a device and a task) and a platform.
        /// </summary>
        public static object Production(string no, string name, int chargerId, int workerId, int systemStatus = 0)
        {
            // Mirrors the tree AddProductionInfo takes. ApplicatId is set to the charger, so a new
            // production already has an applicant. Every number in the tree is derived from no: no
            // "Ak" gives platform number "PCAk", system number "SAk", record number "RAk", and the
            // task name ends in "Ak". The reads in the first test check exactly these values.
            return new
            {
                No = no, Name = name, ChargerId = chargerId, ApplicatId = chargerId, Status = 0,
                PlatformCarInfo = new { Name = "平台车" + no, No = "PC" + no, PurchaseDate = new DateTime(2020, 5, 1) },
                ProductionSystemInfos = new[]
                {
                    new
                    {
                        // systemStatus becomes the ProductStatus of the single system. The first
                        // test passes 2 for production B, so only B's system shows up in the
                        // completed-systems list.
                        No = "S" + no, SystemName = "系统" + no, ProductChargerId = chargerId, ProductStatus = systemStatus, Number = 1,
                        ProductionSystemRecodes = new[] { new { No = "R" + no } },
                        ProductionSystemInerTypeInfos = new[]
                        {
                            new
                            {
                                // The device's StaffId is the worker, and
                                // GetProductionDevicesOfProductor later finds the production
                                // through it. The device count of 2 is never checked.
                                TypeName = "硬件", Type = 0,
                                ProductionDeviceInfos = new[] { new { DeviceName = "电台", Num = 2, StaffId = workerId } },
                                ProductionTasks = new[] { new { Name = "装配" + no } }
                            }
                        }
                    }
                }
            };
        }
    }

    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other. The Host handed to
    /// the constructor belongs to that collection.
    /// </summary>
    [Collection("host")]
    public class ProductionTests
    {
        readonly Host host;

        public ProductionTests(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Builds "Production/{action}?{query}"; every caller puts the token into the query itself.
        /// </summary>
        JObject Get(string action, string query)
        {
            return host.Get("Production/" + action + "?" + query);
        }

        /// <summary>
        /// Wraps the data in the envelope these actions read: Token, Data and paging. The paging
        /// defaults to page 1 with 10 rows.
        /// </summary>
        JObject Post(string action, string token, object data, int pageIndex = 1, int pageSize = 10)
        {
            return host.Post("Production/" + action, new { Token = token, Data = data, pageIndex, pageSize });
        }

        [Fact]
        public void AddReadModifyKeepHistoryAndDelete()
        {
            // ToString("N") gives 32 hex digits with no dashes. The resulting key goes into
            // numbers, names and the search keyword.
            string token = ProductionSeed.Token(host), key = Guid.NewGuid().ToString("N");
            int charger = ProductionSeed.Staff(host, "负责" + key), worker = ProductionSeed.Staff(host, "工人" + key);
            int doc, softWare;
            // The document and the software rows are inserted with Dapper, and the production tree
            // only refers to them by id. SCOPE_IDENTITY returns the id of the row inserted in the
            // same batch, cast to INT so that ExecuteScalar<int> can read it.
            using (var db = host.Db())
            {
                doc = db.ExecuteScalar<int>("INSERT INTO DocmentInfo (Name) VALUES ('说明书'); SELECT CAST(SCOPE_IDENTITY() AS INT)");
                softWare = db.ExecuteScalar<int>("INSERT INTO SoftWareInfo (Name) VALUES ('调度软件'); SELECT CAST(SCOPE_IDENTITY() AS INT)");
            }
            // Turned into a JObject so that links the anonymous type lacks can be added. These are
            // the production's document list and the inner type's software and document links, all
            // pointing at the ids inserted above.
            var data = JObject.FromObject(ProductionSeed.Production("A" + key, "甲", charger, worker));
            data["DocmentInfos"] = new JArray(new JObject { ["Id"] = doc });
            data["ProductionSystemInfos"][0]["ProductionSystemInerTypeInfos"][0]["ProductionSoftWareInfos"] = new JArray(new JObject { ["SoftWareId"] = softWare });
            data["ProductionSystemInfos"][0]["ProductionSystemInerTypeInfos"][0]["ProductionDocments"] = new JArray(new JObject { ["DocmentId"] = doc });
            var a = ProductionSeed.Ok(Post("AddProductionInfo", token, data));
            // B has system status 2 and none of the links. It serves the counts and the
            // completed-systems list.
            var b = ProductionSeed.Ok(Post("AddProductionInfo", token, ProductionSeed.Production("B" + key, "乙", charger, worker, 2)));
            int id = (int)a["Id"];
            // The add answer already carries the charger's name, resolved from ChargerId.
            Assert.Equal("负责" + key, (string)a["ChargerName"]);

            // The read returns the whole tree. Each Single() below asserts exactly one row at its
            // level, so an extra or duplicated child fails the test.
            var read = ProductionSeed.Ok(Get("GetProductionById", "id=" + id + "&token=" + token));
            var system = read["ProductionSystemInfos"].Single();
            var type = system["ProductionSystemInerTypeInfos"].Single();
            Assert.Equal("系统A" + key, (string)system["SystemName"]);
            Assert.Equal("RA" + key, (string)system["ProductionSystemRecodes"].Single()["No"]);
            Assert.Equal("工人" + key, (string)type["ProductionDeviceInfos"].Single()["StaffName"]);
            Assert.Equal("装配A" + key, (string)type["ProductionTasks"].Single()["Name"]);
            Assert.Equal("PCA" + key, (string)read["PlatformCarInfo"]["No"]);
            Assert.Equal("说明书", (string)read["DocmentInfos"].Single()["Name"]);
            // The same document is reached twice: through the production's own list and through
            // the inner type's document link.
            Assert.Equal("说明书", (string)type["ProductionDocments"].Single()["DocmentInfo"]["Name"]);

            // Keyword key with staffId 0 matches both A and B, giving a totalCount of 2. The
            // answer is read raw because totalCount sits beside Data, not inside it.
            var page = Get("GetProductionsByPage", "pageIndex=1&pageSize=10&keyWord=" + key + "&staffId=0&token=" + token);
            Assert.Equal(2, (int)page["totalCount"]);
            // The posted filter number "A"+key must return only A, even though B's number also
            // contains key.
            var query = Post("QueryProductionsByPage", token, new { No = "A" + key });
            Assert.Equal(id, (int)ProductionSeed.Ok(query).Single()["Id"]);

            int systemId = (int)system["Id"];
            // Each lookup by production id or system id below expects exactly one row: one system,
            // one inner type, one device, one platform and one software link.
            Assert.Equal(systemId, (int)ProductionSeed.Ok(Get("GetProductionSystemInfosByProductionId", "productionId=" + id + "&token=" + token)).Single()["Id"]);
            Assert.Equal("系统A" + key, (string)ProductionSeed.Ok(Get("GetProductionSystemInfoById", "systemId=" + systemId + "&token=" + token))["SystemName"]);
            Assert.Equal("硬件", (string)ProductionSeed.Ok(Get("GetProductSystemInerTypeBySystemId", "systemId=" + systemId + "&token=" + token)).Single()["TypeName"]);
            Assert.Equal("电台", (string)ProductionSeed.Ok(Get("GetDevicesBySystemId", "systemId=" + systemId + "&token=" + token)).Single()["DeviceName"]);
            Assert.Equal("平台车A" + key, (string)ProductionSeed.Ok(Get("GetProductionPlatformInfosByProductionId", "productionId=" + id + "&token=" + token)).Single()["Name"]);
            Assert.Equal("调度软件", (string)ProductionSeed.Ok(Get("GetProductionSoftWareInfosByProductionId", "productionId=" + id + "&token=" + token)).Single()["SoftWareInfo"]["Name"]);
            // Only checks that a number comes back; its format is not asserted.
            Assert.False(string.IsNullOrEmpty((string)ProductionSeed.Ok(Get("GetProductionNo", "token=" + token))));

            // The system of B is produced (COMPLETE); its task is not done yet, and its record can be marked used.
            int systemB = (int)b["ProductionSystemInfos"].Single()["Id"];
            // Keyword key returns only B's system, and totalCount is 1, because A's system was
            // added with status 0.
            var completed = Get("GetProductionSystemInfosOfCompleted", "pageIndex=1&pageSize=10&keyWord=" + key + "&token=" + token);
            Assert.Equal(systemB, (int)ProductionSeed.Ok(completed).Single()["Id"]);
            Assert.Equal(1, (int)completed["totalCount"]);
            Assert.Empty(ProductionSeed.Ok(Post("GetProductionSystemInfosOfBeingInstall", token, new { SystemName = key })));
            Assert.False((bool)ProductionSeed.Ok(Get("IsproductionSystemComplete", "systemId=" + systemB + "&token=" + token)));
            // "RB"+key is the record number that Production built for B.
            Assert.True((bool)ProductionSeed.Ok(Get("ChangeProductionsystemRecodeUsed", "no=RB" + key + "&isUsed=true&token=" + token)));

            // A modification keeps the rows' ids, drops what the tree leaves out, and keeps the
            // earlier version, with its tree, as history.
            var modified = (JObject)read.DeepClone();
            // The copy keeps every id from the read, so the modify works on the existing rows.
            // Only the two names change, and the device list is emptied.
            modified["Name"] = "甲二";
            modified["ProductionSystemInfos"][0]["SystemName"] = "新系统";
            modified["ProductionSystemInfos"][0]["ProductionSystemInerTypeInfos"][0]["ProductionDeviceInfos"] = new JArray();
            Assert.True((bool)ProductionSeed.Ok(Post("ModifyProductionInfo", token, modified)));
            read = ProductionSeed.Ok(Get("GetProductionById", "id=" + id + "&token=" + token));
            Assert.Equal("甲二", (string)read["Name"]);
            Assert.Equal("新系统", (string)read["ProductionSystemInfos"].Single()["SystemName"]);
            Assert.Equal(systemId, (int)read["ProductionSystemInfos"][0]["Id"]);
            // type still points into the read taken before the modify, so this compares the old
            // task id with the new one.
            Assert.Equal((int)type["ProductionTasks"][0]["Id"], (int)read["ProductionSystemInfos"][0]["ProductionSystemInerTypeInfos"][0]["ProductionTasks"].Single()["Id"]);
            Assert.Empty(ProductionSeed.Ok(Get("GetDevicesBySystemId", "systemId=" + systemId + "&token=" + token)));
            // One modify leaves exactly one history entry.
            Assert.Equal(1, (int)read["HistoryCount"]);
            var history = ProductionSeed.Ok(Post("QueryHistoryProductionsByPage", token, new { ProductionId = id })).Single();
            Assert.Equal("甲", (string)history["Name"]);
            // The nearest history still holds the device that the live tree no longer has.
            var nearest = ProductionSeed.Ok(Get("GetNearestHistoryProduction", "productionId=" + id + "&token=" + token));
            Assert.Equal("电台", (string)nearest["ProductionSystemInfos"].Single()["ProductionSystemInerTypeInfos"][0]["ProductionDeviceInfos"].Single()["DeviceName"]);
            Assert.Equal("甲", (string)ProductionSeed.Ok(Get("GetHistoryProductionById", "id=" + history["Id"] + "&token=" + token))["Name"]);
            // Deletion takes a list of id objects. Once the only history is gone, asking for the
            // nearest one fails with the default code.
            Assert.True((bool)ProductionSeed.Ok(Post("DeleteHistoryProduction", token, new[] { new { Id = (int)history["Id"] } })));
            ProductionSeed.Fails(Get("GetNearestHistoryProduction", "productionId=" + id + "&token=" + token));

            // A and B are deleted in one call. After that, reading A fails and the keyword count
            // drops to 0.
            Assert.True((bool)ProductionSeed.Ok(Post("DeleteProductionInfo", token, new[] { new { Id = id }, new { Id = (int)b["Id"] } })));
            ProductionSeed.Fails(Get("GetProductionById", "id=" + id + "&token=" + token));
            Assert.Equal(0, (int)Get("GetProductionsByPage", "pageIndex=1&pageSize=10&keyWord=" + key + "&staffId=0&token=" + token)["totalCount"]);
        }

        [Fact]
        public void StatusFlowFillsApplicantAndApproverAndDecidesTheLists()
        {
            string token = ProductionSeed.Token(host), key = Guid.NewGuid().ToString("N");
            // Three staff members are added: the charger, the manager who approves, and the worker
            // named on the device.
            int charger = ProductionSeed.Staff(host, "负责" + key), manager = ProductionSeed.Staff(host, "经理" + key), worker = ProductionSeed.Staff(host, "工人" + key);
            int id = (int)ProductionSeed.Ok(Post("AddProductionInfo", token, ProductionSeed.Production("A" + key, "甲", charger, worker)))["Id"];
            int draft = (int)ProductionSeed.Ok(Post("AddProductionInfo", token, ProductionSeed.Production("B" + key, "乙", charger, worker)))["Id"];
            // Calls a paged action with keyword key and the manager as staffId, and returns the
            // ids as an array. Assert.Equal on the result therefore checks both count and order.
            Func<string, int[]> ids = action => ProductionSeed.Ok(Get(action, "pageIndex=1&pageSize=10&keyWord=" + key + "&staffId=" + manager + "&token=" + token)).Select(p => (int)p["Id"]).ToArray();

            // Both productions are still at status 0, so the manager's list is empty.
            Assert.Empty(ids("GetProductionsOfManagerByPage"));
            // Status 1 with an applicant puts A on the manager's list.
            Assert.True((bool)ProductionSeed.Ok(Post("ChangeProductionInfo", token, new { Id = id, Status = 1, ApplicatId = charger })));
            Assert.Equal(new[] { id }, ids("GetProductionsOfManagerByPage"));
            // Status 5 with an approver stores the reason. A does not reach the approved list.
            Assert.True((bool)ProductionSeed.Ok(Post("ChangeProductionInfo", token, new { Id = id, Status = 5, ApprovalPersonId = manager, RebackReason = "缺设备" })));
            var read = ProductionSeed.Ok(Get("GetProductionById", "id=" + id + "&token=" + token));
            Assert.Equal("缺设备", (string)read["RebackReason"]);
            Assert.Empty(ids("GetproductionsOfApproved"));

            // A is sent again with status 1 and then approved with status 2. The applicant and
            // approver names are resolved from their ids.
            Assert.True((bool)ProductionSeed.Ok(Post("ChangeProductionInfo", token, new { Id = id, Status = 1, ApplicatId = charger })));
            Assert.True((bool)ProductionSeed.Ok(Post("ChangeProductionInfo", token, new { Id = id, Status = 2, ApprovalPersonId = manager })));
            read = ProductionSeed.Ok(Get("GetProductionById", "id=" + id + "&token=" + token));
            Assert.Equal("负责" + key, (string)read["ApplicatName"]);
            Assert.Equal("经理" + key, (string)read["ApprovalPersonName"]);
            Assert.Equal(new[] { id }, ids("GetproductionsOfApproved"));
            Assert.Equal(new[] { id }, ids("GetProductionsOfAgreedAndSelfsByPage"));
            // The posted filter matches on name "甲" and on a number that contains key.
            Assert.Equal(new[] { id }, ProductionSeed.Ok(Post("QueryProductionsOfManagerByPage", token, new { Name = "甲", No = key })).Select(p => (int)p["Id"]).ToArray());
            Assert.Contains(id, ProductionSeed.Ok(Get("GetProductionsOfManufactureByCharger", "staffId=" + charger + "&token=" + token)).Select(p => (int)p["Id"]));
            // The draft B stays at status 0 and is not in the charger's manufacture list, while A
            // is.
            Assert.DoesNotContain(draft, ProductionSeed.Ok(Get("GetProductionsOfManufactureByCharger", "staffId=" + charger + "&token=" + token)).Select(p => (int)p["Id"]));
            Assert.Equal(new[] { id }, ProductionSeed.Ok(Get("GetProductionDevicesOfProductor", "staffId=" + worker + "&token=" + token)).Select(p => (int)p["Id"]).ToArray());
            // The worker has no history entries before A changes to status 6.
            Assert.Empty(ProductionSeed.Ok(Get("GetHistoryProductionDevicesOfProductor", "pageIndex=1&pageSize=10&staffId=" + worker + "&token=" + token)));

            // Completed productions move to the charger's history.
            Assert.True((bool)ProductionSeed.Ok(Post("ChangeProductionInfo", token, new { Id = id, Status = 6 })));
            // After status 6, A is the only row in the charger's history and the charger's open
            // list is empty.
            Assert.Equal(id, (int)ProductionSeed.Ok(Get("GetHistoryProductionsOfManufactureByCharger", "pageIndex=1&pageSize=10&staffId=" + charger + "&token=" + token)).Single()["Id"]);
            Assert.Empty(ProductionSeed.Ok(Get("GetProductionsOfManufactureByCharger", "staffId=" + charger + "&token=" + token)));
        }

        [Fact]
        public void DuplicatesUnknownIdsAndWrongTokensAreRefused()
        {
            string token = ProductionSeed.Token(host), key = Guid.NewGuid().ToString("N");
            int staff = ProductionSeed.Staff(host, "负责" + key);
            // One staff member serves as both charger and worker.
            int id = (int)ProductionSeed.Ok(Post("AddProductionInfo", token, ProductionSeed.Production(key, "甲", staff, staff)))["Id"];
            // A second add with the same number and name is refused, and the message contains the
            // number.
            var duplicate = Post("AddProductionInfo", token, ProductionSeed.Production(key, "甲", staff, staff));
            ProductionSeed.Fails(duplicate);
            Assert.Contains(key, (string)duplicate["Message"]);

            // The unknown id -5 fails on read, and the change and delete messages name it.
            ProductionSeed.Fails(Get("GetProductionById", "id=-5&token=" + token));
            Assert.Contains("-5", (string)Post("ChangeProductionInfo", token, new { Id = -5, Status = 1 })["Message"]);
            Assert.Contains("-5", (string)Post("DeleteProductionInfo", token, new[] { new { Id = id }, new { Id = -5 } })["Message"]);
            // The delete that mixed id with -5 was refused, and A can still be read afterwards, so
            // the delete removed nothing.
            ProductionSeed.Ok(Get("GetProductionById", "id=" + id + "&token=" + token));

            // A wrong token gives code 100000005 on both GET and POST.
            ProductionSeed.Fails(Get("GetProductionById", "id=" + id + "&token=wrong"), 100000005);
            ProductionSeed.Fails(Post("ModifyProductionInfo", "wrong", new { Id = id, Name = "乙" }), 100000005);

            // A rename of the name alone onto another production's number and name is a duplicate too;
            // a live production is no history production.
            var other = ProductionSeed.Ok(Post("AddProductionInfo", token, ProductionSeed.Production(key, "乙", staff, staff)));
            other["Name"] = "甲";
            // other shares number key with the first production, so renaming it to the first one's
            // name collides with that production.
            Assert.Contains(key, (string)Post("ModifyProductionInfo", token, other)["Message"]);
            // Passing a live production's id to the history delete is refused, and the message
            // names the id.
            Assert.Contains(id.ToString(), (string)Post("DeleteHistoryProduction", token, new[] { new { Id = id } })["Message"]);
        }
    }
}
