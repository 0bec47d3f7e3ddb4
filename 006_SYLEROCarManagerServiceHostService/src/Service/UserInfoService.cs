using System.Collections.Generic;
using System.Linq;
using Dapper;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace SYLERO.CarManager.ServiceHost.Service
{
    public class UserInfoService : IUserInfoService
    {
        private const string Select = "u.*, s.Name AS StaffName";
        private const string From = "UserInfo u LEFT JOIN StaffInfo s ON s.Id = u.StaffId";

        public UserInfo Login(string userName, string passWord)
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Query<UserInfo>("SELECT * FROM UserInfo WHERE UserName = @UserName AND PassWord = @PassWord",
                    new { UserName = userName, PassWord = passWord }).FirstOrDefault();
            }
        }

        public IEnumerable<UserInfo> GetUsersByPage(int pageIndex, int pageSize, string keyWord, out int totalCount)
        {
            return DbHelper.Page<UserInfo>(Select, From, "u.UserName LIKE @Key OR s.Name LIKE @Key", "u.Id",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<UserInfo> GetUsersByPage(int pageIndex, int pageSize, UserInfo userInfo, out int totalCount)
        {
            return DbHelper.Page<UserInfo>(Select, From, "u.UserName LIKE @Key AND (@StaffId = 0 OR u.StaffId = @StaffId)", "u.Id",
                new { Key = DbHelper.Like(userInfo.UserName), userInfo.StaffId }, pageIndex, pageSize, out totalCount);
        }

        public UserInfo GetUserInfoById(int id)
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Query<UserInfo>("SELECT " + Select + " FROM " + From + " WHERE u.Id = @Id", new { Id = id }).FirstOrDefault();
            }
        }

        public int IsHaveUser(UserInfo userInfo)
        {
            using (var conn = DbHelper.GetConnection())
            {
                if (conn.ExecuteScalar<int>("SELECT COUNT(*) FROM UserInfo WHERE UserName = @UserName AND Id <> @Id", userInfo) > 0)
                    return 1;
                if (conn.ExecuteScalar<int>("SELECT COUNT(*) FROM UserInfo WHERE StaffId = @StaffId AND Id <> @Id", userInfo) > 0)
                    return 2;
                return 0;
            }
        }

        public bool AddUserInfo(UserInfo userInfo)
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Execute("INSERT INTO UserInfo (UserName, PassWord, StaffId, ProductRight, RepairRight, Extend, ExtendEx) VALUES (@UserName, @PassWord, @StaffId, @ProductRight, @RepairRight, @Extend, @ExtendEx)", userInfo) > 0;
            }
        }

        public bool ModyfyUserInfo(UserInfo userInfo)
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Execute("UPDATE UserInfo SET UserName = @UserName, StaffId = @StaffId, ProductRight = @ProductRight, RepairRight = @RepairRight, Extend = @Extend, ExtendEx = @ExtendEx WHERE Id = @Id", userInfo) > 0;
            }
        }

        public bool DeleteUserInfo(List<UserInfo> userInfos)
        {
            using (var conn = DbHelper.GetConnection())
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    int count = conn.Execute("DELETE FROM UserInfo WHERE Id = @Id", userInfos, transaction);
                    transaction.Commit();
                    return count == userInfos.Count;
                }
            }
        }

        public bool ChangePassword(UserInfo userInfo)
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.Execute("UPDATE UserInfo SET PassWord = @PassWord WHERE Id = @Id", userInfo) > 0;
            }
        }

        public bool IsProductCharger(int staffId)
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.ExecuteScalar<int>("SELECT COUNT(*) FROM Production WHERE ChargerId = @StaffId", new { StaffId = staffId }) > 0;
            }
        }

        public bool IsProjectCharger(int staffId)
        {
            using (var conn = DbHelper.GetConnection())
            {
                return conn.ExecuteScalar<int>("SELECT COUNT(*) FROM ProjectManagement WHERE PersonInChargeId = @StaffId", new { StaffId = staffId.ToString() }) > 0;
            }
        }
    }
}
