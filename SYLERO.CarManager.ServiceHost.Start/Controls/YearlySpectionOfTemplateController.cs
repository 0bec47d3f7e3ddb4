/*
 * A Web API controller for yearly inspection templates and their history records, handing every
 * action to one IYearlySpectionOfTemplateService. The read actions come in pairs. The GET versions
 * take search fields as query parameters. The POST versions take a QueryParam whose Data is
 * deserialized into a YearlySpectionOfTemplateInfo and used as the filter. Save chooses between
 * add and modify by the record's Id, and a status change first needs the service to confirm a
 * template for the record's system id. Each action checks the token through Session.Instance and
 * turns null, false or -1 results and caught exceptions into Fail CustomResults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Newtonsoft.Json;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class YearlySpectionOfTemplateController : ApiController
    {
        #region Field

        /// <summary>
        /// Created together with the controller instance, not injected; all actions below share
        /// this one service object.
        /// </summary>
        private IYearlySpectionOfTemplateService _yearlySpectionOfTemplateService = new YearlySpectionOfTemplateService();

        #endregion Field

        #region Http Action
        /// <summary>
        /// 根据Id获取年检模板数据
        /// </summary>
        /// <param name="id">年检模板Id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetYearlySpectionOfTemplateInfoById(int id, string token)
        {
            try
            {
                // The token is checked before any data access, so an invalid caller gets
                // TokenError and the service is never called.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                YearlySpectionOfTemplateInfo info = _yearlySpectionOfTemplateService.GetYearlySpectionOfTemplateInfoById(id);
                // A null result from the service is reported as Fail with no message,
                // which the client cannot tell apart from other lookup failures except by the
                // missing text.
                if (info == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The template object is passed back unchanged as the result data.
                return CustomResult.Success(info);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取年检模板数据时异常", ex);
                // Exceptions are logged in full but only the message text goes back to the client,
                // under the same Fail code as a normal miss.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 根据Id获取年检历史模板数据
        /// </summary>
        /// <param name="id">年检模板Id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult getHistoyYearlySpectionOfTemplateInfo(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Same flow as the lookup above, but the id is forwarded to the history query, and
                // a null from it is mapped to Fail in the same way.
                YearlySpectionOfTemplateInfo info = _yearlySpectionOfTemplateService.getHistoyYearlySpectionOfTemplateInfo(id);
                if (info == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // As with the current-template lookup, the found record is returned as-is inside a
                // Success.
                return CustomResult.Success(info);
            }
            catch (Exception ex)
            {
                // The log text differs from the current-template lookup, so the two failures can
                // be told apart in the log.
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取年检历史模板数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 根据模板Id获取距离年检时间最近的年检历史模板数据
        /// </summary>
        /// <param name="yearlySpectionOfTemplateId">模板Id</param>
        /// <param name="token">token</param>
        /// <returns>数据</returns>
        [HttpGet]
        public CustomResult GetNearestHistoyYearlySpectionOfTemplateInfo(int yearlySpectionOfTemplateId,string token )
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The service alone decides which history record counts as nearest; this action
                // only forwards the template id and maps a null result to Fail.
                YearlySpectionOfTemplateInfo info = _yearlySpectionOfTemplateService.GetNearestHistoyYearlySpectionOfTemplateInfo(yearlySpectionOfTemplateId);
                if (info == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // Only one record is returned here, not a list, so no paging counts are involved.
                return CustomResult.Success(info);
            }
            catch (Exception ex)
            {
                // The log message names the template-id lookup, so it can be told apart from the
                // history-by-id failure above.
                LogHelper.WriteLog(LogLevelEnum.Error, "根据模板Id获取年检历史模板数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message );
            }
        }

        /// <summary>
        ///  分页模糊查询年检模板数据
        /// </summary>
        /// <param name="pageIndex">页号，从1开始</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="systemId">工作站(产线)Id。为null或者0，则不按工作站查询</param>
        /// <param name="staffId">人员信息Id，为null或者0，则不按人员查询</param>
        /// <param name="key">关键字：空或者null则为全查找</param>
        /// <returns>年检模板列表或者错误信息</returns>
        [HttpGet]
        public CustomResult GetYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, int systemId, int staffId, string key, string token)
        {
            try
            {
                // Set only by the service through the out argument; the initial 0 never reaches
                // the client, because an early return skips the Success call.
                int totalNum = 0;
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // All search arguments are forwarded unchanged. This action adds no defaults or
                // range checks, so values such as pageIndex 0 or a negative pageSize reach the
                // service as they are.
                IEnumerable<YearlySpectionOfTemplateInfo> yearlySpectionOfTemplateInfos =
                    _yearlySpectionOfTemplateService.GetYearlySpectionOfTemplateInfosByPage(pageIndex, pageSize,
                                                                          systemId,staffId,
                                                                             key, out totalNum);
                if (yearlySpectionOfTemplateInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // Unlike the POST overload, the second argument here is the requested pageSize,
                // not the number of rows returned. For example, page 3 of size 20 that yields 5
                // rows still reports 20.
                return CustomResult.Success(pageIndex, pageSize, totalNum, yearlySpectionOfTemplateInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页模糊查询年检模板数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///  分页模糊查询历史年检模板数据
        /// </summary>
        /// <param name="pageIndex">页号，从1开始</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="yearlySpectionOfTemplateId">年检模板Id</param>
        /// <param name="key">关键字：空或者null则为全查找</param>
        /// <returns>历史年检模板列表或者错误信息</returns>
        [HttpGet]
        public CustomResult GetHistoryYearlySpectionOfTemplateInfosByPage(int pageIndex, int pageSize, int yearlySpectionOfTemplateId,  string key,string token)
        {
            try
            {
                int totalNum = 0;
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // This history search is scoped to one template id plus the keyword, with no
                // system or staff filter.
                IEnumerable<YearlySpectionOfTemplateInfo> yearlySpectionOfTemplateInfos =
                    _yearlySpectionOfTemplateService.GetHistoryYearlySpectionOfTemplateInfosByPage(pageIndex, pageSize,
                                                                         yearlySpectionOfTemplateId,
                                                                             key, out totalNum);
                if (yearlySpectionOfTemplateInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // As in the GET template search, the second argument is the requested pageSize
                // rather than the count of rows returned.
                return CustomResult.Success(pageIndex, pageSize, totalNum, yearlySpectionOfTemplateInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页模糊查询历史年检模板数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 分页精确查询年检模板数据
        /// </summary>
        /// <param name="param">分页数据</param>
        /// <returns>返回数据</returns>
        [HttpPost]
        public CustomResult GetYearlySpectionOfTemplateInfosByPage(QueryParam param)
        {
            try
            {
                // Data is deserialized before the token check, so malformed JSON or a null Data
                // raises an exception and returns Fail even for callers with a bad
                // token.
                YearlySpectionOfTemplateInfo searchYearlySpectionOfTemplateInfo = JsonConvert.DeserializeObject<YearlySpectionOfTemplateInfo>(param.Data.ToString());
                // The paging values come from QueryParam itself, not from the filter object in
                // Data.
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalNum = 0;
                IEnumerable<YearlySpectionOfTemplateInfo> yearlySpectionOfTemplateInfos =
                    _yearlySpectionOfTemplateService.GetYearlySpectionOfTemplateInfosByPage(pageIndex, pageSize,
                                                                         searchYearlySpectionOfTemplateInfo, out totalNum);
                if (yearlySpectionOfTemplateInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // Here the second argument is the actual number of returned rows, which needs one
                // extra enumeration of the result.
                return CustomResult.Success(pageIndex, yearlySpectionOfTemplateInfos.Count(), totalNum, yearlySpectionOfTemplateInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询年检模板数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 分页精确查询历史年检模板数据
        /// </summary>
        /// <param name="param">分页数据</param>
        /// <returns>返回数据</returns>
        [HttpPost]
        public CustomResult GetHistoryYearlySpectionOfTemplateInfosByPage(QueryParam param)
        {
            try
            {
                // Same flow as the POST template search above, but the filter object is passed to
                // the history query.
                YearlySpectionOfTemplateInfo searchYearlySpectionOfTemplateInfo = JsonConvert.DeserializeObject<YearlySpectionOfTemplateInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalNum = 0;
                IEnumerable<YearlySpectionOfTemplateInfo> yearlySpectionOfTemplateInfos =
                    _yearlySpectionOfTemplateService.GetHistoryYearlySpectionOfTemplateInfosByPage(pageIndex, pageSize,
                                                                         searchYearlySpectionOfTemplateInfo, out totalNum);
                if (yearlySpectionOfTemplateInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // Returns the real row count, as in the POST template search.
                return CustomResult.Success(pageIndex, yearlySpectionOfTemplateInfos.Count(), totalNum, yearlySpectionOfTemplateInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询历史年检模板数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 保存年检模板信息
        /// </summary>
        /// <param name="param">待保存的年检模板信息</param>
        /// <returns>返回是否成功</returns>
        [HttpPost]
        public CustomResult SaveYearlySpectionOfTemplateInfo(QueryParam param)
        {
            try
            {
                // Data holds one complete template, and its Id decides whether it is inserted or
                // updated.
                YearlySpectionOfTemplateInfo info = JsonConvert.DeserializeObject<YearlySpectionOfTemplateInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // -1 is the failure value checked after either service call. Any other integer,
                // including 0, counts as success and is passed back as the result data.
                int result = -1;
                // An Id above 0 means an existing template to modify, while 0 or a negative Id
                // means a new one to add. For example, Id 7 goes to Modify and Id 0 goes to Add.
                if (info.Id > 0)
                {
                    result = _yearlySpectionOfTemplateService.ModifyYearlySpectionOfTemplateInfo(info);

                }
                else
                {
                    result = _yearlySpectionOfTemplateService.AddYearlySpectionOfTemplateInfo(info);
                }
                if (result == -1)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "保存年检模板时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除年检模板信息
        /// </summary>
        /// <param name="param">待删除年检模板信息</param>
        /// <returns>返回是否成功</returns>
        [HttpPost]
        public CustomResult DeleteYearlySpectionOfTemplateInfo(QueryParam param)
        {
            try
            {
                // A single template object is deleted, unlike the platform delete, which takes a
                // list. No existence check is made here, so a missing record shows up only as a
                // false result from the service.
                YearlySpectionOfTemplateInfo info = JsonConvert.DeserializeObject<YearlySpectionOfTemplateInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                bool result = false;
                result = _yearlySpectionOfTemplateService.DeleteYearlySpectionOfTemplateInfo(info);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // On success the data is simply true; nothing about the deleted record is sent
                // back.
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除年检模板时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 更改年检模板的状态
        /// </summary>
        /// <param name="param">待更改状态的年检模板</param>
        /// <returns>返回是否成功</returns>
        [HttpPost]
        public CustomResult ChangeStausYearlySpectionOfTemplateInfo(QueryParam param)
        {
            try
            {
                YearlySpectionOfTemplateInfo info = JsonConvert.DeserializeObject<YearlySpectionOfTemplateInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                bool result = false;
                // The status change is allowed only if the service confirms a template for
                // info.SystemId. Otherwise Fail is returned with no message, which the client
                // cannot tell apart from a failed ChangeStatues call below.
                if (!_yearlySpectionOfTemplateService.IsHaveYearlySpectionOfTemplateOfProductionSystemId(info.SystemId))
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The whole deserialized object goes to the service, which reads whatever status
                // fields it needs from it.
                result = _yearlySpectionOfTemplateService.ChangeStatues(info);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变年检模板状态时发生异常", ex);
                // As in the other actions, the log gets the full exception, but the client gets
                // only its message under the ordinary Fail code.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion Http Action
    }
}
