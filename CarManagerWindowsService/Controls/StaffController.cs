/*
 * Exposes HTTP endpoints for staff records: keyword and filtered paging, lookup by number, Id or
 * name, creation, update and batch deletion, all handled by one IStaffService. Each action checks
 * the caller's token through the shared Session singleton and returns TokenError when the token is
 * rejected. Null results and false outcomes from the service become Fail, and every exception is
 * logged and returned as Fail with its message. The POST actions parse StaffInfo JSON from
 * QueryParam.Data before the token check, and add and modify keep the staff No unique through
 * IsHaveStaff.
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
    public class StaffController : ApiController
    {

        /// <summary>
        /// The field initializer creates a new service for each controller instance.
        /// </summary>
        IStaffService staffService = new StaffService();
        #region Http接口

        /// <summary>
        /// Keyword paging driven by the query string. The service sets total to the number of all
        /// matches, while Count() gives only the rows on this page; for example, 10 rows shown out
        /// of 57 matches.
        /// </summary>
        [HttpGet]
        public CustomResult GetStaffsByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int total = 0;
                var staffsInfos = staffService.GetStaffInfosByPage(pageIndex, pageSize, keyWord, out total);

                // Null signals failure. An empty page is still Success with count 0.
                if (staffsInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, staffsInfos.Count(), total, staffsInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询员工数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Filtered paging. The StaffInfo fields act as the filter, and the paging values come from
        /// QueryParam, not from Data.
        /// </summary>
        [HttpPost]
        public CustomResult QueryStaffsByPage(QueryParam param)
        {
            try
            {
                // Deserialization happens before the token check. A bad or missing Data fails as
                // Fail, not TokenError.
                StaffInfo staffInfo = JsonConvert.DeserializeObject<StaffInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int total = 0;
                var staffInfos = staffService.GetStaffInfosByPage(pageIndex, pageSize, staffInfo, out total);

                if (staffInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, staffInfos.Count(), total, staffInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询员工数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Looks up a record by staff number. A null result becomes Fail, and the message repeats
        /// the number.
        /// </summary>
        [HttpGet]
        public CustomResult GetStaffInfoByNo(string no, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var result = staffService.GetStaffInfoByNo(no);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到编码为{0}的用户", no));
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编码获取用户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Follows the same flow as the lookup by number but is keyed on the numeric Id.
        /// </summary>
        [HttpGet]
        public CustomResult GetStaffInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var result = staffService.GetStaffInfoById(id);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的用户", id));
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取用户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Creates a staff record only if no existing record uses its No. A duplicate returns Fail
        /// and nothing is written.
        /// </summary>
        [HttpPost]
        public CustomResult AddStaffInfo(QueryParam param)
        {
            try
            {
                StaffInfo staffInfo = JsonConvert.DeserializeObject<StaffInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                if (staffService.IsHaveStaff(staffInfo.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的员工了", staffInfo.No));
                }

                var result = staffService.AddStaffInfo(staffInfo);

                // False from the service becomes Fail. Only true is returned as data.
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加员工信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Updates the record with the Id in the payload. The stored record is loaded only so its
        /// No can be compared with the incoming one.
        /// </summary>
        [HttpPost]
        public CustomResult ModifyStaffInfo(QueryParam param)
        {
            try
            {
                StaffInfo staffInfo = JsonConvert.DeserializeObject<StaffInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var model = staffService.GetStaffInfoById(staffInfo.Id);
                // Uniqueness is checked only when the number changes, so saving with an unchanged
                // number passes. An unknown Id gives a null model, and a null No in the request
                // also throws. Both end in the catch as Fail.
                if (!staffInfo.No.Equals(model.No))
                {
                    if (staffService.IsHaveStaff(staffInfo.No))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的员工了", staffInfo.No));
                    }
                }

                // The whole incoming StaffInfo is passed on, so any field left out of the JSON
                // reaches the service with its default value.
                var result = staffService.ModyfyStaffInfo(staffInfo);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改员工信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Deletes a batch of staff records sent as a JSON array in Data. Each entry is looked up
        /// by Id before anything is deleted, so the first unknown Id stops the request with Fail.
        /// </summary>
        [HttpPost]
        public CustomResult DeleteStaffInfo(QueryParam param)
        {
            try
            {
                List<StaffInfo> staffInfos = JsonConvert.DeserializeObject<List<StaffInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // An empty array skips this loop and is handed to the service as it is. A JSON
                // null gives a null list, which makes the loop throw into the catch as Fail.
                // Repeated Ids each pass the check on their own.
                foreach (var z in staffInfos)
                {
                    if (staffService.GetStaffInfoById(z.Id) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为为{0}的员工", z.Id));
                    }
                }

                // The whole list goes to the service in one call, and the boolean it returns alone
                // decides the response.
                var result = staffService.DeleteStaffInfo(staffInfos);

                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除员工信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// Looks up staff by name. Whatever the service returns for the name is sent back as data,
        /// and only null is turned into Fail.
        /// </summary>
        [HttpGet]
        public CustomResult GetStaffInfoByName(string name, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                var result = staffService.GetStaffInfoByName(name);
                if (result == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到名为{0}的用户", name));
                }

                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取用户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion
    }
}
