/*
 * Handles RebackDeviceInfo records over Web API. Each action validates the session token, calls
 * IRebackDeviceInfoService and wraps the result in a CustomResult. The add and modify actions
 * accept a JSON list. Once the service reports success, they send a fixed message through
 * SocketServerHelper to every client currently held in Session.Instance.ConnectedClients. The two
 * GET actions return paged lists with the page index, row count and total count. Exceptions thrown
 * in each try block are logged and turned into a ResultCode.Fail result.
 */
using System;
using System.Linq;
using System.Web.Http;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System.Collections.Generic;
using SYLERO.CarManager.ServiceHost.Common.Helpers;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// 物资信息控制器
    /// </summary>
    public class RebackDeviceInfoController : ApiController
    {
        /// <summary>
        /// 物资信息服务
        /// </summary>
        private IRebackDeviceInfoService _rebackDeviceInfoService = new RebackDeviceInfoService();

        /// <summary>
        /// 新增回退物资信息
        /// </summary>
        [HttpPost]
        public CustomResult AddRebackDeviceInfo(QueryParam param)
        {
            try
            {
                // Data must be a JSON array, and the whole list goes to the service in one call. A
                // null or malformed payload throws into the catch block before the token is
                // checked.
                var lst = JsonConvert.DeserializeObject<List<RebackDeviceInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                var result = _rebackDeviceInfoService.AddRebackDeviceInfo(lst);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                //通知修改文档信息(先只通知不另加ip判断)
                foreach (var key in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    // Every client receives the same fixed string built from "FF16" and "01". The
                    // loop walks a ToList() copy of the keys, so clients connecting or
                    // disconnecting while it runs do not change the enumeration.
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}01", "FF16"), key);

                }
                // If any send throws, the catch block returns Fail even though the service has
                // already saved the list.
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加文档信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 维修修改单物资信息信息
        /// </summary>
        [HttpPost]
        public CustomResult ModifyRebackDeviceInfo(QueryParam param)
        {
            try
            {
                var lst = JsonConvert.DeserializeObject<List<RebackDeviceInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                // Modify follows the same sequence as add: save the list, then send the same
                // message to every connected client.
                var result = _rebackDeviceInfoService.ModifyRebackDeviceInfo(lst);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                //通知修改文档信息(先只通知不另加ip判断)
                foreach (var key in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}01", "FF16"), key);

                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加文档信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 分页查询文档信息
        /// </summary>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页记录数</param>
        /// <param name="token">安全码</param>
        [HttpGet]
        public CustomResult GetRebackDeviceInfosByPage(int pageIndex, int pageSize, int type, int fkId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                int totalCount = 0;
                // type and fkId are passed straight to the service. pageIndex and pageSize are not
                // checked here, so their valid range is whatever the service accepts.
                var lst = _rebackDeviceInfoService.GetRebackDeviceInfosByPage(pageIndex, pageSize, type, fkId, out totalCount);
                if (lst == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, lst.Count(), totalCount, lst);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(LogLevelEnum.Error, "分页查询文档信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Returns a paged list from GetRepairStaticInfos. The statickey, startTime and endtime
        /// arguments are passed to the service unchanged after the token check, and the DateTime
        /// values are bound from the query string.
        /// </summary>
        [HttpGet]
        public CustomResult GetRepairStaticInfos(int pageIndex, int pageSize, int statickey, DateTime startTime, DateTime endtime, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                int totalCount = 0;
                var lst = _rebackDeviceInfoService.GetRepairStaticInfos(pageIndex, pageSize, statickey, startTime, endtime, out totalCount);
                if (lst == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Uses the same result shape as the other paged actions: pageIndex, the rows in
                // this page, the service's total count, then the list.
                return CustomResult.Success(pageIndex, lst.Count(), totalCount, lst);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(LogLevelEnum.Error, "分页查询文档信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

    }
}
