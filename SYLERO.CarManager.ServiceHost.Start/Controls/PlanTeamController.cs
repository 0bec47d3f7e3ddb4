/*
 * Exposes HTTP actions that create, change, delete and look up plan teams, relaying each to a
 * PlanTeamService and wrapping the answer in a CustomResult. Each action checks the caller's token
 * through Session.Instance.CheckeToken and returns ResultCode.TokenError when it fails; POST
 * bodies are deserialized from QueryParam.Data before that check. Creation refuses a plan that
 * already has a team, and deletion confirms that every listed team exists before calling the
 * delete. Null or false service results become ResultCode.Fail, and exceptions are logged and
 * returned as Fail with their message.
 */
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Web.Http;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// 任务小组控制器
    /// </summary>
    public class PlanTeamController : ApiController
    {
        #region  服务对象
        /// <summary>
        /// One PlanTeamService per controller instance, shared by every action in this class.
        /// </summary>
        IPlanTeamService _planTeamService = new PlanTeamService();
        #endregion

        /// <summary>
        /// 添加任务任务小组信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddPlanTeamInfo(QueryParam param)
        {
            try
            {
                var planTeam = JsonConvert.DeserializeObject<PlanTeamInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // This action rejects a PlanId that already has a team, so AddPlanTeamInfo is only
                // reached for a plan without one.
                if (_planTeamService.IsHaveTeamOfPlan(planTeam.PlanId))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经为该任务计划书创建了生产小组"));
                }

                bool result = _planTeamService.AddPlanTeamInfo(planTeam);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);

            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加计划任务书小组信息时发生异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }


        /// <summary>
        /// 修改任务任务小组信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyPlanTeamInfo(QueryParam param)
        {
            try
            {
                var planTeam = JsonConvert.DeserializeObject<PlanTeamInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // No existence check runs before the update, so any not-found case depends on what
                // the service returns.
                var result = _planTeamService.ModifyPlanTeamInfo(planTeam);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改任务小组信息时发生异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// 删除任务任务小组信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeletePlanTeamInfo(QueryParam param)
        {
            try
            {
                // Data is a JSON array of PlanTeamInfo. The loop below reads only each item's Id,
                // while the full list is passed to the service.
                var planTeamInfos = JsonConvert.DeserializeObject<System.Collections.Generic.List<PlanTeamInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                PlanTeamInfo tmpPlanTeam = null;

                // Every Id is looked up before the delete, and the first missing one returns Fail
                // naming that Id, so the service is never called for a partly invalid list. For
                // example, ids [3, 8] with 8 absent return the message for 8 and nothing is
                // deleted. An empty list skips the loop and goes straight to the service, while a
                // null list throws in foreach and lands in the catch block.
                foreach (var item in planTeamInfos)
                {
                    tmpPlanTeam = _planTeamService.GetPlanTeamInfoById(item.Id);

                    if (tmpPlanTeam == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的生产小组", item.Id));
                    }
                }
                bool result = _planTeamService.DeletePlanTeamInfo(planTeamInfos);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除任务小组信息时发生异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// 根据任务小组Id查询任务小组信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetPlanTeamInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    var item = _planTeamService.GetPlanTeamInfoById(id);

                    // A null team is reported as a plain Fail, with no message telling not-found
                    // apart from other failures.
                    if (item == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(item);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取任务小组时异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// 根据关键字查询任务小组信息
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="keyWord"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetPlanTeamInfosByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    var total = 0;

                    // Keyword search: total receives the full match count through the service's
                    // out parameter, separately from the page of items returned.
                    var item = _planTeamService.GetPlanTeamInfosByPage(pageIndex, pageSize, keyWord, out total);

                    if (item == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    // The second argument is item.Count(), the number of rows actually returned,
                    // not the requested pageSize. For example, pageSize 20 on a last page holding
                    // 7 teams reports 7, while total still carries the full match count.
                    return CustomResult.Success(pageIndex, item.Count(), total, item);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "关键字查询任务小组信息时异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }

        /// <summary>
        /// 根据查询条件查询任务小组信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult GetPlanTeamInfosByPage(QueryParam param)
        {
            try
            {
                // Here the filter is a PlanTeamInfo carried in Data, and paging comes from
                // QueryParam.pageIndex and pageSize rather than the query string. The response
                // uses the same paging shape as the keyword overload, including item.Count() in
                // place of pageSize.
                var planTeam = JsonConvert.DeserializeObject<PlanTeamInfo>(param.Data.ToString());
                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                else
                {
                    var total = 0;

                    var item = _planTeamService.GetPlanTeamInfosByPage(pageIndex, pageSize, planTeam, out total);

                    if (item == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }

                    return CustomResult.Success(pageIndex, item.Count(), total, item);
                }
            }
            catch (Exception exc)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询任务小组信息时异常", exc);

                return CustomResult.Fail(ResultCode.Fail, exc.Message);
            }
        }
    }
}
