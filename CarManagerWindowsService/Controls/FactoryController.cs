/*
 * Exposes manufacturer records over Web API. It offers paged listing by keyword or by a filter
 * object, lookup by number, id or name, and add, modify and batch delete. Each action checks the
 * caller's token through Session.Instance, calls the IFactoryService field and wraps the outcome
 * in a CustomResult. A null, false or non-positive service result becomes a Fail result. POST
 * actions take a QueryParam: its Data is JSON deserialized into FactoryInfo or a list of it, and
 * the token and paging values come from the same object. Exceptions are logged with LogHelper and
 * returned as Fail results carrying the exception message, not as HTTP errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using Newtonsoft.Json;
using SYLERO.CarManager.ServiceHost.Service;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;

namespace CarManagerWindowsService.Controls
{
    public class FactoryController : ApiController
    {
        /// <summary>
        /// The service is created with the controller instance itself, so every action in one
        /// instance shares this object and nothing else supplies it.
        /// </summary>
        private IFactoryService factoryService = new FactoryService();

        /// <summary>
        /// 获取分页查询所有厂商数据
        /// </summary>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页大小</param>
        /// <returns>厂商信息</returns>
        [HttpGet]
        public CustomResult GetFactorysByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            // The same pattern runs through every action here: any exception, including one from
            // the token check or the service, is logged and turned into a Fail result whose
            // message is the exception text.
            try
            {
                // The token is checked before any service call, so an invalid token returns
                // TokenError without touching the data.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int rowCount = 0;
                // rowCount is filled by the service with the total number of matching rows, not
                // just the rows on this page.
                IEnumerable<FactoryInfo> infos = factoryService.GetFactoryInfosByPage(pageIndex, pageSize, keyWord, out rowCount);
                if (infos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // The page's own item count and the overall total are passed separately. If the
                // service returns 10 records and reports 37 matches, the result carries pageIndex,
                // 10 and 37.
                return CustomResult.Success(pageIndex, infos.Count(), rowCount, infos); 
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询厂商数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

          /// <summary>
        /// 根据查询分页查询厂商信息
        /// </summary>
        /// <param name="param">查询参数</param>
        /// <returns>厂商信息</returns>
        [HttpPost]
        public CustomResult QueryFactorysByPage(QueryParam param)
        {
            try
            {
                // Deserialization runs before the token check, so a missing or malformed Data
                // value throws first and ends in the catch block as a Fail result, whatever the
                // token.
                FactoryInfo model = JsonConvert.DeserializeObject<FactoryInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int rowCount = 0;
                // The deserialized FactoryInfo serves as the filter object for the service query,
                // in place of a keyword.
                IEnumerable<FactoryInfo> infos = factoryService.QueryFactoryInfosByPage(pageIndex, pageSize, model, out rowCount);
                if (infos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, infos.Count(), rowCount, infos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询厂商数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据厂商编码查询厂商信息
        /// </summary>
        /// <param name="no">厂商编码</param>
        /// <returns></returns>
          [HttpGet]
        public CustomResult GetFactoryByNo(string no, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // A null from the service means no record has that number, and it is reported as
                // Fail with the number included in the message.
                FactoryInfo info = factoryService.GetFactoryInfoByNo(no);
                if (info == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到编码为{0}的厂商",no));
                }
                return CustomResult.Success(info);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编码获取厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据厂商id查询厂商信息
        /// </summary>
        /// <param name="id">厂商id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetFactoryById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                FactoryInfo info = factoryService.GetFactoryInfoById(id);
                if (info == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到id为{0}的厂商", id));
                }
                return CustomResult.Success(info);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        //根据厂商名称查询厂商信息
        public CustomResult GetFactoryInfoByName(string name, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Name lookup follows the same shape as the number and id lookups: null from the
                // service becomes a Fail result naming the searched value.
                FactoryInfo info = factoryService.GetFactoryInfoByName(name);
                if (info == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到名为为{0}的设备", name));
                }
                return CustomResult.Success(info);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编码获取设备信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 增加新的厂商
        /// </summary>
        /// <param name="param">厂商信息</param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddFactory(QueryParam param)
        {
            try
            {
                FactoryInfo info = JsonConvert.DeserializeObject<FactoryInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Manufacturer numbers must be unique, so an existing number rejects the insert
                // before AddFactoryInfo is called.
                if (factoryService.IsHaveFactory(info.FactoryNo))
                {
                    return CustomResult.Fail(ResultCode.Fail, "已经存在编号为" + info.FactoryNo + "的厂商了");
                }
                int factoryId = factoryService.AddFactoryInfo(info);
                // AddFactoryInfo is expected to return the new id. Zero or a negative value is
                // treated as failure, and a positive id is returned to the caller as the success
                // payload.
                if (factoryId <= 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(factoryId);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改厂商信息
        /// </summary>
        /// <param name="param">厂商信息</param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyFactory(QueryParam param)
        {
            try
            {
                FactoryInfo info = JsonConvert.DeserializeObject<FactoryInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The record is located by the Id in the payload. A missing record ends the
                // request before any uniqueness check or update.
                FactoryInfo oldInfo = factoryService.GetFactoryInfoById(info.Id);
                if (oldInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, "没找到Id为" + info.Id + "的厂商");
                }
                // The uniqueness check runs only when the number changes, so saving a record with
                // its own unchanged number does not collide with itself. A null FactoryNo in the
                // payload throws here and ends in the catch block.
                if (!info.FactoryNo.Equals(oldInfo.FactoryNo))
                {
                    if (factoryService.IsHaveFactory(info.FactoryNo))
                    {
                        return CustomResult.Fail(ResultCode.Fail, "已经存在编号为" + info.FactoryNo + "的厂商了");
                    }
                }
                // The whole deserialized object is handed to the service, so fields the client
                // leaves out arrive with their JSON defaults.
                bool flag = factoryService.ModyfyFactoryInfo(info);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 删除厂商信息
        /// </summary>
        /// <param name="param">厂商信息</param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteFactory(QueryParam param)
        {
            try
            {
                // For deletion, Data must be a JSON array of FactoryInfo objects, not a single
                // object.
                List<FactoryInfo> infos = JsonConvert.DeserializeObject<List<FactoryInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Every entry is looked up by FactoryNo before anything is deleted, so the first
                // number not found aborts the whole batch and nothing is removed. An empty array
                // skips this loop entirely.
                foreach (var i in infos)
                {
                    FactoryInfo obj = factoryService.GetFactoryInfoByNo(i.FactoryNo);
                     if (obj == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, "没找到Id为" + i.Id + "的厂商");
                    }
                }

                // The full list goes to the service in one call. A false return gives a Fail
                // result with no detail about which entry failed.
                bool flag = factoryService.DeleteFactoryInfo(infos);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除厂商信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
