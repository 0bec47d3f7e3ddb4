/*
 * Exposes user management over ASP.NET Web API: login, paged user queries, lookup by id, add,
 * modify, delete and password change. Login first checks a short-lived encrypted login token
 * against the server clock. It then asks the user service to verify the credentials and has the
 * shared Session singleton issue a session token. All actions except Login and GetTokenTimespan
 * must present that session token, which Session.Instance.CheckeToken verifies before any service
 * call. Request bodies arrive as QueryParam, whose Data is turned into a string and deserialized
 * by Json.NET, and failures or caught exceptions come back as CustomResult.Fail values.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace CarManagerWindowsService.Controls
{
    public class UserController : ApiController
    {
        /// <summary>
        /// Web API normally builds a controller per request, so this service instance is not shared
        /// between requests.
        /// </summary>
        IUserInfoService userInfoService = new UserInfoService();
        /// <summary>
        /// 检查登录时使用的Token
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private bool CheckeLoginToken(string token)
        {
            // The decrypted token must have the form prefix.ticks: part 0 is compared to a fixed
            // prefix and part 1 is parsed as DateTime ticks. With fewer than two parts, indexing
            // part 1 throws IndexOutOfRangeException, and a non-numeric part 1 makes
            // Convert.ToInt64 throw; both land in Login's catch block.
            var dtokens = Md5Helper.Instance.DecryptString(token, "KEY_HERE").Split('.');
            TimeSpan ticks1 = new TimeSpan(Convert.ToInt64(dtokens[1]));//当前Token的初始化时间点
            TimeSpan ticks2 = new TimeSpan(DateTime.Now.Ticks);//当前系统的时间点
            // The token passes only if its time is less than one second behind the server's local
            // clock. Example: a stamp 5,000,000 ticks (0.5 s) old gives 0.5 < 1 and passes, while
            // one 10,000,000 ticks old gives exactly 1 and fails.
            bool bRes = false;
            //校验两次通讯时间点，时间间隔不能大于1秒
            if (dtokens[0] == "SYLERO" && ticks2.TotalSeconds - ticks1.TotalSeconds < 1)
                bRes = true;

            return bRes;
        }
        /// <summary>
        /// Returns the server's local time in ticks, the same clock and unit that CheckeLoginToken
        /// compares the token's second field against.
        /// </summary>
        [HttpGet]
        public long GetTokenTimespan()
        {
            return DateTime.Now.Ticks;
        }
        [HttpPost]
        public CustomResult Login(QueryParam param)
        {
            try
            {
                // Data is deserialized before the login token is checked, so a missing or
                // malformed body fails in the catch block even when the token is also bad.
                UserInfo user = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());

                if (!CheckeLoginToken(param.Token))
                    return CustomResult.Fail(ResultCode.LoginTokenError, "token验证失败");

                UserInfo userInfo = userInfoService.Login(user.UserName, user.PassWord);

                if (userInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, "用户名密码错误");
                }

                // The session token created here is what the other actions pass to
                // Session.Instance.CheckeToken; Success carries both the user record and this
                // token.
                string token = Session.Instance.CreateToken(userInfo);

                return CustomResult.Success(userInfo, token);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "登录时发生异常", ex);
                // The exception message itself is sent back to the caller as the failure text.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }
        /// <summary>
        /// Query-string paging by keyword: the service fills total with the overall match count,
        /// while lstUser holds only the requested page.
        /// </summary>
        [HttpGet]
        public CustomResult GetUsersByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                int total = 0;

                IEnumerable<UserInfo> lstUser = userInfoService.GetUsersByPage(pageIndex, pageSize, keyWord, out total);

                if (lstUser == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }

                // The second argument is the number of rows actually returned, found by
                // enumerating the sequence, which can differ from pageSize.
                return CustomResult.Success(pageIndex, lstUser.Count(), total, lstUser, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询用户数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// Same flow as the GET overload, but the filter is a whole UserInfo taken from the body,
        /// the paging values come from QueryParam, and the service overload that takes a UserInfo
        /// is called.
        /// </summary>
        [HttpPost]
        public CustomResult GetUsersByPage(QueryParam param)
        {
            try
            {
                UserInfo keyUser = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;

                if (!Session.Instance.CheckeToken(param.Token))
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                int total = 0;

                IEnumerable<UserInfo> lstUser = userInfoService.GetUsersByPage(pageIndex, pageSize, keyUser, out total);

                if (lstUser == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }

                return CustomResult.Success(pageIndex, lstUser.Count(), total, lstUser, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询用户数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetUserInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                // A missing id is reported as a failure that names the id, not as an empty
                // success.
                UserInfo user = userInfoService.GetUserInfoById(id);

                if (user == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的用户", id));
                }

                return CustomResult.Success(user, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取用户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult AddUserInfo(QueryParam param)
        {
            try
            {
                UserInfo user = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                // IsHaveUser returning 1 means the user name is taken and 2 means the employee
                // already has an account; any other value lets the add go ahead. Because each
                // check calls the service, it runs twice when the first check passes.
                if (userInfoService.IsHaveUser(user) == 1)
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在用户名为{0}的用户了", user.UserName));

                if (userInfoService.IsHaveUser(user) == 2)
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经为该员工分配了账户", user.UserName));


                bool bRes = userInfoService.AddUserInfo(user);

                // A false result from the service becomes a failure with no message.
                if (!bRes)
                    return CustomResult.Fail(ResultCode.Fail, null);

                return CustomResult.Success(bRes, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加用户时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        [HttpPost]
        public CustomResult ModifyUserInfo(QueryParam param)
        {
            try
            {
                UserInfo user = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                // The stored record is loaded by the incoming Id so the old user name can be
                // compared with the new one.
                UserInfo oldUser = userInfoService.GetUserInfoById(user.Id);
                if (oldUser == null)
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到Id为{0}的用户", user.Id));

                // Duplicate checks run only when the name changes, so a record saved under its own
                // name is not rejected as taken by itself.
                if (user.UserName != oldUser.UserName)//修改了用户名
                {
                    if (userInfoService.IsHaveUser(user) == 1)
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在用户名为{0}的用户了", user.UserName));
                    if (userInfoService.IsHaveUser(user) == 2)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经为该员工分配了账户", user.UserName));
                    }
                }


                // The service is given the deserialized user as sent, not a merge with oldUser.
                bool bRes = userInfoService.ModyfyUserInfo(user);

                if (!bRes)
                    return CustomResult.Fail(ResultCode.Fail, null);

                return CustomResult.Success(bRes, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改用户时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        [HttpPost]
        public CustomResult DeleteUserInfo(QueryParam param)
        {
            try
            {
                // Data holds a JSON array of users; this controller reads only their Id values,
                // and the whole list is handed to the service.
                List<UserInfo> delUsers = JsonConvert.DeserializeObject<List<UserInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                // Every id must exist before anything is deleted: the first missing id returns a
                // failure and DeleteUserInfo is never called. An empty list skips the loop and is
                // still passed to the service.
                foreach (UserInfo item in delUsers)
                {
                    if (userInfoService.GetUserInfoById(item.Id) == null)
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到Id为{0}的用户", item.Id));
                }

                bool bRes = userInfoService.DeleteUserInfo(delUsers);

                if (!bRes)
                    return CustomResult.Fail(ResultCode.Fail, null);

                return CustomResult.Success(bRes, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除用户时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }
        [HttpPost]
        public CustomResult ChangePassword(QueryParam param)
        {
            try
            {
                UserInfo user = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                // The deserialized user goes to the service as is; the controller makes no
                // comparison with the stored record before the change.
                bool bRes = userInfoService.ChangePassword(user);

                if (!bRes)
                    return CustomResult.Fail(ResultCode.Fail, null);

                return CustomResult.Success(bRes, "");
            }
            catch (Exception ex)
            {
                // The same pattern as the other actions: log the exception, then return its
                // message as a failure.
                LogHelper.WriteLog(LogLevelEnum.Error, "修改密码时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }

    }
}
