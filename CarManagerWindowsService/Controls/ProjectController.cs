/*
 * Exposes HTTP endpoints to search, look up, create, update and batch-delete project records, each
 * a thin wrapper over one IProjectService. Every action checks the caller's token against the
 * shared Session singleton, calls the service and wraps the outcome in a CustomResult. A null or
 * false outcome from the service becomes Fail, and any exception is logged and returned as Fail
 * with its message. The POST actions read their payload as JSON from QueryParam.Data and
 * deserialize it before they check the token. Add and modify keep the project number unique
 * through IsHaveProject before anything is written.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;

namespace CarManagerWindowsService.Controls
{
    public class ProjectController : ApiController
    {

        /// <summary>
        /// The field initializer creates this service, so each controller instance gets its own.
        /// Web API builds a controller per request, so this field is not reused across requests.
        /// </summary>
        IProjectService projectService = new ProjectService();

        /// <summary>
        /// Keyword search in which the token, paging values and keyword all come from the query
        /// string. The service fills total with the count of every match and returns only one page,
        /// so the response carries both numbers. For example, a page holding 3 of 23 matches yields
        /// count 3 and total 23.
        /// </summary>
        [HttpGet]
        public CustomResult GetProjectsByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                // The token check runs before any data access. A rejected token returns
                // TokenError, which callers can tell apart from Fail and treat as a need to log in
                // again.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int total = 0;
                var projectInfos = projectService.QueryProjectInfosByPage(pageIndex, pageSize, keyWord, out total);

                // A null list means the service failed. An empty page still goes out as Success
                // with count 0.
                if (projectInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, projectInfos.Count(), total, projectInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询项目数据时异常", ex);
                // Every exception, including a malformed JSON body, comes back as Fail with
                // the exception message.
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Filtered search. The fields of a ProjectManagement parsed from Data act as the filter
        /// instead of a single keyword. The paging values come from QueryParam itself, not from
        /// Data.
        /// </summary>
        [HttpPost]
        public CustomResult QueryProjectsByPage(QueryParam param)
        {
            try
            {
                // Data is parsed before the token is checked. A null or malformed Data therefore
                // throws and lands in the catch as Fail, never as TokenError.
                ProjectManagement projectManagement = JsonConvert.DeserializeObject<ProjectManagement>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int total = 0;
                var projectInfos = projectService.QueryProjectInfosByPage(pageIndex, pageSize, projectManagement, out total);

                if (projectInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, projectInfos.Count(), total, projectInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询项目数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Looks up a project by its number, which is passed to the service exactly as it arrived
        /// in the query string.
        /// </summary>
        [HttpGet]
        public CustomResult GetProjectInfoByNo(string no, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var model = projectService.GetProjectInfoByNo(no);

                if (model == null)
                {
                    // A missing record is reported as Fail, not as a distinct not-found
                    // code.
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到编码为{0}的项目", no));
                }

                return CustomResult.Success(model);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编码获取项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Follows the same flow as the lookup by number but is keyed on the numeric Id. When the
        /// service returns null, the Fail message includes that Id.
        /// </summary>
        [HttpGet]
        public CustomResult GetProjectInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var model = projectService.GetProjectInfoById(id);

                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的项目", id));
                }

                return CustomResult.Success(model);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Creates a project only after confirming that no record already uses its ProjectNo. The
        /// check and the insert are two separate service calls.
        /// </summary>
        [HttpPost]
        public CustomResult AddProject(QueryParam param)
        {
            try
            {
                ProjectManagement projectManagement = JsonConvert.DeserializeObject<ProjectManagement>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // A duplicate number returns Fail with the number in the message, and nothing is
                // written.
                if (projectService.IsHaveProject(projectManagement.ProjectNo))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的项目了", projectManagement.ProjectNo));
                }

                var result = projectService.AddProjectInfo(projectManagement);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // The data in Success is the boolean true, not the stored record.
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Updates the project whose Id is in the payload. The stored record is loaded first so its
        /// current number can be compared with the incoming one.
        /// </summary>
        [HttpPost]
        public CustomResult ModyfyProject(QueryParam param)
        {
            try
            {
                ProjectManagement projectManagement = JsonConvert.DeserializeObject<ProjectManagement>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var projectModel = projectService.GetProjectInfoById(projectManagement.Id);
                // Uniqueness is checked only when the number changes, because otherwise
                // IsHaveProject would find the record itself and reject the save. string.Equals is
                // ordinal and case-sensitive, so changing only the letter case counts as a change.
                // An unknown Id leaves projectModel null, and this comparison then throws into the
                // catch as Fail.
                if (!projectManagement.ProjectNo.Equals(projectModel.ProjectNo))
                {
                    if (projectService.IsHaveProject(projectManagement.ProjectNo))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的项目了", projectManagement.ProjectNo));
                    }
                }

                var result = projectService.ModyfyProjectInfo(projectManagement);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Deletes a batch of projects sent as a JSON array in Data. Every entry is checked for
        /// existence before the service is called, so one missing entry stops the whole request
        /// before this method deletes anything.
        /// </summary>
        [HttpPost]
        public CustomResult DeleteProject(QueryParam param)
        {
            try
            {
                List<ProjectManagement> projectManagements = JsonConvert.DeserializeObject<List<ProjectManagement>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // An empty array passes this loop and goes straight to the service. A Data of JSON
                // null deserializes to a null list, so the loop throws and the request ends in the
                // catch as Fail.
                foreach (var z in projectManagements)
                {
                    if (projectService.GetProjectInfoByNo(z.ProjectNo) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的项目", z.Id));
                    }
                }

                // The whole list goes to the service in one call, and the single boolean it
                // returns decides Success or Fail.
                var result = projectService.DeleteProjectInfo(projectManagements);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
