/*
 * Exposes project records over Web API. Every action first checks the caller's token with
 * Session.Instance.CheckeToken, then calls IProjectService, and wraps the outcome in a
 * CustomResult instead of letting exceptions escape. Read actions adjust each returned project
 * before sending it: a null PersonInChargeId becomes an empty string, and a 1900-01-01 conclusion
 * date becomes DateTime.MinValue. Write actions take a QueryParam whose Data holds JSON for one
 * project or a list. After a successful change they push a short text notice through
 * SocketServerHelper to every key in Session.Instance.ConnectedClients. Any exception is logged at
 * Warn level and returned as a Fail result carrying the exception message.
 */
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using System;
using SYLERO.CarManager.ServiceHost.Common;
using System.Web.Http;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class ProjectController : ApiController
    {
        /// <summary>
        /// One service object per controller instance. Web API creates a controller per request by
        /// default, so this object is not shared between requests.
        /// </summary>
        private IProjectService projectService = new ProjectService();

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页条数</param>
        /// <param name="keyWord">关键字</param>
        /// <param name="token">令牌</param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProjectsByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                // The token is checked before any data access. An invalid token returns
                // ResultCode.TokenError rather than the generic Fail code used for query errors.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // totalCount comes back through the out parameter and is reported separately from
                // the number of items in this page.
                IEnumerable<ProjectManagement> projects = projectService.QueryProjectInfosByPage(pageIndex, pageSize, keyWord, out totalCount);

                // Only a null sequence counts as failure; an empty sequence passes through as a
                // successful, empty page.
                if (projects == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Adjusts each item in place before serialization. A null PersonInChargeId becomes
                // "", and a conclusion date equal to 1900-01-01, the value CancelConcludingProject
                // stores, is sent as DateTime.MinValue instead.
                foreach (ProjectManagement project in projects)
                {
                    if (project.PersonInChargeId == null)
                    {
                        project.PersonInChargeId = "";
                    }
                    //处理结题日期 如果数据库是是最小时间 设置为MinValue
                    if (project.Concludingdate == new DateTime(1900, 1, 1) || project.Concludingdate == null)
                        project.Concludingdate = DateTime.MinValue;
                }
                // The arguments are page index, item count of this page, overall total, then the
                // items. For example, a last page holding 5 of 45 matches reports count 5 and
                // total 45.
                return CustomResult.Success(pageIndex, projects.Count(), totalCount, projects);
            }
            catch (Exception ex)
            {
                // Exceptions, including those thrown by the service, end here and become a Fail
                // result with ex.Message, so the action itself does not throw.
                LogHelper.WriteLog(LogLevelEnum.Warn, "分页查询项目数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 分页条件查询项目信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryProjectsByPage(QueryParam param)
        {
            try
            {

                // Data is turned back into a string and parsed as a ProjectManagement used as the
                // filter. This runs before the token check, so malformed or null Data ends in the
                // catch block even when the token is invalid.
                ProjectManagement project = JsonConvert.DeserializeObject<ProjectManagement>(param.Data.ToString());

                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // This is the overload taking a ProjectManagement filter instead of the keyword
                // string used by GetProjectsByPage.
                IEnumerable<ProjectManagement> projects = projectService.QueryProjectInfosByPage(pageIndex, pageSize, project, out totalCount);

                if (projects == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // Same per-item adjustment as in GetProjectsByPage: empty string for a null
                // person-in-charge and DateTime.MinValue for the 1900-01-01 date.
                foreach (ProjectManagement pt in projects)
                {
                    if (pt.PersonInChargeId == null)
                    {
                        pt.PersonInChargeId = "";
                    }
                    //处理结题日期 如果数据库是是最小时间 设置为MinValue
                    if (pt.Concludingdate == new DateTime(1900, 1, 1) || pt.Concludingdate == null)
                        pt.Concludingdate = DateTime.MinValue;
                }
                // The paging metadata is built the same way as in GetProjectsByPage.
                return CustomResult.Success(pageIndex, projects.Count(), totalCount, projects);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "分页精确查询项目数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据项目编码查询项目信息
        /// </summary>
        /// <param name="no"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProjectInfoByNo(string no, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Looks up by project number. A missing project is reported as Fail with the
                // number in the message, not as an empty success.
                ProjectManagement project = projectService.GetProjectInfoByNo(no);
                if (project == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, $"没有找到编码为{no}的项目");
                }

                // A single record gets the same null-to-empty and 1900-01-01-to-MinValue
                // adjustment as the paged lists.
                if (project.PersonInChargeId == null)
                {
                    project.PersonInChargeId = "";
                }
                //处理结题日期 如果数据库是是最小时间 设置为MinValue
                if (project.Concludingdate == new DateTime(1900, 1, 1) || project.Concludingdate == null)
                    project.Concludingdate = DateTime.MinValue;
                return CustomResult.Success(project);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "根据编码获取项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据项目ID查询项目信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProjectInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Looks up by numeric Id. The not-found message carries the Id instead of the
                // number.
                ProjectManagement project = projectService.GetProjectInfoById(id);
                if (project == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, $"没有找到Id为{id}的项目");
                }
                if (project.PersonInChargeId == null)
                {
                    project.PersonInChargeId = "";
                }
                //处理结题日期 如果数据库是是最小时间 设置为MinValue
                if (project.Concludingdate == new DateTime(1900, 1, 1) || project.Concludingdate == null)
                    project.Concludingdate = DateTime.MinValue;
                return CustomResult.Success(project);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "根据id获取项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 查询未结题项目
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetProjectInfosOfNoConcluded(string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // A null sequence is a failure. Each returned item is then adjusted the same way
                // as the paged results.
                IEnumerable<ProjectManagement> projects = projectService.GetAllProjectsOfNoConcluded();
                if (projects == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                //重置默认最小日期
                foreach (ProjectManagement project in projects)
                {
                    if (project.PersonInChargeId == null)
                    {
                        project.PersonInChargeId = "";
                    }
                    //处理结题日期 如果数据库是是最小时间 设置为MinValue
                    if (project.Concludingdate == new DateTime(1900, 1, 1) || project.Concludingdate == null)
                        project.Concludingdate = DateTime.MinValue;
                }
                // Unlike the paged actions, the whole list is returned without page or count
                // metadata.
                return CustomResult.Success(projects);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "根据id获取项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 添加项目信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddProject(QueryParam param)
        {
            try
            {
                // Data is parsed before the token check, so a payload that fails to parse ends in
                // the catch block regardless of the token.
                ProjectManagement project = JsonConvert.DeserializeObject<ProjectManagement>(param.Data.ToString());
                //安全验证
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // A project number that already exists stops the add before AddProjectInfo runs.
                // The check and the insert are separate service calls.
                if (projectService.IsHaveProject(project.ProjectNo))
                {
                    return CustomResult.Fail(ResultCode.Fail, $"已经存在编号为{project.ProjectNo}的项目了");
                }
                bool result = projectService.AddProjectInfo(project);
                if (!result) return CustomResult.Fail(ResultCode.Fail);
                // Keys.ToList() copies the client keys first, so the loop runs over a snapshot
                // rather than the live key collection. Each client receives the ProjectInfoChanged
                // header followed by "01"; ModyfyProject sends "02" and DeleteProject "03".
                foreach (int ip in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}01", TcpHeader.ProjectInfoChanged), ip);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "添加项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Updates an existing project. The record must exist by Id, and the duplicate check runs
        /// only when the number changes, so saving a project under its own number is accepted.
        /// </summary>
        [HttpPost]
        public CustomResult ModyfyProject(QueryParam param)
        {
            try
            {
                ProjectManagement project = JsonConvert.DeserializeObject<ProjectManagement>(param.Data.ToString());
                //安全验证
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                ProjectManagement oldPro = projectService.GetProjectInfoById(project.Id);
                if (oldPro == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, $"没找到id为{project.Id}的项目");
                }
                // If the payload has a null ProjectNo, the Equals call throws and the request ends
                // in the catch block.
                if (!project.ProjectNo.Equals(oldPro.ProjectNo) && projectService.IsHaveProject(project.ProjectNo))
                {
                    return CustomResult.Fail(ResultCode.Fail, $"已经存在编号为{project.ProjectNo}的项目了");
                }
                bool result = projectService.ModyfyProjectInfo(project);
                if (!result) return CustomResult.Fail(ResultCode.Fail);
                // Notifies every connected client key with the ProjectInfoChanged header followed
                // by "02".
                foreach (int ip in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}02", TcpHeader.ProjectInfoChanged), ip);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "修改项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除项目信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteProject(QueryParam param)
        {
            try
            {
                // Here Data is a JSON array of projects, not a single object.
                List<ProjectManagement> projectlist = JsonConvert.DeserializeObject<List<ProjectManagement>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Every project is checked by ProjectNo before DeleteProjectInfo is called, so the
                // first missing one aborts the request before any delete. An empty list passes
                // this loop and goes to the service unchanged.
                foreach (var project in projectlist)
                {
                    if (projectService.GetProjectInfoByNo(project.ProjectNo) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, $"没找到id为{project.Id}的项目");
                    }

                }

                // The whole list is handed to the service in one call, and its single bool decides
                // success.
                bool result = projectService.DeleteProjectInfo(projectlist);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                foreach (int ip in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    // Notifies every connected client key with the ProjectInfoChanged header
                    // followed by "03".
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}03", TcpHeader.ProjectInfoChanged), ip);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "删除项目信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 项目结题
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ConcludingProject(QueryParam param)
        {
            try
            {
                ProjectManagement project = JsonConvert.DeserializeObject<ProjectManagement>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The conclusion date is set on the server with DateTime.Now, overwriting whatever
                // date the client sent.
                project.Concludingdate = DateTime.Now;
                // CancelConcludingProject calls the same service method; only the date written
                // differs.
                bool result = projectService.Concluding(project);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                foreach (int ip in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    // The notice is "FF2B", then "01", then the project Id. For Id 42 the text is
                    // "FF2B0142".
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}01{1}", "FF2B", project.Id), ip);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "项目结题时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        ///  取消项目结题
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult CancelConcludingProject(QueryParam param)
        {
            try
            {
                ProjectManagement project = JsonConvert.DeserializeObject<ProjectManagement>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Cancelling writes 1900-01-01, the same value the read actions send back as
                // DateTime.MinValue.
                project.Concludingdate = new DateTime(1900, 1, 1);
                bool result = projectService.Concluding(project);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                foreach (int ip in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    // Same layout as the ConcludingProject notice but with "00". For Id 42 the
                    // text is "FF2B0042".
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}00{1}", "FF2B", project.Id), ip);
                }
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Warn, "项目结题时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
