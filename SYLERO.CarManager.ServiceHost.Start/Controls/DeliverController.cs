/*
 * Provides HTTP endpoints for delivery records and their receipt files. Each action checks the
 * caller's session token through Session.Instance.CheckeToken, hands the work to one
 * DeliverService held per controller instance, and wraps the outcome in a CustomResult. The POST
 * actions deserialize the JSON text in QueryParam.Data before checking the token, so a malformed
 * payload or a null param fails with an exception message rather than a token error. A service
 * return of false or null becomes a Fail result with no message. Exceptions are logged and
 * returned as Fail carrying ex.Message.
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

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class DeliverController : ApiController
    {
        /// <summary>
        /// Created together with the controller, so any state inside the service lives only as long
        /// as this controller instance.
        /// </summary>
        IDeliverService _deliverService = new DeliverService();
        [HttpPost]
        /// <summary>
        /// 添加发货记录
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public CustomResult AddDeliverInfo(QueryParam param)
        {
            try
            {
                // Data is converted with ToString and parsed as JSON, so it must hold a serialized
                // ResDeliverInfo object.
                ResDeliverInfo info = JsonConvert.DeserializeObject<ResDeliverInfo>(param.Data.ToString());

                // Runs after deserialization, so an unparseable body throws into the catch block
                // before the token is checked at all.
                if (Session.Instance.CheckeToken(param.Token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                bool result = _deliverService.AddDeliverInfo(info);

                // A false result gives the client no reason, because the message argument is null.
                if (result == false)
                    return CustomResult.Fail(ResultCode.Fail, null, null);

                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加发货信息时发生异常", ex, null);
                // The client receives the raw exception text, while the full exception goes to the
                // log.
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        [HttpPost]
        /// <summary>
        /// 修改发货记录信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public CustomResult ModifyDeliverInfo(QueryParam param)
        {
            try
            {
                ResDeliverInfo info = JsonConvert.DeserializeObject<ResDeliverInfo>(param.Data.ToString());

                if (Session.Instance.CheckeToken(param.Token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Follows the same token-then-service order as AddDeliverInfo, with the service
                // deciding which stored record matches info.
                bool result = _deliverService.ModifyDeliverInfo(info);

                if (result == false)
                    return CustomResult.Fail(ResultCode.Fail, null, null);

                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改发货信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        [HttpPost]
        /// <summary>
        /// 删除发货记录信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public CustomResult DeleteDeliverInfos(QueryParam param)
        {
            try
            {
                // Expects a JSON array; a literal null yields a null list, and the foreach below
                // then throws into the catch block.
                List<ResDeliverInfo> infos = JsonConvert.DeserializeObject<List<ResDeliverInfo>>(param.Data.ToString());

                if (Session.Instance.CheckeToken(param.Token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Every id is looked up before anything is deleted, so one unknown id stops the
                // whole request. For ids [3, 7] where 7 is missing, the reply names id 7 and
                // DeleteDeliverInfos is never called.
                foreach (DeliverInfo item in infos)
                {
                    if(_deliverService.GetDeliverInfoById(item.Id)==null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的发货记录", item.Id),null);
                    }
                }

                // An empty array passes the loop unchanged and reaches the service as an empty
                // list.
                bool result = _deliverService.DeleteDeliverInfos(infos);

                if (result == false)
                    return CustomResult.Fail(ResultCode.Fail, null, null);

                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除发货记录时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        [HttpPost]
        /// <summary>
        /// 确认发货记录
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public CustomResult SureDeliverInfo(QueryParam param)
        {
            try
            {
                // Data must be a bare JSON integer such as 42; any other value makes
                // DeserializeObject throw, which is reported through the catch block.
                int deliverId = JsonConvert.DeserializeObject<int>(param.Data.ToString());

                if (Session.Instance.CheckeToken(param.Token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                bool result = _deliverService.SureDeliverInfo(deliverId);

                if (result == false)
                    return CustomResult.Fail(ResultCode.Fail, null, null);

                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "确认发货记录时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        [HttpPost]
        /// <summary>
        /// 添加收货凭证时一块添加 收货确认书
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public CustomResult AddResaveDeliverFiles(QueryParam param)
        {
            try
            {
                // Expects a JSON array of DeliverFileInfo objects, which are passed to the service
                // as one batch.
                List<DeliverFileInfo> infos = JsonConvert.DeserializeObject<List<DeliverFileInfo>>(param.Data.ToString());

                if (Session.Instance.CheckeToken(param.Token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                bool result = _deliverService.AddResaveDeliverFiles(infos);

                if (result == false)
                    return CustomResult.Fail(ResultCode.Fail, null, null);

                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "确认发货记录时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        [HttpGet]
        /// <summary>
        /// 获取收货确认文件
        /// </summary>
        /// <param name="productionId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public CustomResult GetRecveDeliverFileInfoBy(int productionId, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Takes its token from the query string rather than from a QueryParam body.
                var result = _deliverService.GetRecveDeliverFileInfoBy(productionId);

                // A null from the service becomes a Fail result with no message.
                if (result == null)
                    return CustomResult.Fail(ResultCode.Fail, null, null);

                return CustomResult.Success(result,"");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询发货记录时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        [HttpGet]
        /// <summary>
        /// 分页查询发货记录
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="systemId">0 全部，1 整车厂，2 供应商</param>
        /// <returns></returns>
        public CustomResult GetDeliverInfosByPage(int pageIndex, int pageSize, int systemId, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Filled by the service through the out parameter with the number of matching
                // records across all pages, not just this page.
                int total = 0;
                var result = _deliverService.GetDeliverInfosByPage(pageIndex, pageSize, systemId, out total);

                if (result == null)
                    return CustomResult.Fail(ResultCode.Fail, null, null);

                // Sends back the requested page index, the number of records on this page, and the
                // overall total. For example, if the service returns 3 records and sets total to
                // 23, the reply carries 3 and 23 alongside the list.
                return CustomResult.Success(pageIndex, result.Count(), total, result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询发货记录时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
    }
}
