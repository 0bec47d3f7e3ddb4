/*
 * Exposes Web API actions for reading and maintaining staff records, each delegating to the
 * IStaffService in staffService and wrapping the outcome in a CustomResult. Every action first
 * checks the caller's token through Session.Instance and returns a TokenError result when the
 * check fails. Read actions return the service result, or a Fail result when the service yields
 * null. Write actions also keep staff numbers unique or require that targets exist, and after a
 * successful write they send a StaffInfoChanged message to every connected socket client. Any
 * exception is logged and turned into a Fail result carrying the exception message.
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

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{

    /// <summary>
    /// 员工管理
    /// </summary>
    public class StaffController : ApiController
    {
        /// <summary>
        /// A new StaffService is created along with each controller instance and used by all of its
        /// actions.
        /// </summary>
        private IStaffService staffService = new StaffService();

        /// <summary>
        /// GET paging by a free-text keyword; pageIndex, pageSize and keyWord reach the service
        /// unchanged, so any range rules on them belong to the service.
        /// </summary>
        [HttpGet]
        public CustomResult GetStaffsByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // 分页查询员工数据
                int totalCount;
                // totalCount is the number of matches across all pages, filled by the service
                // through the out parameter, while staffs holds only the requested page.
                var staffs = staffService.GetStaffInfosByPage(pageIndex, pageSize, keyWord, out totalCount);
                // A null list signals a service failure and gives a Fail result with no message;
                // an empty list is still a success with a count of 0.
                if (staffs == null)
                    return CustomResult.Fail(ResultCode.Fail);

                // 直接返回员工数据
                return CustomResult.Success(pageIndex, staffs.Count(), totalCount, staffs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询员工数据时异常", ex);
                // After logging, the exception message itself is sent back to the client as the
                // result text.
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }

        }

        /// <summary>
        /// POST variant of paging: the filter is a StaffInfo serialized as JSON inside param.Data,
        /// and the paging values and token come from the same QueryParam.
        /// </summary>
        [HttpPost]
        public CustomResult QueryStaffsByPage(QueryParam param)
        {
            try
            {
                // param.Data is turned back into a string and deserialized before the token check,
                // so a null Data or malformed JSON throws here and ends in the catch block.
                var staffInfo = JsonConvert.DeserializeObject<StaffInfo>(param.Data.ToString());
                int pageIndex = param.pageIndex;
                int pageSize = param.pageSize;

                // 安全验证失败
                if (Session.Instance.CheckeToken(param.Token) == false)
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // 分页查询员工数据
                int totalCount;
                // Calls the overload that filters by StaffInfo fields rather than by a keyword
                // string.
                var staffs = staffService.GetStaffInfosByPage(pageIndex, pageSize, staffInfo, out totalCount);
                if (staffs == null)
                    return CustomResult.Fail(ResultCode.Fail);

                // 直接返回员工数据
                return CustomResult.Success(pageIndex, staffs.Count(), totalCount, staffs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询员工数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Looks up one staff member by number; a missing record gives a Fail result whose message
        /// names the number asked for.
        /// </summary>
        [HttpGet]
        public CustomResult GetStaffInfoByNo(string no, string token)
        {

            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                var staff = staffService.GetStaffInfoByNo(no);
                if (staff == null)
                    return CustomResult.Fail(ResultCode.Fail, String.Format("没有找到编码为{0}的用户", no), null);

                return CustomResult.Success(staff);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编码获取用户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Same lookup pattern as GetStaffInfoByNo, keyed by the integer Id.
        /// </summary>
        [HttpGet]
        public CustomResult GetStaffInfoById(int id, string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                var staff = staffService.GetStaffInfoById(id);
                if (staff == null)
                    return CustomResult.Fail(ResultCode.Fail, String.Format("没有找到Id为{0}的用户", id), null);

                return CustomResult.Success(staff);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取用户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Adds a staff member from JSON in param.Data, in this order: token check, uniqueness
        /// check on No, insert, then broadcast. A duplicate No stops the request before any insert.
        /// </summary>
        [HttpPost]
        public CustomResult AddStaffInfo(QueryParam param)
        {
            try
            {
                var staffInfo = JsonConvert.DeserializeObject<StaffInfo>(param.Data.ToString());

                // 安全验证失败
                if (Session.Instance.CheckeToken(param.Token) == false)
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // 表示已经存在了编号为No的员工
                if (staffService.IsHaveStaff(staffInfo.No))
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的员工了", staffInfo.No), null);

                // flag is the service's success indicator; false returns Fail and no client is
                // notified.
                bool flag = staffService.AddStaffInfo(staffInfo);
                if (flag == false)
                    return CustomResult.Fail(ResultCode.Fail);


                // Keys are copied with ToList so the loop walks a snapshot; changes to
                // ConnectedClients while sending do not break the enumeration.
                foreach (var id in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    // The notification is the StaffInfoChanged header followed by 01; modify and
                    // delete send the same header with 02 and 03, so a client can tell the three
                    // actions apart.
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}01", TcpHeader.StaffInfoChanged), id);
                }


                // On success the data payload is simply the value true.
                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加员工信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Updates the staff member identified by staffInfo.Id, loading the stored record first so
        /// that a changed No can be checked for clashes.
        /// </summary>
        [HttpPost]
        public CustomResult ModifyStaffInfo(QueryParam param)
        {
            try
            {
                var staffInfo = JsonConvert.DeserializeObject<StaffInfo>(param.Data.ToString());

                // 安全验证失败
                if (Session.Instance.CheckeToken(param.Token) == false)
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                var oldStaffInfo = staffService.GetStaffInfoById(staffInfo.Id);
                // The uniqueness check runs only when No differs from the stored value, so keeping
                // the same No passes even though IsHaveStaff would report it as existing.
                if (!staffInfo.No.Equals(oldStaffInfo.No) && staffService.IsHaveStaff(staffInfo.No))
                {

                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的员工了", staffInfo.No), null);
                }

                bool flag = staffService.ModyfyStaffInfo(staffInfo);
                if (flag == false)
                    return CustomResult.Fail(ResultCode.Fail);

                // Same snapshot broadcast as in AddStaffInfo, with the suffix 02.
                foreach (var id in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}02", TcpHeader.StaffInfoChanged), id);
                }


                return CustomResult.Success(flag);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改员工信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Deletes a batch: param.Data holds a JSON array of StaffInfo, of which this method itself
        /// reads only Id.
        /// </summary>
        [HttpPost]
        public CustomResult DeleteStaffInfo(QueryParam param)
        {
            try
            {
                var staffs = JsonConvert.DeserializeObject<List<StaffInfo>>(param.Data.ToString());
                var token = param.Token;

                // 安全验证失败
                if (Session.Instance.CheckeToken(token) == false)
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                // Every Id must exist before anything is deleted. The first missing one returns
                // Fail naming it, and nothing is removed. An empty array passes this loop and goes
                // straight to the service.
                foreach (var staff in staffs)
                {
                    if (staffService.GetStaffInfoById(staff.Id) == null)
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为为{0}的员工", staff.Id), null);
                }

                // The whole list goes to the service in one call; false skips the broadcast and
                // returns Fail.
                bool flag = staffService.DeleteStaffInfo(staffs);
                if (flag == false)
                    return CustomResult.Fail(ResultCode.Fail);


                foreach (var id in Session.Instance.ConnectedClients.Keys.ToList())
                {
                    // Suffix 03 marks a delete in the StaffInfoChanged message.
                    SocketServerHelper.Instance.SendMessage(string.Format("{0}03", TcpHeader.StaffInfoChanged), id);
                }


                return CustomResult.Success(flag);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除员工信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Looks up staff by name; whatever the service returns for that name is sent as the data,
        /// and null gives a Fail naming the name.
        /// </summary>
        [HttpGet]
        public CustomResult GetStaffInfoByName(string name, string token)
        {
            try
            {
                // 安全验证失败
                if (!Session.Instance.CheckeToken(token))
                    return CustomResult.Fail(ResultCode.TokenError, ErrorMessage.AuthFailed, null);

                var staff = staffService.GetStaffInfoByName(name);
                if (staff == null)
                    return CustomResult.Fail(ResultCode.Fail, String.Format("没有找到名为{0}的用户", name), null);

                return CustomResult.Success(staff);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取用户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

    }
}
