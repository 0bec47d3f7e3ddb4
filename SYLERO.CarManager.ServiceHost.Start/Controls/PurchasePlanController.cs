/*
 * Exposes purchase-plan operations over Web API. Each action checks the caller's session token
 * through Session.Instance.CheckeToken, passes the request to an IPurchasePlanService and wraps
 * the outcome in a CustomResult. The POST actions read their payload from QueryParam.Data as JSON
 * and deserialize it before the token check, while the GET actions take plain query arguments.
 * Exceptions thrown in each try block are logged and returned as a ResultCode.Fail result carrying
 * the exception message. The paged queries also report the page index, the number of rows returned
 * and a total count from the service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class PurchasePlanController : ApiController
    {
        /// <summary>
        /// Created with each controller instance. Web API by default builds a new controller for
        /// every request, so each request gets its own PurchasePlanService through this field.
        /// </summary>
        private IPurchasePlanService _purchasePlanService = new PurchasePlanService();

        /// <summary>
        /// 新增采购计划
        /// </summary>
        [HttpPost]
        public CustomResult AddPurchasePlanInfo(QueryParam param)
        {
            try
            {
                // Deserialization runs before the token check. A missing Data value
                // (NullReferenceException from ToString) or malformed JSON therefore lands in the
                // catch block and returns ResultCode.Fail with the exception text, not TokenError.
                var info = JsonConvert.DeserializeObject<PurchasePlanInfo>(param.Data.ToString());
                // A rejected token stops the request here, before the service is called, with
                // ResultCode.TokenError and a message asking the user to log in again.
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                var result = _purchasePlanService.AddPurchasePlanInfo(info);
                // The service signals failure with null, and any non-null object goes back to the
                // caller as the success data.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                // The exception is logged with a context message, and its text is passed back in
                // the Fail result so the client can show it.
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "添加采购计划时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改采购计划基础信息
        /// </summary>
        [HttpPost]
        public CustomResult ModifyPurchasePlanInfo(QueryParam param)
        {
            try
            {
                var info = JsonConvert.DeserializeObject<PurchasePlanInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                var result = _purchasePlanService.ModifyPurchasePlanInfo(info);
                // The service reports success as a bool. A successful call returns true as its
                // data, and false becomes a plain Fail with no message.
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "修改采购计划时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除采购计划
        /// </summary>
        [HttpPost]
        public CustomResult DeletePurchasePlanInfos(QueryParam param)
        {
            try
            {
                // Delete takes a JSON array, so one call can remove several plans. If Data does
                // not deserialize to a list, the exception goes to the catch block.
                var infos = JsonConvert.DeserializeObject<List<PurchasePlanInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                // The second argument is true only when the request's UserId equals -1. For
                // example, UserId 5 passes false and UserId -1 passes true.
                var result = _purchasePlanService.DeletePurchasePlanInfos(infos, param.UserId == -1);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "删除采购计划时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 改变采购计划状态
        /// </summary>
        [HttpPost]
        public CustomResult ChangePurchasePlanInfoStatus(QueryParam param)
        {
            try
            {
                var info = JsonConvert.DeserializeObject<PurchasePlanInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                // This follows the same bool contract as the modify actions: false from the
                // service becomes ResultCode.Fail.
                var result = _purchasePlanService.ChangePurchasePlanInfoStatus(info);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "改变采购计划状态时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 改变采购计划物资状态(申请、审批、物流状态)
        /// </summary>
        [HttpPost]
        public CustomResult ChangePurchasePlanDeviceStatus(QueryParam param)
        {
            try
            {
                // The payload is a single PurchasePlanDeviceInfo rather than a PurchasePlanInfo.
                var info = JsonConvert.DeserializeObject<PurchasePlanDeviceInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                var result = _purchasePlanService.ChangePurchasePlanDeviceStatus(info);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "改变采购计划物资状态时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 修改采购计划物资内容(运输、修改)
        /// </summary>
        [HttpPost]
        public CustomResult ModifyPurchasePlanDeviceInfo(QueryParam param)
        {
            try
            {
                var info = JsonConvert.DeserializeObject<PurchasePlanDeviceInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                // This action receives the same model type as ChangePurchasePlanDeviceStatus and
                // differs from it only in the service method called here.
                var result = _purchasePlanService.ModifyPurchasePlanDeviceInfo(info);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "改变采购计划物资内容时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 高级搜索
        /// </summary>
        [HttpPost]
        public CustomResult GetPurchasePlanInfosByPage(QueryParam param)
        {
            try
            {
                // Here Data holds a PurchasePlanInfo used as the filter object, while the paging
                // values and UserId come from QueryParam itself.
                var info = JsonConvert.DeserializeObject<PurchasePlanInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                // The initial 0 is replaced by the service through the out parameter.
                int totalCount = 0;
                var lst = _purchasePlanService.GetPurchasePlanInfosByPage(param.pageIndex, param.pageSize, info, param.UserId, out totalCount);
                if (lst == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // lst.Count() is the number of rows returned for this page, while totalCount is
                // the total the service reported. For example, a page of 10 rows from a reported
                // 37 matches sends count 10 and total 37.
                return CustomResult.Success(param.pageIndex, lst.Count(), totalCount, lst);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "高级查询采购计划时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);

            }
        }
        /// <summary>
        /// 分页查询采购计划
        /// </summary>
        [HttpGet]
        public CustomResult GetPurchasePlanInfosByPage(int pageIndex, int pageSize, string keyWord, int loginId, string token)
        {
            try
            {
                // This GET overload shares its name with the POST search above. Web API tells them
                // apart by HTTP verb and reads pageIndex, pageSize, keyWord, loginId and token
                // from the query string.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                int totalCount = 0;
                // A keyword string replaces the filter object, and loginId is passed where the
                // POST version passes param.UserId.
                var lst = _purchasePlanService.GetPurchasePlanInfosByPage(pageIndex, pageSize, keyWord, loginId, out totalCount);
                if (lst == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, lst.Count(), totalCount, lst);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "分页查询采购计划时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 分页查询所有采购物资
        /// </summary>
        [HttpGet]
        public CustomResult GetPurchasePlanDeviceInfos(int pageIndex, int pageSize, string keyWord, int loginId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                int totalCount = 0;
                // This queries device records instead of plans. It takes the same keyword, loginId
                // and paging arguments and returns the same result shape as
                // GetPurchasePlanInfosByPage.
                var lst = _purchasePlanService.GetPurchasePlanDeviceInfos(pageIndex, pageSize, keyWord, loginId, out totalCount);
                if (lst == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, lst.Count(), totalCount, lst);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "分页查询所有采购物资时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 高级搜索
        /// </summary>
        [HttpPost]
        public CustomResult GetPurchasePlanDeviceInfos(QueryParam param)
        {
            try
            {
                // Data is deserialized as a PurchasePlanDeviceInfo filter for the device search.
                var info = JsonConvert.DeserializeObject<PurchasePlanDeviceInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                int totalCount = 0;
                var lst = _purchasePlanService.GetPurchasePlanDeviceInfos(param.pageIndex, param.pageSize, info, param.UserId, out totalCount);
                if (lst == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(param.pageIndex, lst.Count(), totalCount, lst);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "高级查询采购计划所有物资时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);

            }
        }

        /// <summary>
        /// 根据Id查询采购计划
        /// </summary>
        [HttpGet]
        public CustomResult GetPurchasePlanInfosbyPlanId(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");

                }
                // A null from the service, such as when no plan matches the id, comes back as a
                // plain Fail with no message, like any other null result.
                var model = _purchasePlanService.GetPurchasePlanInfosbyPlanId(id);
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(model);
            }
            catch (Exception ex)
            {
                Common.Helpers.LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "根据Id查询采购计划时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

    }
}
