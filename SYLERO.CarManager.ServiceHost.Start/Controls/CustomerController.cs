/*
 * Serves customer records over HTTP. Each action validates the token through
 * Session.Instance.CheckeToken, delegates to one ICustomerService instance and returns a
 * CustomResult. Any exception becomes a logged Fail result carrying the exception message. There
 * are two paging actions: one filters by a keyword in the query string, the other by a
 * CustomerInfo deserialized from the posted Data. Add, modify and delete keep customer numbers
 * unique and confirm that records exist before writing. No dates are rewritten, and no socket
 * notifications are sent after a change.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using Newtonsoft.Json;

using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Service;
using SYLERO.CarManager.ServiceHost.IService;


namespace SYLERO.CarManager.ServiceHost.Start.Controls
{
    public class CustomerController : ApiController
    {
        /// <summary>
        /// One service instance, created with the controller, is used by every action below.
        /// </summary>
        ICustomerService customerService = new CustomerService();

        #region query

        [HttpGet]
        public CustomResult GetCustomersByPage(int pageIndex, int pageSize, string keyWord, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount;
                // The keyword search fills totalCount through the out parameter, separately from
                // the returned page.
                var customers = customerService.GetCustomerInfosByPage(pageIndex, pageSize, keyWord, out totalCount);
                if (customers == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                // The second argument is the count of customers actually returned, not pageSize. A
                // null result is a failure, while an empty one is a successful empty page.
                return CustomResult.Success(pageIndex, customers.Count(), totalCount, customers);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询客户数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult QueryCustomersByPage(QueryParam param)
        {
            try
            {
                // The fields of the deserialized CustomerInfo act as the filter, while the paging
                // values come from param itself rather than from Data. Parsing happens before the
                // token check, so unparsable Data ends in the catch block.
                var customer = JsonConvert.DeserializeObject<CustomerInfo>(param.Data.ToString());
                int index = param.pageIndex;
                int size = param.pageSize;

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                int totalCount;
                // The filter object is passed whole to the service, which fills totalCount for the
                // matching set.
                var customers = customerService.QueryCustomerInfosByPage(index, size, customer, out totalCount);
                if (customers == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

                return CustomResult.Success(index, customers.Count(), totalCount, customers);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询客户数据时异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        [HttpGet]
        public CustomResult GetCustomerInfoByNo(string no, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var customer = customerService.GetCustomerInfoByNo(no);
                if (customer == null)
                {
                    // A missing number gives a plain Fail with the number in the text.
                    return CustomResult.Fail(ResultCode.Fail, String.Format("没有找到编码为{0}的客户", no));
                }
                return CustomResult.Success(customer);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编码获取客户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }


        [HttpGet]
        public CustomResult GetCustomerInfoById(int id, string token)
        {
            try
            {
                if (!Session.Instance.CheckeToken(token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var customer = customerService.GetCustomerInfoById(id);
                if (customer == null)
                {
                    // A missing Id gives a plain Fail with the Id in the text.
                    return CustomResult.Fail(ResultCode.Fail, String.Format("没有找到Id为{0}的客户", id));
                }
                return CustomResult.Success(customer);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取客户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        #endregion


        #region modifi

        [HttpPost]
        public CustomResult AddCustomer(QueryParam param)
        {
            try
            {
                var customer = JsonConvert.DeserializeObject<CustomerInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Customer numbers must be unique, so an existing No rejects the add before
                // anything is written.
                if (customerService.IsHaveCustomer(customer.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, String.Format("已经存在编号为{0}的客户了", customer.No));
                }
                var result = customerService.AddCustomerInfo(customer);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }

               
                // The response carries the service's boolean, which is true on this path.
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加客户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult ModifyFactory(QueryParam param)
        {
            try
            {
                var customer = JsonConvert.DeserializeObject<CustomerInfo>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The customer must already exist by Id, and its stored No is needed to decide
                // whether a uniqueness check is required.
                var old = customerService.GetCustomerInfoById(customer.Id);
                if (old == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, String.Format("没找到id为{0}的客户", customer.Id));
                }
                // The duplicate check runs only when the number changes, so resaving a customer
                // under its own number passes. A null incoming No throws in Equals and ends in the
                // catch block.
                if (!customer.No.Equals(old.No) && customerService.IsHaveCustomer(customer.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, String.Format("已经存在编号为{0}的客户了", customer.No));
                }
                // The update runs only after both the existence check and the uniqueness check
                // pass.
                var result = customerService.ModyfyCustomerInfo(customer);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
               
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改客户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }

        [HttpPost]
        public CustomResult DeleteFactory(QueryParam param)
        {
            try
            {
                var customers = JsonConvert.DeserializeObject<List<CustomerInfo>>(param.Data.ToString());

                if (!Session.Instance.CheckeToken(param.Token))
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Each item is looked up by its No, and the first one not found stops the request
                // before any deletion. The error text shows that item's Id, and an empty list goes
                // straight to the service.
                foreach (var item in customers)
                {
                    if (customerService.GetCustomerInfoByNo(item.No) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, String.Format("没找到id为{0}的客户", item.Id));
                    }
                }
                // The whole list is deleted in one service call, whose boolean decides the
                // response.
                var result = customerService.DeleteCustomerInfo(customers);
                if (!result)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
              
                return CustomResult.Success(result);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除客户信息时发生异常", ex);
                return CustomResult.Fail(ResultCode.Fail, ex.Message);
            }
        }
        #endregion
    }
}
