/*
 * Entry point of the Windows service. When Session.Instance.IsUseDog is set, it logs into a HASP
 * hardware key with the embedded vendor code. If the login returns anything but StatusOk, or
 * throws, it logs the problem and exits without starting the service. Otherwise it runs Service1.
 */
using System;
using System.ServiceProcess;
using Aladdin.HASP;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;

namespace CarManagerWindowsService
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main()
        {

            if (Session.Instance.IsUseDog)
            {
                try
                {
                    LogHelper.WriteLog(LogLevelEnum.Error, "[service]入口进入");
                     
                    HaspFeature feature = HaspFeature.FromFeature(4);
                    string vendorCode =
                        "<HASP_VENDOR_CODE>";
                    Hasp hasp = new Hasp(feature);
                    HaspStatus status = hasp.Login(vendorCode);
                    if (status != HaspStatus.StatusOk)
                    {
                        LogHelper.WriteLog(LogLevelEnum.Error, "[service]未找到加密锁" + status.ToString());
                        return;
                    }
                }
                catch (Exception exception)
                {
                    LogHelper.WriteLog(LogLevelEnum.Error, "windowsService入口进入异常", exception);
                 
                    return;
                }
              
            }
            ServiceBase[] ServicesToRun;

            ServicesToRun = new ServiceBase[]
            {
                new Service1()
            };
            // Hands the service to the service control manager and returns only after the service
            // has stopped.
            ServiceBase.Run(ServicesToRun);
        }
    }
}
