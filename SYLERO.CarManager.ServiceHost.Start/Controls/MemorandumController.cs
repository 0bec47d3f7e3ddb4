/*
 * Exposes add, delete and list actions for memorandum entries through Web API, each checking the
 * session token and delegating to one MemorandumService created with the controller. The POST
 * actions parse QueryParam.Data into a Memorandum before the token check and turn the service's
 * bool into Success or Fail. The list action checks the query-string token first and treats a null
 * list as Fail. Exceptions are logged and returned as Fail carrying their message.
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
    public class MemorandumController:ApiController
    {
        IMemorandumService _memorandumService = new MemorandumService();
        /// <summary>
        /// 添加备忘录信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddMemorandumInfo(QueryParam param)
        {
            try
            {
                // Parsing comes before the token check, so malformed JSON or a null Data returns
                // ResultCode.Fail from the catch instead of TokenError.
                var memorandum = JsonConvert.DeserializeObject<Memorandum>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // A false result becomes Fail with no message, and true is returned as the data of
                // Success.
                var result = _memorandumService.AddMemorandumInfo(memorandum);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加备忘录信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除备忘录信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteMemorandumInfo(QueryParam param)
        {
            try
            {
                // Deletion takes one Memorandum object, not a list, so a JSON array in Data fails
                // to parse and returns Fail.
                var memorandum = JsonConvert.DeserializeObject<Memorandum>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var result = _memorandumService.DeleteMemorandumInfo(memorandum);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除备忘录信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 获取备忘录信息列表
        /// </summary>
        /// <param name="productionId">生产系统Id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetMemorandumInfos(int productionId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // A null list becomes Fail with no message, while an empty list is returned as
                // Success.
                var result = _memorandumService.GetMemorandumInfos(productionId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取备忘录信息列表时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
