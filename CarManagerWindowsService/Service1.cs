using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.ServiceProcess;
using System.Web.Http;
using System.Web.Http.SelfHost;
using SYLERO.CarManager.ServiceHost.Common;
using SYLERO.CarManager.ServiceHost.Common.Helpers;
using SYLERO.CarManager.ServiceHost.IService;
using SYLERO.CarManager.ServiceHost.Service;

namespace CarManagerWindowsService
{
    public partial class Service1 : ServiceBase
    {
        /// <summary>
        /// These are static so the static Init and StartWebApiService can use them; they are set in
        /// the instance constructor and stay null until a Service1 is built.
        /// </summary>
        private static IStaffService _staffService;
        private static ICustomerService _customerService;

        private static IDeviceService _deviceService;
        private static  IFactoryService _factoryService;
        /// <summary>
        /// Config and Serverhost keep the self-hosted Web API alive, and IsServiceStart records
        /// whether StartWebApiService reached its end.
        /// </summary>
        public static  HttpSelfHostConfiguration Config;
        public static HttpSelfHostServer Serverhost;
        public static string Ip;
        public static bool IsServiceStart;

      

        public Service1()
        {
            InitializeComponent();



            _staffService = new StaffService();
            _customerService=new CustomerService();
            _deviceService=new DeviceService();
            _factoryService=new FactoryService();
            // Must run before Init or StartWebApiService, because both build their addresses from
            // Ip.
            GetAddressIP();
        }
        private Process _currentProcess;
        protected override void OnStart(string[] args)
        {
            try
            {
                // The real work runs in a separate executable, and the Process is kept so OnStop
                // can kill it. A failed launch is only logged, so the service still reports as
                // started.
                ProcessStartInfo psi=new ProcessStartInfo(AppDomain.CurrentDomain.BaseDirectory + "SYLERO.CarManager.ServiceHost.Start.exe");
                psi.WindowStyle = ProcessWindowStyle.Normal;
                psi.CreateNoWindow = true;
                psi.UseShellExecute = true;
                _currentProcess= Process.Start(psi);
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, exception.Message, exception);
            }
        

        }

        protected override void OnStop()
        {
            try
            {
                // Any failure here, such as the process having already exited, is logged and the
                // stop goes on.
                _currentProcess.Kill();
            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, exception.Message, exception);
            }
        }



        #region 初始化


        static Service1()
        {
        }

       

        private static void Init()
        {


            try
            {


                StartWebApiService();//初始化webApi服务
                // The socket server listens on the configured Port plus one; e.g. Port 8080 gives
                // 8081. StartWebApiService catches its own errors, so this line runs even if the
                // Web API failed, and a non-numeric Port throws and is logged below.
                SocketServerHelper.Instance.StartSocket(Ip, int.Parse(CommonHelper.Instance.GetServiceConfig("Port"))+1);

               
            }
            catch (Exception exception)
            {
             
                LogHelper.WriteLog(LogLevelEnum.Error, "配置Webapi路由时异常", exception);
            }
          
        }


        private static void StartWebApiService()
        {
            try
            {

                 
                string sqlPassWord = "";
                // An empty or missing SqlPassword leaves the password empty; otherwise the stored
                // value is decrypted by Md5Helper before use.
                if (!string.IsNullOrEmpty(CommonHelper.Instance.GetServiceConfig("SqlPassword")))
                {
                    sqlPassWord = Md5Helper.Instance.DecryptString(CommonHelper.Instance.GetServiceConfig("SqlPassword"), "sqlPword");
                }
                  bool isConnectSql = false;
                // The logged connection string masks the password and is otherwise the same as the
                // one used below.
                LogHelper.WriteLog(LogLevelEnum.Error, string.Format("Data Source={0};Initial Catalog=SYLEROCarManager;User ID={1};Password={2};", CommonHelper.Instance.GetServiceConfig("SqlSource"), CommonHelper.Instance.GetServiceConfig("SqlUser"), "******"));

                // Retries with no delay and no limit until a connection opens, so startup blocks
                // here until the database at SqlSource is reachable.
                do
                {
                    SqlConnection conn = new SqlConnection();
                    conn.ConnectionString = string.Format("Data Source={0};Initial Catalog=SYLEROCarManager;User ID={1};Password={2};", CommonHelper.Instance.GetServiceConfig("SqlSource"), CommonHelper.Instance.GetServiceConfig("SqlUser"), sqlPassWord);
                    try
                    {
                        conn.Open();
                        
                        conn.Close();
                        isConnectSql = true;
                       
                    }
                    catch
                    {

                        isConnectSql = false;
                    }
                    finally
                    {
                        conn.Dispose();
                    }
                } while (!isConnectSql);

              
                // The cached lists are loaded only after the database has answered, and ToList
                // runs each query right away.
                Session.Instance.AllStaffInfos = _staffService.GetAllStaffInfos().ToList();
                Session.Instance.AllCustomerInfos=_customerService.GetAllCustomerInfos().ToList();
                Session.Instance.AllFactoryInfos=_factoryService.GetAllFactoryInfos().ToList();
                Session.Instance.AllDeviceTypes = _deviceService.GetAllDeviceTypes().ToList();

                ConfigurationManager.OpenExeConfiguration(System.Windows.Forms.Application.ExecutablePath);
                string baseAddress = string.Format("http://{0}:{1}", Ip, CommonHelper.Instance.GetServiceConfig("Port"));
                Config = new HttpSelfHostConfiguration(baseAddress);
                LogHelper.WriteLog(LogLevelEnum.Error, baseAddress);
                // Routes pick the action by name; e.g. GET
                // api/Customer/GetCustomerInfoById?id=5&token=... reaches
                // CustomerController.GetCustomerInfoById. The trailing username segment is
                // optional.
                Config.Routes.MapHttpRoute(name: "API Default", routeTemplate: "api/{controller}/{action}/{username}", defaults: new { username = RouteParameter.Optional });
                Serverhost = new HttpSelfHostServer(Config);
                // Waits for the listener to open before setting IsServiceStart, so any failure
                // above leaves the flag false.
                Serverhost.OpenAsync().Wait();
                IsServiceStart = true;
            }
            catch (Exception exception)
            {
                IsServiceStart = false;
                LogHelper.WriteLog(LogLevelEnum.Warn, exception.Message, exception);
            }
        }




        private static void GetAddressIP()
        {
            string AddressIP = string.Empty;
            // Each IPv4 address overwrites the one before it, so Ip ends as the last IPv4 address
            // in the host entry, or empty if there is none.
            foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (address.AddressFamily.ToString() == "InterNetwork")
                {
                    AddressIP = address.ToString();
                }
            }
            Ip = AddressIP;

        }
        #endregion
    }
}
