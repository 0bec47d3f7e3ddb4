using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Entity;

namespace SYLERO.CarManager.ServiceHost.IService
{
    public interface IUserInfoService
    {
        UserInfo Login(string userName, string passWord);
        IEnumerable<UserInfo> GetUsersByPage(int pageIndex, int pageSize, string keyWord, out int totalCount);
        IEnumerable<UserInfo> GetUsersByPage(int pageIndex, int pageSize, UserInfo userInfo, out int totalCount);
        UserInfo GetUserInfoById(int id);
        /// <summary>
        /// 1 when the user name is taken by another account, 2 when the staff has an account
        /// already, else 0.
        /// </summary>
        int IsHaveUser(UserInfo userInfo);
        bool AddUserInfo(UserInfo userInfo);
        bool ModyfyUserInfo(UserInfo userInfo);
        bool DeleteUserInfo(List<UserInfo> userInfos);
        bool ChangePassword(UserInfo userInfo);
        bool IsProductCharger(int staffId);
        bool IsProjectCharger(int staffId);
    }
}
