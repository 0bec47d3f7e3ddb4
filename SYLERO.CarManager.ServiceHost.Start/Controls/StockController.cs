/*
 * Serves HTTP endpoints for inbound orders, outbound orders, stock levels, storage positions,
 * material extension records and inbound attachments. Nearly every action follows one path: it
 * turns the JSON in QueryParam.Data into a typed object with Json.NET, checks the caller's token
 * through Session.Instance.CheckeToken, calls the one IStockService held in a field, and wraps the
 * result in CustomResult. A null list, a zero or negative id, or a false flag from the service
 * becomes CustomResult.Fail. Every public action catches its own exceptions, logs them through
 * LogHelper and returns the exception message as a failure. Paged actions return the page index,
 * the item count on this page and the overall total that the service reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using SYLERO.CarManager.ServiceHost.Model.Enum;
using SYLERO.CarManager.ServiceHost.Common.Helpers;

namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    /// <summary>
    /// Most actions that read a body take their filter or record from a QueryParam or
    /// StorageQueryParam whose Data property holds raw JSON. GET actions take plain query-string
    /// values plus a token.
    /// </summary>
    public class StockController : ApiController
    {
        /// <summary>
        /// The concrete StockService is built right here, so each controller instance gets its own
        /// service object. Every action reaches the data layer through this one field.
        /// </summary>
        IStockService stockService = new StockService();

        #region 入库
        /// <summary>
        /// 添加入库订单信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddInStorageOrder(QueryParam param)
        {
            try
            {
                // Data is turned to text and parsed before the token is checked. If Data is null,
                // ToString throws, and the catch block below returns a failure carrying the
                // exception message.
                InStorageInfo inStorOrder = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                // A false token check returns ResultCode.TokenError with a message asking the user
                // to log in again, so clients can tell this case apart from an ordinary
                // ResultCode.Fail.
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                //处理时间
                inStorOrder.CreatDate = DateTime.Now;
                // CreatDate was just set to the current time, so InitInStorage leaves it alone
                // here. It replaces only the missing application, order and generic dates with
                // 1900-01-01.
                inStorOrder = InitInStorage(inStorOrder);

                //处理入库单号
                if (stockService.IsHaveInStorage(inStorOrder.No))
                {
                    // The order number must be unique. If IsHaveInStorage already finds the
                    // submitted No, nothing is inserted and the message names the clashing number.
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的入库单了", inStorOrder.No));

                }

                // AddInStorageInfo returns the new record id, and 0 counts as a failed insert. On
                // success the record is read back by that id, so the response holds what the
                // service returns from storage and not the object the client posted.
                int newId = stockService.AddInStorageInfo(inStorOrder);
                if (newId == 0)
                {
                    // No message is passed here, so the client gets a bare failure code.
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(stockService.GetInStorageById(newId));
            }
            catch (Exception ex)
            {
                // Logging happens before the failure is built, so the full exception is kept in
                // the log while the client gets only ex.Message.
                LogHelper.WriteLog(LogLevelEnum.Error, "添加入库订单信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改入库订单信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyInStorageOrder(QueryParam param)
        {
            try
            {
                // The payload must carry the Id of an existing inbound order. The Id is the key
                // used for both the lookup and the update below.
                InStorageInfo inStorOrder = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // This path does not touch CreatDate, so a payload that leaves it out has it
                // replaced by 1900-01-01, along with any other missing date.
                inStorOrder = InitInStorage(inStorOrder);

                //处理入库单号
                InStorageInfo oldInStorOrder = stockService.GetInStorageById(inStorOrder.Id);
                // The stored order is fetched first for two reasons: to reject unknown ids, and to
                // learn its current number for the uniqueness check that follows.
                if (oldInStorOrder == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的入库单", inStorOrder.Id));
                }
                // The duplicate check runs only when the number changes. Old "A1" with new "A1"
                // skips the lookup, while old "A1" with new "A2" fails if "A2" is already used. A
                // null No in the payload makes Equals throw, and that lands in the catch block.
                if (!inStorOrder.No.Equals(oldInStorOrder.No) && stockService.IsHaveInStorage(inStorOrder.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的入库单了了", inStorOrder.No));
                }

                // The whole posted object is handed to the service as the new state of the order.
                bool result = stockService.ModyfyInStorage(inStorOrder);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // On success the payload is simply the boolean true, not the updated record.
                return CustomResult.Success(result);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改入库单信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除入库订单信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteInStorageOrder(QueryParam param)
        {
            try
            {
                // The payload is a JSON array of orders. Only each element's Id is used for the
                // existence check.
                List<InStorageInfo> inStorOrders = JsonConvert.DeserializeObject<List<InStorageInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //判断入库单是否存在
                foreach (InStorageInfo item in inStorOrders)
                {
                    // Every id is checked before anything is deleted. The first missing id ends
                    // the request with a failure, and DeleteInStorage is never called for any of
                    // the orders.
                    var inStorage = stockService.GetInStorageById(item.Id);
                    if (inStorage == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的入库单", item.Id));
                    }
                }
                // All orders are passed to the service in one call. An empty array skips the loop
                // above and reaches the service as an empty list.
                bool result = stockService.DeleteInStorage(inStorOrders);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除入库单信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 获取某一时间段的入库单数据,根据入库单录入时间来区分
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="applicatNo"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetInStorageOrdersOfCreatDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                // GET endpoints receive the token as a query-string value and not inside a body.
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // totalCount is filled by the service through the out parameter. It is the number
                // of matches across all pages, not just this page.
                int totalCount = 0;
                // The four inbound date-range actions differ only in the StorDateQuerType passed
                // here, which tells the service which date column to filter on. This one uses the
                // creation date.
                IEnumerable<InStorageInfo> inStorageInfos = this.stockService.GetInStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.CreatDate, applicatNo, out totalCount);
                if (inStorageInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // For example, page 2 of size 20 with 45 matches would be reported as page 2, 20
                // items on the page, 45 in total.
                return CustomResult.Success(pageIndex, inStorageInfos.Count(), totalCount, inStorageInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询入库单数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 获取某一时间段的入库单数据,根据入库单申请时间来区分
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="applicatNo"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetInStorageOrdersOfApplicationDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int totalCount = 0;
                // Same range query as above, but the service filters on the application date.
                IEnumerable<InStorageInfo> inStorageInfos = this.stockService.GetInStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.ApplicationDate, applicatNo, out totalCount);
                if (inStorageInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, inStorageInfos.Count(), totalCount, inStorageInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询入库单数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 获取某一时间段的入库单数据,根据入库单订单时间来区分
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="applicatNo"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetInStorageOrdersOfOrderDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }


                int totalCount = 0;
                // Same range query, filtered on the order date.
                IEnumerable<InStorageInfo> inStorageInfos = this.stockService.GetInStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.OrderDate, applicatNo, out totalCount);
                if (inStorageInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, inStorageInfos.Count(), totalCount, inStorageInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询入库单数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 获取某一时间段的入库单数据,根据入库单入库时间来区分
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="applicatNo"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetInStorageOrdersOfInStorDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int totalCount = 0;
                // Same range query, filtered on the date chosen by StorDateQuerType.InOrOutDate.
                IEnumerable<InStorageInfo> inStorageInfos = this.stockService.GetInStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.InOrOutDate, applicatNo, out totalCount);
                if (inStorageInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, inStorageInfos.Count(), totalCount, inStorageInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询入库单数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 精确查询入库单数据 
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryInStorageOrdersByPage(StorageQueryParam param)
        {
            try
            {
                // Unlike most body-reading actions, this one checks the token before it parses
                // Data.
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // param.Data arrives as untyped JSON. It is replaced in place by a typed
                // InStorageInfo so the service overload can read the filter fields from it.
                param.Data = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                IEnumerable<InStorageInfo> inStorageInfos = this.stockService.GetInStoragesByPage(param, out totalCount);
                if (inStorageInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // Paging values come from the StorageQueryParam itself, because this overload
                // takes no separate page arguments.
                return CustomResult.Success(param.pageIndex, inStorageInfos.Count(), totalCount, inStorageInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询员工数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据入库单Id获取入库单数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetInStorageOrderById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // A null result is the only not-found signal here, and the message includes the
                // requested id.
                InStorageInfo inStorageInfo = stockService.GetInStorageById(id);
                if (inStorageInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的入库单", id));

                }

                return CustomResult.Success(inStorageInfo);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取入库单信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 改变入库单的状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangeInStorageStaue(QueryParam param)
        {
            try
            {
                // The payload is the full inbound order with its new Statue already set.
                InStorageInfo inStorage = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The posted order is saved first. If that save fails, the status change is never
                // attempted.
                bool result = stockService.ModyfyInStorage(inStorage);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // The status change returns a code. 0 means a general failure, 2 reports that
                // someone else deleted the order, and 3 reports that someone else changed its
                // status. Any other value continues to the activity log. The save from the step
                // above is not undone in this method when a failure code comes back.
                int outcome = stockService.ChangeInStorageStatue(inStorage);
                switch (outcome)
                {
                    case 0:
                        return CustomResult.Fail(ResultCode.Fail, "操作失败");
                    case 2:
                        return CustomResult.Fail(ResultCode.Fail, "操作失败，该入库单已经被他人删除");
                    case 3:
                        return CustomResult.Fail(ResultCode.Fail, "操作失败，该入库单状态已经被他人修改");
                }
                // An activity log line is written for the new status. Withdrawal and submission
                // name the applicant (ApplicatUserNo), while confirmation and send-back name the
                // stock person (StockPersonNo). Status values not listed here write no log line.
                switch (inStorage.Statue)
                {
                    case (int)StatueType.Abandonment:
                        // The staff name is looked up in the cached AllStaffInfos list by staff
                        // number. With no match, the name part of the log line is an empty string.
                        // The variable s declared here is reused by the later case sections.
                        StaffInfo s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == inStorage.ApplicatUserNo);

                        CommonHelper.Instance.WritLogs(string.Format("{0}撤回了一个入库单号为{1}的入库申请", s == null ? "" : s.Name, inStorage.No));
                        break;
                    case (int)StatueType.Submit:

                        // A submission is logged under the applicant's name, just like a
                        // withdrawal.
                        s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == inStorage.ApplicatUserNo);

                        CommonHelper.Instance.WritLogs(string.Format("{0}提交了一个入库单号为{1}的入库申请", s == null ? "" : s.Name, inStorage.No));


                        break;
                    case (int)StatueType.Sure:

                        // Confirmation is credited to the stock person and not to the applicant.
                        s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == inStorage.StockPersonNo);
                        CommonHelper.Instance.WritLogs(string.Format("{0}确认了一个入库单号为{1}的入库申请", s == null ? "" : s.Name, inStorage.No));
                        break;
                    case (int)StatueType.Rebacke:
                        // A send-back of an inbound order is also credited to the stock person.
                        s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == inStorage.StockPersonNo);
                        CommonHelper.Instance.WritLogs(string.Format("{0}打回了一个入库单号为{1}的入库申请", s == null ? "" : s.Name, inStorage.No));
                        break;
                }

                // The result sent back is the outcome of the save step, which is true at this
                // point.
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变入库单状态时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }

        /// <summary>
        /// 查询某个时间段某个状态下的入库单
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult StorageQueryInStorages(StorageQueryParam param)
        {
            try
            {
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // Data is again replaced by a typed InStorageInfo before the call.
                param.Data = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                // This action has the same shape as QueryInStorageOrdersByPage but calls
                // StorGetInStoragesByPage, a separate service query.
                IEnumerable<InStorageInfo> inStorageInfos = this.stockService.StorGetInStoragesByPage(param, out totalCount);
                if (inStorageInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(param.pageIndex, inStorageInfos.Count(), totalCount, inStorageInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询员工数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }

        /// <summary>
        ///改变入库单是否录入系统数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangeIsInput(QueryParam param)
        {
            try
            {
                InStorageInfo inStorage = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }


                // Whatever the service returns is wrapped as a success. Unlike the other write
                // actions, this one does not map a false or zero result to Fail.
                return CustomResult.Success(stockService.ChangeIsInput(inStorage));

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变入库单是否录入系统数据时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 初始化入库单的时间
        /// </summary>
        /// <param name="inStorOrder"></param>
        /// <returns></returns>
        private InStorageInfo InitInStorage(InStorageInfo inStorOrder)
        {
            // Json.NET leaves a DateTime property at DateTime.MinValue (0001-01-01) when the JSON
            // omits it. Each such field is set to 1900-01-01 instead, so a posted order with no
            // OrderDate goes to the service with OrderDate 1900-01-01.
            if (inStorOrder.ApplicatDate == DateTime.MinValue)
            {
                inStorOrder.ApplicatDate = new DateTime(1900, 1, 1);
            }
            // When called from AddInStorageOrder, CreatDate already holds the current time, so
            // this branch only takes effect on the modify path.
            if (inStorOrder.CreatDate == DateTime.MinValue)
            {
                inStorOrder.CreatDate = new DateTime(1900, 1, 1);
            }
            if (inStorOrder.DateTime == DateTime.MinValue)
            {
                inStorOrder.DateTime = new DateTime(1900, 1, 1);
            }
            if (inStorOrder.OrderDate == DateTime.MinValue)
            {
                inStorOrder.OrderDate = new DateTime(1900, 1, 1);
            }
            // The same object is changed in place and returned. The callers reassign it only so
            // that the call reads as a step in a chain.
            return inStorOrder;
        }

        #endregion

        #region 出库
        /// <summary>
        /// 添加出库订单信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddOutStorageOrder(QueryParam param)
        {
            try
            {
                // The outbound order is parsed and its dates are filled in before the token is
                // checked.
                OutStorageInfo outStorOrder = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                // Creation time is set by the server and overrides any value the client posted.
                outStorOrder.CreatDate = DateTime.Now;
                // Only ApprovalDate and DateTime get the 1900-01-01 replacement on the outbound
                // side. Other date fields pass through as posted.
                if (outStorOrder.ApprovalDate == DateTime.MinValue) { outStorOrder.ApprovalDate = new DateTime(1900, 1, 1); }
                if (outStorOrder.DateTime == DateTime.MinValue) { outStorOrder.DateTime = new DateTime(1900, 1, 1); }
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // There is no duplicate-number check before this outbound insert. A returned id of
                // 0 counts as failure, and a nonzero id is used to read the stored order back.
                int newId = stockService.AddOutStorageInfo(outStorOrder);
                if (newId == 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(stockService.GetOutStorageById(newId));


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加出库订单信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改出库订单信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyOutStorageOrder(QueryParam param)
        {
            try
            {
                OutStorageInfo outStorageInfo = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The posted outbound order goes straight to the service. There is no existence
                // lookup and no number check, unlike the inbound modify action.
                bool result = stockService.ModyfyOutStorage(outStorageInfo);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改出库单信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 删除出库订单信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteOutStorageOrder(QueryParam param)
        {
            try
            {
                // As with inbound deletion, the payload is an array and only each element's Id is
                // checked first.
                List<OutStorageInfo> outStorOrders = JsonConvert.DeserializeObject<List<OutStorageInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                //判断出库单是否存在
                foreach (OutStorageInfo item in outStorOrders)
                {
                    // The first missing id stops the request before DeleteOutStorage runs, so none
                    // of the orders are deleted.
                    var outStorage = stockService.GetOutStorageById(item.Id);
                    if (outStorage == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的入库单", item.Id));
                    }
                }

                bool result = stockService.DeleteOutStorage(outStorOrders);
                // Success returns the boolean from the service, not the deleted records.
                if (!result) { return CustomResult.Fail(ResultCode.Fail); }
                return CustomResult.Success(result);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除出库单信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 添加物料补充信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddDeviceStockExtend(QueryParam param)
        {
            try
            {
                // ResDeviceStockExtend is the material extension record. The service names tie it
                // to an inbound material entry.
                var item = JsonConvert.DeserializeObject<ResDeviceStockExtend>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Any id of zero or less counts as a failed insert. The new id itself is returned,
                // without reading the record back.
                int newId = stockService.AddDeviceStockExtend(item);
                if (newId <= 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(newId);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加物料补充信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 修改物料补充信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyDeviceStockExtend(QueryParam param)
        {
            try
            {
                var item = JsonConvert.DeserializeObject<ResDeviceStockExtend>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Any count of zero or less counts as failure, and a positive count is returned to
                // the client unchanged.
                int count = stockService.ModifyDeviceStockExtend(item);
                if (count <= 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(count);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改物料补充信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 分页获取出库订单数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="keyWord"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetOutStorageOrdersByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // The keyword is put into the No field of a new OutStorageInfo filter. This lets
                // the simple GET reuse the same service overload as the exact-match query, with
                // the keyword treated as an order-number filter.
                IEnumerable<OutStorageInfo> outStorageInfos = this.stockService.GetOutStoragesByPage(new StorageQueryParam { pageIndex = pageIndex, pageSize = pageSize, Data = new OutStorageInfo { No = keyWord } }, out totalCount);
                if (outStorageInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // Count() gives the number of items on the returned page, while totalCount covers
                // every match.
                return CustomResult.Success(pageIndex, outStorageInfos.Count(), totalCount, outStorageInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询出库单数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 获取某一时间段的出库单数据,根据出库单录入时间来区分
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="applicatNo"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetOutStorageOrdersOfCreatDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                int totalCount = 0;
                // This is the only date-range variant for outbound orders, and it filters on the
                // creation date.
                IEnumerable<OutStorageInfo> outStorageInfos = this.stockService.GetOutStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.CreatDate, applicatNo, out totalCount);
                if (outStorageInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, outStorageInfos.Count(), totalCount, outStorageInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询出库单数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 精确查询出库数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryOutStorageOrdersByPage(StorageQueryParam param)
        {
            try
            {
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // Data is replaced by a typed OutStorageInfo so the service can read the filter
                // fields.
                param.Data = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                IEnumerable<OutStorageInfo> outStorageInfos = this.stockService.GetOutStoragesByPage(param, out totalCount);
                if (outStorageInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(param.pageIndex, outStorageInfos.Count(), totalCount, outStorageInfos);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询出库数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }

        /// <summary>
        /// 根据入库物料Id获取物料补充信息
        /// </summary>
        /// <param name="inMaterialInfoId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetResDeviceStockExtendByInMaterialInfoId(int inMaterialInfoId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The lookup key is the inbound material entry id. A null result fails, while an
                // empty sequence is returned as a success with no items.
                IEnumerable<ResDeviceStockExtend> inMaterialInfoExs = stockService.GetResDeviceStockExtendByInMaterialInfoId(inMaterialInfoId);
                if (inMaterialInfoExs == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(inMaterialInfoExs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询出库数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }
        /// <summary>
        /// 根据出库单Id获取出库单数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetOutStorageOrderById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // A null result gives a not-found failure that includes the requested id.
                OutStorageInfo outStorageInfo = stockService.GetOutStorageById(id);
                if (outStorageInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的出库单", id));
                }

                return CustomResult.Success(outStorageInfo);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取出库单信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 改变出库单的状态
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangeOutStorageStaue(QueryParam param)
        {
            try
            {
                OutStorageInfo outStorage = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The stored copy is read before ModyfyOutStorage overwrites it. That way its
                // previous status is still known when the send-back branch below decides whose
                // name to log.
                OutStorageInfo stored = stockService.GetOutStorageById(outStorage.Id);
                // As on the inbound side, the posted fields are saved before the status change is
                // attempted.
                bool result = stockService.ModyfyOutStorage(outStorage);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // The result codes match the inbound status change: 0 is a general failure, 2
                // means another user deleted the order, and 3 means another user changed its
                // status.
                int outcome = stockService.ChangeOutStorageStatue(outStorage);
                switch (outcome)
                {
                    case 0:
                        return CustomResult.Fail(ResultCode.Fail, "操作失败");
                    case 2:
                        return CustomResult.Fail(ResultCode.Fail, "操作失败，该出库单已经被他人删除");
                    case 3:
                        return CustomResult.Fail(ResultCode.Fail, "操作失败，该出库单状态已经被他人修改");
                }
                // Outbound orders have one more logged step than inbound ones: Agree, for
                // approval, credited to ApprovalPersonNo.
                switch (outStorage.Statue)
                {
                    case (int)StatueType.Abandonment:
                        StaffInfo s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == outStorage.ApplicatUserNo);
                        CommonHelper.Instance.WritLogs(string.Format("{0}撤回了一个出库单号为{1}的出库申请", s == null ? "" : s.Name, outStorage.No));

                        break;
                    case (int)StatueType.Submit:
                        // Both withdrawal and submission are logged under the applicant's staff
                        // number.
                        s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == outStorage.ApplicatUserNo);
                        CommonHelper.Instance.WritLogs(string.Format("{0}提交了一个出库单号为{1}的出库申请", s == null ? "" : s.Name, outStorage.No));
                        break;
                    case (int)StatueType.Agree:
                        // The approval line names the approver taken from the posted order.
                        s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == outStorage.ApprovalPersonNo);
                        CommonHelper.Instance.WritLogs(string.Format("{0}审批通过了出库单号为{1}的出库单", s == null ? "" : s.Name, outStorage.No));
                        break;
                    case (int)StatueType.Sure:
                        // The final stock-out check is credited to the stock person.
                        s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == outStorage.StockPersonNo);
                        CommonHelper.Instance.WritLogs(string.Format("{0}审核出库了一个出库单号为{1}的出库单", s == null ? "" : s.Name, outStorage.No));
                        break;
                    case (int)StatueType.Rebacke:
                        // The send-back name depends on the previous status. If the stored order
                        // was at Submit, the approver sent it back, so ApprovalPersonNo is used.
                        // From any other previous status, such as Agree, StockPersonNo is used.
                        s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == outStorage.StockPersonNo);
                        if (stored.Statue == (int)StatueType.Submit)
                        {
                            s = Session.Instance.AllStaffInfos.FirstOrDefault(p => p.No == outStorage.ApprovalPersonNo);
                        }
                        CommonHelper.Instance.WritLogs(string.Format("{0}打回了一个出库单号为{1}的出库单", s == null ? "" : s.Name, outStorage.No));
                        break;
                }
                // The value returned is the save result, not the status code from the service.
                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变出库单状态时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 工艺部查询出库信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryAllOutStarageByStatus(StorageQueryParam param)
        {
            try
            {
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                param.Data = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                // The status filter is fixed to Submit, so this lists orders that have been
                // submitted but not yet moved on by approval or send-back.
                IEnumerable<OutStorageInfo> outs = stockService.QueryAllOutStarageByStatus(param, StatueType.Submit, out totalCount);
                if (outs == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(param.pageIndex, outs.Count(), totalCount, outs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "审核人员查询出库信息数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }
        /// <summary>
        /// 库房人员查询出库信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryOutStorageByStatusOfStore(StorageQueryParam param)
        {
            try
            {
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                param.Data = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                // Same query with the status fixed to Agree, which lists approved orders that have
                // not yet reached a later logged status.
                IEnumerable<OutStorageInfo> outs = stockService.QueryAllOutStarageByStatus(param, StatueType.Agree, out totalCount);
                if (outs == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(param.pageIndex, outs.Count(), totalCount, outs);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "库房人员查询出库信息数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }
        /// <summary>
        ///改变出库单是否录入系统数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ChangeoutIsInput(QueryParam param)
        {
            try
            {
                OutStorageInfo outStorageInfo = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }


                // As with the inbound flag, the service result is returned as a success without
                // being checked.
                return CustomResult.Success(stockService.ChangeOutIsInput(outStorageInfo));

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变出库单是否录入系统数据时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion

        #region 库存管理
        /// <summary>
        /// 精确查询库存数据
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult QueryStorageOrdersByPage(QueryParam param)
        {
            try
            {
                // The filter is parsed as a DeviceStock, while the results come back as StockInfo.
                // Paging values are read from the QueryParam and not from inside Data.
                DeviceStock queryModel = JsonConvert.DeserializeObject<DeviceStock>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // totalCount reports all matching stock rows, not only those on this page.
                IEnumerable<StockInfo> stockInfos = this.stockService.GetStoragesByPage(param.pageIndex, param.pageSize, queryModel, out totalCount);
                if (stockInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(param.pageIndex, stockInfos.Count(), totalCount, stockInfos);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询库存数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }

        }
        /// <summary>
        /// 分页获取库存数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="deviceTypeId"></param>
        /// <param name="keyWord"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetStorageOrdersByPage(int pageIndex, int pageSize, int deviceTypeId, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount = 0;
                // The device type id and the keyword go straight to the service. What values such
                // as 0 or an empty keyword mean is up to that overload.
                IEnumerable<StockInfo> stockInfos = this.stockService.GetStoragesByPage(pageIndex, pageSize, deviceTypeId, keyWord, out totalCount);
                if (stockInfos == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(pageIndex, stockInfos.Count(), totalCount, stockInfos);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询库存单数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据Id获取库存信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetStorageOrderById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The lookup is by the stock record's own id.
                StockInfo stockInfo = stockService.GetStorageById(id);
                if (stockInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的库存信息", id));
                }

                return CustomResult.Success(stockInfo);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取库存信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 根据物料Id获取库存信息
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetStorageOrderByDeviceId(int deviceId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // This lookup is by material id instead. It returns a single StockInfo, and null
                // gives a not-found failure.
                StockInfo stockInfo = stockService.GetStorageByDevieId(deviceId);
                if (stockInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到物料Id为{0}的库存信息", deviceId));
                }

                return CustomResult.Success(stockInfo);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据物料Id获取库存信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        /// <summary>
        /// 获取盘存信息
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetAllStockHaveNums(string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // A null result is reported as "no material has stock". A non-null empty sequence
                // is returned as a success instead.
                IEnumerable<StockInfo> stockInfo = stockService.GetAllStockHaveNums();
                if (stockInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, "没有任何物料有库存");
                }

                return CustomResult.Success(stockInfo);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取盘存信息异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 添加库房库位
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddPostionOfStockInfo(QueryParam param)
        {
            try
            {
                // PositionOfDeviceStoreInfo describes a storage position tied to a material.
                PositionOfDeviceStoreInfo stock = JsonConvert.DeserializeObject<PositionOfDeviceStoreInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }


                // Any id of zero or less counts as failure. On success the position is read back
                // by its new id so the response reflects the stored record.
                int newId = stockService.AddPostionOfStockInfo(stock);
                if (newId <= 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(stockService.GetPositionOfDeviceStoreInfo(newId));

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加库房库位时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 更改库房库位
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult ModifyPostionOfStockInfo(QueryParam param)
        {
            try
            {
                PositionOfDeviceStoreInfo stock = JsonConvert.DeserializeObject<PositionOfDeviceStoreInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The whole posted position is handed to the service as its new state.
                bool result = stockService.ModifyPostionOfStockInfo(stock);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "更改库房库位时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 删除库位
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeletePostionOfStockInfo(QueryParam param)
        {
            try
            {
                PositionOfDeviceStoreInfo stock = JsonConvert.DeserializeObject<PositionOfDeviceStoreInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // Deletion takes a single position object, not an array as the order deletions do,
                // and makes no existence check first.
                bool result = stockService.DeletePostionOfStockInfo(stock);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除库房库位时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        /// <summary>
        /// 获取物料库位
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetPositionOfDeviceStoreInfosByDeviceId(int deviceId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Null fails with a "no positions" message. An empty sequence is returned as a
                // success.
                IEnumerable<PositionOfDeviceStoreInfo> positions = stockService.GetPositionOfDeviceStoreInfosByDeviceId(deviceId);
                if (positions == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, "没有库位");
                }

                return CustomResult.Success(positions);


            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取获取物料库位异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// 获取入库文件
        /// </summary>
        /// <param name="instorageId"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGet]
        public CustomResult GetInStorageFilesByInstorageId(int instorageId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // There is no null check here, so whatever the service returns, including null, is
                // sent back as a success.
                var files = stockService.GetInStorageFilesByInstorageId(instorageId);

                return CustomResult.Success(files);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "获取入库单附件异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }


        }
        /// <summary>
        /// 添加入库单附件
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult AddInStorageFile(QueryParam param)
        {
            try
            {
                // InStorageFile is one attachment record linked to an inbound order.
                InStorageFile file = JsonConvert.DeserializeObject<InStorageFile>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }


                // Any id of zero or less counts as failure. The new id is returned without reading
                // the record back.
                int newId = stockService.AddInStorageFile(file);
                if (newId <= 0)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(newId);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加入库单附件时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        /// <summary>
        /// 删除入库单附件
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPost]
        public CustomResult DeleteInStorageFile(QueryParam param)
        {
            try
            {
                InStorageFile file = JsonConvert.DeserializeObject<InStorageFile>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }

                // The posted attachment object is passed as is. A false result from the service
                // becomes a bare failure.
                bool result = stockService.DeleteInStorageFile(file);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(result);

            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除入库单附件时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
    }
}
