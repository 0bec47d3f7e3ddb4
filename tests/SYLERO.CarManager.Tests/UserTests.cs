/*
 * Covers the User controller: login, account management, password change, refusals, and lookups
 * that read straight from the database. Accounts creates what the API cannot by inserting staff
 * and user rows with Dapper and logging in as a fresh account. Unique keeps names apart so tests
 * sharing the host's database do not collide. UserTests posts through a helper that wraps the
 * token and payload, then checks each answer's Code, where 0 is success and failures show as
 * 100000003, 100000004 or 100000005.
 */
using System;
using System.Linq;
using Dapper;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// Seeds what has no API (staff rows, an account) for the tests of users, staff, customers,
    /// factories, projects, contracts and memorandums.
    /// </summary>
    internal static class Accounts
    {
        /// <summary>
        /// Twelve hex characters from a GUID in "N" format, which has no hyphens.
        /// </summary>
        public static string Unique()
        {
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Inserts the staff row and returns its new Id via SCOPE_IDENTITY in the same batch.
        /// </summary>
        public static int AddStaff(Host host, string name)
        {
            using (var db = host.Db())
                return db.ExecuteScalar<int>("INSERT INTO StaffInfo (No, Name) VALUES (@No, @Name); SELECT CAST(SCOPE_IDENTITY() AS INT)",
                    new { No = Unique(), Name = name });
        }

        /// <summary>
        /// The password is stored as given, so the same string must be passed to host.Login.
        /// </summary>
        public static void AddUser(Host host, string userName, string passWord, int staffId)
        {
            using (var db = host.Db())
                db.Execute("INSERT INTO UserInfo (UserName, PassWord, StaffId) VALUES (@UserName, @PassWord, @StaffId)",
                    new { UserName = userName, PassWord = passWord, StaffId = staffId });
        }

        /// <summary>
        /// A new staff with an account, logged in: the login answer (Message is the token).
        /// </summary>
        public static JObject SignIn(Host host)
        {
            // The staff is named "staff " + the user name, which LoginThenManageAccounts checks in
            // the login answer.
            string name = "u" + Unique();
            AddUser(host, name, "pw", AddStaff(host, "staff " + name));
            var login = host.Login(name, "pw");
            // Fails here if the fresh account cannot log in.
            Assert.Equal(0, (int)login["Code"]);
            return login;
        }

        public static string Token(Host host)
        {
            return (string)SignIn(host)["Message"];
        }
    }

    [Collection("host")]
    public class UserTests
    {
        readonly Host host;

        public UserTests(Host host)
        {
            this.host = host;
        }

        JObject Post(string action, string token, object data)
        {
            return host.Post("User/" + action, new { Token = token, Data = data });
        }

        [Fact]
        public void LoginThenManageAccounts()
        {
            var login = Accounts.SignIn(host);
            string token = (string)login["Message"];
            Assert.StartsWith("staff ", (string)login["Data"]["StaffName"]);
            // A new account's ProductRight is expected to be empty.
            Assert.Equal("", (string)login["Data"]["ProductRight"]);

            string key = "u" + Accounts.Unique();
            int staff1 = Accounts.AddStaff(host, "a"), staff2 = Accounts.AddStaff(host, "b");
            Assert.Equal(0, (int)Post("AddUserInfo", token, new { UserName = key + "1", PassWord = "p1", StaffId = staff1 })["Code"]);
            Assert.Equal(0, (int)Post("AddUserInfo", token, new { UserName = key + "2", PassWord = "p2", StaffId = staff2 })["Code"]);

            // pageSize 1 gives one row in count, while totalCount still reports both users.
            var page = host.Get("User/GetUsersByPage?pageIndex=1&pageSize=1&keyWord=" + key + "&token=" + token);
            Assert.Equal(new[] { 1, 2 }, new[] { (int)page["count"], (int)page["totalCount"] });
            // The POST form filters by name and staff together, leaving only the second user.
            var query = host.Post("User/GetUsersByPage", new { Token = token, pageIndex = 1, pageSize = 10, Data = new { UserName = key, StaffId = staff2 } });
            var user = (JObject)query["Data"].Single();
            Assert.Equal(key + "2", (string)user["UserName"]);
            int id = (int)user["Id"];

            user["UserName"] = key + "3";
            user["RepairRight"] = "1,2";
            // The read row is posted back whole, with a new name and RepairRight.
            Assert.Equal(0, (int)Post("ModifyUserInfo", token, user)["Code"]);
            var read = host.Get("User/GetUserInfoById?id=" + id + "&token=" + token)["Data"];
            Assert.Equal(new[] { key + "3", "1,2", "b" }, new[] { (string)read["UserName"], (string)read["RepairRight"], (string)read["StaffName"] });

            Assert.Equal(0, (int)Post("ChangePassword", token, new { Id = id, PassWord = "new" })["Code"]);
            // After the change, the old password gets 100000003 and the new one logs in.
            Assert.Equal(100000003, (int)host.Login(key + "3", "p2")["Code"]);
            Assert.Equal(0, (int)host.Login(key + "3", "new")["Code"]);

            // Distinct compares the anonymous Id objects by value, removing the repeat when both
            // lists hold the same user.
            var ids = page["Data"].Concat(query["Data"]).Select(u => new { Id = (int)u["Id"] }).Distinct().ToList();
            Assert.Equal(0, (int)Post("DeleteUserInfo", token, ids)["Code"]);
            Assert.Equal(0, (int)host.Get("User/GetUsersByPage?pageIndex=1&pageSize=10&keyWord=" + key + "&token=" + token)["totalCount"]);
        }

        [Fact]
        public void LoginRefusesAWrongLoginTokenOrPasswordAndActionsAWrongToken()
        {
            string name = "u" + Accounts.Unique();
            Accounts.AddUser(host, name, "right", 0);
            long old = DateTime.Now.AddMinutes(-1).Ticks;
            // Both login tokens are built with Host.Encrypt, one a minute old and one with a
            // different prefix; each is refused with 100000004.
            foreach (var loginToken in new[] { Host.Encrypt("SYLERO." + old, "CHANGEME"), Host.Encrypt("OTHER." + DateTime.Now.Ticks, "CHANGEME") })
            {
                var answer = host.Post("User/Login", new { Token = loginToken, Data = new { UserName = name, PassWord = "right" } });
                Assert.Equal(100000004, (int)answer["Code"]);
            }
            // A wrong password gets 100000003, unlike a bad login token.
            Assert.Equal(100000003, (int)host.Login(name, "wrong")["Code"]);
            Assert.Equal(100000005, (int)host.Get("User/GetUsersByPage?pageIndex=1&pageSize=10&keyWord=&token=wrong")["Code"]);
        }

        [Fact]
        public void AddRefusesATakenNameAndAStaffWithAnAccount()
        {
            string token = Accounts.Token(host);
            string name = "u" + Accounts.Unique();
            int staff = Accounts.AddStaff(host, "c");
            Accounts.AddUser(host, name, "pw", staff);

            // The staff here is new, so only the name conflicts, and the message names it.
            var sameName = Post("AddUserInfo", token, new { UserName = name, PassWord = "x", StaffId = Accounts.AddStaff(host, "d") });
            Assert.Equal(100000003, (int)sameName["Code"]);
            Assert.Contains(name, (string)sameName["Message"]);
            // A new name with a staff who already has an account is refused with a fixed message.
            var sameStaff = Post("AddUserInfo", token, new { UserName = name + "x", PassWord = "x", StaffId = staff });
            Assert.Equal(new object[] { 100000003, "已经为该员工分配了账户" }, new object[] { (int)sameStaff["Code"], (string)sameStaff["Message"] });
            Assert.Equal(100000003, (int)Post("DeleteUserInfo", token, new[] { new { Id = -1 } })["Code"]);
        }

        [Fact]
        public void ChargersFtpHostAndNewestVersionComeFromTheDatabase()
        {
            var login = Accounts.SignIn(host);
            string token = (string)login["Message"];
            int staff = Accounts.AddStaff(host, "charger");
            string ftp = "ftp-" + Accounts.Unique();
            // A random type keeps these two versions apart from other rows in the table.
            int type = new Random().Next(1000, 1000000);
            using (var db = host.Db())
            {
                // PersonInChargeId is given the staff Id as a string, while ChargerId gets it as
                // an int.
                db.Execute("INSERT INTO ProjectManagement (ProjectNo, ProjectName, PersonInChargeId) VALUES (@No, 'p', @Charger)", new { No = Accounts.Unique(), Charger = staff.ToString() });
                db.Execute("INSERT INTO Production (No, Name, ChargerId) VALUES (@No, 'p', @Charger)", new { No = Accounts.Unique(), Charger = staff });
                db.Execute("INSERT INTO FTPHostInfo (Host, Port, UserName, PassWord) VALUES (@Host, 21, 'ftp', 'pw')", new { Host = ftp });
                // Two versions of the same type are inserted; the lookup below is expected to
                // answer "1.1".
                db.Execute("INSERT INTO VersionInfo (Type, Version, FTPPath, UpTime) VALUES (@Type, @Version, '/v', GETDATE())",
                    new[] { new { Type = type, Version = "1.0" }, new { Type = type, Version = "1.1" } });
            }

            Assert.True((bool)host.Get("User/IsProjectCharger?staffId=" + staff + "&token=" + token)["Data"]);
            // staff + 100000 is expected to have no charger rows, so both checks answer false.
            Assert.False((bool)host.Get("User/IsProjectCharger?staffId=" + (staff + 100000) + "&token=" + token)["Data"]);
            Assert.True((bool)host.Get("User/IsProductCharger?staffId=" + staff + "&token=" + token)["Data"]);
            Assert.False((bool)host.Get("User/IsProductCharger?staffId=" + (staff + 100000) + "&token=" + token)["Data"]);
            Assert.Equal(ftp, (string)host.Get("User/GetFTPHostInfo?token=" + token)["Data"]["Host"]);
            // The FTP host is read with or without a token, but a wrong token is refused; the host
            // just inserted is expected.
            Assert.Equal(ftp, (string)host.Get("User/GetFTPHostInfo")["Data"]["Host"]);
            Assert.Equal(100000005, (int)host.Get("User/GetFTPHostInfo?token=wrong")["Code"]);
            Assert.Equal("1.1", (string)host.Get("User/GetNewVersionInfo?type=" + type)["Data"]["Version"]);
        }
    }
}
