/*
 * Web API actions for plan documents: create, modify, delete and change status; several paged
 * queries; loading one plan with its full detail; history lookups; and updating the vehicle
 * configuration from a plan's changed equipment. Each action reads its input (a QueryParam whose
 * Data is JSON for POST, query-string values for GET), checks the token through Session.Instance,
 * calls IPlanService (and ISystemService for system details), and wraps the outcome in a
 * CustomResult. GetPlanInfoById builds the nested plan graph itself, while the history lookups
 * only fill in system details. Each action catches every exception, logs it and returns
 * ResultCode.Fail with the exception message.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Model.Enum;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// 任务计划书相关业务
    /// </summary>
    public class PlanController : ApiController
    {
        #region [Service]

        /// <summary>
        /// 计划任务Service
        /// </summary>
        private IPlanService _planService = new PlanService();
        /// <summary>
        /// 系统Service
        /// </summary>
        private ISystemService _systemService = new SystemService();

        #endregion

        #region [Method]

        /// <summary>
        /// 添加计划任务书
        /// </summary>
        /// <param name="param">param.data:ResPlanInfo,添加的计划任务书</param>
        [HttpPost]
        public CustomResult AddPlanInfo(QueryParam param)
        {
            // Deserialization, the token check and every service call all sit inside this try, so
            // any exception becomes a logged Fail result rather than an HTTP error.
            try
            {
                //1.方法需要的参数
                ResPlanInfo plan = JsonConvert.DeserializeObject<ResPlanInfo>(param.Data.ToString());

                //2.校验token
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    // By this point Data has already been deserialized. A null Data (its ToString
                    // call throws) or malformed JSON therefore ends in the catch block with
                    // ResultCode.Fail rather than TokenError, even when the token is also invalid.
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //3.如果编号已经存在，直接返回失败
                if (_planService.IsHavePlanInfoOfNo(plan.No))
                {
                    // The number is checked before inserting. For example, posting No "P-01" when
                    // a plan "P-01" already exists returns Fail naming that number, and
                    // AddPlanInfo is not called.
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的计划任务书", plan.No));
                }

                //4.添加计划任务书
                ResPlanInfo res_plan = _planService.AddPlanInfo(plan);

                //5.返回自定义结果类
                if (res_plan == null)
                {
                    // A null from the service is the only failure signal on the add path, and the
                    // response then carries no message.
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    // The payload is the object the service handed back, not the deserialized
                    // input.
                    return CustomResult.Success(res_plan);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "添加任务计划书时发生异常", ex);
                // ex.Message goes back to the caller as is, while the exception object itself is
                // passed to the log.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改计划任务书
        /// </summary>
        /// <param name="param">param.data:ResPlanInfo,修改的计划任务书</param>
        [HttpPost]
        public CustomResult ModifyPlanInfo(QueryParam param)
        {
            // The lookup, the uniqueness check and the update all run inside this try, so a
            // failure in any of them ends in the catch below.
            try
            {
                //1.方法需要的参数
                ResPlanInfo plan = JsonConvert.DeserializeObject<ResPlanInfo>(param.Data.ToString());

                //2.校验token
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    // As in AddPlanInfo, parsing Data has already happened before this token
                    // failure is returned.
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //3.针对修改功能，只要编号不是本身，修改后编号存在才报异常
                ResPlanInfo old = _planService.GetPlanInfoById(plan.Id);
                // The stored record is loaded first because the uniqueness rule needs its current
                // number. An Id with no stored plan fails here, before any number check.
                if (old == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的计划任务书", plan.Id));
                }
                // The && short-circuits: when the number is unchanged, the lookup is skipped,
                // because it would find this very plan and reject an edit that keeps its own
                // number. Example: stored "P-01" and posted "P-01" passes; posted "P-02" fails
                // only if some plan already has "P-02".
                if (!old.No.Equals(plan.No) && _planService.IsHavePlanInfoOfNo(plan.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的计划任务书", plan.No));
                }
                //4.修改计划任务书
                bool is_success = _planService.ModifyPlanInfo(plan);

                //5.返回自定义结果类
                if (!is_success)
                {
                    // A false from the service yields a bare Fail with no message.
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    // is_success is always true on this branch, so the payload is the constant
                    // true.
                    return CustomResult.Success(is_success);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "修改任务计划书时发生异常", ex);
                // The log message is specific to modifying, so failures from this action can be
                // told apart in the log.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);

            }

        }


        /// <summary>
        /// 删除计划任务书
        /// </summary>
        /// <param name="param">param.data:List&lt;ResPlanInfo&gt;,删除的计划任务书</param>
        [HttpPost]
        public CustomResult DeletePlanInfos(QueryParam param)
        {
            // Data must be a JSON array of plans. A single JSON object cannot be deserialized into
            // a List and lands in the catch block.
            try
            {
                //1.方法需要的参数
                List<ResPlanInfo> plans = JsonConvert.DeserializeObject<List<ResPlanInfo>>(param.Data.ToString());

                //2.校验token
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //3.删除计划任务书
                bool is_success = _planService.DeletePlanInfos(plans);

                //4.返回自定义结果类
                if (!is_success)
                {
                    // The whole list goes to the service in one call and is judged by one bool, so
                    // Fail here does not say which plans in the list were or were not removed.
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    // As with modify, the success payload is simply true.
                    return CustomResult.Success(is_success);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "删除任务计划书时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }

        /// <summary>
        /// 更改计划任务书的请求状态
        /// </summary>
        /// <param name="param">param.data:ResPlanInfo,需要更改状态的计划任务书</param>
        [HttpPost]
        public CustomResult ChangePlanInfoStatus(QueryParam param)
        {
            // Only the status change is delegated. Which fields of the posted plan the service
            // reads is decided in the service, not here.
            try
            {
                //1.方法需要的参数
                ResPlanInfo plan = JsonConvert.DeserializeObject<ResPlanInfo>(param.Data.ToString());

                //2.校验token
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //3.更改计划任务书的请求状态
                bool is_success = _planService.ChangePlanInfoStatus(plan);

                //4.返回自定义结果类
                if (!is_success)
                {
                    // A false from ChangePlanInfoStatus gives a Fail without a message.
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    return CustomResult.Success(is_success);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "修改任务计划书状态时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }

        /// <summary>
        /// 关键字分页查询任务计划书
        /// </summary>
        /// <param name="pageIndex">分页下标</param>
        /// <param name="pageSize">每页的大小</param>
        /// <param name="keyWord">关键字</param>
        /// <param name="staffId"></param>
        /// <param name="token"></param>
        [HttpGet]
        public CustomResult GetPlanInfosByPage(int pageIndex, int pageSize, string keyWord, int staffId, string token)
        {
            // GET actions take every input, token included, from the query string and have no JSON
            // body to parse, so the token check is the first step that can fail.
            try
            {
                //1.校验token
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //2.获取总数
                int totalCount = 0;


                //3.查询任务书
                IEnumerable<ResPlanInfo> plans = _planService.GetPlanInfosByPage(pageIndex, pageSize, keyWord, staffId, out totalCount);

                //4.返回自定义结果类
                if (plans == null)
                {
                    // totalCount starts at 0 but is overwritten through the out parameter. Only a
                    // null sequence counts as failure; an empty sequence is returned as a
                    // successful empty page.
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    // The second argument is the size of this page, found by enumerating plans;
                    // the third is the total across all pages. For example, a last page holding 3
                    // of 23 matching plans gives 3 and 23.
                    return CustomResult.Success(pageIndex, plans.Count(), totalCount, plans);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "关键字分页查询任务计划书时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 转变任务为领导审核
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="keyWord"></param>
        /// <param name="staffId"></param>
        /// <param name="token"></param>
        [HttpGet]
        public CustomResult GetPlanInfosOfChagerByPage(int pageIndex, int pageSize, string keyWord, int staffId, string token)
        {
            // Same flow as the keyword query above; only the service method differs, so any
            // filtering by staffId and plan state happens entirely inside
            // GetPlanInfosOfChagerByPage.
            try
            {
                //1.校验token
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //2.获取总数
                int totalCount = 0;


                //3.查询任务书
                IEnumerable<ResPlanInfo> plans = _planService.GetPlanInfosOfChagerByPage(pageIndex, pageSize, keyWord, staffId, out totalCount);

                //4.返回自定义结果类
                if (plans == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    // Same paging envelope as the other queries, so clients read pageIndex, page
                    // count and total the same way.
                    return CustomResult.Success(pageIndex, plans.Count(), totalCount, plans);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "关键字分页查询任务计划书时异常", ex);
                // This log text is identical to the one in GetPlanInfosByPage, so log entries
                // alone do not tell these two actions apart.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 获取所有大于审批通过小于结题的任务书
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="token"></param>
        [HttpGet]
        public CustomResult GetPlanInfosByPageOfApproved(int pageIndex, int pageSize, string keyword, string token)
        {
            // Unlike the other keyword queries, this one takes no staffId, so the caller's staff
            // id does not narrow the result at this layer.
            try
            {
                //1.校验token
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //2.获取总数
                int totalCount = 0;


                //3.查询任务书
                var plans = _planService.GetPlanInfosByPageOfApproved(pageIndex, pageSize, keyword, out totalCount);

                //4.返回自定义结果类
                if (plans == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    // plans takes the service's return type through var. This call needs only that
                    // it supports Count() and is not null.
                    return CustomResult.Success(pageIndex, plans.Count(), totalCount, plans);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "获取所有大于审批通过小于结题的任务书时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 根据关键字和登录id查询状态为制作中任务书的名字
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="keyWord"></param>
        /// <param name="staffId"></param>
        /// <param name="token"></param>
        [HttpGet]
        public CustomResult GetPlanInfosOfTaskChagerByPage(int pageIndex, int pageSize, string keyWord, int staffId, string token)
        {
            // Another variant of the same paged flow, differing only in the service method it
            // calls.
            try
            {
                //1.校验token
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //2.获取总数
                int totalCount = 0;


                //3.查询任务书
                IEnumerable<ResPlanInfo> plans = _planService.GetPlanInfosOfTaskChagerByPage(pageIndex, pageSize, keyWord, staffId, out totalCount);

                //4.返回自定义结果类
                if (plans == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    return CustomResult.Success(pageIndex, plans.Count(), totalCount, plans);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "关键字分页查询任务计划书时异常", ex);
                // Shares its log message with the two keyword queries above.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 高级分页查询计划任务书
        /// </summary>
        /// <param name="param">param.data:ResPlanInfo,需要查询的条件</param>
        [HttpPost]
        public CustomResult GetPlanInfosByPage(QueryParam param)
        {
            try
            {
                //1.方法需要的参数
                ResPlanInfo plan = JsonConvert.DeserializeObject<ResPlanInfo>(param.Data.ToString());
                // Paging values come from QueryParam's own properties, while Data holds only the
                // filter plan, so one POST body carries both.
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;

                //2.校验token
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    // As in the other POST actions, the filter has already been parsed when this
                    // token failure is returned.
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //3.获取总数
                int totalCount = 0;


                //4.查询任务书
                IEnumerable<ResPlanInfo> plans = _planService.GetPlanInfosByPage(pageIndex, pageSize, plan, out totalCount);

                //5.返回自定义结果类
                if (plans == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    // Same result shape as the GET overload of the same name. The two are told
                    // apart by their HTTP verb attribute and by how their parameters bind.
                    return CustomResult.Success(pageIndex, plans.Count(), totalCount, plans);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "高级分页查询任务计划书时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据id获取任务书计划信息
        /// </summary>
        /// <param name="id">获取的计划书Id</param>
        /// <param name="token"></param>
        [HttpGet]
        public CustomResult GetPlanInfoById(int id, string token)
        {
            // The full plan graph is assembled here through many service calls: one for the plan,
            // one for its systems, one per system for its inner types, one per inner type for its
            // item list, one per system for SystemInfo, one for the configuration groups and one
            // per group for its items.
            try
            {
                //1.校验token
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //2.查询计划任务书
                ResPlanInfo plan = _planService.GetPlanInfoById(id);
                if (plan == null)
                {
                    // Reached when the service finds no plan for id. No further queries run.
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的平台车配置信息", id));
                }

                //3.根据id，在平台车系统表中获取系统信息，在平台车子系统类别表查询子系统类别信息，在平台车装配文档表，平台车装配设备表和平台车装配软件表中获取装配信息
                List<PlatformSystemInfo> systems = _planService.GetPlanSystemInfosbyPlanId(plan.Id).ToList();

                // Each system object is filled in place, and the same list is later attached to
                // the plan, so changes made here reach the response.
                foreach (PlatformSystemInfo system in systems)
                {
                    //3.1子系统类别信息
                    List<PlatformSystemInerTypeInfo> _inerTypes = _planService.GetPlanSystemInerTypesByPlanSystemId(system.Id).ToList();
                    //3.2根据子系统类别的id，查询是文档列表还是设备列表还是软件列表
                    foreach (PlatformSystemInerTypeInfo _inerType in _inerTypes)
                    {
                        // Only Docment, Hardware and Software have cases here. An inner type with
                        // any other value runs no query and keeps whatever lists it already had.
                        switch (_inerType.Type)
                        {
                            //3.2.1如果是文档
                            case InrgroupType.Docment:
                                // Each inner type loads just the one list that matches its Type;
                                // the other two lists are left as they came from the service.
                                _inerType.PlatformSystemDocmentInfos = _planService.GetPlatformSystemDocmentInfosByInerTypeId(_inerType.Id).ToList();
                                break;
                            //3.2.2如果是设备
                            case InrgroupType.Hardware:
                                _inerType.PlatformSystemDeviceInfos = _planService.GetPlatformSystemDeviceInfosByInerTypeId(_inerType.Id).ToList();
                                break;
                            //3.2.3如果是软件
                            case InrgroupType.Software:
                                _inerType.PlatformSystemSoftWareInfos = _planService.GetPlatformSystemSoftWareInfosByInerTypeId(_inerType.Id).ToList();
                                break;
                        }
                    }

                    //3.3将找到的子系统类别绑定到该子系统下
                    system.PlatformSystemInerTypeInfos = _inerTypes.ToList();

                    //3.4根据计划id绑定系统信息
                    system.SystemInfo = _systemService.GetSystemInfoById(system.SystemId);
                }

                //4.将找到的系统信息绑定到该计划任务书下
                plan.PlatformSystemInfos = systems;

                //5.根据id，在平台车配置组表中获取配置组信息；根据配置组信息表的GroupId，在平台车装配设备表，平台车装配文档表，平台车装配软件表，平台车装配参数表中获取配置组的具体信息
                List<PlanGroupInfo> groups = _planService.GetPlatformConfigGroupInfosByPlanId(plan.Id).ToList();
                // Groups work like inner types: the group's Type picks exactly one list to load,
                // and only that list is set.
                foreach (PlanGroupInfo group in groups)
                {
                    // A type with no case here leaves every list on the group untouched.
                    switch (group.Type)
                    {
                        //5.1设备装配
                        case PlatGroupType.Device:
                            group.PlatformEquipmentInfos = _planService.GetPlatformEquipmentInfosByGroupId(group.Id).ToList();
                            break;
                        //5.2文书装配
                        case PlatGroupType.Docment:
                            group.DocmentInfos = _planService.GetPlatformDocmentInfosByGroupId(group.Id).ToList();
                            break;
                        //5.3参数装配
                        case PlatGroupType.Parameter:
                            group.PlatformParameterInfos = _planService.GetPlatformParameterInfosByGroupId(group.Id).ToList();
                            break;
                        //5.4软件装配
                        case PlatGroupType.SoftWare:
                            group.SoftWareInfos = _planService.GetPlatformSoftWareInfosByGroupId(group.Id).ToList();
                            break;
                        //5.5维修任务
                        case PlatGroupType.ChangeEquipMent:
                            group.RepairEquipmentInfos = _planService.GetRepairEquipmentInfosByGrouId(group.Id).ToList();

                            break;
                        //5.6维护任务
                        case PlatGroupType.Task:
                            // Task groups get a second pass after loading: each task is labelled
                            // from the owning plan's type, not from anything on the task itself.
                            group.PlanTaskInfos = _planService.GetPlanTaskInfosByGroupId(group.Id).ToList();
                            // ForEach is List<T>'s own method, so it runs at once over the list
                            // just built and changes the tasks in place.
                            group.PlanTaskInfos.ForEach(t =>
                            {
                                // plan.Type is the same for every group, so all tasks in this plan
                                // get the same label.
                                switch (plan.Type)
                                {
                                    case PlanType.InstallPlan:
                                        t.TaskType = "安装任务";
                                        break;
                                    case PlanType.Repair:
                                        t.TaskType = "维护任务";
                                        break;
                                    case PlanType.YearInspection:
                                        t.TaskType = "年检任务";
                                        break;
                                    // Plan types other than these three leave TaskType as the
                                    // service returned it.
                                    default:
                                        break;
                                }
                            });
                            break;
                        //5.7年检任务
                        case PlatGroupType.YearlyItem:
                            group.YearlySpectionItemInfos = _planService.GetYearlySpectionItemInfosByGroupId(group.Id).ToList();
                            break;
                    }
                }
                //根据任务计划书Id，绑定配置组详细信息
                plan.PlanGroupInfos = groups;

                // Returns the plan instance loaded in step 2, which now carries both
                // PlatformSystemInfos and PlanGroupInfos.
                return CustomResult.Success(plan);

            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取任务书计划信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #region [查询任务历史记录]
        /// <summary>
        /// 关键字分页查询历史计划任务书
        /// </summary>
        /// <param name="pageIndex">分页下标</param>
        /// <param name="pageSize">每页的大小</param>
        /// <param name="keyWord">关键字</param>
        /// <param name="token"></param>
        [HttpGet]
        public CustomResult GetHistoryPlanInfosByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            // Mirrors the keyword query GetPlanInfosByPage, but reads history records through
            // GetHistoryPlanInfosByPage. It takes no staffId.
            try
            {
                //1.校验token
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //2.获取总数
                int totalCount = 0;


                //3.查询历史任务书
                IEnumerable<ResPlanInfo> plans = _planService.GetHistoryPlanInfosByPage(pageIndex, pageSize, keyWord, out totalCount);

                //4.返回自定义结果类
                if (plans == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    // Same paging envelope: page size from Count() and total from the out
                    // parameter.
                    return CustomResult.Success(pageIndex, plans.Count(), totalCount, plans);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "关键字分页查询历史任务计划书时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 高级分页查询计划任务书
        /// </summary>
        /// <param name="param">param.data:ResPlanInfo,需要查询的条件</param>
        [HttpPost]
        public CustomResult GetHistoryPlanInfosByPage(QueryParam param)
        {
            // Same as the POST GetPlanInfosByPage, except that the service call targets history
            // records. It shares its name with the GET overload above and is told apart from it by
            // HTTP verb.
            try
            {
                //1.方法需要的参数
                ResPlanInfo plan = JsonConvert.DeserializeObject<ResPlanInfo>(param.Data.ToString());
                // pageIndex and pageSize come from QueryParam, not from the filter in Data.
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;

                //2.校验token
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //3.获取总数
                int totalCount = 0;


                //4.查询任务书
                IEnumerable<ResPlanInfo> plans = _planService.GetHistoryPlanInfosByPage(pageIndex, pageSize, plan, out totalCount);

                //5.返回自定义结果类
                if (plans == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    return CustomResult.Success(pageIndex, plans.Count(), totalCount, plans);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "高级分页查询历史任务计划书时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据id获取历史任务书计划信息
        /// </summary>
        /// <param name="historyPlanId">获取的历史计划书Id</param>
        /// <param name="token"></param>
        [HttpGet]
        public CustomResult GetHistoryPlanInfoById(int historyPlanId, string token)
        {
            // Unlike GetPlanInfoById, this action expects the service to return the nested
            // structure already built; only each system's SystemInfo is filled in here.
            try
            {
                //1.校验token
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //2.查询历史任务书
                ResPlanInfo plan = _planService.GetHistoryPlanInfoById(historyPlanId);
                // Looks up a history record id, not a plan id. PlatformSystemInfos is then walked
                // with ForEach, so a found record must carry a non-null list; a null list throws
                // and ends in the catch.
                if (plan == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的平台车配置信息", historyPlanId));
                }

                //3.查询子系统名称
                plan.PlatformSystemInfos.ForEach(s => s.SystemInfo = _systemService.GetSystemInfoById(s.SystemId));

                // The returned plan is the history record, with SystemInfo attached to each of its
                // systems.
                return CustomResult.Success(plan);
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取历史任务书计划信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据任务计划id获取最近一次的历史任务书计划信息
        /// </summary>
        /// <param name="planId">获取的计划书Id</param>
        /// <param name="token"></param>
        [HttpGet]
        public CustomResult GetNearrestHistoryPlanInfoById(int planId, string token)
        {
            // Takes a plan id and asks the service for that plan's most recent history record.
            // Which record counts as most recent is decided in the service.
            try
            {
                //1.校验token
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //2.查询历史任务书
                ResPlanInfo plan = _planService.GetNearrestHistoryPlanInfoById(planId);
                // Having no history is reported as Fail with a fixed message, not as an empty
                // success. Callers see the same ResultCode.Fail for "no record" and for errors.
                if (plan == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, "没有历史记录");
                }

                //3.查询子系统名称
                plan.PlatformSystemInfos.ForEach(s => s.SystemInfo = _systemService.GetSystemInfoById(s.SystemId));

                //4.直接返回
                return CustomResult.Success(plan);
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "根据任务计划id获取历史任务书计划信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据计划书中所有任务变更的设备信息去更新车辆配置信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangePlatformconfigByPlanChangeEquipment(QueryParam param)
        {
            // Applies the equipment changes recorded in the posted plan to the vehicle
            // configuration through one service call. Apart from the token check, this controller
            // makes no checks of its own.
            try
            {
                //1.方法需要的参数
                ResPlanInfo plan = JsonConvert.DeserializeObject<ResPlanInfo>(param.Data.ToString());

                //2.校验token
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //3.更新车辆配置信息
                bool is_success = _planService.ChangePlatformconfigByPlanChangeEquipment(plan);

                //4.返回自定义结果类
                if (!is_success)
                {
                    // A false from the service gives Fail with no message, so the client cannot
                    // see which change was not applied.
                    return CustomResult.Fail(ResultCode.Fail);
                }
                else
                {
                    return CustomResult.Success(is_success);
                }
            }
            catch (Exception ex)
            {
                //如果发生异常，写异常进日志，并返回异常给前台
                LogHelper.WriteLog(LogLevelEnum.Error, "根据计划书中所有任务变更的设备信息去更新车辆配置信息时异常", ex);
                // The log message names this action, and the client gets ex.Message, as in every
                // other action.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion



        #endregion
    }
}
