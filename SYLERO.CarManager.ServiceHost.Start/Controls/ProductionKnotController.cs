/*
 * Exposes Web API actions that submit, delete and approve ProductionKnot records and list those of
 * one production. Every action checks the caller's token with the shared Session singleton before
 * it calls the per-controller ProductionKnotService. It then wraps the service outcome in a
 * CustomResult: false or null becomes a plain Fail. An exception is logged and returned as Fail
 * with its message instead of reaching the framework.
 */
namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    using SYLERO.CarManager.ServiceHost.Common;
    using SYLERO.CarManager.ServiceHost.Common.Helpers;
    using SYLERO.CarManager.ServiceHost.IService;
    using SYLERO.CarManager.ServiceHost.Model;
    using SYLERO.CarManager.ServiceHost.Service;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Web.Http;

    public class ProductionKnotController : ApiController
    {
        /// <summary>
        /// Web API builds a controller for each request, so each request gets a fresh service from
        /// this initializer, and no call state carries over through this field.
        /// </summary>
        private IProductionKnotService _productionKnotService = new ProductionKnotService();

        /// <summary>
        /// 申请生产项目结题
        /// </summary>
        [HttpPost]
        public CustomResult AplicationKnotProduction(QueryParam param)
        {
            try
            {
                // Data is deserialized before the token is checked. A missing or malformed payload
                // therefore throws here and returns Fail with the parse or null-reference message
                // rather than TokenError, even when the token is also invalid.
                var production = JsonConvert.DeserializeObject<ProductionKnot>(param.Data.ToString());
                var flag = Session.Instance.CheckeToken(param.Token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The service reports success as a bool. True is echoed back as the Success
                // payload, and false gives a Fail with no message.
                var result = _productionKnotService.AddProductionKnotInfo(production);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (System.Exception ex)
            {
                // The exception is logged with its stack before its message goes to the caller.
                // The same pattern closes every action in this controller.
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "申请生产项目结题时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除生产项目结题
        /// </summary>
        [HttpPost]
        public CustomResult DeleteKnotProduction(QueryParam param)
        {
            try
            {
                // Data must be a JSON array here, not a single object, or deserialization throws
                // and the catch block answers. The whole list goes to the service in one call.
                var productionKnots = JsonConvert.DeserializeObject<List<ProductionKnot>>(param.Data.ToString());
                var flag = Session.Instance.CheckeToken(param.Token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var result = _productionKnotService.DeleteProductionKnotInfo(productionKnots);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "删除生产项目结题时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 审批生产项目结题
        /// </summary>
        [HttpPost]
        public CustomResult ApproveKnotProduction(QueryParam param)
        {
            try
            {
                var productionKnot = JsonConvert.DeserializeObject<ProductionKnot>(param.Data.ToString());
                var flag = Session.Instance.CheckeToken(param.Token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Approval takes the same single-record payload shape as the submit action, but
                // routes it to the status change instead of the insert.
                var result = _productionKnotService.ChageKnotStatus(productionKnot);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "审批生产项目结题时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据生产项目Id获取生产项目结题信息
        /// </summary>
        [HttpGet]
        public CustomResult GetProductionKnotsByProductionId(int productionId, string token)
        {
            try
            {
                var flag = Session.Instance.CheckeToken(token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var productionKnots = _productionKnotService.GetProductionKnotsByProductionId(productionId);
                // Only a null list counts as failure. An empty list for a production with no
                // records still returns Success.
                if (productionKnots == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(productionKnots);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "根据生产项目Id获取结题信息异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
