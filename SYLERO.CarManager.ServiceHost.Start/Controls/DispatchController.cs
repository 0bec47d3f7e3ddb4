/*
 * Exposes HTTP endpoints for dispatch (problem) records, their discussion opinions, repair
 * problems and paged plan frequency queries, each forwarding to one IDisPatchService call. Every
 * action follows the same sequence: read the request (JSON in QueryParam.Data for POST,
 * query-string values for GET), verify the token through the Session singleton, call the service,
 * then wrap the outcome in a CustomResult. A false result, a non-positive id or a null list
 * becomes a ResultCode.Fail result with no message. Any exception is logged through LogHelper and
 * returned as a failure carrying the exception message.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// Web API controller that holds no request state beyond the service instance created with it,
    /// so each action depends only on its own arguments and the shared Session token store.
    /// </summary>
    public class DispatchController : ApiController
    {
        /// <summary>
        /// 问题处理分配服务类对象
        /// </summary>
        IDisPatchService _disPatchService = new DisPatchService();

        /// <summary>
        /// 修改问题的屏蔽状态状态
        /// </summary>
        /// <param name="param">请求参数</param>
        /// <returns>处理结果</returns>
        [HttpPost]
        public CustomResult ShieldDispatchInfo(QueryParam param)
        {
            // The try block wraps deserialization, token validation and the service call, so
            // callers get a CustomResult rather than an unhandled HTTP error.
            try
            {
                // Data is converted to a string and parsed before the token is checked. A null
                // Data therefore throws at ToString, and malformed JSON throws in Json.NET; both
                // reach the catch block and come back as ResultCode.Fail with the exception
                // message, not as a token error.
                ResDispatchInfo info = JsonConvert.DeserializeObject<ResDispatchInfo>(param.Data.ToString());
                // An invalid or expired token stops the request before any service work, returning
                // ResultCode.TokenError so the client can send the user back to login.
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The service reports success as a boolean; false is the only value that leads to
                // the failure branch below.
                bool flag = _disPatchService.ShieldDispatchInfo(info);
                if (!flag)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // On success the boolean itself, which is true here, is the payload.
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                // The full exception goes to the error log, while the client only receives its
                // Message text.
                LogHelper.WriteLog(LogLevelEnum.Error, "修改问题屏蔽状态时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 添加问题讨论信息
        /// </summary>
        /// <param name="param">请求参数</param>
        /// <returns>处理结果</returns>
        [HttpPost]
        public CustomResult AddDispatchOpinionInfo(QueryParam param)
        {
            try
            {
                // The body is parsed into a DispatchOpinionInfo, the opinion model, rather than
                // the ResDispatchInfo used by the dispatch actions.
                DispatchOpinionInfo info = JsonConvert.DeserializeObject<DispatchOpinionInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The service returns the new opinion's id; the check below treats any id of zero
                // or less as a failed insert, so 0 or -1 both give ResultCode.Fail.
                int opinionId = _disPatchService.AddDispatchOpinionInfo(info);
                if (opinionId <= 0)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // A positive id, for example 17, is returned as the payload so the client can
                // refer to the new opinion.
                return CustomResult.Success(opinionId);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加问题讨论信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除问题讨论信息
        /// </summary>
        /// <param name="param">请求参数</param>
        /// <returns>处理结果</returns>
        [HttpPost]
        public CustomResult DeleteDispatchOpinionInfo(QueryParam param)
        {
            try
            {
                // Deletion takes the whole opinion object from the body; which of its fields
                // identify the row is decided by the service.
                DispatchOpinionInfo info = JsonConvert.DeserializeObject<DispatchOpinionInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // A false result covers any case where the service did not delete, including a
                // record that was not found.
                bool flag = _disPatchService.DeleteDispatchOpinionInfo(info);
                if (!flag)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除问题讨论信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
         /// 根据问题ID获取问题讨论信息
         /// </summary>
         /// <param name="dispatchInfoId">问题ID</param>
         /// <param name="token">token</param>
         /// <returns></returns>
        [HttpGet]
        public CustomResult GetDispatchOpinionInfos(int dispatchInfoId,string token)
        {
            try
            {
                // As a GET action, the token arrives as a query-string value instead of inside a
                // QueryParam body.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // No body is parsed here, so the only input besides the token is the dispatch id
                // from the query string.
                var infos=_disPatchService.GetDispatchOpinionInfos(dispatchInfoId);
                // Only null counts as failure; an empty collection passes this check and is
                // returned as a successful, empty result.
                if (infos == null)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(infos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据问题ID获取问题讨论信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        

        #region 维修问题信息
        /// <summary>
        /// 添加维修问题信息
        /// </summary>
        /// <param name="param">ResDispatchInfo信息类对象</param>
        /// <returns>处理结果集</returns>
        [HttpPost]
        public CustomResult AddDispatchOfRepair(QueryParam param)
        {
            try
            {
                // Adding, modifying, deleting and changing the status of a repair problem all read
                // the same ResDispatchInfo shape from Data.
                ResDispatchInfo info = JsonConvert.DeserializeObject<ResDispatchInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The returned value is the new dispatch id; as with opinions, zero or a negative
                // value is treated as failure.
                int dispatchId = _disPatchService.AddDispatchOfRepair(info);
                if (dispatchId <= 0)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(dispatchId);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加维修问题信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改维修问题信息
        /// </summary>
        /// <param name="param">问题ResDispatchInfo信息类对象</param>
        /// <returns>处理结果集</returns>
        [HttpPost]
        public CustomResult ModifyDispatchOfRepair(QueryParam param)
        {
            try
            {
                ResDispatchInfo info = JsonConvert.DeserializeObject<ResDispatchInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Modification success is a boolean from the service; the controller does not
                // inspect which fields changed.
                bool flag = _disPatchService.ModifyDispatchOfRepair(info);
                if (!flag)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改维修问题信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除维修问题信息
        /// </summary>
        /// <param name="param">问题ResDispatchInfo信息类对象</param>
        /// <returns>处理结果集</returns>
        [HttpPost]
        public CustomResult DeleteDispatchOfRepair(QueryParam param)
        {
            try
            {
                ResDispatchInfo info = JsonConvert.DeserializeObject<ResDispatchInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Deletion is driven by the deserialized object; a false result is reported the
                // same way as a missing record.
                bool flag = _disPatchService.DeleteDispatchOfRepair(info);
                if (!flag)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除维修问题信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改维修问题信息状态
        /// </summary>
        /// <param name="param">ResDispatchInfo信息类对象</param>
        /// <returns>处理结果集</returns>
        [HttpPost]
        public CustomResult ChangeDispatchOfRepairStatus(QueryParam param)
        {
            try
            {
                ResDispatchInfo info = JsonConvert.DeserializeObject<ResDispatchInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Status change is a separate service call from a general modification, even
                // though both receive the full ResDispatchInfo.
                bool flag = _disPatchService.ChangeDispatchOfRepairStatus(info);
                if (!flag)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改维修问题信息状态时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 模糊分页查询获取维修问题信息
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页容量</param>
        /// <param name="keWord">关键字</param>
        /// <param name="staffId">登录用户ID</param>
        /// <param name="token">登录token</param>
        /// <returns>处理结果</returns>
        [HttpGet]
        public CustomResult GetDispatchsOfRepairBypage(int pageIndex, int pageSize,string keWord, int staffId, string token)
        {
            try
            {
                // total starts at zero and is filled by the service through the out parameter,
                // giving the count across all pages rather than the size of the returned page.
                int total = 0;
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // This overload filters by a free-text keyword and the logged-in staff id, unlike
                // the POST query below, which filters on the fields of a ResDispatchInfo.
                var dispatchs = _disPatchService.GetDispatchsOfRepairBypage(pageIndex, pageSize, keWord, staffId, out total);
                if (dispatchs == null)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The paging values are echoed back with the total, so a request for pageIndex 2
                // and pageSize 10 over 35 matching rows returns 2, 10 and 35 along with that
                // page's items.
                return CustomResult.Success(pageIndex, pageSize, total, dispatchs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取维修问题信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 精确分页查询获取维修问题信息
        /// </summary>
        /// <param name="param">查询实体id、页码、页容量</param>
        /// <returns>处理结果</returns>
        [HttpPost]
        public CustomResult QueryDispatchsOfRepairBypage(QueryParam param)
        {
            try
            {
                int total = 0;
                // Paging values come from QueryParam's own pageIndex and pageSize, while the
                // filter criteria come from the JSON in Data.
                ResDispatchInfo info = JsonConvert.DeserializeObject<ResDispatchInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Exact-match paging reuses the GetDispatchsOfRepairBypage name on the service
                // with a ResDispatchInfo filter in place of the keyword and staff id.
                var dispatchs = _disPatchService.GetDispatchsOfRepairBypage(param.pageIndex, param.pageSize, info, out total);
                if (dispatchs == null)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The response echoes the request's paging values, not ones computed by the
                // service, together with the total from the out parameter.
                return CustomResult.Success(param.pageIndex, param.pageSize, total, dispatchs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确获取维修问题信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion

        #region 查看区域下总问题频次信息
        /// <summary>
        /// 模糊分页查询获取获取区域下的总问题频次信息
        /// </summary>
        /// <param name="param">查询实体id、页码、页容量</param>
        /// <returns>处理结果</returns>
        [HttpPost]
        public CustomResult GetDispatchsOfPlanBypage(QueryParam param)
        {
            try
            {
                int total = 0;
                // The plan frequency query takes the same ResDispatchInfo filter shape as the
                // repair query, with paging again taken from QueryParam.
                ResDispatchInfo info = JsonConvert.DeserializeObject<ResDispatchInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // GetDispatchsOfPlanBypage returns per-area problem frequency data for the
                // requested page and sets total to the overall match count.
                var dispatchs = _disPatchService.GetDispatchsOfPlanBypage(param.pageIndex, param.pageSize, info, out total);
                if (dispatchs == null)
                {
                    //查询数据不存在
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The paged result is built the same way as for repair queries, so clients can
                // handle both responses with one paging model.
                return CustomResult.Success(param.pageIndex, param.pageSize, total, dispatchs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确获取维修问题信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion
    }

}
