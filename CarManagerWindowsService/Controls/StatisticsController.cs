/*
 * Serves paged device statistics over a time range. One action gives a summary across devices
 * filtered by a keyword, and two give per-device in-storage and out-storage histories. Each action
 * checks the token through the shared Session singleton and asks one IStatisticsService for a page
 * plus the total count. It wraps the result in a CustomResult, turning a null list into Fail and
 * any exception into a logged Fail that carries its message.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Service;
using System;
using System.Linq;
using System.Web.Http;

namespace CarManagerWindowsService.Controls
{
    public class StatisticsController : ApiController
    {
        /// <summary>
        /// The field initializer creates one service for each controller instance.
        /// </summary>
        IStatisticsService _statisticsService = new StatisticsService();

        /// <summary>
        /// startTime and endTime are bound from the query string and passed on as given. This
        /// action does not check that startTime comes before endTime.
        /// </summary>
        [HttpGet]
        public CustomResult GetDeviceStatisticByTime(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string keyword, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int total = 0;
                var deviceStatistic = _statisticsService.GetDeviceStatisticByTime(pageIndex, pageSize, startTime, endTime, keyword, out total);

                if (deviceStatistic == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Count() is the number of rows on this page, and total is the full number of
                // matches that the service reports.
                return CustomResult.Success(pageIndex, deviceStatistic.Count(), total, deviceStatistic);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "物料出入库历史统计异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult DeviceInStorageHistory(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, int deviceId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int total = 0;
                // The service takes deviceId before the two times, unlike this action's own
                // parameter order. Because the arguments are passed by position, their order must
                // stay as shown.
                var deviceInStorageHistory = _statisticsService.DeviceInStorageHistory(pageIndex, pageSize, deviceId, startTime, endTime, out total);

                if (deviceInStorageHistory == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, deviceInStorageHistory.Count(), total, deviceInStorageHistory);
            }
            catch (Exception ex)
            {
                // The log message includes deviceId so that a failure can be traced to the device
                // that was queried.
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("Id为{0}的物料入库历史统计异常", deviceId), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult DeviceOutStorageHistory(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, int deviceId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int total = 0;
                // Uses the same argument order as the in-storage call: deviceId first, then the
                // start and end times.
                var deviceOutStorageHistory = _statisticsService.DeviceOutStorageHistory(pageIndex, pageSize, deviceId, startTime, endTime, out total);

                if (deviceOutStorageHistory == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, deviceOutStorageHistory.Count(), total, deviceOutStorageHistory);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("Id为{0}的物料出库历史统计异常", deviceId), ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

    }
}
