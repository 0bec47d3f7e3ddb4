/*
 * Exposes read-only Web API actions for stock movement and order statistics. Each action forwards
 * its query to the IStatisticsService in _statisticsService and wraps the answer in a
 * CustomResult. Each action first validates the token through Session.Instance and returns
 * TokenError on failure. Paged actions pass pageIndex and pageSize, receive the overall match
 * count through an out parameter and return it alongside the page size actually delivered.
 * Non-paged actions return the service result as it is. A null service result becomes a plain
 * Fail, and any exception is logged with a context message and returned as a Fail carrying the
 * exception text. GetAllOrders alone changes data before returning it, normalising contract
 * concluding dates.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using System;
using System.Linq;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// 物料统计
    /// </summary>
    public class StatisticsController : ApiController
    {
        /// <summary>
        /// Created along with each controller instance and shared by all actions of that instance.
        /// </summary>
        private IStatisticsService _statisticsService = new StatisticsService();
        /// <summary>
        /// 物料入出库统计
        /// </summary>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">每页显示笔数</param>
        /// <param name="startTime">起始时间</param>
        /// <param name="endTime">截止时间</param>
        /// <param name="keyword">关键字搜索</param>
        /// <param name="token">权限令牌</param>
        /// <returns>物料出入库统计</returns>
        [HttpGet]
        public CustomResult GetDeviceStatisticByTime(int pageIndex,int pageSize, DateTime startTime,DateTime endTime, string keyword, string token)
        {
            // startTime and endTime are bound from the query string as DateTime values and passed
            // through unchanged; how the range bounds are applied is decided by the service.
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // 按照时间查询物料入出库统计
                int totalCount;
                // The arguments follow the service signature: paging values, the time range, the
                // keyword, then the out total.
                var result = _statisticsService.GetDeviceStatisticByTime(pageIndex,pageSize,startTime,endTime,keyword,out totalCount);
                // Null means the service failed; an empty set still returns success with a count
                // of 0.
                if (result == null)
                    return CustomResult.Fail(ResultCode.Fail);

                // 直接返回数据
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "物料出入库历史统计异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 根据Id查询具体物料的入库历史
        /// </summary>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">每页显示笔数</param>
        /// <param name="startTime">起始时间</param>
        /// <param name="endTime">截止时间</param>
        /// <param name="deviceId">物料Id</param>
        /// <returns>物料入库统计</returns>
        [HttpGet]
        public CustomResult DeviceInStorageHistory(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, int deviceId,string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // 根据Id查询具体物料的入库历史
                int totalCount;
                // The service expects deviceId before the time range, unlike this action's own
                // parameter order.
                var result = _statisticsService.DeviceInStorageHistory(pageIndex, pageSize, deviceId, startTime, endTime, out totalCount);
                if (result == null)
                    return CustomResult.Fail(ResultCode.Fail);

                // 直接返回数据
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                // The log text includes deviceId, so failures for different materials can be told
                // apart in the log.
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("Id为{0}的物料入库历史统计异常",deviceId), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 根据Id查询具体物料的出库历史
        /// </summary>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">每页显示笔数</param>
        /// <param name="startTime">起始时间</param>
        /// <param name="endTime">截止时间</param>
        /// <param name="deviceId">物料Id</param>
        /// <returns>物料出库统计</returns>
        [HttpGet]
        public CustomResult DeviceOutStorageHistory(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, int deviceId,string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);
                // 分页查询物料出库统计
                int totalCount;
                // Mirror of DeviceInStorageHistory for outbound records, with the same argument
                // order to the service.
                var result = _statisticsService.DeviceOutStorageHistory(pageIndex, pageSize, deviceId, startTime, endTime, out totalCount);
                if (result == null)
                    return CustomResult.Fail(ResultCode.Fail);

                // 直接返回数据
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("Id为{0}的物料出库历史统计异常", deviceId), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 获取项目订单
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetAllOrders(string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // All contracts are fetched in one call with no paging.
                var orders = _statisticsService.GetAllOrders();
                if (orders == null)
                    return CustomResult.Fail(ResultCode.Fail);
                // The loop variable is typed ContractInfo, so each element is cast; an element of
                // another type would throw and end in the catch block.
                foreach (ContractInfo order in orders)
                {
                    // A missing concluding date and the 1900-01-01 date are both replaced with
                    // DateTime.MinValue, so clients see one value for either case. The change is
                    // made in place on the objects the service returned, before they are
                    // serialized.
                    if (order.Concludingdate == null || order.Concludingdate == new DateTime(1900, 1, 1))
                        order.Concludingdate = DateTime.MinValue;
                }
                // Non-paged success: only the list is returned, with no page or total counts.
                return CustomResult.Success(orders);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("获取所有合同异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        #region 出库统计
        /// <summary>
        /// 根据物料Id出库统计(按合同编号)
        /// </summary>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="deviceId">物料id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetOrderAndProjectOfDeviceStatistic(int pageIndex, int pageSize, int deviceId, string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);
                // 出库物料统计
                int totalcount;
                // Paged outbound totals for one material, grouped by order and project; the
                // overall match count is written to totalcount.
                var result = _statisticsService.GetOrderAndProjectOfDeviceStatistic(pageIndex, pageSize, deviceId, out totalcount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // The page size and the overall total are reported separately; for example, a page
                // of 10 items out of 37 matches reports 10 and 37.
                return CustomResult.Success(pageIndex, result.Count(), totalcount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("根据物料查询所有项目和合同编号异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 获取所有项目的总物料统计
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetOutDeviceStatisticByProject(int pageIndex, int pageSize, string keyword, string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // 出库物料统计
                int totalCount;
                // keyword narrows the per-project outbound totals; both the filtering and the
                // paging happen in the service.
                var result = _statisticsService.GetOutDeviceStatisticByProject(pageIndex, pageSize, keyword, out totalCount);
                if (result == null)
                    return CustomResult.Fail(ResultCode.Fail);

                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("根据物料查询所有项目和合同编号异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 根据物料Id出库统计(按合同编号)
        /// </summary>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="contractNo">合同编号</param>
        /// <param name="customerId">客户id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetOutDeviceStatisticByOrderNo(int pageIndex, int pageSize, string contractNo, int customerId, string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);
                // 出库物料统计
                int totalCount;
                // A contract is identified here by contractNo together with customerId, and both
                // are passed to the service along with the paging values.
                var result = _statisticsService.GetOutDeviceStatisticByOrderNo(pageIndex, pageSize, contractNo, customerId, out totalCount);
                if (result == null)
                    return CustomResult.Fail(ResultCode.Fail);

                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("按照合同编号统计出库物料异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 根据物料Id出库统计(按合同编号)
        /// </summary>
        /// <param name="deviceId">物料id</param>
        /// <param name="projectNo">项目编号</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetOutDeviceStatisticsGoupByType(int deviceId, string projectNo, string token)
        {
            // Non-paged detail for one material within one project, returned without counts.
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // 出库物料统计明细
                var result = _statisticsService.GetOutDeviceStatisticsGoupByType(deviceId, projectNo);
                // Null is the only failure signal apart from exceptions; an empty result still
                // counts as success.
                if (result == null)
                    return CustomResult.Fail(ResultCode.Fail);

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("按照合同编号统计出库物料异常"), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// 根据物料id和合同编号获取出库历史统计
        /// </summary>
        /// <param name="deviceId">物料id</param>
        /// <param name="contractNo">合同编号</param>
        /// <param name="customerId">客户id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetHistoryOutDeviceStatisticsGoupByType(int deviceId, string contractNo, int customerId, string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // 出库物料统计明细
                var result = _statisticsService.GetHistoryOutDeviceStatisticsGoupByContract(deviceId, contractNo, customerId);
                // Detail for one material under one contract and customer, returned as is when the
                // service gives a non-null result.
                if (result == null)
                    return CustomResult.Fail(ResultCode.Fail);
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("按照合同编号统计指定物料出库历史异常"), ex);
                // As in every action here, the exception text reaches the client in the Fail
                // result after logging.
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        #endregion
    }
}
