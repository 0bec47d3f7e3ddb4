/*
 * Manages login accounts in UserInfo, each tied to a staff member whose name is joined in as
 * StaffName. IsHaveUser is the uniqueness check for the user name and the staff link. Edits leave
 * the password alone; only ChangePassword writes it.
 */
using System.Collections.Generic;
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
            // Both the user name and the password must equal the stored values.
            return DbHelper.QueryFirst<UserInfo>("SELECT " + Select + " FROM " + From + " WHERE u.UserName = @UserName AND u.PassWord = @PassWord",
                new { UserName = userName, PassWord = passWord });
        }

        public IEnumerable<UserInfo> GetUsersByPage(int pageIndex, int pageSize, string keyWord, out int totalCount)
        {
            // The key matches either the account name or the linked staff member's name.
            return DbHelper.Page<UserInfo>(Select, From, "u.UserName LIKE @Key OR s.Name LIKE @Key", "u.Id",
                new { Key = DbHelper.Like(keyWord) }, pageIndex, pageSize, out totalCount);
        }

        public IEnumerable<UserInfo> GetUsersByPage(int pageIndex, int pageSize, UserInfo userInfo, out int totalCount)
        {
            // A StaffId of 0 means any staff member.
            return DbHelper.Page<UserInfo>(Select, From, "u.UserName LIKE @Key AND (@StaffId = 0 OR u.StaffId = @StaffId)", "u.Id",
                new { Key = DbHelper.Like(userInfo.UserName), userInfo.StaffId }, pageIndex, pageSize, out totalCount);
        }

        public UserInfo GetUserInfoById(int id)
        {
            return DbHelper.QueryFirst<UserInfo>("SELECT " + Select + " FROM " + From + " WHERE u.Id = @Id", new { Id = id });
        }

        public int IsHaveUser(UserInfo userInfo)
        {
            // Id <> @Id leaves the account itself out, so the same check serves an edit. The name
            // is tested first, so when both clash the result is 1.
            if (DbHelper.Scalar<int>("SELECT COUNT(*) FROM UserInfo WHERE UserName = @UserName AND Id <> @Id", userInfo) > 0)
                return 1;
            // A result of 2 means the staff member already has another account; 0 means neither
            // clashes.
            if (DbHelper.Scalar<int>("SELECT COUNT(*) FROM UserInfo WHERE StaffId = @StaffId AND Id <> @Id", userInfo) > 0)
                return 2;
            return 0;
        }

        public bool AddUserInfo(UserInfo userInfo)
        {
            return DbHelper.Execute("INSERT INTO UserInfo (UserName, PassWord, StaffId, ProductRight, RepairRight, Extend, ExtendEx) VALUES (@UserName, @PassWord, @StaffId, @ProductRight, @RepairRight, @Extend, @ExtendEx)", userInfo) > 0;
        }

        public bool ModyfyUserInfo(UserInfo userInfo)
        {
            return DbHelper.Execute("UPDATE UserInfo SET UserName = @UserName, StaffId = @StaffId, ProductRight = @ProductRight, RepairRight = @RepairRight, Extend = @Extend, ExtendEx = @ExtendEx WHERE Id = @Id", userInfo) > 0;
        }

        public bool DeleteUserInfo(List<UserInfo> userInfos)
        {
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("DELETE FROM UserInfo WHERE Id = @Id", userInfos, transaction) == userInfos.Count);
        }

        public bool ChangePassword(UserInfo userInfo)
        {
            return DbHelper.Execute("UPDATE UserInfo SET PassWord = @PassWord WHERE Id = @Id", userInfo) > 0;
        }

        public bool IsProductCharger(int staffId)
        {
            // True when the staff member is the charger of at least one Production row.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM Production WHERE ChargerId = @StaffId", new { StaffId = staffId }) > 0;
        }

        public bool IsProjectCharger(int staffId)
        {
            // Counts the ProjectManagement rows that name this staff member as person in charge;
            // the id is passed as text.
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM ProjectManagement WHERE PersonInChargeId = @StaffId", new { StaffId = staffId.ToString() }) > 0;
        }
    }
}
