/*
 * Serves the HTTP endpoints for system records on top of an ISystemService. It covers paged and
 * by-id reads of systems and their history entries, plus add, modify, batch delete and
 * status-change writes. Each action runs inside one try block: it checks the token with
 * Common.Session.Instance, calls the service, and turns a null, -1 or false service result into a
 * failure CustomResult. Any exception is logged and its message is returned as a failure, so no
 * action lets an exception escape. The only shared state is the service instance held in a field.
 */
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// 系统信息相关Api
    /// </summary>
    public class SystemController: ApiController
    {
        #region 生命周期
        /// <summary>
        /// Each controller instance constructs its own SystemService here, and every action goes
        /// through this one field.
        /// </summary>
        private ISystemService _systemService = new SystemService();
        #endregion

        #region 系统信息相关Api
        /// <summary>
        /// 分页查询系统信息
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="keyWord">搜索条件</param>
        /// <param name="typeId">搜索的时间条件</param>
        /// <param name="staffId">员工Id</param>
        /// <param name="token">临时口令</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public CustomResult GetSystemInfosByPage(int pageIndex,int pageSize,string keyWord,int typeId,int staffId, string token)
        {
            // The token check sits inside the try, so an exception thrown by CheckeToken is also
            // logged and returned as a Fail result.
            try
            {
                //安全性验证
                if (!Common.Session.Instance.CheckeToken(token))
                {
                    // Token failures use ResultCode.TokenError, while data problems use
                    // ResultCode.Fail, so a client can tell a re-login case from other failures.
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
               
                //业务执行和错误异常捕获
                int totalCount = 0;
                // The service sets totalCount through the out parameter, which replaces the
                // initial 0; that value is the count across all pages, not just this page.
                var result = _systemService.GetSystemInfosByPage(pageIndex, pageSize, keyWord,typeId,staffId, out totalCount);
                // Only null counts as a read failure here; an empty sequence passes and is
                // returned as a success with zero items.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.ReadDataException, null);
                }
                // The envelope carries the requested page number, the number of items actually
                // returned (result.Count(), which enumerates the sequence) and the overall total.
                // For example, if the service returns 3 rows for page 3 out of 23 matches, this
                // reports 3 items with a total of 23.
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "分页查询系统数据时异常", ex);
                // The raw exception message is sent back to the caller as the failure text.
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 分页查询系统信息(管理员)
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="keyWord">搜索条件</param>
        /// <param name="typeId">搜索的时间条件</param>
        /// <param name="staffId">员工Id</param>
        /// <param name="token">临时口令</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public CustomResult GetSystemInfosByPageOfManager(int pageIndex, int pageSize, string keyWord, int typeId, int staffId, string token)
        {
            try
            {
                //安全性验证
                if (!Common.Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //业务执行和错误异常捕获
                int totalCount = 0;
                // The flow is the same as GetSystemInfosByPage; only the service method differs,
                // and it receives the same filters.
                var result = _systemService.GetSystemInfosByPageOfManager(pageIndex, pageSize, keyWord, typeId, staffId, out totalCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.ReadDataException, null);
                }
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "分页查询系统数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 根据id获取对应的系统信息
        /// </summary>
        /// <param name="id">系统信息id</param>
        /// <param name="token">临时口令</param>
        /// <returns>系统信息</returns>
        [System.Web.Http.HttpGet]
        public CustomResult GetSystemInfoById(int id, string token)
        {
            try
            {
                //安全验证
                if (!Common.Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //获取系统信息
                var result = _systemService.GetSystemInfoById(id);
                // A null record is reported as "not found", with the requested id placed in the
                // message.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的系统",id), null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "根据id获取系统信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 添加系统信息
        /// </summary>
        /// <param name="param">添加系统信息请求参数</param>
        /// <returns>添加结果</returns>
        [System.Web.Http.HttpPost]
        public CustomResult AddSystemInfo(QueryParam param)
        {
            try
            {
                //参数转换
                var systemInfo = JsonConvert.DeserializeObject<ReSystemInfo>(param.Data.ToString());

                //安全验证
                if (!Common.Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //系统编号重复性验证
                if (_systemService.IsHaveSystemInfoNo(systemInfo.No))
                {
                    return CustomResult.Fail(ResultCode.Fail,string.Format("已经存在编号为{0}的系统了",systemInfo.No));
                }

                //保存系统信息
                var result = _systemService.AddSystemInfo(systemInfo);
                // AddSystemInfo signals a write failure with -1; any other return value is sent
                // back as the success payload.
                if (result == -1)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.WriteDataException, null);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "添加系统信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 修改系统信息
        /// </summary>
        /// <param name="param">修改系统信息请求参数</param>
        /// <returns>系统信息修改结果</returns>
        [System.Web.Http.HttpPost]
        public CustomResult ModifySystemInfo(QueryParam param)
        {
            // Like AddSystemInfo, this deserializes Data before checking the token, so bad input
            // fails through the catch.
            try
            {
                //参数转换
                var systemInfo = JsonConvert.DeserializeObject<ReSystemInfo>(param.Data.ToString());

                //安全验证
                if (!Common.Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //如果修改了系统编号则验证系统编号重复性
                var old = _systemService.GetSystemInfoById(systemInfo.Id);
                if (old == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的系统", systemInfo.Id));
                }
                if (old.No != systemInfo.No)
                {
                    if(_systemService.IsHaveSystemInfoNo(systemInfo.No))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的系统了", systemInfo.No));
                    }
                }

                //保存系统信息
                var result = _systemService.ModifySystemInfo(systemInfo);
                // A false result from ModifySystemInfo becomes a write-failure response; true is
                // returned as the payload.
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.WriteDataException, null);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "修改系统信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 删除系统
        /// </summary>
        /// <param name="param">删除系统信息请求参数</param>
        /// <returns>删除结果</returns>
        [System.Web.Http.HttpPost]
        public CustomResult DeleteSystemInfo(QueryParam param)
        {
            try
            {
                //参数转换
                var systems = JsonConvert.DeserializeObject<List<ReSystemInfo>>(param.Data.ToString());
                string token = param.Token;

                //安全验证
                if (!Common.Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //是否存在验证
                foreach(var system in systems)
                {
                    if(_systemService.GetSystemInfoById(system.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的系统", system.Id));
                    }
                }

                //删除操作
                var result = _systemService.DeletSystemInfo(systems);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.WriteDataException, null);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "删除系统信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 修改系统状态
        /// </summary>
        /// <param name="param">修改系统状态请求参数</param>
        /// <returns>修改系统状态结果</returns>
        [System.Web.Http.HttpPost]
        public CustomResult ChangSystemStatus(QueryParam param)
        {
            // Here the token is checked before Data is deserialized, so an invalid token yields
            // TokenError even when Data is malformed.
            try
            {
                //安全验证
                if (!Common.Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //参数转换
                var system = JsonConvert.DeserializeObject<ReSystemInfo>(param.Data.ToString());

                //操作
                var result = _systemService.ChangSystemStatus(system);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.WriteDataException, null);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "修改系统状态时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        #endregion

        #region 历史系统信息相关Api
        /// <summary>
        /// 根据系统Id获取历史系统信息列表
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="key">搜索条件</param>
        /// <param name="systemId">系统Id</param>
        /// <param name="token">临时口令</param>
        /// <returns>系统信息列表</returns>
        [System.Web.Http.HttpGet]
        public CustomResult GetHistorySystemInfosBySystemId(int pageIndex,int pageSize,string key,int systemId,string token)
        {
            try
            {
                //安全验证
                if (!Common.Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //获取数据
                int totalCount = 0;
                // History paging uses the same out-count and envelope as the system paging
                // actions, filtered by systemId.
                var result = _systemService.GetHistorySystemInfoBySystemId(pageIndex,pageSize,key,systemId,out totalCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.ReadDataException, null);
                }

                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "根据产品Id获取历史产品信息列表时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 获取最近的一条系统信息
        /// </summary>
        /// <param name="systemId">系统Id</param>
        /// <param name="token">临时口令</param>
        /// <returns>最近的系统信息历史</returns>
        [System.Web.Http.HttpGet]
        public CustomResult GetNearHistorySystemInfo(int systemId, string token)
        {
            try
            {
                //安全验证
                if (!Common.Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //获取数据
                var result = _systemService.GetNearHistorySystemInfo(systemId);
                // Any null from the service, whatever its cause, is reported with
                // ErrorMessage.ReadDataException rather than a not-found message.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.ReadDataException, null);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "分页查询系统数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 根据Id获取历史系统详情
        /// </summary>
        /// <param name="id">编码</param>
        /// <param name="token">临时口令</param>
        /// <returns>系统信息历史详情</returns>
        [System.Web.Http.HttpGet]
        public CustomResult GetHistorySystemInfoById(int id, string token)
        {
            try
            {
                //安全验证
                if (!Common.Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //获取数据
                var result = _systemService.GetHistorySystemInfoById(id);
                // As in GetNearHistorySystemInfo, a missing history entry and a read problem
                // produce the same failure response.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.ReadDataException, null);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "根据Id获取历史产品详情时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        #endregion
    }
}
