/*
 * Exposes Web API actions that create, modify and delete project teams and read them by id,
 * keyword, example record, production or system. Every action validates the caller's token with
 * the shared Session singleton before it calls the per-controller ProjectTeamService. False or
 * null service results map to a plain Fail, and exceptions are logged and returned as Fail with
 * their message. After the service succeeds, the three write actions push a short notification
 * string through SocketServerHelper to every key in Session.ConnectedClients. The paged reads
 * return the page index, the row count of the returned page and the value from the service's out
 * parameter.
 */
namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    using SYLERO.CarManager.ServiceHost.Common;
    using SYLERO.CarManager.ServiceHost.Common.Helpers;
    using SYLERO.CarManager.ServiceHost.IService;
    using SYLERO.CarManager.ServiceHost.Model;
    using SYLERO.CarManager.ServiceHost.Service;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.Http;
   

    public class ProjectTeamController : ApiController
    {
        /// <summary>
        /// Each request's controller gets its own service instance, so the actions share only this
        /// per-request object.
        /// </summary>
        private IProjectTeamService _projectTeamService = new ProjectTeamService();

        #region 写操作

        /// <summary>
        /// 添加项目团队信息
        /// </summary>
        [HttpPost]
        public CustomResult AddProjectTeamInfo(QueryParam param)
        {
            try
            {
                // The payload is read before the token check, so bad Data fails with its exception
                // message even when the token is also invalid.
                var projectTeam = JsonConvert.DeserializeObject<ProjectTeamInfo>(param.Data.ToString());
                var flag = Session.Instance.CheckeToken(param.Token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The duplicate check runs before the insert, so a second team for the same
                // production and system pair is refused without calling AddProjectTeam.
                var haveTeam = _projectTeamService.IsHaveTeamOfSystem(projectTeam.ProductionId,projectTeam.SystemId);
                if (haveTeam)
                {
                    // Only the wording differs between branches. A SystemId of 0 reports that the
                    // product already has a team, and any other value reports that the system
                    // already has one.
                    if (projectTeam.SystemId==0)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经为该产品创建了生产小组"));
                    }
                    else
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经为该系统创建了生产小组"));
                    }
                    
                }
                // The insert runs only after the duplicate check passes. False from the service
                // returns Fail before any client is notified.
                var result = _projectTeamService.AddProjectTeam(projectTeam);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // Keys are copied into a new list first, so the loop walks a fixed snapshot even
                // if clients connect or disconnect while messages are sent.
                var keys = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (var item in keys)
                {
                    // Each message is a fixed "FF1E" prefix, an operation code ("01" add, "02"
                    // modify, "03" delete) and, where given, the team id. For example, adding team
                    // 42 sends "FF1E0142".
                    // A send that throws ends the loop and lands in the catch block. The team is
                    // already saved at that point, yet the caller receives Fail.
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}{1}{2}", "FF1E", "01", projectTeam.Id), item);
                }
                return CustomResult.Success(result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "添加生产小组信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改项目团队信息
        /// </summary>
        [HttpPost]
        public CustomResult ModifyProjectTeamInfo(QueryParam param)
        {
            try
            {
                var projectTeam = JsonConvert.DeserializeObject<ProjectTeamInfo>(param.Data.ToString());
                var flag = Session.Instance.CheckeToken(param.Token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var result = _projectTeamService.ModifyProjectTeam(projectTeam);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // As in the add action, clients are notified only after a successful modify, and
                // the key snapshot is taken after the service call.
                var keys = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (var item in keys)
                {
                    // Code 02 carries the team id taken from the request payload. For example,
                    // modifying team 7 sends FF1E027.
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}{1}{2}", "FF1E", "02", projectTeam.Id), item);
                }

                return CustomResult.Success(result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "修改生产小组信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除项目团队信息
        /// </summary>
        [HttpPost]
        public CustomResult DeleteProjectTeamInfo(QueryParam param)
        {
            try
            {
                // Data is a JSON array of teams. The existence check below uses only each
                // element's Id, while the full list goes to the service.
                var projectTeams = JsonConvert.DeserializeObject<List<ProjectTeamInfo>>(param.Data.ToString());
                var flag = Session.Instance.CheckeToken(param.Token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Every id is checked before anything is deleted, so one unknown id rejects the
                // whole batch. With ids 3 and 9 where 9 is missing, the reply names 9 and this
                // action removes neither team. An empty array skips the loop and goes straight to
                // the service.
                foreach (var item in projectTeams)
                {
                    var teamInfo = _projectTeamService.GetProjectTeamInfoById(item.Id);
                    if (teamInfo==null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的生产小组", item.Id));
                    }
                }
                // The delete is one call for the whole list, and its bool decides between Success
                // and Fail.
                var result = _projectTeamService.DeleteProjectTeam(projectTeams);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                var keys = Session.Instance.ConnectedClients.Keys.ToList();
                foreach (var item in keys)
                {
                    // The delete message carries only prefix and code, no id. For a batch of any
                    // size, each client gets the single string FF1E03.
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}{1}", "FF1E", "03"), item);
                }

                return CustomResult.Success(result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "删除生产小组信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion



        #region 读操作
        /// <summary>
        /// 根据Id查询项目团队信息
        /// </summary>
        [HttpGet]
        public CustomResult GetProjectTeamInfoById( int id, string token)
        {
            try
            {
    
                var flag = Session.Instance.CheckeToken(token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // A team that is not found returns Fail with no message.
                var result = _projectTeamService.GetProjectTeamInfoById(id);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "根据Id获取生产小组时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据关键字分页查询项目团队信息
        /// </summary>
        [HttpGet]
        public CustomResult GetProjectTeamInfosByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                var flag = Session.Instance.CheckeToken(token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // counts receives the service's out value and is reported beside the page's own
                // row count. If the page holds 10 rows and the service sets counts to 37, the
                // reply carries pageIndex, 10 and 37.
                int counts = 0;
                var result = _projectTeamService.GetProjectTeamInfosByPage(pageIndex, pageSize, keyWord, out counts);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // result.Count() is the size of the returned page. An empty, non-null page still
                // succeeds with a count of 0.
                return CustomResult.Success(pageIndex, result.Count(), counts, result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "关键字查询生产小组信息时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据实体查询项目团队信息
        /// </summary>
        [HttpPost]
        public CustomResult QueryProjectTeamInfosByPage(QueryParam param)
        {
            try
            {
                // The example record and the paging values come from the same QueryParam body, not
                // from query values as in the GET readers.
                var projectTeamInfo = JsonConvert.DeserializeObject<ProjectTeamInfo>(param.Data.ToString());
                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;
                var flag = Session.Instance.CheckeToken(param.Token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int counts = 0;
                // This overload takes the deserialized record instead of a keyword string, and the
                // service decides which of its fields filter the results.
                var result = _projectTeamService.GetProjectTeamInfosByPage(pageIndex, pageSize, projectTeamInfo, out counts);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, result.Count(), counts, result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "精确查询生产小组信息时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据产品Id查询项目团队信息
        /// </summary>
        [HttpGet]
        public CustomResult GetProjectTeamInfosByProductionId(int pageIndex, int pageSize,  int productionId, string token)
        {
            try
            {

                var flag = Session.Instance.CheckeToken(token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int counts = 0;
                // Same paging reply as the keyword search, filtered by productionId. Apart from a
                // bad token or an exception, null from the service is the only failure path.
                var result = _projectTeamService.GetProjectTeamInfosByproductionId(pageIndex, pageSize, productionId, out counts);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, result.Count(), counts, result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "根据产品Id查询生产小组信息时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据系统Id查询项目团队信息
        /// </summary>
        [HttpGet]
        public CustomResult GetProjectTeamInfosBySystemId(int pageIndex, int pageSize, int systemId, string token)
        {
            try
            {

                var flag = Session.Instance.CheckeToken(token);
                if (!flag)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int counts = 0;
                // Mirrors the production lookup, but filters by systemId through
                // GetProjectTeamInfosSystemId.
                var result = _projectTeamService.GetProjectTeamInfosSystemId(pageIndex, pageSize, systemId, out counts);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, result.Count(), counts, result);
            }
            catch (System.Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "根据系统Id查询生产小组信息时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion
    }
}
