/*
 * Handles requests to void records identified by a type and a number, along with the approval of
 * those requests. Each action checks the token through Session.Instance and calls the
 * IInvalidService field. Results are wrapped in CustomResult, and exceptions are logged and
 * returned as Fail results. Writes convert the InvalidOperationMode model received from the client
 * into a TovoidOrder before calling the service, while reads return InvalidOperationMode directly.
 * Applying creates a new request or updates the one already stored for the same type and number,
 * and a separate action records the approval decision.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using SYLERO.CarManager.ServiceHost.Service;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using Newtonsoft.Json;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;

namespace CarManagerWindowsService.Controls
{
    public class InvalidController : ApiController
    {
        /// <summary>
        /// The service instance belongs to this controller instance and is shared by all of its
        /// actions.
        /// </summary>
        private IInvalidService invalidService = new InvalidService();

        /// <summary>
        /// Copies the model into the TovoidOrder the service writes, field by field. Status is cast
        /// to int, so the stored value is the enum's numeric value.
        /// </summary>
        private TovoidOrder ConverToTovoidOrder(InvalidOperationMode model)
        {
            return new TovoidOrder()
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

        /// <summary>
        /// 申请作废
        /// </summary>
        /// <param name="param">作废申请信息</param>
        /// <returns></returns>
         [HttpPost]
        public CustomResult ApllicateInvalidOperationMode(QueryParam param)
        {
            try
            {
                InvalidOperationMode model = JsonConvert.DeserializeObject<InvalidOperationMode>(param.Data.ToString());
                // The application date always comes from the server clock, whatever the client
                // sent.
                model.AplicationDate = DateTime.Now;
                // An approval date left out of the JSON stays at DateTime.MinValue. That unset
                // value is replaced with the fixed date 1970-01-01 before saving.
                if (model.ApprovalDate == DateTime.MinValue)
                {
                    model.ApprovalDate = new DateTime(1970, 1, 1);
                }
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                bool flag = false;
                // Type and No together identify the request. If one already exists it is modified
                // with the new data; otherwise a new one is added, so repeated applications for
                // the same item keep a single record.
                if (invalidService.IsHaveInvalid(model.Type, model.No))
                {
                         flag = invalidService.ModifyInvalid(ConverToTovoidOrder(model));
                }
                else
                {

                         flag = invalidService.AddInvalid(ConverToTovoidOrder(model));

                }
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "申请作废异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 审批作废申请
        /// </summary>
        /// <param name="param">作废申请</param>
        /// <returns></returns>
          [HttpPost]
        public CustomResult ChangeInvalidOperationModeStatus(QueryParam param)
        {
            try
            {
                InvalidOperationMode model = JsonConvert.DeserializeObject<InvalidOperationMode>(param.Data.ToString());
                // The approval date is stamped with the server time before conversion. The rest of
                // the model, including the new Status, comes from the client payload.
                model.ApprovalDate = DateTime.Now;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Only ChangeStaues is called here; whether the stored request exists is left to
                // the service's boolean result.
                bool flag = invalidService.ChangeStaues(ConverToTovoidOrder(model));
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "审批作废异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据Id获取作废申请信息
        /// </summary>
        /// <param name="id">作废申请Id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetInvalidOperationModeById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // A null result is returned as Fail with no message, unlike the factory lookups,
                // which name the missing key.
                InvalidOperationMode model = invalidService.GetInvalidOperationMode(id);
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(model);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取作废申请信息异常" , ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据作废设备类型和Id查询作废申请信息
        /// </summary>
        /// <param name="type">设备类型 0-车辆 1-SIM卡 2-终端</param>
        /// <param name="no">设备Id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetInvalidOperationModeByTypeAndNo(int type, string no, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The lookup uses the same type-and-number pair that decides between add and
                // modify when applying.
                InvalidOperationMode model = invalidService.GetInvalidOperationMode(type, no);
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(model);
            }
            catch (Exception ex)
            {
                 LogHelper.WriteLog(LogLevelEnum.Error, "根据设备类型和单号获取作废申请信息异常" , ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 分页查询作废申请信息
        /// </summary>
        /// <param name="param">查询参数</param>
        /// <returns></returns>
         [HttpPost]
        public CustomResult QueryInvalidOperationModesByPage(QueryParam param)
        {
            try
            {
                // The deserialized model serves as the query filter. As in the other POST actions,
                // a malformed Data value fails before the token is checked.
                InvalidOperationMode model = JsonConvert.DeserializeObject<InvalidOperationMode>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int rowCount = 0;
                List<InvalidOperationMode> models = invalidService.QueryInvalids(pageIndex, pageSize, model, out rowCount);
                if (models == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Count is the number of requests on this page, and rowCount is the service's
                // total across all pages.
                return CustomResult.Success(pageIndex, models.Count, rowCount, models);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询员工数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
