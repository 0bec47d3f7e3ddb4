using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.SelfHost;
using System.Windows.Forms;
using Aladdin.HASP;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Service;
using Newtonsoft.Json;
using SYLERO.CarManager.ServiceHost.Entity;
using IFactoryService = SYLERO.CarManager.ServiceHost.IService.IFactoryService;

#pragma warning disable IDE1006 // 命名样式

namespace SYLERO.CarManager.ServiceHost.Start
{
    internal static class Program
    {
        private static IStaffService _staffService;
        private static ICustomerService _customerService;
        private static IDeviceService _deviceService;
        private static IFactoryService _factoryService;
        private static IProjectService _projectService;
        private static StockService stockService = new StockService();
        public static HttpSelfHostConfiguration Config = null;
        public static HttpSelfHostServer Serverhost = null;
        public static string Ip;
        public static bool IsServiceStart = false;
        public static ApplicationContext context=null;
        /// <summary>
        /// 应用程序的主入口点
        /// </summary>
        [STAThread]
        private static void Main()
        {
            if (Session.Instance.IsUseDog)
            {
                try
                {
#if !DEBUG
            LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "[start]入口进入");
            var feature = HaspFeature.FromFeature(4); //定义产品型号

            //根据开发商密钥 登录到指定的产品
            string vendorCode =
           "<hasp-vendor-code>";

            Hasp hasp = new Hasp(feature);
            HaspStatus status = hasp.Login(vendorCode);
            if (status != HaspStatus.StatusOk)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "[start]未找到加密锁" + status.ToString());
                return;
            }
#endif
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "应用程序的start入口异常", ex);
                    return;
                }
            }
            try
            {
                _staffService = new StaffService();
                _customerService = new CustomerService();
                _deviceService = new DeviceService();
                _factoryService = new FactoryService();
                _projectService = new ProjectService();
                GetAddressIP();
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
                Application.ThreadException += Application_ThreadException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).GetUpperBound(0) > 0)
                {
                    MessageBox.Show("系统已经在运行中，如果要重新启动，请从进程中关闭...", "系统警告", MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);
                }
                else
                {
                    #region 加载站台业务信息
                    if (!string.IsNullOrEmpty(CommonHelper.Instance.GetServiceConfig("SqlSource")))
                    {
                        Task.Factory.StartNew(() =>
                        {
                            Init();
                            stockService.CheckedStock();
                        });
                    }
                    #endregion

                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);

                    context = new ApplicationContext();
                    Application.Idle += Application_Idle;
                    context.MainForm = null;

                    Application.Run();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "应用程序的主入口异常", ex);
                MessageBox.Show("系统出现未知异常，请重启系统！");
            }
        }
        private static void Application_Idle(object sender, EventArgs e)
        {
            Application.Idle -= Application_Idle;
        }
        /// <summary>
        /// 当某个线程发生未经处理的异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            Exception ex = e.Exception;
            if (ex != null)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "UI线程异常", ex);
            }
            MessageBox.Show("系统出现未知异常，请重启系统！");
        }

        /// <summary>
        /// 当某个线程发生未经处理的异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "非UI线程异常", ex);
            }
            MessageBox.Show("系统出现未知异常，请重启系统！");
        }

        private static void Init()
        {
            try
            {
                StartWebApiService();
                //启动Socket
                SocketServerHelper.Instance.StartSocket(Ip, int.Parse(CommonHelper.Instance.GetServiceConfig("Port")) + 1);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "配置Webapi路由时异常", ex);
            }

        }
        /// <summary>
        /// 启动WebAPI     
        /// </summary>
        private static void StartWebApiService()
        {
            try
            {
                #region 检测数据库连接是否正常
                string password = "";
                if (!string.IsNullOrEmpty(CommonHelper.Instance.GetServiceConfig("SqlPassword")))
                {
                    password = Md5Helper.Instance.DecryptString(CommonHelper.Instance.GetServiceConfig("SqlPassword"), "<sql-password-key>");
                }
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, string.Format("Data Source={0};Initial Catalog=SYLEROCarManager;User ID={1}", CommonHelper.Instance.GetServiceConfig("SqlSource"), CommonHelper.Instance.GetServiceConfig("SqlUser")));
                bool connected = false;
                do
                {
                    System.Data.SqlClient.SqlConnection sqlCon = new System.Data.SqlClient.SqlConnection();
                    var builder = new System.Data.SqlClient.SqlConnectionStringBuilder
                    {
                        DataSource = CommonHelper.Instance.GetServiceConfig("SqlSource") ?? string.Empty,
                        InitialCatalog = "SYLEROCarManager",
                        UserID = CommonHelper.Instance.GetServiceConfig("SqlUser") ?? string.Empty,
                        Password = password ?? string.Empty
                    };
                    sqlCon.ConnectionString = builder.ConnectionString;
                    try
                    {
                        sqlCon.Open();
                        sqlCon.Close();
                        connected = true;
                    }
                    catch (Exception)
                    {
                        connected = false;
                    }
                    finally
                    {
                        sqlCon.Dispose();
                    }
                }
                while (!connected);
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, "连接数据库成功");
                #endregion

                #region 加载站台业务信息
                Session.Instance.AllStaffInfos = _staffService.GetAllStaffInfos().ToList();
                Session.Instance.AllCustomerInfos = _customerService.GetAllCustomerInfos().ToList();
                Session.Instance.AllFactoryInfos = _factoryService.GetAllFactoryInfos().ToList();
                Session.Instance.AllDeviceTypes = _deviceService.GetAllDeviceTypes().ToList();
                Session.Instance.AllProjectInfos = _projectService.GetAllProjectInfos().ToList();
                #endregion

                #region OPC  初始化必要
                System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Windows.Forms.Application.ExecutablePath);

                #endregion

                #region api服务启动
                string url = $"http://{Ip}:{CommonHelper.Instance.GetServiceConfig("Port")}";
                Config = new HttpSelfHostConfiguration(url)
                {
                    //最大接受字节  2G
                    MaxReceivedMessageSize = 2147483647,
                    TransferMode = TransferMode.Streamed
                };
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, url);
                //跨域
                Config.EnableCors(new EnableCorsAttribute("*", "*", "*"));

                Config.Routes.MapHttpRoute(
                    "API Default", "api/{controller}/{action}/{username}",
                    new { username = RouteParameter.Optional });
                Serverhost = new HttpSelfHostServer(Config);
                Serverhost.OpenAsync().Wait();
                IsServiceStart = true;
                CommonHelper.Instance.SetServiceConfig("IsServiceStart", "1");
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Info, "IsServiceStart1");
                #endregion
            }
            catch (Exception ex)
            {
                IsServiceStart = false;
                LogHelper.WriteLog(Common.Helpers.LogLevelEnum.Error, ex.Message, ex);
                CommonHelper.Instance.SetServiceConfig("IsServiceStart", "0");
            }
        }

        /// <summary>
        /// 获取服务器IP地址
        /// </summary>
        private static void GetAddressIP()
        {
            string AddressIP = string.Empty;
            foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (address.AddressFamily.ToString() == "InterNetwork")
                {
                    AddressIP = address.ToString();
                }
            }
            Ip = AddressIP;
        }
    }
}
