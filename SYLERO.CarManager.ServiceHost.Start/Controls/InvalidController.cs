/*
 * Web API endpoints for void requests on stock orders, where a Type of 0 is treated as an inbound
 * order and any other value as an outbound one. Each action checks the session token, hands the
 * work to an IInvalidService and wraps the outcome in a CustomResult. Exceptions are logged and
 * returned as a Fail result carrying the exception message rather than thrown. Posted actions take
 * a QueryParam whose Data is JSON for an InvalidOperationMode, which ConverToTovoidOrder maps onto
 * the TovoidOrder entity the service stores.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class InvalidController : ApiController
    {
        /// <summary>
        /// Created with each controller instance, so this field shares no service state between
        /// instances.
        /// </summary>
        IInvalidService invalidService = new InvalidService();

        /// <summary>
        /// Copies the stored fields one to one and casts the Status enum to its int value.
        /// AplicationName and ApprovalPersonName are not carried over and serve only the log
        /// messages.
        /// </summary>
        private TovoidOrder ConverToTovoidOrder(InvalidOperationMode model)
        {
            return new TovoidOrder
            {
                AplicationDate = model.AplicationDate,
                AplicationNo = model.AplicationNo,
                ApprovalDate = model.ApprovalDate,
                ApprovalPersonNo = model.ApprovalPersonNo,
                Id = model.Id,
                No = model.No,
                Reason = model.Reason,
                RebackeReson = model.RebackeReson,
                Status = (int)model.Status,
                Type = model.Type
            };
        }

        [HttpPost]
        public CustomResult ApllicateInvalidOperationMode(QueryParam param)
        {
            try
            {
                // The JSON is parsed before the token is checked, so a malformed body returns Fail
                // with the parse error even when the token is bad.
                var model = JsonConvert.DeserializeObject<InvalidOperationMode>(param.Data.ToString());
                model.AplicationDate = DateTime.Now;
                // An unset approval date (DateTime.MinValue) is stored as 1970-01-01 instead.
                if (model.ApprovalDate == DateTime.MinValue)
                {
                    model.ApprovalDate = new DateTime(1970, 1, 1);
                }
                // A token failure returns TokenError with a re-login message instead of an HTTP
                // error status, unlike the upload endpoint.
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                bool result = false;

                // Works as an upsert keyed by Type and No, so a second request for the same order
                // overwrites the first instead of adding a row.
                if (invalidService.IsHaveInvalid(model.Type, model.No))
                {
                    result = invalidService.ModifyInvalid(ConverToTovoidOrder(model));
                }
                else
                {
                    result = invalidService.AddInvalid(ConverToTovoidOrder(model));
                }
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // The log entry is written only after the service reports success.
                CommonHelper.Instance.WritLogs(string.Format("{0}提交了一个单号为{1}的{2}的作废申请", model.AplicationName, model.No, model.Type == 0 ? "入库单" : "出库单"));
                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                // Any failure, including a null Data whose ToString throws, ends here and returns
                // the exception message to the caller.
                LogHelper.WriteLog(LogLevelEnum.Error, "申请作废异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ChangeInvalidOperationModeStatus(QueryParam param)
        {
            try
            {
                var model = JsonConvert.DeserializeObject<InvalidOperationMode>(param.Data.ToString());
                // The approval time is always the server's current time, whatever the client sent.
                model.ApprovalDate = DateTime.Now;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                bool result = invalidService.ChangeStaues(ConverToTovoidOrder(model));
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Only Agreed and Rejust are logged, and any other status is saved without a log
                // entry.
                switch (model.Status)
                {
                    case Model.Enum.VoidOrderStatus.Agreed:
                        CommonHelper.Instance.WritLogs(string.Format("{0}审批通过了单号为{1}的{2}的作废申请", model.ApprovalPersonName, model.No, model.Type == 0 ? "入库单" : "出库单"));
                        break;
                    case Model.Enum.VoidOrderStatus.Rejust:
                        CommonHelper.Instance.WritLogs(string.Format("{0}拒绝了单号为{1}的{2}的作废申请", model.ApprovalPersonName, model.No, model.Type == 0 ? "入库单" : "出库单"));
                        break;
                }

                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "审批作废异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        [HttpGet]
        public CustomResult GetInvalidOperationModeById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var result = invalidService.GetInvalidOperationMode(id);
                // A missing record comes back as Fail rather than as Success with a null value.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取作废申请信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        [HttpGet]
        public CustomResult GetInvalidOperationModeByTypeAndNo(int type, string no, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var result = invalidService.GetInvalidOperationMode(type, no);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据设备类型和单号获取作废申请信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        [HttpPost]
        public CustomResult QueryInvalidOperationModesByPage(QueryParam param)
        {
            try
            {
                // The deserialized Data serves as the filter passed to QueryInvalids, which fills
                // totalCount through its out parameter.
                var model = JsonConvert.DeserializeObject<InvalidOperationMode>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                var result = invalidService.QueryInvalids(pageIndex, pageSize, model, out totalCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // The result carries the requested page index, the number of rows actually
                // returned on this page and the total count reported by the service.
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询员工数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        [HttpPost]
        public CustomResult DelteInvalid(QueryParam param)
        {

            try
            {
                string token = param.Token;

                //检测客户端硬件验证是否有效
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var paramList = JsonConvert.DeserializeObject<List<InvalidOperationMode>>(param.Data.ToString());
                List<TovoidOrder> models = new List<TovoidOrder>();
                // Every id is checked before anything is deleted, so one missing id returns Fail
                // and DelteInvalid is never called, making the batch all or nothing at this level.
                // An empty list skips the loop and passes an empty list to the service.
                foreach (var p in paramList)
                {
                    if (invalidService.GetInvalidOperationMode(p.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的作废单", p.Id));
                    }
                    models.Add(ConverToTovoidOrder(p));
                }
                // The service receives the fully converted entities, with every posted field and
                // not only Id.
                var result = invalidService.DelteInvalid(models);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result, "");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除作废单信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
