/*
 * Serves manufacturer lookups and edits over HTTP through one IFactoryService instance, returning
 * every outcome as a CustomResult. Lookups take the token in the query string. They return either
 * a page with counts, or one record found by number, id or name, with a Fail message naming the
 * key that was not found. Edits parse the JSON in QueryParam.Data and verify the token. They then
 * enforce that manufacturer numbers stay unique, or that the records to delete exist, before
 * calling the service. On success they notify each connected socket client of the change.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Service;
using System;
using SYLERO.CarManager.ServiceHost.IService;
using System.Web.Http;
using SYLERO.CarManager.ServiceHost.Model;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// Web API controller for manufacturers. Its change notices use TcpHeader.FactoryInfoChanged ("FF05") with
    /// the suffixes 01 (add), 02 (modify) and 03 (delete).
    /// </summary>
    public class FactoryController : ApiController
    {
        /// <summary>
        /// Each controller instance creates its own FactoryService, which all actions below use.
        /// </summary>
        IFactoryService factoryService = new FactoryService();

        /// <summary>
        /// Keyword search with paging. The response carries the page size and the overall match
        /// count reported through totalCount.
        /// </summary>
        [HttpGet]
        public CustomResult GetFactorysByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token))
                {
                    int totalCount = 0;
                    var factoryInfos = factoryService.GetFactoryInfosByPage(pageIndex, pageSize, keyWord, out totalCount);
                    if (factoryInfos != null)
                    {
                        return CustomResult.Success(pageIndex, factoryInfos.Count(), totalCount, factoryInfos);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询厂商数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult QueryFactorysByPage(QueryParam param)
        {
            try
            {
                // The FactoryInfo in Data acts as a filter object for the service's exact query.
                // Its paging values are read from param before the token is checked.
                FactoryInfo factoryInfo = JsonConvert.DeserializeObject<FactoryInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;
                if (Session.Instance.CheckeToken(param.Token))
                {
                    int totalCount = 0;
                    var factoryInfos = factoryService.QueryFactoryInfosByPage(pageIndex, pageSize, factoryInfo, out totalCount);
                    if (factoryInfos != null)
                    {
                        // Only a null list is a failure. An empty page still returns Success.
                        return CustomResult.Success(pageIndex, factoryInfos.Count(), totalCount, factoryInfos);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }

                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询厂商数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        [HttpGet]
        public CustomResult GetFactoryByNo(string no, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token))
                {
                    // A null result is the only not-found signal. The Fail message then echoes the
                    // number that was searched for.
                    var factoryInfo = factoryService.GetFactoryInfoByNo(no);
                    if (factoryInfo != null)
                    {
                        return CustomResult.Success(factoryInfo);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到编码为{0}的厂商", no));
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编码获取厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        [HttpGet]
        public CustomResult GetFactoryById(int id, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token))
                {
                    // If no manufacturer has this id, the method returns Fail with a message
                    // quoting the id. Only an exception reaches the catch block.
                    var factoryInfo = factoryService.GetFactoryInfoById(id);
                    if (factoryInfo != null)
                    {
                        return CustomResult.Success(factoryInfo);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到id为{0}的厂商", id));
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// This action has no verb attribute. Web API's naming convention maps a Get-prefixed
        /// action to HTTP GET.
        /// </summary>
        public CustomResult GetFactoryInfoByName(string name, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token))
                {
                    var factoryInfo = factoryService.GetFactoryInfoByName(name);
                    if (factoryInfo != null)
                    {
                        return CustomResult.Success(factoryInfo);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到名为为{0}的设备", name));
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编码获取设备信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult AddFactory(QueryParam param)
        {
            try
            {
                FactoryInfo factoryInfo = JsonConvert.DeserializeObject<FactoryInfo>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    // The number is checked before insertion, so adding a second manufacturer with
                    // an existing FactoryNo returns Fail and the service insert is never called.
                    if (factoryService.IsHaveFactory(factoryInfo.FactoryNo))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的厂商了", factoryInfo.FactoryNo));
                    }
                    int factoryId = factoryService.AddFactoryInfo(factoryInfo);
                    // Only a positive return from AddFactoryInfo counts as success. Zero or a
                    // negative value returns Fail.
                    if (factoryId > 0)
                    {
                        var list = Session.Instance.ConnectedClients.Keys.ToList();
                        foreach (var key in list)
                        {
                            // The add notice is the manufacturer header with code 01. Clients
                            // receive it only after a positive id has come back.
                            SocketServerHelper.Instance.SendMessage(string.Format("{0}01", TcpHeader.FactoryInfoChanged), key);
                        }
                        return CustomResult.Success(factoryId);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ModifyFactory(QueryParam param)
        {
            try
            {
                FactoryInfo factoryInfo = JsonConvert.DeserializeObject<FactoryInfo>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    // The stored record is loaded first so the incoming number can be compared
                    // with the current one. An unknown Id ends the call with Fail.
                    var old = factoryService.GetFactoryInfoById(factoryInfo.Id);
                    if (old == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到Id为{0}的厂商", factoryInfo.Id));
                    }
                    // Uniqueness is checked only when the number changes, so a record does not
                    // collide with itself. For Id 5 saved with its own number "A1", the check is
                    // skipped. Renaming it to "B2" when another manufacturer already has "B2"
                    // fails. A null FactoryNo in the payload throws here and returns Fail through
                    // the catch block.
                    if (!factoryInfo.FactoryNo.Equals(old.FactoryNo) && factoryService.IsHaveFactory(factoryInfo.FactoryNo))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的厂商了", factoryInfo.FactoryNo));
                    }
                    // The update runs only after both checks pass. Code 02 is broadcast after a
                    // true result.
                    bool flag = factoryService.ModyfyFactoryInfo(factoryInfo);
                    if (flag)
                    {
                        var list = Session.Instance.ConnectedClients.Keys.ToList();
                        foreach (var key in list)
                        {
                            SocketServerHelper.Instance.SendMessage(string.Format("{0}02", TcpHeader.FactoryInfoChanged), key);
                        }
                        return CustomResult.Success(flag);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }

                }
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult DeleteFactory(QueryParam param)
        {
            try
            {
                // Data must be a JSON array of manufacturers. A JSON null makes the loop below
                // throw, which returns Fail.
                List<FactoryInfo> factoryInfos = JsonConvert.DeserializeObject<List<FactoryInfo>>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token))
                {
                    // Each entry must be found by its FactoryNo before anything is deleted. The
                    // first miss returns Fail, and DeleteFactoryInfo is not called for any entry.
                    foreach (var info in factoryInfos)
                    {
                        if (factoryService.GetFactoryInfoByNo(info.FactoryNo) == null)
                        {
                            return CustomResult.Fail(ResultCode.Fail, string.Format("没找到Id为{0}的厂商", info.Id));
                        }
                    }
                    // The whole list goes to the service in one call. Clients get the code 03
                    // notice only when that call returns true.
                    bool flag = factoryService.DeleteFactoryInfo(factoryInfos);
                    if (flag)
                    {
                        var list = Session.Instance.ConnectedClients.Keys.ToList();
                        foreach (var key in list)
                        {
                            SocketServerHelper.Instance.SendMessage(string.Format("{0}03", TcpHeader.FactoryInfoChanged), key);
                        }
                        return CustomResult.Success(flag);
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, null);
                    }
                }

                // Reached only on a failed token check. The existence lookups above have not run.
                return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
