/*
 * Exposes Web API actions that create, edit, change the status of, delete and page through
 * production (Bom) records, along with their software, platform, system and device lists. Each
 * action hands its work to an IProductionService. Every action follows the same path: take the
 * token from the query string or from a posted QueryParam, check it with
 * Session.Instance.CheckeToken, call one service method, and wrap the outcome in a CustomResult.
 * Exceptions thrown inside an action do not escape it; they are logged through LogHelper and
 * returned as CustomResult.Fail with the exception message. Paged actions return the page index,
 * the number of rows in the returned page, and the total the service reports through an out
 * parameter.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// The controller's only state is the service objects created with each controller instance, so
    /// nothing carries over from one action call to the next except what the services and Session
    /// hold. Actions either return early with a Fail, or return one Success at the end of their try
    /// block.
    /// </summary>
    public class ProductionController : ApiController
    {
        /// <summary>
        /// 私有成员变量，用于获取服务
        /// </summary>
        IProductionService _productionService = new ProductionService();

        IPlatformConfigService _platformConfigService = new PlatformConfigService();


        /// <summary>
        /// 添加产品信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddProductionInfo(QueryParam param)
        {
            // Everything from parsing the body to the final read-back sits in one try block. Any
            // exception, including a null Data or JSON that does not fit Production, becomes a
            // logged CustomResult.Fail instead of leaving the action.
            try
            {
                // Data is turned back into text and parsed again as a Production. This happens
                // before the token is checked, so a badly formed body fails with the parser's
                // message even when the token is also invalid.
                var production = JsonConvert.DeserializeObject<Production>(param.Data.ToString());

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    // Token failures use ResultCode.TokenError rather than ResultCode.Fail, so a
                    // caller can tell a rejected login apart from a failed operation and send the
                    // user back to sign in. The data slot is explicitly null.
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Asks the service whether a record with this No and Name already exists, and
                // refuses the insert before anything is written. The refusal message quotes both
                // values back to the caller.
                if (_productionService.IsHaveProductionByNoAndName(production.No, production.Name))
                {
                    return CustomResult.Fail(ResultCode.Fail, $"已经存在编号为{production.No}且名称为{production.Name}的Bom表了", null);
                }

                //添加
                var newId = _productionService.AddProduction(production);
                // AddProduction reports the key of the new row, and 0 is taken as a failed insert,
                // which returns a Fail with no message. Otherwise the row is read back by that
                // key, so the caller receives what GetProductionById returns rather than the
                // posted object.
                if (newId == 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                //返回结果
                return CustomResult.Success(_productionService.GetProductionById(newId));

            }
            catch (Exception ex)
            {
                // The full exception goes to the log at Error level with a fixed Chinese
                // description of the operation. The caller receives only ex.Message in the Fail
                // result.
                LogHelper.WriteLog(LogLevelEnum.Error, "添加Bom表信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }



        /// <summary>
        /// 根据Id获取信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionById(int id, string token)
        {
            // GET actions take id and token from the query string, since Web API binds simple
            // types from the URI by default. With no body to parse, the token check is the first
            // thing that can fail here.
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //获取查询结果
                var result = _productionService.GetProductionById(id);
                // A missing record yields a Fail with no message rather than a Success carrying
                // null. Callers can therefore test the result code alone.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                //返回数据
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id查询产品信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 修改Bom表信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyProductionInfo(QueryParam param)
        {
            try
            {
                // The posted Production must carry the Id of the row being edited. That Id is used
                // to load the stored row that the new No and Name are compared with.
                var production = JsonConvert.DeserializeObject<Production>(param.Data.ToString());

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // The stored version is loaded before any change is made. An Id the service cannot
                // find stops the action with a not-found message that quotes the Id.
                var originProduction = _productionService.GetProductionById(production.Id);
                if (originProduction == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, $"没找到id为{production.Id}的Bom表", null);
                }

                // The duplicate test runs only when No or Name differs from the stored row. A post
                // that keeps its own No and Name is therefore not tested against the store, where
                // its own row carries that same pair. Example: the stored row has No "A" and Name
                // "X". A post keeping both skips the test, while a post changing Name to "Y" is
                // refused if a record with "A" and "Y" already exists.
                if (originProduction.No != production.No || originProduction.Name != production.Name)
                {
                    if (_productionService.IsHaveProductionByNoAndName(production.No, production.Name))
                    {
                        return CustomResult.Fail(ResultCode.Fail, $"已经存在编号为{production.No}且名称为{production.Name}的Bom表了", null);
                    }
                }

                //修改
                var result = _productionService.ModifyProduction(production);
                // ModifyProduction returns a bool. False becomes a Fail with no message, and true
                // is echoed back as the success payload rather than the updated record.
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                //返回结果
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改Bom表信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 改变Bom表状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangeProductionInfo(QueryParam param)
        {
            try
            {
                // The controller reads only Id from the parsed object. The whole Production, with
                // whatever status fields the caller set, is handed to ChangeStatus unchanged.
                var production = JsonConvert.DeserializeObject<Production>(param.Data.ToString());

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Unlike ModifyProductionInfo, this checks only that the Id exists and loads
                // nothing. No comparison with the stored row takes place before ChangeStatus runs.
                if (!_productionService.IsHaveProductionById(production.Id))
                {
                    return CustomResult.Fail(ResultCode.Fail, $"不存在Id为{production.Id}的Bom表了", null);
                }

                //改变状态
                var result = _productionService.ChangeStatus(production);
                // A false from ChangeStatus becomes a Fail without a message. True is returned as
                // the payload.
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                //返回结果
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变Bom表信息状态时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 删除Bom表信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteProductionInfo(QueryParam param)
        {
            try
            {
                // Data must be a JSON array of Production objects, and only the Id of each element
                // is read here. A literal JSON null parses to a null list, and the foreach below
                // then throws, ending in the catch block.
                var lstProduction = JsonConvert.DeserializeObject<System.Collections.Generic.List<Production>>(param.Data.ToString());

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Every id is checked before any deletion, so one unknown id rejects the whole
                // batch and names that id. Example: for ids 3, 7 and 9 where 7 is not found, the
                // action returns not-found for 7 and DeleteProduction is never called. An empty
                // array passes this loop untouched, and DeleteProduction receives an empty list.
                foreach (var production in lstProduction)
                {
                    // Each id costs one full read through GetProductionById, so a batch of n ids
                    // makes n reads before the delete call.
                    if (_productionService.GetProductionById(production.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, $"没找到id为{production.Id}的Bom表", null);
                    }
                }
                //删除产品
                var result = _productionService.DeleteProduction(lstProduction);
                // This action sees a single bool for the whole list. Whether rows are removed
                // together or one by one is decided inside DeleteProduction.
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                //返回结果
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除Bom表信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }



        /// <summary>
        /// 分页查询Bom表
        /// </summary>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="staffId">员工Id</param>
        /// <param name="keyWord">关键字</param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionsByPage(int pageIndex, int pageSize, string keyWord, int staffId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //查询
                var allCount = 0;
                // The keyword search here is fixed to ProjectStatusEnum.商务. The next two actions
                // make the same service call with 审批 and 制造 and otherwise match this one. keyWord
                // and staffId are passed through unchanged, and the total row count comes back in
                // allCount.
                var results = _productionService.GetProductionsByPage(pageIndex, pageSize, keyWord, Model.Enum.ProjectStatusEnum.商务, staffId, out allCount);
                // Only a null list counts as failure; an empty list is a Success with a row count
                // of 0. The success payload carries pageIndex as sent, results.Count() as the rows
                // actually returned, and allCount as the total. Example: if the service returns 3
                // rows and sets allCount to 23, the caller gets pageIndex, 3 and 23.
                if (results == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                //返回结果
                return CustomResult.Success(pageIndex, results.Count(), allCount, results);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询Bom表数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 分页查询Bom表
        /// </summary>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="staffId">员工Id</param>
        /// <param name="keyWord">关键字</param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionsOfManagerByPage(int pageIndex, int pageSize, string keyWord, int staffId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //查询
                var allCount = 0;
                // Same as GetProductionsByPage, except the status passed to the service is
                // ProjectStatusEnum.审批.
                var results = _productionService.GetProductionsByPage(pageIndex, pageSize, keyWord, Model.Enum.ProjectStatusEnum.审批, staffId, out allCount);
                // The same null rule and three-number paging payload apply as in
                // GetProductionsByPage.
                if (results == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                //返回结果
                return CustomResult.Success(pageIndex, results.Count(), allCount, results);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询Bom表数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 分页查询Bom表
        /// </summary>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="staffId">员工Id</param>
        /// <param name="keyWord">关键字</param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionsOfAgreedAndSelfsByPage(int pageIndex, int pageSize, string keyWord, int staffId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //查询
                var allCount = 0;
                // Same again, with ProjectStatusEnum.制造. The action name and this status value are
                // the only differences from GetProductionsByPage.
                var results = _productionService.GetProductionsByPage(pageIndex, pageSize, keyWord, Model.Enum.ProjectStatusEnum.制造, staffId, out allCount);
                if (results == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                //返回结果
                return CustomResult.Success(pageIndex, results.Count(), allCount, results);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询Bom表数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }



        /// <summary>
        /// 获取产品的软件列表
        /// </summary>
        /// <param name="productionId">产品Id</param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionSoftWareInfosByProductionId(int productionId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Null from the service means failure. Any non-null list, empty included, is
                // returned as it is.
                var result = _productionService.GetProductionSoftWareInfosByProductionId(productionId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据产品Id获取软件列表时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 获取产品的平台车列表
        /// </summary>
        /// <param name="productionId">产品Id</param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionPlatformInfosByProductionId(int productionId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Follows the same null rule as the software list: only null fails, and an empty
                // list is a success.
                var result = _productionService.GetProductionPlatformInfosByProductionId(productionId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据产品Id获取平台车列表时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 获取产品的系统列表
        /// </summary>
        /// <param name="productionId">产品Id</param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionSystemInfosByProductionId(int productionId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // The system list uses the same null rule as the software and platform lists
                // above.
                var result = _productionService.GetProductionSystemInfosByProductionId(productionId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据产品Id获取平台车列表时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        
        /// <summary>
        /// 根据产品系统Id获取部件列表
        /// </summary>
        /// <param name="systemId">产品系统Id</param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductSystemInerTypeBySystemId(int systemId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Takes a system id, not a production id, and passes it straight to
                // GetProductSystemInerType. The log text in the catch below is shared with the
                // platform lookup.
                var result = _productionService.GetProductSystemInerType(systemId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据产品Id获取平台车列表时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryProductionsByPage(QueryParam param)
        {
            try
            {
                // Here Data holds a Production used as a filter object. The paging values come
                // from QueryParam itself rather than from the query string.
                var production = JsonConvert.DeserializeObject<Production>(param.Data.ToString());

                // pageIndex is read from the request so it can be passed to the service and echoed
                // back unchanged in the success payload.
                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //查询
                var allCount = 0;
                // This overload of GetProductionsByPage takes the filter object instead of a
                // keyword and staffId. The status is fixed to ProjectStatusEnum.商务, as in
                // GetProductionsByPage above.
                var results = _productionService.GetProductionsByPage(pageIndex, pageSize, production, Model.Enum.ProjectStatusEnum.商务, out allCount);
                // Only null fails. A non-null result is paged back as pageIndex, rows returned and
                // allCount.
                if (results == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                //返回结果
                return CustomResult.Success(pageIndex, results.Count(), allCount, results);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询Bom表数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }





        /// <summary>
        /// 获取产品当天的最大编号
        /// </summary>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionNo(string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // There is no null check here, so whatever GetProductionNo returns, null included,
                // is sent back as a Success.
                var result = _productionService.GetProductionNo();
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取产品当天最大编号时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryProductionsOfManagerByPage(QueryParam param)
        {
            try
            {
                // Same flow as QueryProductionsByPage: the filter is posted in Data, and the
                // paging values are read from QueryParam.
                var production = JsonConvert.DeserializeObject<Production>(param.Data.ToString());

                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //查询
                var allCount = 0;
                // The filter overload is called with ProjectStatusEnum.审批. This is the only
                // difference from QueryProductionsByPage.
                var results = _productionService.GetProductionsByPage(pageIndex, pageSize, production, Model.Enum.ProjectStatusEnum.审批, out allCount);
                if (results == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                //返回结果
                return CustomResult.Success(pageIndex, results.Count(), allCount, results);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询Bom表数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryProductionsOfAgreedAndSelfsByPage(QueryParam param)
        {
            try
            {
                var production = JsonConvert.DeserializeObject<Production>(param.Data.ToString());

                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //查询
                var allCount = 0;
                // The filter overload is called with ProjectStatusEnum.制造. This is the only
                // difference from the two Query actions above it.
                var results = _productionService.GetProductionsByPage(pageIndex, pageSize, production, Model.Enum.ProjectStatusEnum.制造, out allCount);
                if (results == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                //返回结果
                return CustomResult.Success(pageIndex, results.Count(), allCount, results);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询Bom表数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 根据项目ID获取产品信息
        /// </summary>
        /// <param name="projectId">项目ID</param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionsByProjectId(int projectId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //调用服务获取数据
                var result = _productionService.GetProductionsByProjectId(projectId);
                // Null means failure. An empty collection for a project with no productions is
                // still a Success.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据项目Id查询产品信息时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }



        
        /// <summary>
        /// 分页查询历史记录
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryHistoryProductionsByPage(QueryParam param)
        {
            try
            {
                // Data is a Production used as the filter for history records. No status value is
                // passed to this service call, unlike the live Query actions.
                var production = JsonConvert.DeserializeObject<Production>(param.Data.ToString());

                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                //查询
                var allCount = 0;
                // History rows come from GetHistoryProductionsByPage rather than
                // GetProductionsByPage, and are paged back in the same three-number form.
                var results = _productionService.GetHistoryProductionsByPage(pageIndex, pageSize, production, out allCount);
                if (results == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                //返回结果
                return CustomResult.Success(pageIndex, results.Count(), allCount, results);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询历史产品Bom表数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }





        /// <summary>
        /// 根据Id获取历史产品信息
        /// </summary>
        /// <param name="productionId">生产产品</param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetNearestHistoryProduction(int productionId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Returns the history record the service picks as nearest for this production. If
                // none is found, the action returns a Fail without a message.
                var result = _productionService.GetNearestHistoryProduction(productionId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据产品Id查询最近历史记录信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 根据产品Id获取结项记录
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token">安全验证token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetHistoryProductionById(int id, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Here id is looked up among history records. DeleteHistoryProduction uses the
                // same lookup to confirm each id before deleting.
                var result = _productionService.GetHistoryProductionById(id);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据产品Id查询历史记录信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }



        /// <summary>
        /// 删除历史产品信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteHistoryProduction(QueryParam param)
        {
            try
            {
                // Data must be a JSON array of Production objects, and only Id is read from each.
                // A JSON null again ends in the catch block once the loop starts.
                var lstProduction = JsonConvert.DeserializeObject<System.Collections.Generic.List<Production>>(param.Data.ToString());

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Mirrors DeleteProductionInfo, but against history records. Every id must be
                // found by GetHistoryProductionById before DeleteHistoryProduction is called, and
                // the first missing id aborts with its own not-found message.
                foreach (var production in lstProduction)
                {
                    if (_productionService.GetHistoryProductionById(production.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, $"没找到id为{production.Id}的历史产品Bom表", null);
                    }
                }
                //删除产品
                var result = _productionService.DeleteHistoryProduction(lstProduction);
                // A single bool reports the outcome for the whole list. False becomes a Fail with
                // no message.
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                //返回结果
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除历史产品Bom表信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }





        /// <summary>
        /// 根据生产负责人查询产品
        /// </summary>
        /// <param name="staffId">生产负责人ID</param>
        /// <param name="token">登录Token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionsOfManufactureByCharger(int staffId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // The second argument is always 0 here, and callers of this endpoint have no way
                // to set it. Only null from the service counts as failure.
                var result = _productionService.GetProductionsOfManufactureByCharger(staffId, 0);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取生产负责人名下产品信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 根据生产负责人查询产品
        /// </summary>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="staffId">生产负责人ID</param>
        /// <param name="token">登录Token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetHistoryProductionsOfManufactureByCharger(int pageIndex, 
            int pageSize, int staffId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var allCount = 0;
                // Paged form of the lookup above, again with 0 fixed as the fourth argument. The
                // total comes back through allCount.
                var result = _productionService.
                    GetHistoryProductionsOfManufactureByCharger(pageIndex, pageSize, staffId, 
                    0, out allCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // Returns the page index, the rows in this page and allCount, in the same form as
                // the other paged actions.
                return CustomResult.Success(pageIndex, result.Count(),allCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取生产负责人名下产品信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 根据生产人查询产品
        /// </summary>
        /// <param name="staffId">生产人ID</param>
        /// <param name="token">登录Token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionDevicesOfProductor(int staffId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // Keyed by the staff member's id. Null is the only failure case, and an empty list
                // is returned as a Success.
                var result = _productionService.GetProductionDevicesOfProductor(staffId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取生产人名下产品信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 根据生产人查询产品
        /// </summary>
        /// <param name="pageIndex">页索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="staffId">生产人ID</param>
        /// <param name="token">登录Token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetHistoryProductionDevicesOfProductor(int pageIndex,
            int pageSize, int staffId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                var allCount = 0;
                // Paged history counterpart of GetProductionDevicesOfProductor. allCount carries
                // the total for the caller's pager.
                var result = _productionService.GetHistoryProductionDevicesOfProductor(pageIndex, pageSize, staffId, out allCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // The row count is taken from the returned sequence, not from pageSize. A short
                // final page therefore reports its real size.
                return CustomResult.Success(pageIndex, result.Count(), allCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取生产人名下结项产品信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 获取项目经理名下产品信息
        /// </summary>
        /// <param name="staffId">员工ID</param>
        /// <param name="token">登录Token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetproductionsByManager(int pageIndex, int pageSize, int staffId, string keyWord, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                var allCount = 0;
                // The service takes pageIndex, pageSize, staffId and then keyWord, which differs
                // from the keyword-before-staffId order of GetProductionsByPage. Because staffId
                // is int and keyWord is string, the two cannot be swapped without a compile error.
                var result = _productionService.GetproductionsByManager(pageIndex, pageSize, staffId, keyWord, out allCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // Paged in the same three-number form as the other listing actions.
                return CustomResult.Success(pageIndex, result.Count(),allCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取项目经理名下产品信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }





        /// <summary>
        /// 获取审批通过的产品信息
        /// </summary>
        /// <param name="keyWord">关键字</param>
        /// <param name="token">登录Token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetproductionsOfApproved(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                var allCount = 0;
                // No staff id is involved. The service alone decides which records count as
                // approved, and keyWord is passed through unchanged.
                var result = _productionService.GetproductionsOfApproved(pageIndex, pageSize, keyWord, out allCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, result.Count(), allCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取审批通过产品信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 获取已经完成系统
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionSystemInfosOfCompleted(int pageIndex, int pageSize,
            string keyWord, string token)
        {
            // Two actions share the name GetProductionSystemInfosOfCompleted. This one is marked
            // HttpGet and takes keyWord from the query string. The one marked HttpPost below takes
            // a ProductionSystemInfo filter in the body.
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var allCount = 0;
                var result = _productionService.GetProductionSystemInfosOfCompleted(pageIndex, pageSize,
                    keyWord, out allCount);
                // Only null fails. Otherwise the page is returned with its row count and allCount.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, result.Count(), allCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取已经完成系统时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }



        /// <summary>
        /// 获取待安装的系统
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionSystemInfosOfBeingInstall(int pageIndex, int pageSize,
            string keyWord, string token)
        {
            // GET form of the pending-install listing, matched by its HttpGet attribute. The POST
            // form with the same name takes a ProductionSystemInfo filter instead of keyWord.
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var allCount = 0;
                var result = _productionService.GetProductionSystemInfosOfBeingInstall(pageIndex, pageSize,
                    keyWord, out allCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, result.Count(), allCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "模糊获取待安装系统时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }



        /// <summary>
        /// 获取已经完成系统
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult GetProductionSystemInfosOfCompleted(QueryParam param)
        {
            try
            {
                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;
                // Data here holds a ProductionSystemInfo, not a Production, and is passed to the
                // service as the filter. As elsewhere, parsing happens before the token check.
                var systemInfo = JsonConvert.DeserializeObject<Model.ProductionSystemInfo>(param.Data.ToString());

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var allCount = 0;
                // The filter overload of GetProductionSystemInfosOfCompleted is called, with the
                // total returned through allCount.
                var result = _productionService.GetProductionSystemInfosOfCompleted(pageIndex, pageSize,systemInfo, out allCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, result.Count(), allCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取已经完成系统时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 获取待安装的系统
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult GetProductionSystemInfosOfBeingInstall(QueryParam param)
        {
            try
            {
                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;
                // Data holds a ProductionSystemInfo used as the filter. A body that does not fit
                // it fails in the catch block before the token is checked.
                var systemInfo = JsonConvert.DeserializeObject<Model.ProductionSystemInfo>(param.Data.ToString());

                //验证登录是否过期
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var allCount = 0;
                // The filter overload of GetProductionSystemInfosOfBeingInstall is called, and its
                // result is paged back like the GET form.
                var result = _productionService.GetProductionSystemInfosOfBeingInstall(pageIndex, pageSize, systemInfo, out allCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, result.Count(), allCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取待安装系统时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }



        /// <summary>
        /// 判断系统是否生产完成
        /// </summary>
        /// <param name="systemId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult IsproductionSystemComplete(int systemId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // The service's answer is returned as a Success whatever it is. A false result
                // means the system is not complete, not that the call failed; only exceptions
                // produce a Fail here.
                var result = _productionService.IsproductionSystemComplete(systemId);
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "判断系统是否生产完成异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 根据生产产品系统Id获取材料列表
        /// </summary>
        /// <param name="systemId">生产产品系统Id</param>
        /// <param name="token">登录TOKEN</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetDevicesBySystemId(int systemId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // There is no null check, so an unknown systemId gives a Success carrying whatever
                // the service returned.
                var result = _productionService.GetDevicesBySystemId(systemId);
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据生产产品Id获取所有未出库材料信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }




        /// <summary>
        /// 根据生产产品系统Id获取系统信息
        /// </summary>
        /// <param name="systemId">生产产品系统Id</param>
        /// <param name="token">登录TOKEN</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionSystemInfoById(int systemId, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // As with GetDevicesBySystemId, the service result is wrapped as a Success without
                // a null check.
                var result = _productionService.GetProductionSystemInfoById(systemId);
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据生产产品Id获取产品信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        
        
        /// <summary>
        /// 修改产品系统安装状态
        /// </summary>
        /// <param name="no"></param>
        /// <param name="isUsed"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult ChangeProductionsystemRecodeUsed(string no,bool isUsed, string token)
        {
            try
            {
                //验证登录是否过期
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }

                // The record is addressed by its no string rather than an id, and isUsed is passed
                // to the service unchanged. The service's return value is sent back as the success
                // payload whether it signals a change or not.
                var result = _productionService.ChangeProductionsystemRecodeUsed(no,isUsed);
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改产品安装状态时信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
