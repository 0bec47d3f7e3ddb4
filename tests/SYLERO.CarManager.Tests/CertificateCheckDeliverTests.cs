/*
 * Integration tests, run through the shared Host fixture, that drive the CertificateInfo, Check
 * and Deliver endpoints end to end. Each test logs in, creates its records under a fresh random
 * system id, reads them back by page, then modifies, confirms and deletes them and checks the
 * answer codes. Inspection holds the shared steps: Ok asserts a zero Code, Rows runs a GET through
 * Ok and returns its Data array, and Staff inserts people straight into the database. Page queries
 * filter on the test's own system id, so rows made under other ids stay out of the counts and
 * orders asserted.
 */
using System;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// A logged-in user of its own for the tests of yearly inspection, checks, deliveries,
    /// certificates and unqualified records, and a system id no other test uses.
    /// </summary>
    internal static class Inspection
    {
        /// <summary>
        /// Shared by all test classes; the lock in NewId serializes access because Random is not
        /// thread-safe.
        /// </summary>
        private static readonly Random random = new Random();

        public static string Login(Host host)
        {
            return Accounts.Token(host);
        }

        public static int NewId()
        {
            // Gives a value from 1,000,000 up to int.MaxValue - 1 (the upper bound is exclusive),
            // so it never meets the fixed ids the tests use, such as -5 or 0; two calls can still
            // repeat, though rarely.
            lock (random)
                return random.Next(1000000, int.MaxValue);
        }

        /// <summary>
        /// Inserts a StaffInfo row whose No and Name are both the given name and returns its
        /// identity from the same batch; SCOPE_IDENTITY comes back as a decimal, hence the cast to
        /// INT.
        /// </summary>
        public static int Staff(Host host, string name)
        {
            using (var db = host.Db())
                return db.ExecuteScalar<int>("INSERT INTO StaffInfo (No, Name) VALUES (@name, @name); SELECT CAST(SCOPE_IDENTITY() AS INT)", new { name });
        }

        public static void Ok(JObject answer)
        {
            // The whole answer is the failure message, so a failing call shows its Code and
            // Message.
            Assert.True((int)answer["Code"] == 0, answer.ToString());
        }

        /// <summary>
        /// The Data of a successful GET.
        /// </summary>
        public static JArray Rows(Host host, string pathAndQuery)
        {
            var answer = host.Get(pathAndQuery);
            Ok(answer);
            // The cast throws if Data is not an array, so a success without a row array also fails
            // the test.
            return (JArray)answer["Data"];
        }
    }

    /// <summary>
    /// Tests in the host collection share one Host fixture and do not run in parallel with each
    /// other.
    /// </summary>
    [Collection("host")]
    public class CertificateInfoTests
    {
        readonly Host host;
        public CertificateInfoTests(Host host) { this.host = host; }

        /// <summary>
        /// First page of ten, filtered to one system id; each test adds at most two rows, so the
        /// page holds all of them.
        /// </summary>
        JArray Page(string token, int systemId) => Inspection.Rows(host, $"CertificateInfo/GetCertificateInfosByPage?pageIndex=1&pageSize=10&systemId={systemId}&token={token}");

        [Fact]
        public void CertificatesAreAddedReadModifiedAndDeleted()
        {
            string token = Inspection.Login(host);
            int systemId = Inspection.NewId();
            foreach (var no in new[] { "C1", "C2" })
                Inspection.Ok(host.Post("CertificateInfo/AddCertificateInfo", new { Token = token, Data = new { No = no, SystemId = systemId, ProductionId = 7, IssueDate = "2026-01-02T00:00:00" } }));
            var rows = Page(token, systemId);
            // The expected order is the order of the adds, so the page must return these rows in
            // insertion order.
            Assert.Equal(new[] { "C1", "C2" }, rows.Select(r => (string)r["No"]));
            Assert.Equal(new DateTime(2026, 1, 2), (DateTime)rows[0]["IssueDate"]);

            var first = (JObject)rows[0];
            first["Content"] = "passed";
            Inspection.Ok(host.Post("CertificateInfo/ModifyCertificateInfo", new { Token = token, Data = first }));
            Assert.Equal("passed", (string)Page(token, systemId)[0]["Content"]);

            // Delete takes the list of rows read back; the refusal test shows bare Id objects are
            // accepted too.
            Inspection.Ok(host.Post("CertificateInfo/DeleteCertificateInfo", new { Token = token, Data = rows }));
            Assert.Empty(Page(token, systemId));
        }

        [Fact]
        public void UnknownIdsAndWrongTokensAreRefused()
        {
            string token = Inspection.Login(host);
            var missing = host.Post("CertificateInfo/DeleteCertificateInfo", new { Token = token, Data = new[] { new { Id = -5 } } });
            // An unknown id gives code 100000003 and a message naming the id, for delete and for
            // modify alike.
            Assert.Equal(100000003, (int)missing["Code"]);
            Assert.Equal("没找到id为-5的合格证记录", (string)missing["Message"]);
            Assert.Equal(100000003, (int)host.Post("CertificateInfo/ModifyCertificateInfo", new { Token = token, Data = new { Id = -5, No = "x" } })["Code"]);
            Assert.Equal(100000005, (int)host.Get("CertificateInfo/GetCertificateInfosByPage?pageIndex=1&pageSize=10&systemId=0&token=wrong")["Code"]);
        }
    }

    [Collection("host")]
    public class CheckTests
    {
        readonly Host host;
        public CheckTests(Host host) { this.host = host; }

        JArray Page(string token, int systemId) => Inspection.Rows(host, $"Check/GetCheckInfosByPage?pageIndex=1&pageSize=10&systemId={systemId}&token={token}");

        [Fact]
        public void ChecksKeepTheirFilesAndAreConfirmedByCertificate()
        {
            string token = Inspection.Login(host);
            int systemId = Inspection.NewId(), certificateId = Inspection.NewId();
            // Two staff rows, named uniquely by the system id, let the test check that the page
            // fills StaffName and ChargerName.
            int staffId = Inspection.Staff(host, "Inspector " + systemId), chargerId = Inspection.Staff(host, "Charger " + systemId);
            foreach (var result in new[] { "ok", "scratched" })
                Inspection.Ok(host.Post("Check/AddCheckInfo", new { Token = token, Data = new {
                    CertificateId = certificateId, SystemId = systemId, StaffId = staffId, ChargerId = chargerId, Result = result,
                    CheckFileInfos = new[] { new { FileName = result + ".pdf", FTPPath = "/check/" + result + ".pdf", FileSize = 10 } } } }));
            var rows = Page(token, systemId);
            Assert.Equal(new[] { "ok", "scratched" }, rows.Select(r => (string)r["Result"]));
            Assert.Equal("Inspector " + systemId, (string)rows[0]["StaffName"]);
            Assert.Equal("Charger " + systemId, (string)rows[0]["ChargerName"]);
            Assert.Equal("ok.pdf", (string)rows[0]["CheckFileInfos"].Single()["FileName"]);

            var second = (JObject)rows[1];
            second["Result"] = "repaired";
            // Posting two files and then reading exactly those two back shows that modify replaces
            // a check's files rather than adding to them.
            second["CheckFileInfos"] = JArray.FromObject(new[] { new { FileName = "a.pdf" }, new { FileName = "b.pdf" } });
            Inspection.Ok(host.Post("Check/ModifyCheckInfo", new { Token = token, Data = second }));
            // SureChecked takes the certificate id, not a check id, and the assertion below
            // expects every check of that certificate to be marked sure.
            Inspection.Ok(host.Post("Check/SureChecked", new { Token = token, Data = certificateId }));
            rows = Page(token, systemId);
            Assert.Equal("repaired", (string)rows[1]["Result"]);
            Assert.Equal(new[] { "a.pdf", "b.pdf" }, rows[1]["CheckFileInfos"].Select(f => (string)f["FileName"]));
            Assert.All(rows, r => Assert.True((bool)r["IsSure"]));

            Inspection.Ok(host.Post("Check/DeleteCheckInfo", new { Token = token, Data = rows }));
            Assert.Empty(Page(token, systemId));
            // The file rows are counted in the database directly; Dapper expands the id list into
            // the IN clause, and zero means delete removed the files with their checks.
            using (var db = host.Db())
                Assert.Equal(0, db.ExecuteScalar<int>("SELECT COUNT(*) FROM CheckFileInfo WHERE CheckId IN @ids", new { ids = rows.Select(r => (int)r["Id"]) }));
        }

        [Fact]
        public void UnknownIdsAndWrongTokensAreRefused()
        {
            string token = Inspection.Login(host);
            // Unknown ids give 100000003 with a message naming the id; a wrong token on an add
            // gives 100000005.
            Assert.Equal(100000003, (int)host.Post("Check/SureChecked", new { Token = token, Data = -7 })["Code"]);
            Assert.Equal("没找到id为-7的验收记录", (string)host.Post("Check/DeleteCheckInfo", new { Token = token, Data = new[] { new { Id = -7 } } })["Message"]);
            Assert.Equal(100000005, (int)host.Post("Check/AddCheckInfo", new { Token = "wrong", Data = new { Result = "x" } })["Code"]);
        }
    }

    [Collection("host")]
    public class DeliverTests
    {
        readonly Host host;
        public DeliverTests(Host host) { this.host = host; }

        JArray Page(string token, int systemId) => Inspection.Rows(host, $"Deliver/GetDeliverInfosByPage?pageIndex=1&pageSize=10&systemId={systemId}&token={token}");

        [Fact]
        public void DeliveriesTakeTheirReceivedFilesApart()
        {
            string token = Inspection.Login(host);
            int systemId = Inspection.NewId(), productionId = Inspection.NewId();
            foreach (var no in new[] { "D1", "D2" })
                Inspection.Ok(host.Post("Deliver/AddDeliverInfo", new { Token = token, Data = new {
                    No = no, SystemId = systemId, ProductionId = productionId, Address = "Dock 3",
                    DeliverFileInfoes = new[] { new { FileName = no + ".pdf", FTPPath = "/deliver/" + no + ".pdf" } } } }));
            var rows = Page(token, systemId);
            Assert.Equal(new[] { "D1", "D2" }, rows.Select(r => (string)r["No"]));
            int first = (int)rows[0]["Id"];

            // A received file is added for the first delivery only; it is read back by production
            // id, which both deliveries share.
            Inspection.Ok(host.Post("Deliver/AddResaveDeliverFiles", new { Token = token, Data = new[] { new { DeliverId = first, FileName = "receipt.pdf" } } }));
            Assert.Equal("receipt.pdf", (string)Inspection.Rows(host, $"Deliver/GetRecveDeliverFileInfoBy?productionId={productionId}&token={token}").Single()["FileName"]);

            var modified = (JObject)rows[0];
            modified["Address"] = "Dock 4";
            // Modify sends one new delivered file; the assertion below expects the received file
            // (Type 1) to stay and only the delivered ones (Type 0) to be replaced.
            modified["DeliverFileInfoes"] = JArray.FromObject(new[] { new { FileName = "D1b.pdf" } });
            Inspection.Ok(host.Post("Deliver/ModifyDeliverInfo", new { Token = token, Data = modified }));
            Inspection.Ok(host.Post("Deliver/SureDeliverInfo", new { Token = token, Data = first }));
            rows = Page(token, systemId);
            Assert.Equal("Dock 4", (string)rows[0]["Address"]);
            Assert.True((bool)rows[0]["IsSure"]);
            Assert.False((bool)rows[1]["IsSure"]);
            Assert.Equal(new[] { "receipt.pdf:1", "D1b.pdf:0" }, rows[0]["DeliverFileInfoes"].Select(f => f["FileName"] + ":" + f["Type"]));

            Inspection.Ok(host.Post("Deliver/DeleteDeliverInfos", new { Token = token, Data = rows }));
            Assert.Empty(Page(token, systemId));
            // Deleting the deliveries also removes their received files, so the production has
            // none left.
            Assert.Empty(Inspection.Rows(host, $"Deliver/GetRecveDeliverFileInfoBy?productionId={productionId}&token={token}"));
        }

        [Fact]
        public void UnknownIdsEmptyFileListsAndWrongTokensAreRefused()
        {
            string token = Inspection.Login(host);
            Assert.Equal("没找到id为-9的发货记录", (string)host.Post("Deliver/DeleteDeliverInfos", new { Token = token, Data = new[] { new { Id = -9 } } })["Message"]);
            Assert.Equal(100000003, (int)host.Post("Deliver/SureDeliverInfo", new { Token = token, Data = -9 })["Code"]);
            // An empty list of received files is refused with 100000003, the same code as an
            // unknown id.
            Assert.Equal(100000003, (int)host.Post("Deliver/AddResaveDeliverFiles", new { Token = token, Data = new object[0] })["Code"]);
            Assert.Equal(100000005, (int)host.Get("Deliver/GetRecveDeliverFileInfoBy?productionId=1&token=wrong")["Code"]);
        }
    }
}
