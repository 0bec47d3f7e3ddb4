/*
 * Installer run by the installation tooling because of RunInstaller(true). InitializeComponent
 * registers the process and service installers, and once the service installer commits, the
 * installed service's settings are changed through WMI.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Management;
using System.ServiceProcess;
using SYLERO.CarManager.ServiceHost.Common.Helpers;

namespace CarManagerWindowsService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void serviceProcessInstaller1_Committed(object sender, InstallEventArgs e)
        {

        }

        /// <summary>
        /// After commit, this calls WMI's Win32_Service.Change on the service named by
        /// serviceInstaller1 to turn on DesktopInteract. Any exception is logged and swallowed, so
        /// it does not stop the install.
        /// </summary>
        private void serviceInstaller1_Committed(object sender, InstallEventArgs e)
        {


            try
            {

                ConnectionOptions connectionOptions = new ConnectionOptions();
                connectionOptions.Impersonation = System.Management.ImpersonationLevel.Impersonate;
                ManagementScope managementScope=new ManagementScope("root\\CIMV2",connectionOptions);
                managementScope.Connect();
                ManagementObject managementObject = new ManagementObject("Win32_Service.Name='"+serviceInstaller1.ServiceName+"'");
                ManagementBaseObject managementBaseObject = managementObject.GetMethodParameters("Change");
                managementBaseObject["DesktopInteract"] = true;
                managementObject.InvokeMethod("Change", managementBaseObject, null);




            }
            catch (Exception exception)
            {
                LogHelper.WriteLog(LogLevelEnum.Error, exception.Message, exception);
                 
            }
        }
    }
}
