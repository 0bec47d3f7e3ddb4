/*
 * Exposes HTTP actions over plan tasks, task attachments and equipment changes by relaying each
 * request to a PlanTaskService and wrapping its answer in a CustomResult. Every action validates
 * the caller's token with Session.Instance.CheckeToken and answers ResultCode.TokenError when it
 * fails, but POST actions deserialize QueryParam.Data from JSON before that check. A null list or
 * item, or a false result from the service, becomes ResultCode.Fail. Exceptions raised inside an
 * action are logged through LogHelper and returned as ResultCode.Fail carrying the exception
 * message.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// 任务控制器
    /// </summary>
    public class PlanTaskController : ApiController
    {
        #region  服务对象
        /// <summary>
        /// Created by a field initializer, so each controller instance gets its own
        /// PlanTaskService, and every action in this class reads and writes plan tasks through it.
        /// </summary>
        IPlanTaskService _planTaskService = new PlanTaskService();

        IPlanService _planService = new PlanService();
        #endregion
        /// <summary>
        /// Assigns staff to an existing task: Data is a JSON PlanTaskInfo whose Id selects the
        /// task, and the whole object goes to the service; the reply is Success(true) only when the
        /// service returns true.
        /// </summary>
        [HttpPost]
        public CustomResult AssginTaskPerson(QueryParam param)
        {
            try
            {
                // Parsing runs before the token check, so a null Data (ToString on null) or
                // malformed JSON reaches the catch block and the caller gets ResultCode.Fail with
                // the exception text instead of TokenError.
                PlanTaskInfo dto = JsonConvert.DeserializeObject<PlanTaskInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    // The existence check comes first so that a task Id that no longer exists gets
                    // the explicit deleted message instead of a bare failure from the assignment
                    // call.
                    if (!_planTaskService.IsHavePlanTaskOfId(dto.Id))
                    {
                        return CustomResult.Fail(ResultCode.Fail, "该任务已经被删除");
                    }

                    bool result = _planTaskService.AssginTaskPerson(dto);

                    if (!result)
                    {
                        // A false from the service yields Fail with no message, so callers only
                        // see the result code.
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(result);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分配维护任务时发生异常", exc);
                // After logging, the exception message itself is sent back to the client as the
                // failure text.
                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }
        /// <summary>
        /// Same flow as AssginTaskPerson, but the service applies the status carried in the
        /// PlanTaskInfo, and the deleted-task check again runs before the update.
        /// </summary>
        [HttpPost]
        public CustomResult ChangeTaskStatus(QueryParam param)
        {
            try
            {
                PlanTaskInfo dto = JsonConvert.DeserializeObject<PlanTaskInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    if (!_planTaskService.IsHavePlanTaskOfId(dto.Id))
                    {
                        return CustomResult.Fail(ResultCode.Fail, "该任务已经被删除");
                    }

                    bool result = _planTaskService.ChangeTaskStatus(dto);

                    if (!result)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(result);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变维护任务状态时发生异常", exc);
                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }
        /// <summary>
        /// 根据任务Id获取任务信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetPlanTaskInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    PlanTaskInfo item = _planTaskService.GetPlanTaskInfoById(id);

                    // A null from the service is reported as a plain Fail rather than a Success
                    // with no data, so the code alone does not tell not-found apart from other
                    // failures.
                    if (item == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(item);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取维护任务时异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }
        /// <summary>
        /// 根据任务书Id获取工作组成员
        /// </summary>
        /// <param name="planId">任务书Id</param>
        /// <param name="token">token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetGroupStaffsByPlanId(int planId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    var list = _planTaskService.GetGroupStaffsByPlanId(planId);
                    // Only null counts as failure here; an empty staff list is still returned as
                    // Success.
                    if (list == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(list);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据任务书Id获取小组成员时异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }
        /// <summary>
        /// 根据任务书Id获取小组负责人
        /// </summary>
        /// <param name="planId">任务书Id</param>
        /// <param name="token">token</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetStaffsOfPlanTeamCharger(int planId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    var list = _planTaskService.GetStaffsOfPlanTeamCharger(planId);
                    // As with the group staff lookup, an empty list is a success and only null
                    // fails.
                    if (list == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(list);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据任务书Id获取小组负责人时异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }
        /// <summary>
        /// 根据计划书Id分页获取任务列表详细信息
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="planInfoId"></param>
        /// <param name="chargerId"></param>
        /// <param name="loginId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetPlanTasksByPlanInfoId(int pageIndex, int pageSize, int planInfoId, int chargerId, int loginId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    // rowCount receives the service's out count and goes back with pageIndex and
                    // pageSize through the paging overload of Success; chargerId and loginId are
                    // passed through to the service unchanged as extra filters.
                    var rowCount = 0;
                    var list = _planTaskService.GetPlanTasksByPlanInfoId(pageIndex, pageSize, planInfoId, chargerId, loginId, out rowCount);
                    if (list == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(pageIndex, pageSize, rowCount, list);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据任务书Id获取包含的任务列表信息时异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// 根据任务书Id分页获取任务详细信息
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="planInfoId">任务书Id</param>
        /// <param name="token">token</param>
        /// <returns></returns>
        public CustomResult GetPlanTasksByPlanInfoID(int pageIndex, int pageSize, int planInfoId, string token)
        {
            // This action carries no verb attribute, so Web API's convention of mapping
            // Get-prefixed action names to GET applies. Unlike GetPlanTasksByPlanInfoId it takes
            // no charger or login filter and calls GetPlanTasksDetailesByPlanId instead.
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    var rowCount = 0;

                    var list = _planTaskService.GetPlanTasksDetailesByPlanId(pageIndex, pageSize, planInfoId, out rowCount);
                    if (list == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(pageIndex, pageSize, rowCount, list);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据任务书Id获取包含的任务列表信息时异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }
        /// <summary>
        /// 根据员工Id获取工作任务
        /// </summary>
        /// <param name="chargerId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetMyWorkingTask(int chargerId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    // Lists the tasks for the given chargerId with no paging; null fails, an empty
                    // list succeeds.
                    var list = _planTaskService.GetMyWorkingTask(chargerId);
                    if (list == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(list);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据任务书Id获取包含的任务列表信息时异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// 添加任务附件信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddTaskFiles(QueryParam param)
        {
            try
            {
                // Data holds a JSON array of PlanTaskFileInfo. The whole list goes to the service
                // in one call, with no per-task existence check like the one in the task updates.
                var list = JsonConvert.DeserializeObject<System.Collections.Generic.List<PlanTaskFileInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The service answers with a single bool for the whole batch, so a false tells the
                // caller nothing about which file failed.
                bool result = _planTaskService.AddTaskFiles(list);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变维护任务状态时发生异常", exc);
                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// 批量删除任务附件信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteTaskFiles(QueryParam param)
        {
            try
            {
                // Takes the same JSON array shape that AddTaskFiles accepts and removes the
                // attachments in one batch call.
                var list = JsonConvert.DeserializeObject<System.Collections.Generic.List<PlanTaskFileInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                bool result = _planTaskService.DeleteTaskFiles(list);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变维护任务状态时发生异常", exc);
                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// Saves an equipment change from a JSON RepairEquipmentInfo by passing the whole object to
        /// the service. Unlike the task updates, it does not first confirm that a related task
        /// exists.
        /// </summary>
        [HttpPost]
        public CustomResult SavePlanChangeEquipMent(QueryParam param)
        {
            try
            {
                var dto = JsonConvert.DeserializeObject<RepairEquipmentInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                bool result = _planTaskService.SavePlanChangeEquipMent(dto);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "保存设备变更时发生异常", exc);
                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        [HttpPost]
        public CustomResult DeletePlanChangeEquipMent(QueryParam param)
        {
            try
            {
                var dto = JsonConvert.DeserializeObject<RepairEquipmentInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Only the Id of the deserialized RepairEquipmentInfo is used; any other fields in
                // the body are ignored.
                bool result = _planTaskService.DeletePlanChangeEquipMent(dto.Id);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除任务设备变更时发生异常", exc);
                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// Creates a task from a JSON PlanTaskInfo. The result is only a bool, so no new Id is
        /// returned to the caller.
        /// </summary>
        [HttpPost]
        public CustomResult AddPlanTask(QueryParam param)
        {
            try
            {
                var dto = JsonConvert.DeserializeObject<PlanTaskInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                bool result = _planTaskService.AddPlanTask(dto);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加任务时发生异常", exc);
                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// Deletes several tasks in one service call from a JSON array of PlanTaskInfo; unlike the
        /// single-task actions, no existence check runs before it.
        /// </summary>
        [HttpPost]
        public CustomResult DeletePlanTasks(QueryParam param)
        {
            try
            {
                var dtos = JsonConvert.DeserializeObject<System.Collections.Generic.List<PlanTaskInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                bool result = _planTaskService.DeletePlanTasks(dtos);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加任务时发生异常", exc);
                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }
    }
}
