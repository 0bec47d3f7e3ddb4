/*
 * Exposes user-account HTTP actions: login, charger checks, paged queries, lookup by id, add,
 * modify, delete and password change, plus version and FTP configuration reads. Login is the only
 * action that checks the encrypted login token, and on success it issues the session token through
 * Session.Instance.CreateToken. Most other actions check that session token with
 * Session.Instance.CheckeToken before calling the user or system-config service. The version query
 * and the parameterless FTP query need no token. Every action catches exceptions, logs them and
 * returns a Fail result carrying the exception message, so callers always get a CustomResult.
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
using System.Web.Http.Controllers;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class UserController : ApiController
    {
        /// <summary>
        /// Both service instances are created together with each controller instance, and every
        /// action below uses them.
        /// </summary>
        private IUserInfoService userInfoService = new UserInfoService();
        private ISystemConfigService _systemConfigService = new SystemConfigService();

        /// <summary>
        /// Decrypts the token and splits it on '.'. It expects the literal "SYLERO" in the first
        /// part and a tick count in the second. A token with fewer than two parts, or a non-numeric
        /// second part, throws here, and Login's catch turns that into a Fail result.
        /// </summary>
        private bool CheckeLoginToken(string token)
        {
            //解密登录Token
            var arr = Md5Helper.Instance.DecryptString(token, "CHANGEME").Split('.');
            // The second part is read as DateTime ticks, which are 100-nanosecond units. It is
            // wrapped in a TimeSpan so that it can be compared in seconds with the current time.
            TimeSpan tokenTime = new TimeSpan(long.Parse(arr[1]));
           
            TimeSpan now = new TimeSpan(System.DateTime.Now.Ticks);

            // The token is accepted only while fewer than 5 seconds separate it from the server
            // clock. For example, a token stamped at tick 600000000 and checked at tick 630000000
            // is 3 seconds old, so it passes. At tick 650000000 it is 5 seconds old and fails.
            if ((arr[0] == "SYLERO") && (now.TotalSeconds - tokenTime.TotalSeconds) < 5)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the server's current local time in ticks, which is the same clock and unit that
        /// CheckeLoginToken measures token age against.
        /// </summary>
        [HttpGet]
        public long GetTokenTimespan()
        {
            return System.DateTime.Now.Ticks;
        }
         

         
        /// <summary>
        /// Validates the short-lived login token and then the user name and password. On success it
        /// returns the stored user record together with a new session token, which the other
        /// actions require.
        /// </summary>
        [HttpPost]
        public CustomResult Login(QueryParam param )
        {
            try
            {
                // The body is deserialized before the token check. A null or malformed Data value
                // throws here and ends in the catch block as a Fail result, not as
                // LoginTokenError.
                var userInfo = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());
                // The client-supplied ExtendEx value is used only in the success log message
                // below.
                string ip = userInfo.ExtendEx;   //记录用户登录的IP地址
                if (!CheckeLoginToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.LoginTokenError, "token验证失败");
                }
                //验证用户名密码
                var rinfo = userInfoService.Login(userInfo.UserName, userInfo.PassWord);

                // A null record from the service means the credentials did not match, so a Fail
                // result is returned and no session token is created.
                if (rinfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, "用户名密码错误");
                }

                // The stored id is copied onto the request object before the session token is
                // made, so the token is built from the database id and not from any id the client
                // sent.
                userInfo.Id = rinfo.Id;
                // The session token is created before the rights fields are normalized and before
                // Extend is copied, so those later changes to rinfo are not part of what
                // CreateToken received.
                string token = Session.Instance.CreateToken(userInfo);
                CommonHelper.Instance.WritLogs(string.Format("{0}在ip为{1}的电脑上登录成功", rinfo.UserName, ip));
                // Null rights strings are replaced with empty strings, so the returned record
                // always carries a string for ProductRight and RepairRight.
                if (rinfo.ProductRight == null)
                {
                    rinfo.ProductRight = "";
                }
                if (rinfo.RepairRight == null)
                {
                    rinfo.RepairRight = "";
                }
                // Echoes the client's Extend value back in the returned record.
                rinfo.Extend = userInfo.Extend;
                // The session token is passed as the second Success argument, which the other
                // actions fill with an empty string.
                return CustomResult.Success(rinfo, token);
            }
            catch (Exception ex)
            { 
                LogHelper.WriteLog(LogLevelEnum.Error, "登录时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }



        /// <summary>
        /// 是否有负责的生产项目
        /// </summary>
        /// <param name="staffId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult IsProductCharger(int staffId,  string token)
        {
            try
            {
                // Every token-guarded action returns TokenError before touching the service when
                // the session token is rejected.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The service's answer for the staff id is returned as data without further
                // checks.
                return CustomResult.Success(userInfoService.IsProductCharger(staffId), "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "是否有负责的生产项目时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 是否有负责的项目
        /// </summary>
        /// <param name="staffId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult IsProjectCharger(int staffId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Same pattern as IsProductCharger, but it asks the service about projects in
                // general.
                return CustomResult.Success(userInfoService.IsProjectCharger(staffId), "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "判断是否是项目经理时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 分页查询用户数据
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="keyWord">关键字</param>
        /// <param name="token">令牌</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetUsersByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // The service reports the number of all matching records through totalCount, while
                // result holds only the requested page.
                var result = userInfoService.GetUsersByPage(pageIndex, pageSize, keyWord, out totalCount);
                if (result != null)
                {
                    // Sends the page index, the row count of this page and the overall total. If
                    // the service finds 25 matches and pageSize is 10, totalCount is 25 while
                    // result.Count() is the number of rows on this page.
                    return CustomResult.Success(pageIndex, result.Count(), totalCount, result, "");
                }
                else
                {
                    // A null result from the service is reported as a plain Fail with no message.
                    return CustomResult.Fail(ResultCode.Fail);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询用户数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 分页查询用户数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult GetUsersByPage(QueryParam param)
        {
            try
            {

                // Here the filter is a deserialized UserInfo object, not a keyword string. The
                // paging values come from QueryParam itself rather than from Data.
                var userInfo = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());

                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // Calls the service overload that filters by the fields of the UserInfo object.
                var result = userInfoService.GetUsersByPage(pageIndex, pageSize,userInfo, out totalCount);
                if (result != null)
                {
                    return CustomResult.Success(pageIndex, result.Count(), totalCount, result, "");
                }
                else
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询用户数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据Id获取用户信息
        /// </summary>
        /// <param name="id">用户id</param>
        /// <param name="token">令牌</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetUserInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var userInfo = userInfoService.GetUserInfoById(id);
                // A missing user is reported as Fail with the id in the message, not as a success
                // carrying null data.
                if (userInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的用户", id));
                }

                return CustomResult.Success(userInfo, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取用户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 添加用户
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddUserInfo(QueryParam param)
        {
            try
            {

                var userInfo = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // IsHaveUser signals a user-name clash with 1 and an employee who already has an
                // account with 2, as the messages show. Each branch calls the service again. Any
                // other value falls through to the insert.
                if (userInfoService.IsHaveUser(userInfo) == 1)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在用户名为{0}的用户了", userInfo.UserName));
                }
                else if (userInfoService.IsHaveUser(userInfo) == 2)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经为该员工分配了账户", userInfo.UserName));
                }
                else  //不存在有效的用户名则添加用户
                {
                    // A false result from the insert becomes a Fail with no message. True is
                    // returned as the data.
                    bool result = userInfoService.AddUserInfo(userInfo);

                    if (!result)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }
                    return CustomResult.Success(result, "");
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加用户时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改用户
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyUserInfo(QueryParam param)
        {
            try
            {

                var userInfo = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var user = userInfoService.GetUserInfoById(userInfo.Id);
                
                // The whole deserialized object goes to the service as the new state of the user
                // with that id.
                bool result = userInfoService.ModyfyUserInfo(userInfo);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改用户时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除用户信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteUserInfo(QueryParam param)
        {
            try
            {

                // Data must be a JSON array of users, and only their Id values are checked here.
                var userInfos = JsonConvert.DeserializeObject<List<UserInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Every id is checked before anything is deleted, so the first missing id aborts
                // the request and nothing is removed. An empty list skips this loop and goes
                // straight to the delete call.
                foreach (var userInfo in userInfos)
                {
                    var user = userInfoService.GetUserInfoById(userInfo.Id);
                    if (user == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到Id为{0}的用户", userInfo.Id));
                    }
                }
                // All users are deleted in one service call, and its single boolean decides
                // between Success and Fail.
                bool result = userInfoService.DeleteUserInfo(userInfos);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除用户时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangePassword(QueryParam param)
        {
            try
            {

                var userInfo = JsonConvert.DeserializeObject<UserInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The deserialized object is passed whole, so the service takes the user and the
                // new password from its fields.
                bool result = userInfoService.ChangePassword(userInfo);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改密码时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 获取最新版本
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetNewVersionInfo(int type)
        {
            try
            {
                // Needs no session token. The type value is passed unchanged to the system-config
                // service.
                var result = _systemConfigService.GetVersionInfo(type);
                return CustomResult.Success(result, "");
            }
            catch (Exception e)
            {

                LogHelper.WriteLog(LogLevelEnum.Error, "获取最新版本信息", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }

        /// <summary>
        /// 获取服务器的FTP配置信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetFTPHostInfo(string token)
        {
            try
            {
                // This overload requires a valid session token before returning the FTP settings.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The service result is returned as it is, with no null check.
                var result = _systemConfigService.GetFTPHostInfo();
                return CustomResult.Success(result, "");
            }
            catch (Exception e)
            {

                LogHelper.WriteLog(LogLevelEnum.Error, "获取服务器FTP配置信息", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }



        /// <summary>
        /// 获取服务器的FTP配置信息
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetFTPHostInfo()
        {
            try
            {
                // The same FTP query as the overload above, but it takes no token and performs no
                // session check.
                var result = _systemConfigService.GetFTPHostInfo();
                return CustomResult.Success(result, "");
            }
            catch (Exception e)
            {

                LogHelper.WriteLog(LogLevelEnum.Error, "获取服务器FTP配置信息", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }
    }
}
