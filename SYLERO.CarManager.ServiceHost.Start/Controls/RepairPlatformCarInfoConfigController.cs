/*
 * Saves and reads vehicle configuration records that are keyed by RepairOrderOrTaskId together
 * with a RepairPlatformCarInfoConfigType. All calls go through one service instance created with
 * the controller. POST actions parse the QueryParam body before checking the token, and GET
 * actions check the query-string token first. Saving is an upsert chosen by an existence check on
 * that key, and a status change requires the record to exist. Reads return a single record or a
 * page with its count and total. Failures come back as Fail, and exceptions are logged and their
 * message returned.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class RepairPlatformCarInfoConfigController : ApiController
    {
        IRepairPlatformCarInfoConfigService repairPlatformCarInfoConfigService = new RepairPlatformCarInfoConfigService();

        /// <summary>
        /// 保存维修车辆配置信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult SaveRepairPlatformCarInfoConfigInfo(QueryParam param)
        {
            try
            {
                // The body is deserialized before the token check, so bad JSON fails in the catch
                // block whatever the token. Every token failure in this controller returns
                // Fail.
                var entity = JsonConvert.DeserializeObject<RepairPlatformCarInfoConfigInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.Fail, "安全验证失败，请重新登录");
                }

                // -1 is only a starting value, and both branches below overwrite it.
                var result = -1;
                // The existence check on the RepairOrderOrTaskId and Type pair picks modify for an
                // existing record and add otherwise, so a second save of the same pair goes to
                // modify.
                if (repairPlatformCarInfoConfigService.IsHave(entity.RepairOrderOrTaskId, entity.Type))
                {
                    result = repairPlatformCarInfoConfigService.ModifyRepairPlatformCarInfoConfigInfo(entity);
                }
                else
                {
                    result = repairPlatformCarInfoConfigService.AddRepairPlatformCarInfoConfigInfo(entity);
                }

                // Only a negative result fails, so 0 from either branch counts as success, unlike
                // adding a repair order, where 0 fails; e.g. modify returning 0 gives Success(0).
                if (result < 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"保存维修车辆配置信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        ///修改维修车辆配置状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangeRepairPlatformCarInfoStatus(QueryParam param)
        {
            try
            {
                var entity = JsonConvert.DeserializeObject<RepairPlatformCarInfoConfigInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.Fail, "安全验证失败，请重新登录");
                }

                // A missing record gets the same Fail with no message as a false result from
                // ChangeStatus, so the client cannot tell the two cases apart.
                if (!repairPlatformCarInfoConfigService.IsHave(entity.RepairOrderOrTaskId, entity.Type))
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                var result = repairPlatformCarInfoConfigService.ChangeStatus(entity);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"修改维修车辆配置状态时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据id获取维修或任务车辆配置信息
        /// </summary>
        /// <param name="repairOrderOrTaskId"></param>
        /// <param name="type"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetRepairPlatformCarInfoConfigInfo(int repairOrderOrTaskId, RepairPlatformCarInfoConfigType type, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.Fail, "安全验证失败，请重新登录");
                }

                // The lookup uses the same pair that serves as the key when saving, and a null
                // result becomes a Fail that carries a message, not a bare Fail.
                var entity = repairPlatformCarInfoConfigService.GetRepairPlatformCarInfoConfigInfo(repairOrderOrTaskId, type);

                if (entity == null)
                {
                    return CustomResult.Fail(ResultCode.Fail,"该维修单没有维修车辆配置信息");
                }

                return CustomResult.Success(entity);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"根据id获取维修车辆配置信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据平台配置id分页获取维修车辆配置信息
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="platformConfigId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetRepairPlatformCarInfoConfigInfosOfRepairBypage(int pageIndex, int pageSize, int platformConfigId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.Fail, "安全验证失败，请重新登录");
                }

                int total = 0;

                // total comes back through the out parameter, and the count sent is the number of
                // items in configs; e.g. 3 configs with a total of 23 give pageIndex, 3, 23.
                var configs = repairPlatformCarInfoConfigService.GetRepairPlatformCarInfoConfigInfosOfRepairBypage(pageIndex, pageSize, platformConfigId, out total);

                // Only null fails; an empty page is a Success with a count of 0.
                if (configs == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, configs.Count(), total, configs);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, $"根据id获取维修车辆配置信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
