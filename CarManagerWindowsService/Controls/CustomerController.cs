/*
 * Serves customer records through a self-hosted Web API: paged search by keyword, paged search by
 * example record, lookup by number or by id, add, modify and batch delete. Each action checks the
 * caller's token with Session.Instance.CheckeToken and returns a TokenError result if the check
 * fails. The POST actions parse param.Data as JSON before that check, so a missing or malformed
 * body comes back as Fail, not TokenError. All data work goes through the ICustomerService field,
 * and each action wraps its body in a try/catch that logs the exception and returns Fail with its
 * message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.Entity;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Model;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;

namespace CarManagerWindowsService.Controls
{
    public class CustomerController:ApiController
    {
        /// <summary>
        /// Web API normally builds a controller per request, so each call gets its own
        /// CustomerService through this field.
        /// </summary>
        private ICustomerService customerService=new CustomerService(); 
/// <summary>
        /// 分页查询客户数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="keyWord"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGetAttribute]
        public CustomResult GetCustomersByPage(int pageIndex,int pageSize, string keyWord, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
               

                // total receives the total number of matches across all pages, while
                // model.Count() is only this page.
                int total;
                var model = customerService.GetCustomerInfosByPage(pageIndex,pageSize,keyWord,out total );
                // A null sequence is treated as a service failure, while an empty sequence still
                // succeeds with a count of 0.
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                // The result carries the requested page number, the size of this page and the
                // overall total; e.g. if the service returns 5 items with total 25, the result
                // holds (pageIndex, 5, 25, items).
                return CustomResult.Success(pageIndex, model.Count(), total, model);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页查询客户数据时异常", exception);
                return CustomResult.Fail(ResultCode.Fail, exception.Message);
            }
        }

        /// <summary>
        /// 分页模糊查询用户数据
        /// </summary>
        /// <returns></returns>
        [HttpPostAttribute]
        public CustomResult QueryCustomersByPage(QueryParam param)
        {
            try
            {

                // Data is turned back into text and parsed as a CustomerInfo that acts as the
                // query filter; a null param or Data throws here and is caught below.
                var queryCustomerInfo = JsonConvert.DeserializeObject<CustomerInfo>(param.Data.ToString());
                var pageIndex = param.pageIndex;
                var pageSize = param.pageSize;
                if (Session.Instance.CheckeToken(param.Token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
               

                int total;
                // Unlike the keyword search, the filter here is a whole CustomerInfo, and the
                // service decides how its fields are matched.
                var model = customerService.QueryCustomerInfosByPage(pageIndex, pageSize, queryCustomerInfo, out total);
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(pageIndex, model.Count(), total, model);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "分页精确查询客户数据时异常", exception);
                return CustomResult.Fail(ResultCode.Fail, exception.Message);
            }
        }

        /// <summary>
        /// 根据编码获取客户信息
        /// </summary>
        /// <param name="no"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGetAttribute]
        public CustomResult GetCustomerInfoByNo(string no, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var model = customerService.GetCustomerInfoByNo(no);
                // Null means no customer has this number, and the reply names the number that was
                // asked for.
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, $"没有找到编码为{no}的客户");
                }
                return CustomResult.Success(model);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据编码获取客户信息时发生异常", exception);
                return CustomResult.Fail(ResultCode.Fail, exception.Message);
            }
        }


        /// <summary>
        /// 根据Id获取客户信息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        [HttpGetAttribute]
        public CustomResult GetCustomerInfoById(int id, string token)
        {
            try
            {
                if (Session.Instance.CheckeToken(token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                var model = customerService.GetCustomerInfoById(id);
                // Null means no customer has this id, and the reply names the id.
                if (model == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, $"没有找到Id为{id}的客户");
                }
                return CustomResult.Success(model);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "根据id获取客户信息时发生异常", exception);
                return CustomResult.Fail(ResultCode.Fail, exception.Message);
            }
        }


        /// <summary>
        /// 添加客户信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPostAttribute]
        public CustomResult AddCustomer(QueryParam param)
        {
            try
            {
                var addCustomerInfo = JsonConvert.DeserializeObject<CustomerInfo>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Customer numbers must be unique, so the add is refused before any write if
                // IsHaveCustomer reports that the number already exists.
                if (customerService.IsHaveCustomer(addCustomerInfo.No))
                {
                    return CustomResult.Fail(ResultCode.Fail, $"已经存在编号为{addCustomerInfo.No}的客户了");
                    
                }


              
                    // The service's boolean decides the outcome, and true is returned as the
                    // success payload.
                    var status= customerService.AddCustomerInfo(addCustomerInfo);
                    if (!status)
                    {
                        return CustomResult.Fail(ResultCode.Fail);
                    }
                    return CustomResult.Success(status);
                
               
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "添加客户信息时发生异常", exception);
                return CustomResult.Fail(ResultCode.Fail, exception.Message);
            }
        }


        /// <summary>
        /// 修改客户信息
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        [HttpPostAttribute]
        public CustomResult ModifyFactory(QueryParam param)
        {
            try
            {
                var customerInfo = JsonConvert.DeserializeObject<CustomerInfo>(param.Data.ToString());
                if (Session.Instance.CheckeToken(param.Token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // The record to change is found by Id, so Id must name an existing customer, while
                // the number itself may be changed.
                var existCustomerInfo = customerService.GetCustomerInfoById(customerInfo.Id);
                if (existCustomerInfo == null)
                {
                    return CustomResult.Fail(ResultCode.Fail, $"没找到id为{customerInfo.Id}的客户");
                }
                // Uniqueness is checked only when the number changes, so a save that keeps its own
                // number is not rejected as a duplicate; e.g. stored A1 sent as A1 skips the
                // check, while A1 sent as B2 fails if B2 already exists. A null No throws and is
                // returned as Fail.
                if(!customerInfo.No.Equals(existCustomerInfo.No))
                {
                    if (customerService.IsHaveCustomer(customerInfo.No))
                    {
                        return CustomResult.Fail(ResultCode.Fail, $"已经存在编号为{customerInfo.No}的客户了");

                    }
                }
              


                var status = customerService.ModyfyCustomerInfo(customerInfo);
                if (!status)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(status);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "修改客户信息时发生异常", exception);
                return CustomResult.Fail(ResultCode.Fail, exception.Message);
            }
        }

        /// <summary>
        /// 删除客户信息
        /// </summary>
        /// <returns></returns>
        [HttpPostAttribute]
        public CustomResult DeleteFactory(QueryParam param)
        {
            try
            {
                // Data holds a JSON array of the customers to delete.
                var delCustomerInfos = JsonConvert.DeserializeObject<List<CustomerInfo>>(param.Data.ToString());
                var token = param.Token;
                if (Session.Instance.CheckeToken(token) == false)
                {
                    return CustomResult.Fail(ResultCode.TokenError, "安全验证失败，请重新登录");
                }
                // Every entry is looked up by number before anything is deleted, so one unknown
                // number rejects the whole batch and nothing is removed. An empty array passes
                // straight through to the service.
                foreach (var deleteInfo in delCustomerInfos)
                {
                    if (customerService.GetCustomerInfoByNo(deleteInfo.No) == null)
                    {
                        return CustomResult.Fail(ResultCode.Fail, $"没找到id为{deleteInfo.Id}的客户");
                    }
                }
              
                // The whole list is handed to the service in a single call, and its boolean
                // decides the result.
                var status = customerService.DeleteCustomerInfo(delCustomerInfos);
                if (!status)
                {
                    return CustomResult.Fail(ResultCode.Fail);
                }
                return CustomResult.Success(status);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, "删除客户信息时发生异常", exception);
                return CustomResult.Fail(ResultCode.Fail, exception.Message);
            }
        }






    }
}
