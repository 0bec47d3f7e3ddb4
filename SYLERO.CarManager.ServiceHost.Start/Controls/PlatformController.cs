/*
 * A Web API controller for platform vehicle records: paged search, lookup by id, add, modify and
 * delete, each handed to one IPlatformCarInfoService instance. Every action checks the caller's
 * token through Session.Instance. Each action wraps its body in a try/catch that logs the
 * exception and returns its message as a Fail CustomResult. After the service reports success,
 * each of the three write actions sends a fixed message code through SocketServerHelper to every
 * client id in Session.Instance.ConnectedClients.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class PlatformController : ApiController
    {
        #region Field

        /// <summary>
        /// Created together with the controller instance, not injected; every action in this
        /// controller goes through this one service object.
        /// </summary>
        private IPlatformCarInfoService platformCarInfoService = new PlatformCarInfoService();

        #endregion Field

        #region Http Action

        /// <summary>
        /// This GET overload takes the keyword and type id as query parameters; the POST overload
        /// below takes a whole filter object instead.
        /// </summary>
        [HttpGet]
        public CustomResult GetPlatformsByPage(int pageIndex, int pageSize, string keyWord, int typeId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The service sets this through the out argument to the number of matching rows
                // across all pages, not just the ones on this page.
                int totalSum = 0;
                IEnumerable<ResPlatformCarInfo> platforms = platformCarInfoService.GetPlatformCarInfosByPage(pageIndex, pageSize, keyWord, typeId, out totalSum);
                // A null sequence is treated as a failed query. An empty sequence is a valid empty
                // page and still goes back as Success.
                if (platforms == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The second argument is the number of rows actually returned, so a short last
                // page reports fewer than pageSize.
                return CustomResult.Success(pageIndex, platforms.Count(), totalSum, platforms);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询平台车数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult GetPlatformsByPage(QueryParam param)
        {
            try
            {
                // The whole Data payload is read as a ResPlatformCarInfo and used as the filter
                // for the query. This happens before the token check, so a payload that cannot be
                // parsed reaches the catch even when the token is bad.
                ResPlatformCarInfo platformSearch = JsonConvert.DeserializeObject<ResPlatformCarInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalSum = 0;
                IEnumerable<ResPlatformCarInfo> platforms = platformCarInfoService.GetPlatformCarInfosByPage(pageIndex, pageSize, platformSearch, out totalSum);
                if (platforms == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(pageIndex, platforms.Count(), totalSum, platforms);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页平台车数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpGet]
        public CustomResult GetPlatformById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                ResPlatformCarInfo platform = platformCarInfoService.GetPlatformCarInfoById(id);
                // A missing record is reported as Fail with the requested id in the message, not
                // as Success with null data.
                if (platform == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的平台车", id));
                }
                return CustomResult.Success(platform);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取平台车信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult AddPlatform(QueryParam param)
        {
            try
            {
                ResPlatformCarInfo platformInfo = JsonConvert.DeserializeObject<ResPlatformCarInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录"); ;
                }
                // Names must be unique, so the add is refused when the service already reports a
                // vehicle with this name.
                if (platformCarInfoService.IsHavePlatformCarInfo(platformInfo.Name))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在名称为{0}的平台车", platformInfo.Name));
                }
                bool result = platformCarInfoService.AddPlatformCarInfo(platformInfo);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null); ;
                }
                // The keys are copied into a list first, so the loop walks a fixed set of client
                // ids even if the dictionary changes while messages go out.
                var allClientIpsId = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (int id in allClientIpsId )
                {
                    // Every connected client gets the same code; the modify and delete actions
                    // each send a different one.
                    SocketServerHelper.Instance.SendMessage("FF1701", id);
                }
                // Clients are notified only after the service has confirmed the add; any earlier
                // Fail return skips the broadcast.
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加平台车信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ModifyPlatform(QueryParam param)
        {
            try
            {
                ResPlatformCarInfo platformInfo = JsonConvert.DeserializeObject<ResPlatformCarInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录"); ;
                }

                // If no vehicle has this Id, originalPlatform is null and the name comparison below throws; the
                // catch turns that into Fail.
                ResPlatformCarInfo originalPlatform = platformCarInfoService.GetPlatformCarInfoById(platformInfo.Id);

                // string.Equals compares ordinally and case-sensitively. Keeping the same name
                // skips the uniqueness check, which would otherwise match the record itself. A
                // change in letter case alone counts as a rename and is checked.
                if (!string.Equals(platformInfo.Name, originalPlatform.Name))
                {
                    if (platformCarInfoService.IsHavePlatformCarInfo(platformInfo.Name))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在姓名为{0}的平台车", platformInfo.Name));
                    }
                }
                // The whole deserialized object, including its Id, goes to the service.
                bool result = platformCarInfoService.ModifyPlatformCarInfo(platformInfo);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null); ;
                }
                var allClientIpsId = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (int id in allClientIpsId)
                {
                    SocketServerHelper.Instance.SendMessage("FF1702", id);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改平台车信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult DeletePlatform(QueryParam param)
        {
            try
            {
                // Data carries a JSON array, so one call can delete several vehicles.
                List<ResPlatformCarInfo> platformInfos = JsonConvert.DeserializeObject<List<ResPlatformCarInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录"); ;
                }
                // Every id is checked before anything is deleted: the first unknown id ends the
                // request with that id in the message, and no record is passed to the delete. An
                // empty list skips this loop and goes straight to the service.
                foreach (var platform in platformInfos)
                {
                    if (platformCarInfoService.GetPlatformCarInfoById(platform.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的平台车", platform.Id)); ;
                    }
                }
                // The list goes to the service as one call; a false result gives a Fail with no
                // message, and no clients are notified.
                bool result = platformCarInfoService.DeletePlatformCarInfo(platformInfos);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null); ;
                }
                var allClientIpsId = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (int id in allClientIpsId)
                {
                    // The broadcast runs only after a successful delete, using the same snapshot
                    // pattern as the add and modify actions.
                    SocketServerHelper.Instance.SendMessage("FF1703", id);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除平台车信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion Http Action
    }
}
