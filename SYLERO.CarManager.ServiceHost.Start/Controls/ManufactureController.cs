/*
 * Exposes production-task, problem-dispatch and staff lookups as Web API actions. Each action
 * checks a session token and forwards to the one ManufactureService the controller holds. POST
 * actions take a QueryParam, deserialize its Data with Json.NET into an entity or list, and then
 * check param.Token. GET actions take the token as a query value and check it before doing
 * anything else. Boolean service results become Success(true) or a Fail with no message. Query
 * results become Fail when null and Success otherwise, and paged queries also report the page
 * index, the page item count and a total read from an out parameter.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Entity;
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
    /// Every action follows the same shape: a try block, a token check that stops early with
    /// ResultCode.TokenError, one service call, and a catch that logs and returns ResultCode.Fail.
    /// As a result, exceptions raised inside the try block reach the caller as a CustomResult
    /// rather than as a server error.
    /// </summary>
    public class ManufactureController:ApiController
    {
        /// <summary>
        /// The service is created together with the controller instead of being passed in, so each
        /// controller instance has its own ManufactureService, and changing the implementation
        /// means editing this initializer.
        /// </summary>
        IManufactureService _manufactureService = new ManufactureService();

        #region 负责人

        /// <summary>
        /// 分配任务给人员
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AssignTasks(QueryParam param)
        {
            try
            {
                // Parsing happens before the token check. Malformed JSON, or a null Data whose
                // ToString call throws, lands in the catch and returns ResultCode.Fail with the
                // exception message rather than ResultCode.TokenError, whatever the token is.
                var productionTask = JsonConvert.DeserializeObject<ProductionTask>(param.Data.ToString());
                // The check goes through the shared Session.Instance, and a false result returns
                // before the service is called, so nothing is changed for a rejected token.
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    // The message text means the security check failed and the user should log in
                    // again; the third argument is passed as null.
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // ChargerId, PlanStartTime and PlanEndTime are nullable and read with .Value, so a
                // payload missing any of them throws InvalidOperationException and returns Fail
                // through the catch. Only Id and these three values are passed on, and any other
                // fields in the JSON are ignored here.
                var result = _manufactureService.AssignTasks(productionTask.Id, productionTask.ChargerId.Value, productionTask.PlanStartTime.Value, productionTask.PlanEndTime.Value);
                if (!result)
                {
                    // A false result carries no message, so the client sees only ResultCode.Fail;
                    // message text appears only when an exception is caught.
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // Success receives the bool itself, so a successful call returns true as its data.
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                // The full exception goes to the log at error level with a description of the
                // action, while only ex.Message is passed into the failure result.
                LogHelper.WriteLog(LogLevelEnum.Error, "分配任务时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改任务状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangeTasksStatus(QueryParam param)
        {
            try
            {
                // The payload is parsed as ResProductionTask rather than ProductionTask, and the
                // whole object is handed to the service together with its status.
                var productionTask = JsonConvert.DeserializeObject<ResProductionTask>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // ProductStatus is nullable, so a missing value throws on .Value and ends in Fail.
                // A present integer is cast to ProductStatusEnum without a range check, so a
                // number with no matching member still reaches the service as that raw value.
                var result = _manufactureService.ChangeTasksStatus(productionTask, (ProductStatusEnum)productionTask.ProductStatus.Value);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改任务状态时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 添加问题图片
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddTaskFiles(QueryParam param)
        {
            try
            {
                // The payload must be a JSON array of ProductionTaskImage. An empty array [] gives
                // an empty list, which is still passed to the service, and the service's bool
                // decides the result.
                var problemFiles = JsonConvert.DeserializeObject<List<ProductionTaskImage>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // The whole list goes to the service in one call, and a single bool covers every
                // item.
                var result = _manufactureService.AddTaskFiles(problemFiles);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加任务文件时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除任务文件
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult RemoveTaskFiles(QueryParam param)
        {
            try
            {
                // The payload has the same array shape as in AddTaskFiles, and the parsed list is
                // handed to RemoveTaskFiles unchanged.
                var problemFiles = JsonConvert.DeserializeObject<List<ProductionTaskImage>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var result = _manufactureService.RemoveTaskFiles(problemFiles);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加任务文件时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion

        #region 执行人
        /// <summary>
        /// 执行人生产问题上报
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ReportedProblem(QueryParam param)
        {
            try
            {
                // Reports are parsed as ResDispatchInfo, the same type SolveProblem reads, so a
                // report and its resolution share one payload shape.
                var problem = JsonConvert.DeserializeObject<ResDispatchInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var result = _manufactureService.ReportedProblem(problem);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "生产问题上报时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除问题
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteProblems(QueryParam param)
        {
            try
            {
                // Deletion takes a list of DispatchInfo, the entity type, rather than the
                // ResDispatchInfo used for reporting and solving. A single JSON object instead of
                // an array fails to parse and returns Fail.
                var list = JsonConvert.DeserializeObject<List< DispatchInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // One bool stands for the whole list, as in DeleteProductionTask.
                var result = _manufactureService.DeleteProblems(list);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除问题时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion


        #region 项目经理
        /// <summary>
        /// 处理上报生产问题
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult SolveProblem(QueryParam param)
        {
            try
            {
                // The payload type is the same as in ReportedProblem; the service receives the
                // whole object, and its bool is the only outcome reported.
                var problem = JsonConvert.DeserializeObject<ResDispatchInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var result = _manufactureService.SolveProblem(problem);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "处理上报生产问题时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion

        #region 故障相关
        /// <summary>
        /// 获取生产故障信息列表
        /// </summary>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="productionId">生产Id</param>
        /// <param name="taskId">生产任务Id</param>
        /// <param name="staffId">负责人Id</param>
        /// <param name="status">问题状态</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetDispatchInfos(int pageIndex, int pageSize, int productionId, int taskId, int staffId, DispatchStatus status, string token)
        {
            try
            {
                // Here the token comes from the query string and is checked first, before any
                // service work.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // The initial 0 is overwritten by the service through the out argument.
                int totalRecord = 0;
                var result = _manufactureService.GetDispatchInfos(pageIndex, pageSize, productionId,taskId,staffId,status, out totalRecord);
                // For queries, null is the failure signal. An empty collection is not null, so it
                // returns Success with a page count of 0.
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // The second argument is result.Count(), the number of items in this page, while
                // totalRecord is the overall count. For example, a service returning 3 items with
                // totalRecord 23 for pageIndex 3 gives Success(3, 3, 23, items).
                return CustomResult.Success(pageIndex, result.Count(), totalRecord, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取生产问题信息列表时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 项目经理获取待解决问题
        /// </summary>
        /// <param name="staffId">员工Id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetDispatchingInfosbySolverId(int staffId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // Only staffId is passed to the service, which does all the filtering.
                var result = _manufactureService.GetDispatchingInfosbySolverId(staffId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // Unlike GetDispatchInfos there is no paging, so the full list goes back in one
                // Success.
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "项目经理获取待解决问题时时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 项目主管获取待解决问题
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetDispatchingInfosbySupervisor(string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // The service call takes no arguments; the token is used only for the check above.
                var result = _manufactureService.GetDispatchingInfosbySupervisor();
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "项目主管获取待解决问题时时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 根据提交人获生产问题信息列表
        /// </summary>
        /// <param name="staffId">登录人Id</param>
        /// <param name="produtionId">生产Id</param>
        /// <param name="taskId">生产任务Id</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetDispatchInfosbySubmintId(int staffId, int produtionId, int taskId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // Web API binds query values to these parameters by name, so callers must send
                // produtionId spelled exactly as the parameter is declared.
                var result = _manufactureService.GetDispatchInfosbySubmintId(staffId, produtionId, taskId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据提交人获取生产问题信息列表时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion



        #region 生产人员
        /// <summary>
        /// 根据系统Id获取生产人员
        /// </summary>
        /// <param name="systemId"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetStaffsBySystemId(int systemId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // A null list becomes Fail, while an empty list is a Success with no staff.
                var result = _manufactureService.GetStaffsBySystemId(systemId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据系统Id获取生产员工信息列表时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 获取生产负责人
        /// </summary>
        /// <param name="systemId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetStaffsOfProductionSystemCharger(int systemId ,string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // The shape matches GetStaffsBySystemId, but a separate service query returns the
                // system's chargers.
                var result = _manufactureService.GetStaffsOfProductionSystemCharger(systemId);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据系统Id获取生产负责人时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        #endregion

        #region 人员生产任务相关
        /// <summary>
        /// 根据人员获取生产任务
        /// </summary>
        /// <param name="staffId"></param>
        /// <param name="systemId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionTasksByStaff(int staffId, int systemId,ProductStatusEnum status, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // status is bound from the query string into ProductStatusEnum, and Web API's enum
                // conversion accepts either the member name or its number.
                var result = _manufactureService.GetProductionTasksByStaff(staffId,systemId,status);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据人员获取生产任务时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据Id获取生产任务详情
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionTaskInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // Any null from the service, for whatever reason, becomes ResultCode.Fail with no
                // message.
                var result = _manufactureService.GetProductionTaskInfoById(id);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取生产任务详情时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 根据人员获取生产历史任务
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="staffId"></param>
        /// <param name="systemId"></param>
        /// <param name="status"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetHistoryProductionTasksByStaff(int pageIndex, int pageSize, int staffId, int systemId, ProductStatusEnum status, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                // The paging contract is the same as GetDispatchInfos: the service fills
                // totalCount, and the response pairs it with the size of the returned page.
                var result = _manufactureService.GetHistoryProductionTasksByStaff(pageIndex, pageSize, staffId, systemId, status, out totalCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                // For example, 2 items returned with totalCount 12 on pageIndex 2 give Success(2,
                // 2, 12, items).
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据人员获取生产历史任务时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion


        #region 负责人

        /// <summary>
        /// 生产负责人根据人员获取分配任务
        /// </summary>
        /// <param name="staffId"></param>
        /// <param name="systemId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProductionTasksByCharger(int staffId, int systemId, ProductStatusEnum status, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // The arguments are the same as GetProductionTasksByStaff, but the service is
                // asked for tasks from the charger side.
                var result = _manufactureService.GetProductionTasksByCharger(staffId, systemId, status);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "生产负责人根据人员获取分配任务时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 生产负责人根据人员获取分配历史任务
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="staffId"></param>
        /// <param name="systemId"></param>
        /// <param name="status"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetHistoryProductionTasksByCharger(int pageIndex, int pageSize, int staffId, int systemId, ProductStatusEnum status, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                // totalCount is filled by the service through out, and the response reports it
                // alongside the returned page's own count.
                var result = _manufactureService.GetHistoryProductionTasksByCharger(pageIndex, pageSize, staffId, systemId, status, out totalCount);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "生产负责人根据人员获取分配历史任务时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion
        #region 任务管理相关
        /// <summary>
        /// 添加生产任务
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddProductionTask(QueryParam param)
        {
            try
            {
                // The whole parsed ProductionTask goes to the service. Unlike AssignTasks, no
                // nullable field is read with .Value here, so missing values reach the service as
                // null instead of failing in this method.
                var task = JsonConvert.DeserializeObject<ProductionTask>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var result = _manufactureService.AddProductionTask(task);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加生产任务时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除生产任务
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteProductionTask(QueryParam param)
        {
            try
            {
                // The action takes a list, so several tasks can be deleted in one request; the
                // service returns a single bool for the whole list.
                var taskList = JsonConvert.DeserializeObject<List<ProductionTask>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var result = _manufactureService.DeleteProductionTask(taskList);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除生产任务时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion
    }
}
