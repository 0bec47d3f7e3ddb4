/*
 * Serves Web API actions that create, change, delete and page through inbound and outbound orders,
 * and that read stock records. Each action takes its input either as query-string values or as a
 * posted parameter object whose Data holds JSON. It checks the token through Session.Instance,
 * turns Data into an entity with Json.NET and hands it to the single IStockService field. Results
 * go back as CustomResult: one record, a bool, or a page carrying the page index, the row count of
 * the page, the total count and the rows. Inbound orders have missing dates replaced by 1900-01-01
 * through InitInStorage before they are saved.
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
using System.Net.Http;
using System.Web.Http;

namespace CarManagerWindowsService.Controls
{
    /// <summary>
    /// Every action checks the caller's token first and answers TokenError when the check
    /// fails. Any exception is logged and returned to the caller as Fail carrying the
    /// exception message, so no action lets an exception escape.
    /// </summary>
    public class StockController : ApiController
    {
        /// <summary>
        /// Every action of this controller object goes through this one service instance. It is
        /// built here with new StockService(), so swapping the implementation means editing this
        /// line.
        /// </summary>
        IStockService stockService = new StockService();
        #region 入库

        /// <summary>
        /// Saves a new inbound order and answers with the stored record, read back by its new id
        /// rather than echoed from the posted object, so the caller sees the values the store
        /// holds. The order number must be unique: a second order posted with the same No is
        /// refused before anything is written.
        /// </summary>
        [HttpPost]
        public CustomResult AddInStorageOrder(QueryParam param)
        {
            try
            {
                // The body is parsed before the token is checked. A malformed or empty Data
                // payload therefore throws and reaches the catch, returning Fail instead of
                // TokenError.
                InStorageInfo inStorOrder = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // CreatDate is stamped here, before InitInStorage runs, so it is never MinValue
                // and never gets the 1900 default on insert.
                inStorOrder.CreatDate = DateTime.Now;
                // A date missing from the JSON deserializes to DateTime.MinValue (0001-01-01).
                // InitInStorage turns each such date into 1900-01-01 before the order is stored.
                inStorOrder = InitInStorage(inStorOrder);
                // The check runs on the number as posted. For example, posting No "R-7" while an
                // order "R-7" exists returns Fail with that number in the message and inserts
                // nothing.
                if (stockService.IsHaveInStorage(inStorOrder.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的入库单了", inStorOrder.No), null);
                }
                var id = stockService.AddInStorageInfo(inStorOrder);
                // The service answers 0 when no row was created. Zero is the only value treated as
                // a failed insert; any other value is used as the key for the read-back.
                if (id == 0)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(stockService.GetInStorageById(id));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加入库订单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Overwrites an existing inbound order, found by its Id, with the posted one. CreatDate is
        /// not stamped here, so if the JSON leaves it out, InitInStorage sets it to 1900-01-01 and
        /// that value is saved. Success carries true, not the record.
        /// </summary>
        [HttpPost]
        public CustomResult ModifyInStorageOrder(QueryParam param)
        {
            try
            {
                InStorageInfo inStorOrder = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // Defaults are applied before the stored record is read, so the object later
                // passed to ModyfyInStorage already holds 1900-01-01 in every one of the four
                // dates the JSON omitted.
                inStorOrder = InitInStorage(inStorOrder);
                // If the id matches no record, the dereference of No on the next line throws, and
                // the catch turns it into Fail.
                var oldInStoragemodel = stockService.GetInStorageById(inStorOrder.Id);
                // The uniqueness lookup runs only when the number changes. Keeping No "A1" on
                // order "A1" skips it; renaming that order to "A2" while another "A2" exists
                // returns Fail. A null No in the posted order throws here and ends as Fail.
                if (!inStorOrder.No.Equals(oldInStoragemodel.No) && stockService.IsHaveInStorage(inStorOrder.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("已经存在编号为{0}的入库单了了", inStorOrder.No), null);
                }
                // ModyfyInStorage reports its outcome as a bool, and false gives Fail with no
                // message.
                var isSucceed = stockService.ModyfyInStorage(inStorOrder);
                if (!isSucceed)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(isSucceed);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改入库单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Deletes a batch of inbound orders. Every Id is looked up first, and the first one not
        /// found returns Fail naming that Id before DeleteInStorage is called. A batch of three
        /// with one unknown Id therefore deletes none of them through this action.
        /// </summary>
        [HttpPost]
        public CustomResult DeleteInStorageOrder(QueryParam param)
        {
            try
            {
                List<InStorageInfo> inStorOrderListToDelete = JsonConvert.DeserializeObject<List<InStorageInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // An empty JSON array skips this loop and passes the empty list straight to
                // DeleteInStorage. A JSON null leaves the list null, so the loop throws and the
                // request ends as Fail.
                foreach (var inStorOrder in inStorOrderListToDelete)
                {
                    if (null == stockService.GetInStorageById(inStorOrder.Id))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的入库单", inStorOrder.Id), null);
                    }
                }
                // The checks above use only each element's Id; the whole list, as posted, goes to
                // the service.
                var isSucceed = stockService.DeleteInStorage(inStorOrderListToDelete);
                if (!isSucceed)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(isSucceed);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除入库单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Pages inbound orders whose creation date lies between startTime and endTime, narrowed by
        /// applicatNo. The four GET paging actions for inbound orders differ only in the
        /// StorDateQuerType they pass, which picks the date column the range applies to. pageIndex
        /// is echoed back, result.Count() gives the rows on this page, and totalCount is the figure
        /// the service reports for the whole match.
        /// </summary>
        [HttpGet]
        public CustomResult GetInStorageOrdersOfCreatDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // totalCount starts at 0 and is filled in by the service through the out
                // parameter.
                int totalCount = 0;
                var result = stockService.GetInStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.CreatDate, applicatNo, out totalCount);
                // A null list is the service's failure signal. An empty list is still Success,
                // with a row count of 0.
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询入库单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Same paging as the creation-date action, but the range applies to the application date.
        /// </summary>
        [HttpGet]
        public CustomResult GetInStorageOrdersOfApplicationDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                var result = stockService.GetInStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.ApplicationDate, applicatNo, out totalCount);
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询入库单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Same paging, with the range applied to the order date.
        /// </summary>
        [HttpGet]
        public CustomResult GetInStorageOrdersOfOrderDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                var result = stockService.GetInStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.OrderDate, applicatNo, out totalCount);
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询入库单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Same paging, with the range applied to the date the goods came in, passed as
        /// StorDateQuerType.InOrOutDate.
        /// </summary>
        [HttpGet]
        public CustomResult GetInStorageOrdersOfInStorDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                var result = stockService.GetInStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.InOrOutDate, applicatNo, out totalCount);
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询入库单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Pages inbound orders filtered by the fields of a posted InStorageInfo. Unlike the create
        /// and modify actions, this one checks the token before Data is parsed, so a bad token
        /// gives TokenError even when Data is malformed.
        /// </summary>
        [HttpPost]
        public CustomResult QueryInStorageOrdersByPage(StorageQueryParam param)
        {
            try
            {
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                // Data is replaced in place by the typed InStorageInfo. The same param object,
                // carrying both the page settings and the filter, then goes to the service. A null
                // Data throws here and ends as Fail.
                param.Data = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                var result = stockService.GetInStoragesByPage(param, out totalCount);
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    // The page index echoed back is param.pageIndex, read from the posted object.
                    return CustomResult.Success(param.pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询员工数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Reads one inbound order by its key. A missing order is a Fail naming the id, not a
        /// Success with null data.
        /// </summary>
        [HttpGet]
        public CustomResult GetInStorageOrderById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                InStorageInfo thisInStorOrder = stockService.GetInStorageById(id);
                if (null == thisInStorOrder)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的入库单", id), null);
                }
                return CustomResult.Success(thisInStorOrder);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取入库单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Saves the posted inbound order and then changes its status, in that order, as two
        /// separate service calls. If the save reports false, the status call is never made. The
        /// order does not pass through InitInStorage here, so dates missing from the JSON reach
        /// ModyfyInStorage as DateTime.MinValue.
        /// </summary>
        [HttpPost]
        public CustomResult ChangeInStorageStaue(QueryParam param)
        {
            try
            {
                InStorageInfo inStorOrder = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var isSucceed = stockService.ModyfyInStorage(inStorOrder);
                if (!isSucceed)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                // ChangeInStorageStatue answers with a code: 0 is a plain failure, 2 means the
                // order has been deleted, and 3 means its status was already changed. Any other
                // code, for example 1, returns Success carrying the true from the save. A failure
                // code here does not undo the save made just before.
                var result = stockService.ChangeInStorageStatue(inStorOrder);
                switch (result)
                {
                    case 0: { return CustomResult.Fail(ResultCode.Fail, "操作失败", null); }
                    case 2: { return CustomResult.Fail(ResultCode.Fail, "入库单已经被删除", null); }
                    case 3: { return CustomResult.Fail(ResultCode.Fail, "入库单状态已经被修改", null); }
                    default: return CustomResult.Success(isSucceed);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变入库单状态时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Follows the same flow as QueryInStorageOrdersByPage and also parses Data as
        /// InStorageInfo, but the page comes from StorGetInStoragesByPage, a separate service
        /// query.
        /// </summary>
        [HttpPost]
        public CustomResult StorageQueryInStorages(StorageQueryParam param)
        {
            try
            {
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                param.Data = JsonConvert.DeserializeObject<InStorageInfo>(param.Data.ToString());
                var result = stockService.StorGetInStoragesByPage(param, out totalCount);
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(param.pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询员工数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Each of the four dates ApplicatDate, CreatDate, DateTime and OrderDate that still holds
        /// DateTime.MinValue is replaced with 1900-01-01; dates that were set are left alone. For
        /// an order posted with only OrderDate, the other three become 1900-01-01 and OrderDate
        /// keeps its value. The same object is changed and returned, so callers that assign the
        /// result get back the instance they passed in.
        /// </summary>
        private InStorageInfo InitInStorage(InStorageInfo inStorOrder)
        {
            if (inStorOrder.ApplicatDate == DateTime.MinValue)
            {
                inStorOrder.ApplicatDate = new DateTime(1900, 1, 1);
            }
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
            return inStorOrder;
        }

        #endregion

        #region 出库

        /// <summary>
        /// Saves a new outbound order and answers with the stored record, read back by its new id.
        /// Its dates are filled in inline instead of through InitInStorage: CreatDate is stamped
        /// with the current time, and ApprovalDate, DateTime and RebackDate become 1900-01-01 when
        /// missing. All of this happens before the token check and changes only the in-memory
        /// object. The order number is not checked for duplicates here.
        /// </summary>
        [HttpPost]
        public CustomResult AddOutStorageOrder(QueryParam param)
        {
            try
            {
                OutStorageInfo outStorOrder = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                outStorOrder.CreatDate = DateTime.Now;
                if (outStorOrder.ApprovalDate == DateTime.MinValue)
                {
                    outStorOrder.ApprovalDate = new DateTime(1900, 1, 1);
                }
                if (outStorOrder.DateTime == DateTime.MinValue)
                {
                    outStorOrder.DateTime = new DateTime(1900, 1, 1);
                }
                if (outStorOrder.RebackDate == DateTime.MinValue)
                {
                    outStorOrder.RebackDate = new DateTime(1900, 1, 1);
                }
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var id = stockService.AddOutStorageInfo(outStorOrder);
                // An id of 0 from AddOutStorageInfo means nothing was inserted and gives Fail; any
                // other id is read back.
                if (id == 0)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(stockService.GetOutStorageById(id));
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加出库订单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Overwrites an outbound order with the posted one as it is. No date defaults and no
        /// existence lookup are applied, so the outcome rests on what ModyfyOutStorage returns.
        /// Success carries true.
        /// </summary>
        [HttpPost]
        public CustomResult ModifyOutStorageOrder(QueryParam param)
        {
            try
            {
                OutStorageInfo outStorOrder = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var isSucceed = stockService.ModyfyOutStorage(outStorOrder);
                if (!isSucceed)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(isSucceed);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改出库单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Deletes a batch of outbound orders with the same all-or-nothing lookup as the inbound
        /// delete. Every Id must resolve through GetOutStorageById before DeleteOutStorage is
        /// called once with the whole list.
        /// </summary>
        [HttpPost]
        public CustomResult DeleteOutStorageOrder(QueryParam param)
        {
            try
            {
                List<OutStorageInfo> outStorOrderListToDelete = JsonConvert.DeserializeObject<List<OutStorageInfo>>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                foreach (var outStorOrder in outStorOrderListToDelete)
                {
                    // Only the Id of each posted element is needed for this lookup. An empty array
                    // skips the loop entirely.
                    if (null == stockService.GetOutStorageById(outStorOrder.Id))
                    {
                        return CustomResult.Fail(ResultCode.Fail, string.Format("没找到id为{0}的入库单", outStorOrder.Id), null);
                    }
                }
                var isSucceed = stockService.DeleteOutStorage(outStorOrderListToDelete);
                if (!isSucceed)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(isSucceed);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除出库单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        [HttpGet]
        public CustomResult GetOutStorageOrdersByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                return CustomResult.Success(null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询出库单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        /// <summary>
        /// Pages outbound orders whose creation date lies between startTime and endTime, narrowed
        /// by applicatNo. The page result has the same shape as the inbound paging actions.
        /// </summary>
        [HttpGet]
        public CustomResult GetOutStorageOrdersOfCreatDateByPage(int pageIndex, int pageSize, DateTime startTime, DateTime endTime, string applicatNo, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                var result = stockService.GetOutStoragesByPage(pageIndex, pageSize, startTime, endTime, StorDateQuerType.CreatDate, applicatNo, out totalCount);
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询出库单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Pages outbound orders filtered by a posted OutStorageInfo. The token is checked before
        /// Data is parsed, and Data is then replaced by the typed object, which the service
        /// receives inside the same param.
        /// </summary>
        [HttpPost]
        public CustomResult QueryOutStorageOrdersByPage(StorageQueryParam param)
        {
            try
            {
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                param.Data = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                var result = stockService.GetOutStoragesByPage(param, out totalCount);
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(param.pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询出库数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Reads one outbound order by its key. A missing order is a Fail naming the id.
        /// </summary>
        [HttpGet]
        public CustomResult GetOutStorageOrderById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                OutStorageInfo thisOutStor = stockService.GetOutStorageById(id);
                if (null == thisOutStor)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的出库单", id), null);
                }
                return CustomResult.Success(thisOutStor);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取出库单信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Saves the posted outbound order and then changes its status, as two calls; a false save
        /// stops before the status call. The status codes match the inbound case: 0 is a plain
        /// failure, 2 means deleted, 3 means the status was already changed, and any other code
        /// returns Success carrying true. A failure code does not undo the save.
        /// </summary>
        [HttpPost]
        public CustomResult ChangeOutStorageStaue(QueryParam param)
        {
            try
            {
                OutStorageInfo outStor = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                var isSucceed = stockService.ModyfyOutStorage(outStor);
                if (!isSucceed)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                var result = stockService.ChangeOutStorageStatue(outStor);
                switch (result)
                {
                    case 0: { return CustomResult.Fail(ResultCode.Fail, "操作失败", null); }
                    case 2: { return CustomResult.Fail(ResultCode.Fail, "出库单已经被删除", null); }
                    case 3: { return CustomResult.Fail(ResultCode.Fail, "出库单状态已经被修改", null); }
                    default: return CustomResult.Success(isSucceed);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "改变出库单状态时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        /// <summary>
        /// Pages outbound orders in the Submit status, filtered by the posted OutStorageInfo. This
        /// action fixes the status passed to the service to StatueType.Submit and does not read it
        /// from the request.
        /// </summary>
        [HttpPost]
        public CustomResult QueryAllOutStarageByStatus(StorageQueryParam param)
        {
            try
            {
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                param.Data = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                var result = stockService.QueryAllOutStarageByStatus(param, StatueType.Submit, out totalCount);
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(param.pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "审核人员查询出库信息数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        /// <summary>
        /// Pages outbound orders for the store side, with the same parsing and page result as the
        /// Submit query. Only the status argument differs.
        /// </summary>
        [HttpPost]
        public CustomResult QueryOutStorageByStatusOfStore(StorageQueryParam param)
        {
            try
            {
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                param.Data = JsonConvert.DeserializeObject<OutStorageInfo>(param.Data.ToString());
                // The status filter is fixed to the approved orders, the ones the store issues.
                var result = stockService.QueryAllOutStarageByStatus(param, StatueType.Agree, out totalCount);
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(param.pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "库房人员查询出库信息数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        #endregion

        #region 库存
        [HttpPost]
        public CustomResult QueryStorageOrdersByPage(QueryParam param)
        {
            try
            {
                var queryModel = JsonConvert.DeserializeObject<DeviceStock>(param.Data.ToString());
                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;
                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                return CustomResult.Success(null);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "精确查询库存数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        /// <summary>
        /// Pages stock records of the given deviceTypeId that match keyWord, returned as StockInfo
        /// rows. The page result is the usual one: the echoed pageIndex, the rows on this page and
        /// the service's total.
        /// </summary>
        [HttpGet]
        public CustomResult GetStorageOrdersByPage(int pageIndex, int pageSize, int deviceTypeId, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                int totalCount = 0;
                IEnumerable<StockInfo> result = stockService.GetStoragesByPage(pageIndex, pageSize, deviceTypeId, keyWord, out totalCount);
                // A null result is Fail, while an empty page is Success with 0 rows.
                if (null == result)
                {
                    return CustomResult.Fail(ResultCode.Fail, null, null);
                }
                else
                {
                    return CustomResult.Success(pageIndex, result.Count(), totalCount, result);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询库存单数据时异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }

        [HttpGet]
        public CustomResult GetStorageOrderById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // The lookup is by the stock record's own id. A null result becomes a Fail
                // naming the id.
                StockInfo stor = stockService.GetStorageById(id);
                if (null == stor)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到Id为{0}的库存信息", id), null);
                }
                return CustomResult.Success(stor);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据Id获取库存信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        [HttpGet]
        public CustomResult GetStorageOrderByDeviceId(int deviceId, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录", null);
                }
                // The lookup is by item id rather than stock record id. The service returns one
                // StockInfo, and null becomes Fail.
                StockInfo stor = stockService.GetStorageByDevieId(deviceId);
                if (null == stor)
                {
                    return CustomResult.Fail(ResultCode.Fail, string.Format("没有找到物料Id为{0}的库存信息", deviceId), null);
                }
                return CustomResult.Success(stor);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据物料Id获取库存信息时发生异常", ex, null);
                return CustomResult.Fail(ResultCode.Fail, ex.Message, null);
            }
        }
        #endregion

    }
}
