/*
 * Exposes repair-order operations as ASP.NET Web API actions, each a thin wrapper around the
 * repair-order service held in a field. POST actions take a QueryParam whose Data holds JSON. They
 * parse Data into a RepairOrderInfo, or a list of them, before checking the token, so missing or
 * malformed Data ends in the catch block even when the token is bad. GET actions take their values
 * and token from the query string and check the token first. Every action returns a CustomResult.
 * A false, non-positive or null service result becomes a Fail with no message, and any exception
 * is logged and returned as Fail with its message. Paged queries also carry the page index, the
 * item count and the total.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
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
    public class RepairOrderController : ApiController
    {
        /// <summary>
        /// Created along with the controller, and ASP.NET Web API creates a controller per request
        /// by default, so requests do not share a service instance through this field.
        /// </summary>
        private IRepairOrderService _repairOrderService = new RepairOrderService();

        /// <summary>
        ///添加维修单信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddRepairOrderInfo(QueryParam param)
        {
            try
            {
                // Data is turned back into a string and parsed as a RepairOrderInfo. A null Data
                // throws here. A JSON literal null gives a null entity, which then throws at
                // entity.No below. Both cases end in the catch block.
                var entity = JsonConvert.DeserializeObject<RepairOrderInfo>(param.Data.ToString());

                // Write actions report TokenError here, while the GET actions in this controller
                // report Fail for the same failure, so clients must handle both codes.
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // An order whose number already exists is rejected with a specific message before
                // the insert is attempted; the check and the insert are two separate service
                // calls.
                if (_repairOrderService.IsHaveRepairOrderInfo(entity.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, $"已经存在编号为{entity.No}的维修单");
                }

                // The service returns an int, and only a positive value counts as success and is
                // sent back; e.g. 17 gives Success(17), while 0 or -1 gives a Fail with no
                // message.
                var result = _repairOrderService.AddRepairOrderInfo(entity);

                if (result <= 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                // Every action ends here on any exception: it is logged at error level and the raw
                // exception message goes back to the client as the Fail text.
                LogHelper.WriteLog(LogLevelEnum.Error, $"添加维修单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///修改维修单信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyRepairOrderInfo(QueryParam param)
        {
            try
            {
                // The body is parsed before the token is checked, as in the add action, so a
                // malformed body fails even when the token is bad.
                var entity = JsonConvert.DeserializeObject<RepairOrderInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // There is no existence or duplicate check here; a false result from the service
                // becomes a Fail with no message.
                var result = _repairOrderService.ModifyRepairOrderInfo(entity);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"修改维修单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///删除维修单信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteRepairOrders(QueryParam param)
        {
            try
            {
                // Data must be a JSON array of orders; a single object cannot be deserialized into
                // the list and ends in the catch block.
                var orders = JsonConvert.DeserializeObject<List<RepairOrderInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The whole list goes to the service in one call and one bool comes back, so the
                // response cannot say which orders failed; an empty array is passed through as is.
                var result = _repairOrderService.DeleteRepairOrder(orders);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"删除维修单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///更改维修单状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangeStatus(QueryParam param)
        {
            try
            {
                var entity = JsonConvert.DeserializeObject<RepairOrderInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Only the parsed entity is passed on, and this action does not decide which of
                // its fields the service reads to find the order and its status.
                var result = _repairOrderService.ChangeStatus(entity);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"删除维修单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///修改车辆配置信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyPlatformConfigByRepairOrderInfo(QueryParam param)
        {
            try
            {
                var entity = JsonConvert.DeserializeObject<RepairOrderInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The bool from the service is echoed as Success(true) or turned into a Fail with
                // no message.
                var result = _repairOrderService.ModifyPlatformConfigByRepairOrderInfo(entity);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"用维修设备更新车辆配置时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据员工和关键字分页查询维修单数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="staffId"></param>
        /// <param name="keyWord"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetRepairOrderInfoByPage(int pageIndex, int pageSize, int staffId, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    // This GET reports a token failure as Fail, not TokenError.
                    return CustomResult.Fail(ResultCode.Fail, "安全验证失败，请重新登录");
                }

                // total is filled by the service through the out parameter, and the call
                // overwrites the initial 0.
                int total = 0;
                // staffId and keyWord are passed straight through, and a keyWord missing from the
                // query string reaches the service unchanged.
                var orders = _repairOrderService.GetRepairOrderInfoByPage(pageIndex, pageSize, staffId, keyWord, out total);

                // Only null counts as failure; an empty sequence is still returned as a successful
                // page with zero items.
                if (orders == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // The second value is the number of items in this result and the third is the
                // service's overall total; e.g. 5 orders with a total of 45 give pageIndex, 5, 45
                // and the 5 orders.
                return CustomResult.Success(pageIndex, orders.Count(), total, orders);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"分页查询维修单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据任务分页查询维修单数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="dispatchId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetRepairOrderInfoByDispatchId(int pageIndex, int pageSize, int dispatchId, string token)
        {
            try
            {
                // As in the other GET actions, a rejected token is reported as Fail, not
                // TokenError.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.Fail, "安全验证失败，请重新登录");
                }

                int total = 0;
                // This follows the same paging shape as the staff query, filtered by dispatchId
                // instead of staff and keyword.
                var orders = _repairOrderService.GetRepairOrderInfoByDispatchId(pageIndex, pageSize, dispatchId, out total);

                if (orders == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, orders.Count(), total, orders);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"根据问题分页查询维修单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///根据条件分页精确查询维修单数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryRepairOrderInfoByPage(QueryParam param)
        {
            try
            {
                // The filter arrives as a RepairOrderInfo in the POST body and the paging values
                // come from QueryParam itself. Unlike the GET queries, this action reports a bad
                // token as TokenError.
                var entity = JsonConvert.DeserializeObject<RepairOrderInfo>(param.Data.ToString());
                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int total = 0;
                // This calls the overload of GetRepairOrderInfoByPage that takes the entity as
                // criteria instead of staffId and keyWord.
                var orders = _repairOrderService.GetRepairOrderInfoByPage(pageIndex, pageSize, entity, out total);

                if (orders == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, orders.Count(), total, orders);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"分页精确查询维修单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///根据Id获取维修单信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetRepairOrderInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.Fail, "安全验证失败，请重新登录");
                }

                var entity = _repairOrderService.GetRepairOrderInfoById(id);

                // A missing id and a service failure both come back as the same Fail,
                // with no message.
                if (entity == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(entity);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"根据Id查询维修单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///获取维修单处理信息记录
        /// </summary>
        /// <param name="repairOrderId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetRepairOrderDealRecodeInfos(int repairOrderId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.Fail, "安全验证失败，请重新登录");
                }

                // Only a null list fails, so an empty list of processing records is still a
                // Success.
                var entitys = _repairOrderService.GetRepairOrderDealRecodeInfos(repairOrderId);

                if (entitys == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(entitys);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"根据维修单Id获取处理信息记录时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///获取最大维修单Id
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult OrderMaxId(string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.Fail, "安全验证失败，请重新登录");
                }

                // There is no null or range check: whatever value the service returns is wrapped
                // in Success, and only an exception produces Fail.
                var maxId = _repairOrderService.OrderMaxId();

                return CustomResult.Success(maxId);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"获取最大维修单Id时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
