/*
 * Serves platform car configuration records over Web API, covering writes, paged searches and
 * lookups that assemble a nested record tree. Each action first checks the caller's token with
 * Session.Instance.CheckeToken. POST actions deserialize QueryParam.Data as JSON before that
 * check. Reads and writes go through the platform config service, and the system, document and
 * software services fill in details on the returned objects. Every action catches all exceptions,
 * logs them at error level and returns ResultCode.Fail with the exception message, so callers
 * always get a CustomResult rather than an HTTP error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Service;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;
using Newtonsoft.Json;
using SYLERO.CarManager.ServiceHost.Common.Helpers;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class PlatformCarConfigController:ApiController
    {
        /// <summary>
        /// Field initializers build all services, so each controller object gets its own instances.
        /// Every action in this class goes through this one for configuration records, their
        /// systems, groups and history.
        /// </summary>
        private IPlatformConfigService _platformConfigService = new PlatformConfigService();
        private IProductionService _productionService = new ProductionService();
        /// <summary>
        /// Only ConverToGroups uses this service, to copy document details onto group document
        /// entries.
        /// </summary>
        private IDocmentService _docmentService = new DocmentService();
        /// <summary>
        /// Only ConverToGroups uses this service, to copy software details onto group software
        /// entries.
        /// </summary>
        private ISoftWareService _softWareService = new SoftWareService();
        /// <summary>
        /// Resolves SystemInfo by SystemId for each system entry that the lookup actions return.
        /// </summary>
        private ISystemService _systemService = new SystemService();
        #region HttpPost
        /// <summary>
        /// 增加平台车
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddPlatformCarConfig(QueryParam param)
        {
            try
            {
                // A malformed or empty Data body throws here, inside the try. The catch block
                // turns it into ResultCode.Fail carrying the parser's message.
                PlatformCarConfigInfo info = JsonConvert.DeserializeObject<PlatformCarConfigInfo>(param.Data.ToString());
                // The token is checked after the body has been parsed. A request with a bad token
                // and an unparsable Data therefore ends as ResultCode.Fail from the catch block,
                // not as TokenError.
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    // TokenError is a separate code from Fail, so a client can tell a rejected
                    // session from a failed operation.
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Car numbers must be unique among configurations, and a duplicate is refused
                // before anything is written.
                if(_platformConfigService.IsHavePlatformConfig(info.CarNo))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在车号为{0}的平台车配置信息", info.CarNo));
                }
                // AddPlatformConfig reports the new record's id. Zero or a negative value counts
                // as a failed insert, and a positive id becomes the success payload.
                int id = _platformConfigService.AddPlatformConfig(info);
                if (id <= 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(id);
            }
            catch (Exception e)
            {
                // The exception is logged with a fixed description. Only its message text reaches
                // the client.
                LogHelper.WriteLog(LogLevelEnum.Error, "添加平台车配置信息时发生异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }

        /// <summary>
        /// 修改平台车配置信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyPlatformCarConfig(QueryParam param)
        {
            try
            {
                // Data must carry the whole configuration, including the Id that selects which
                // stored record is replaced.
                PlatformCarConfigInfo info = JsonConvert.DeserializeObject<PlatformCarConfigInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The stored record is loaded first. This lets a missing Id be reported by value
                // and lets a car number change be detected.
                PlatformCarConfigInfo old = _platformConfigService.GetPlatformConfigById(info.Id);
                if (old == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的平台车配置信息", info.Id));
                }
                // Uniqueness is checked only when the car number changes. Example: stored "A1"
                // sent back as "A1" skips the lookup, so the record cannot clash with itself.
                // Stored "A1" sent as "B2" is refused if "B2" already exists.
                if(!old.CarNo.Equals(info.CarNo) && _platformConfigService.IsHavePlatformConfig(info.CarNo))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在车号为{0}的平台车", info.CarNo));
                }
                // The second argument is fixed at false for this endpoint. The service's boolean
                // is both the failure signal and the success payload.
                bool result = _platformConfigService.ModifyPlatformConfig(info,false);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改平台车配置信息时发生异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }

        /// <summary>
        /// 改变平台车配置信息审批状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangePlatformCarConfigInfoStatus(QueryParam param)
        {
            try
            {
                // The whole deserialized object is passed on. Which of its fields set the new
                // status is left to the service.
                PlatformCarConfigInfo info = JsonConvert.DeserializeObject<PlatformCarConfigInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // No existence or uniqueness check runs before this call, unlike in modify. Apart
                // from exceptions, a false return is the only failure path.
                bool result = _platformConfigService.ChangePlatformCarConfigInfoStatus(info);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变平台车配置信息审批状态时发生异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }


        /// <summary>
        /// 删除平台车配置
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeletePlatformCarConfig(QueryParam param)
        {
            try
            {
                // Data is a JSON array of configurations. The controller reads only each element's
                // Id, then hands the whole list to the service. A Data of null deserializes to
                // null, the loop then throws, and the request ends in the catch block.
                List<PlatformCarConfigInfo> infos = JsonConvert.DeserializeObject<List<PlatformCarConfigInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                bool result = false;
                // Every Id is verified before any delete runs. One unknown Id rejects the whole
                // batch, and nothing is removed. An empty array skips the loop and goes straight
                // to the service.
                foreach (PlatformCarConfigInfo info in infos)
                {
                    //判断Id是否存在
                    PlatformCarConfigInfo config = _platformConfigService.GetPlatformConfigById(info.Id);
                    if (config == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的平台车配置信息", info.Id));
                    }
                }
                // The whole batch goes to the service in one call, and its single boolean stands
                // for all items.
                result = _platformConfigService.DeletePlatformConfig(infos);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception e)
            {
                // Exceptions from the existence loop and from the delete call both land here with
                // the same log text.
                LogHelper.WriteLog(LogLevelEnum.Error, "删除平台车配置信息时发生异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }


        #endregion


        #region HttpGet
        /// <summary>
        /// 根据关键字获取平台车配置信息列表(分页)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetPlatformCarConfigsByPage(int pageIndex, int pageSize, string keyWord,int carId,int staffId, string token)
        {
            try
            {
                // GET actions take the token as a query parameter instead of inside a QueryParam
                // body.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // carId and staffId are passed unchanged as filters. totalCount receives the
                // number of matches across all pages, while infos holds only the requested page.
                IEnumerable<PlatformCarConfigInfo> infos = _platformConfigService.GetPlatformConfigsByPage(pageIndex, pageSize, keyWord,carId,staffId, out totalCount);
                // A null sequence counts as a service failure. An empty sequence is a successful
                // page with no rows.
                if (infos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // The result carries both the size of this page and the overall total. Example: if
                // the service yields 5 rows and reports 45 matches, the client receives pageIndex,
                // 5 and 45, and can derive how many pages exist from its own pageSize.
                return CustomResult.Success(pageIndex, infos.Count(), totalCount, infos);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "关键字分页查询平台车配置数据时异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }

        /// <summary>
        /// 根据关键字获取平台车配置历史数据列表(分页)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetHistoryPlatformConfigsByPage(int pageIndex, int pageSize, string keyWord, int platformConfigId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // platformConfigId is passed to the service next to the keyword. The page and
                // total reporting is the same as in the current-record search.
                IEnumerable<PlatformCarConfigInfo> infos = _platformConfigService.GetHistoryPlatformConfigsByPage(pageIndex, pageSize, keyWord, platformConfigId, out totalCount);
                if (infos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // infos.Count() is the row count of this page only, not totalCount.
                return CustomResult.Success(pageIndex, infos.Count(), totalCount, infos);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "关键字分页查询平台车配置历史数据时异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }


        /// <summary>
        /// 根据关键字获取审批通过的平台车配置信息列表(分页)
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetPlatformConfigsOfAgreedByPage(int pageIndex, int pageSize, string keyWord, int carId,int staffId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // Follows the same paging contract as the keyword search above; only the service
                // method differs.
                IEnumerable<PlatformCarConfigInfo> infos = _platformConfigService.GetPlatformConfigsOfAgreedByPage(pageIndex, pageSize, keyWord, carId,staffId, out totalCount);
                if (infos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, infos.Count(), totalCount, infos);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "关键字分页查询平台车配置数据时异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }

        /// <summary>
        /// 根据历史记录Id获取车辆配置历史记录信息
        /// </summary>
        /// <param name="historyId"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetHistoryPlatformCarConfigInfoById(int historyId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The record is looked up by history id, not by configuration id.
                PlatformCarConfigInfo info = _platformConfigService.GetHistoryPlatformCarConfigInfoById(historyId);

                if (info == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Each system entry gets its SystemInfo from SystemId, one service call per entry.
                // If PlatformSystemInfos is null, ForEach throws and the request ends in the catch
                // block.
                info.PlatformSystemInfos.ForEach(s=> {
                    s.SystemInfo = _systemService.GetSystemInfoById(s.SystemId);
                });
                return CustomResult.Success(info);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据历史记录Id获取车辆配置历史记录数据时异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }

        /// <summary>
        /// 根据平台车配置Id获取平台车配置信息最新历史记录
        /// </summary>
        /// <param name="platformConfigId"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetNearestHistoryPlatformCarConfigInfo(int platformConfigId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                PlatformCarConfigInfo info = _platformConfigService.GetNearestHistoryPlatformCarConfigInfo(platformConfigId);
                if (info == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Performs the same SystemInfo enrichment. Inner types and config groups are not
                // loaded here, unlike in GetPlatformCarConfigById.
                info.PlatformSystemInfos.ForEach(s => {
                    s.SystemInfo = _systemService.GetSystemInfoById(s.SystemId);
                });
                return CustomResult.Success(info);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据车辆配置Id获取车辆配置最新历史记录数据时异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }


        /// <summary>
        /// 高级分页平台车配置列表
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult GetPlatformCarConfigsByPage(QueryParam param)
        {
            try
            {
                // Data holds a configuration-shaped object that is handed to the service as the
                // search criteria. Paging comes from QueryParam's own pageIndex and pageSize, not
                // from Data.
                PlatformCarConfigInfo data = JsonConvert.DeserializeObject<PlatformCarConfigInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex, pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // This overload of GetPlatformConfigsByPage takes the criteria object instead of
                // keyword, carId and staffId.
                IEnumerable<PlatformCarConfigInfo> infos = _platformConfigService.GetPlatformConfigsByPage(pageIndex, pageSize, data, out totalCount);
                if (infos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Success also carries the requested pageIndex, the rows on this page and the
                // overall total.
                return CustomResult.Success(pageIndex, infos.Count(), totalCount, infos);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "高级分页平台车配置数据时异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }

        /// <summary>
        /// 高级分页平台车配置历史列表
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult GetHistoryPlatformConfigsByPage(QueryParam param)
        {
            try
            {
                // The criteria object for the history search has the same shape as for the
                // current-record search.
                PlatformCarConfigInfo data = JsonConvert.DeserializeObject<PlatformCarConfigInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex, pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // The history overload takes the criteria object in place of keyword and
                // platformConfigId.
                IEnumerable<PlatformCarConfigInfo> infos = _platformConfigService.GetHistoryPlatformConfigsByPage(pageIndex, pageSize, data, out totalCount);
                if (infos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, infos.Count(), totalCount, infos);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "高级分页平台车配置历史数据时异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }


        /// <summary>
        /// 高级分页查询审批通过的平台车配置信息列表
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult GetPlatformConfigsOfAgreedByPage(QueryParam param)
        {
            try
            {
                // Approved-record search uses the same criteria shape and the same QueryParam
                // paging fields.
                PlatformCarConfigInfo data = JsonConvert.DeserializeObject<PlatformCarConfigInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex, pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // Only the service method differs from the two advanced searches above; null still
                // means failure.
                IEnumerable<PlatformCarConfigInfo> infos = _platformConfigService.GetPlatformConfigsOfAgreedByPage(pageIndex, pageSize, data, out totalCount);
                if (infos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, infos.Count(), totalCount, infos);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "高级分页查询审批通过的平台车配置数据时异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }

        /// <summary>
        /// 根据平台车配置信息Id获取平台车配置信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetPlatformCarConfigById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                //判断平台车是否存在，获取平台车备信息
                PlatformCarConfigInfo platformCarConfigInfo = _platformConfigService.GetPlatformConfigById(id);
                if (platformCarConfigInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的平台车配置信息", id));
                }
                // The number of service calls grows with the tree. Example: 2 systems with 3
                // matching inner types each, plus 4 matching groups, cost 1 + 1 + 2×2 + 6 + 1 + 4
                // = 17 calls, counting the record lookup.
                List<PlatformSystemInfo> infos = _platformConfigService.GetPlatformProductionSystemInfo(platformCarConfigInfo.Id).ToList();

                foreach (PlatformSystemInfo info in infos)
                {
                    // Each child gets a back-link to its parent here. GetPlatformConfigByCarNo
                    // does not assign these links.
                    info.PlatformCarConfigId = platformCarConfigInfo.Id;
                    info.SystemInfo = _systemService.GetSystemInfoById(info.SystemId);
                    List<PlatformSystemInerTypeInfo> types = _platformConfigService.GetPlatformSystemInerTypeInfo(info.Id).ToList();
                    foreach (PlatformSystemInerTypeInfo type in types)
                    {
                        type.PlatformSystemInfoId = info.Id;
                        // Only Docment, Hardware and Software fill a list. Any other type value
                        // leaves that type's lists unassigned by this method.
                        switch (type.Type)
                        {
                            case InrgroupType.Docment:
                                type.PlatformSystemDocmentInfos = _platformConfigService.GetPlatformSystemDocments(type.Id).ToList();
                                break;
                            case InrgroupType.Hardware:
                                type.PlatformSystemDeviceInfos = _platformConfigService.GetPlatformSystemDevices(type.Id).ToList();
                                break;
                            case InrgroupType.Software:
                                type.PlatformSystemSoftWareInfos = _platformConfigService.GetPlatformSystemSoftWareInfos(type.Id).ToList();
                                break;
                        }
                    }
                    // A new list holding the same inner-type objects is assigned to the system
                    // entry.
                    info.PlatformSystemInerTypeInfos = types.ToList();
                }
                platformCarConfigInfo.PlatformSystemInfos = infos;
                // Groups are loaded after the systems are attached. Each group's Type picks
                // exactly one list to fill, and any other value is skipped.
                List<PlatformConfigGroupInfo> groups = _platformConfigService.GetPlatformConfigGroupInfos(platformCarConfigInfo.Id).ToList();
                foreach (PlatformConfigGroupInfo group in groups)
                {
                    switch (group.Type)
                    {
                        case PlatGroupType.Device:
                            group.PlatformEquipmentInfos = _platformConfigService.GetPlatformEquipmentInfos(group.Id).ToList();
                            break;
                        case PlatGroupType.Docment:
                            group.DocmentInfos = _platformConfigService.GetPlatformDocmentInfos(group.Id).ToList();
                            break;
                        case PlatGroupType.Parameter:
                            group.PlatformParameterInfos = _platformConfigService.GetPlatformParameterInfos(group.Id).ToList();
                            break;
                        case PlatGroupType.SoftWare:
                            group.SoftWareInfos = _platformConfigService.GetPlatformSoftWareInfos(group.Id).ToList();
                            break;
                    }
                }
                // The fully populated groups are attached last, so the returned record has both
                // branches filled.
                platformCarConfigInfo.PlatformConfigGorupInfos = groups;
                return CustomResult.Success(platformCarConfigInfo);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取平台车信息时发生异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }


        /// <summary>
        /// 根据平台车号获取平台车配置信息
        /// </summary>
        /// <param name="carNo"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetPlatformConfigByCarNo(string carNo , string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                //判断平台车是否存在，获取平台车备信息
                PlatformCarConfigInfo platformCarConfigInfo = _platformConfigService.GetPlatformConfigByCarNo(carNo);
                if (platformCarConfigInfo == null )
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到车号为{0}的平台车配置信息", carNo));
                }
                List<PlatformSystemInfo> infos = _platformConfigService.GetPlatformProductionSystemInfo(platformCarConfigInfo.Id).ToList();
                // PlatformCarConfigId and PlatformSystemInfoId are not assigned here, so children
                // keep whatever values the service returned.
                foreach (PlatformSystemInfo info in infos)
                {
                    info.SystemInfo = _systemService.GetSystemInfoById(info.SystemId);
                    List<PlatformSystemInerTypeInfo> types = _platformConfigService.GetPlatformSystemInerTypeInfo(info.Id).ToList();
                    foreach (PlatformSystemInerTypeInfo type in types)
                    {
                        // The mapping from inner-group type to list is the same as in the lookup
                        // by id.
                        switch (type.Type)
                        {
                            case InrgroupType.Docment:
                                type.PlatformSystemDocmentInfos = _platformConfigService.GetPlatformSystemDocments(type.Id).ToList();
                                break;
                            case InrgroupType.Hardware:
                                type.PlatformSystemDeviceInfos = _platformConfigService.GetPlatformSystemDevices(type.Id).ToList();
                                break;
                            case InrgroupType.Software:
                                type.PlatformSystemSoftWareInfos = _platformConfigService.GetPlatformSystemSoftWareInfos(type.Id).ToList();
                                break;
                        }
                    }
                    info.PlatformSystemInerTypeInfos = types.ToList();
                }
                platformCarConfigInfo.PlatformSystemInfos = infos;
                // Groups are filled as in the lookup by id, with one extra call per group whose
                // type matches a case.
                List<PlatformConfigGroupInfo> groups = _platformConfigService.GetPlatformConfigGroupInfos(platformCarConfigInfo.Id).ToList();
                foreach (PlatformConfigGroupInfo group in groups)
                {
                    switch (group.Type)
                    {
                        case PlatGroupType.Device:
                            group.PlatformEquipmentInfos = _platformConfigService.GetPlatformEquipmentInfos(group.Id).ToList();
                            break;
                        case PlatGroupType.Docment:
                            group.DocmentInfos = _platformConfigService.GetPlatformDocmentInfos(group.Id).ToList();
                            break;
                        case PlatGroupType.Parameter:
                            group.PlatformParameterInfos = _platformConfigService.GetPlatformParameterInfos(group.Id).ToList();
                            break;
                        case PlatGroupType.SoftWare:
                            group.SoftWareInfos = _platformConfigService.GetPlatformSoftWareInfos(group.Id).ToList();
                            break;
                    }
                }
                platformCarConfigInfo.PlatformConfigGorupInfos = groups;
                return CustomResult.Success(platformCarConfigInfo);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据车号获取平台车信息时发生异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }
        #endregion


        /// <summary>
        /// 为平台车添加产品信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddPlatformSystem(QueryParam param)
        {
            try
            {
                // The payload is a single system entry, not a whole configuration.
                PlatformSystemInfo systemInfo = JsonConvert.DeserializeObject<PlatformSystemInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The entry's own Extend value is passed as the service's second argument, so the
                // client sets it in the same payload.
                bool result = _platformConfigService.AddProductionSystem(systemInfo,systemInfo.Extend);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);
            }
            catch (Exception e)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "平台车配置信息添加产品信息时发生异常", e);
                return CustomResult.Fail(ResultCode.Fail, e.Message);
            }
        }


        #region 私有方法
        /// <summary>
        /// 组列表转换
        /// </summary>
        /// <param name="groups"></param>
        /// <returns></returns>
        private List<PlatformConfigGroupInfo> ConverToGroups(IEnumerable<PlatformConfigGroupInfo> groups)
        {
            // Mutates the group objects it receives and fills each group's list by its Type. There
            // is no try block, so a failing lookup propagates to the caller.
            foreach (PlatformConfigGroupInfo group in groups)
            {
                switch (group.Type)
                {
                    case PlatGroupType.Device:
                        // Device and Parameter groups take their lists straight from the platform
                        // config service, with no further enrichment.
                        group.PlatformEquipmentInfos = _platformConfigService.GetPlatformEquipmentInfos(group.Id).ToList();
                        break;
                    case PlatGroupType.Docment:
                        // Document entries are enriched one by one from the document service by
                        // DocmentId, one call per entry.
                        var docments = _platformConfigService.GetPlatformDocmentInfos(group.Id);
                        foreach (PlatformDocmentInfo doc in docments)
                        {
                            // A null result here makes the first property copy throw, which ends
                            // the whole conversion.
                            var docmentInfo = _docmentService.GetDocmentInfosById(doc.DocmentId);
                            doc.FileIcon = docmentInfo.FileIcon;
                            doc.FileSize = docmentInfo.FileSize;
                            doc.FTPPath = docmentInfo.FTPPath;
                            doc.Name = docmentInfo.Name;
                            doc.Remark = docmentInfo.Remark;
                            doc.StaffId = docmentInfo.StaffId;
                            doc.StaffName = docmentInfo.StaffName;
                            doc.TypeId = docmentInfo.TypeId;
                            doc.TypeName = docmentInfo.TypeName;
                            doc.UpTime = docmentInfo.UpTime;
                        }
                        // The enriched document entries are collected into the group's list.
                        group.DocmentInfos = docments.ToList();
                        break;
                    case PlatGroupType.Parameter:
                        group.PlatformParameterInfos = _platformConfigService.GetPlatformParameterInfos(group.Id).ToList();
                        break;
                    case PlatGroupType.SoftWare:
                        // Software entries are enriched the same way from the software service by
                        // SoftWareId, including version and maintainer contact fields.
                        var softwares = _platformConfigService.GetPlatformSoftWareInfos(group.Id);
                        foreach (PlatformSoftWareInfo soft in softwares)
                        {
                            // One software lookup runs per entry. A null result throws on the
                            // first copy and aborts the conversion.
                            ResSoftWareInfo resSoftWare = _softWareService.GetSoftWareInfoById(soft.SoftWareId);
                            soft.Describe = resSoftWare.Describe;
                            soft.FileIcon = resSoftWare.FileIcon;
                            soft.FileSize = resSoftWare.FileSize;
                            soft.FTPPath = resSoftWare.FTPPath;
                            soft.Maintenancer = resSoftWare.Maintenancer;
                            soft.MobilePhone = resSoftWare.MobilePhone;
                            soft.Name = resSoftWare.Name;
                            soft.Phone = resSoftWare.Phone;
                            soft.StaffId = resSoftWare.StaffId;
                            soft.StaffName = resSoftWare.StaffName;
                            soft.TypeId = resSoftWare.TypeId;
                            soft.TypeName = resSoftWare.TypeName;
                            soft.Version = resSoftWare.Version;
                        }
                        group.SoftWareInfos = softwares.ToList();
                        break;
                }
            }
            // Returns a new list over the same group objects, so the input and the result share
            // them.
            return groups.ToList();
        }
        #endregion
    }
}
