/*
 * Serves the HTTP endpoints for unqualified-info records on top of an IUnqualifiedInfoService: a
 * status change, two paged queries and a lookup by id. Every action checks the token, calls the
 * service, and maps a null or false result to a Fail CustomResult. Exceptions are logged and their
 * message is returned. The two GetUnqualifiedInfoByPages overloads share a name and differ by
 * verb. The GET version filters by a keyword string, while the POST version takes a deserialized
 * UnqualifiedInfo as the filter and reads its paging values from the request body.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// 不合格信息模块
    /// </summary>
    public class UnqualifiedInfoController : ApiController
    {
        #region 声明周期
        /// <summary>
        /// 不合格信息Service接口
        /// </summary>
        private IUnqualifiedInfoService _unqualifiedInfoService = new UnqualifiedInfoService();
        #endregion

        #region 不合格信息操作API接口
        /// <summary>
        /// 修改不合格信息状态
        /// </summary>
        /// <param name="param">修改请求参数</param>
        /// <returns>修改结果</returns>
        [System.Web.Http.HttpPost]
        public CustomResult ChangUnqualifiedInfoStatus(QueryParam param)
        {
            // The token is checked before Data is deserialized, so an invalid token gets
            // TokenError even when Data is malformed.
            try
            {
                //安全性验证
                if (!Common.Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                //参数转换
                var unqualifiedInfo = JsonConvert.DeserializeObject<UnqualifiedInfo>(param.Data.ToString());
                //修改状态
                var result = _unqualifiedInfoService.ChangeUnqualifiedInfoStatus(unqualifiedInfo);
                // The status change reports success only as a bool; false becomes a Fail result,
                // and true is echoed back as the payload.
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.ReadDataException, null);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改状态时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 分页查询不合格信息
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="key">搜索条件</param>
        /// <param name="token">临时口令</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public CustomResult GetUnqualifiedInfoByPages(int pageIndex, int pageSize, string key, string token)
        {
            try
            {
                //安全性验证
                if (!Common.Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                //查询操作
                int totalCount = 0;
                // The service fills totalCount through the out parameter, and the envelope pairs
                // it with the size of the returned page.
                var result = _unqualifiedInfoService.GetUnqualifiedInfoByPages(pageIndex, pageSize, key, out totalCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.ReadDataException, null);
                }
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据列表时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 分页查询不合格信息
        /// </summary>
        /// <param name="param">口令和参数</param>
        /// <returns></returns>
        [System.Web.Http.HttpPost]
        public CustomResult GetUnqualifiedInfoByPages(QueryParam param)
        {
            try
            {
                //参数解析
                UnqualifiedInfo model = JsonConvert.DeserializeObject<UnqualifiedInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;
                //安全性验证
                if (!Common.Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                //查询操作
                int totalCount = 0;
                // This call uses the service overload that takes the deserialized UnqualifiedInfo
                // model as the filter instead of a keyword string.
                var result = _unqualifiedInfoService.GetUnqualifiedInfoByPages(pageIndex, pageSize, model, out totalCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.ReadDataException, null);
                }
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询员工数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 根据id获取不合格信息
        /// </summary>
        /// <param name="id">不合格信息id</param>
        /// <param name="token">临时口令</param>
        /// <returns></returns>
        [System.Web.Http.HttpGet]
        public CustomResult GetUnqualifiedInfoById(int id, string token)
        {
            try
            {
                //安全性验证
                if (!Common.Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                //查询操作
                var result = _unqualifiedInfoService.GetUnqualifiedInfoById(id);
                // A null lookup result is reported with ErrorMessage.ReadDataException, so an
                // unknown id and a read problem look the same to the client.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, ErrorMessage.ReadDataException, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据列表时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        #endregion
    }
}
