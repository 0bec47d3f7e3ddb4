/*
 * Serves Web API endpoints for check records: add, modify, delete, confirm by certificate id, and
 * page. The POST actions parse QueryParam.Data as JSON, then validate the session token through
 * the Session singleton, then call the check service. The paged GET checks its token argument
 * before doing any other work. A false or null service result becomes a Fail code, and any
 * exception is logged and returned as Fail with its message.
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
    public class CheckController : ApiController
    {
        /// <summary>
        /// One service instance per controller, shared by all of its actions.
        /// </summary>
        private ICheckService _checkService = new CheckService();

        [HttpPost]
        public CustomResult AddCheckInfo(QueryParam param)
        {
            try
            {
                // A body that is not valid ResCheckInfo JSON throws here and ends in the catch as
                // Fail before the token is looked at.
                ResCheckInfo check = JsonConvert.DeserializeObject<ResCheckInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var result = _checkService.AddCheckInfo(check);
                // False from the service becomes a bare Fail, so Success only ever wraps true.
                if (result == false)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加验收信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ModifyCheckInfo(QueryParam param)
        {
            try
            {
                ResCheckInfo check = JsonConvert.DeserializeObject<ResCheckInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var result = _checkService.ModifyCheckInfo(check);
                if (result == false)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改验收信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult DeleteCheckInfo(QueryParam param)
        {
            try
            {
                // The body is parsed as ResCheckInfo items, but the loop below reads each one as
                // CheckInfo and uses only its Id for the existence check.
                List<ResCheckInfo> checkInfos = JsonConvert.DeserializeObject<List<ResCheckInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Every id is confirmed before the service delete, so a batch with one unknown id
                // is refused whole and the reply names that id. An empty array skips straight to
                // the delete.
                foreach (CheckInfo info in checkInfos)
                {
                    if (_checkService.GetCheckInfoById(info.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, $"没找到id为{info.Id}的验收记录");
                    }
                }

                var result = _checkService.DeleteCheckInfo(checkInfos);
                if (result == false)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除验收记录时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult SureChecked(QueryParam param)
        {
            try
            {
                // Data carries a bare certificate id rather than an object, for example 42. Text
                // that is not a JSON integer throws and is returned as Fail with its message.
                int certificateId = JsonConvert.DeserializeObject<int>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The service is given the certificate id, not a check record id. Its outcome
                // reaches the client only as true or as a bare Fail.
                var result = _checkService.SureChecked(certificateId);
                if (result == false)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "确认验收时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        [HttpGet]
        public CustomResult GetCheckInfosByPage(int pageIndex,int pageSize,int systemId,string token)
        {
            try
            {
                // A GET has no body, so the token arrives as a query argument and is checked
                // before anything else.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // The service sets totalCount to the number of matching records across all pages,
                // independent of pageSize.
                var checkInfos = _checkService.GetCheckeInfoByPage(pageIndex,pageSize,systemId,out totalCount);
                if (checkInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // If pageIndex is 2 and the service returns 10 records with totalCount 37, the
                // reply carries 2, 10 and 37 with the records. An empty page still succeeds with
                // count 0, because only null is treated as failure.
                return CustomResult.Success(pageIndex,checkInfos.Count(), totalCount, checkInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询验收记录时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
