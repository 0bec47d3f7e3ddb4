using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using CarManagerWindowsService;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    public class WindowsServiceTests
    {
        [Fact]
        public void MainEndsWhenTheDongleRefusesTheLogin()
        {
            string dir = Path.Combine(Path.GetTempPath(), "carmanager-service-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(Host.Bin))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            var process = Host.Mono(Path.Combine(dir, "CarManagerWindowsService.exe"));
            Assert.True(process.WaitForExit(30000));
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "Log"))[0]);
            Assert.Contains("[service]未找到加密锁HaspNotFound", log);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void OnStartStartsTheHostFromItsFolderAndOnStopEndsIt()
        {
            var service = new Service1();
            typeof(Service1).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
            var host = (Process)typeof(Service1).GetField("_curenntProcess", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
            Assert.False(host.HasExited);
            Assert.Contains(AppDomain.CurrentDomain.BaseDirectory + "SYLERO.CarManager.ServiceHost.Start.exe", File.ReadAllText("/proc/" + host.Id + "/cmdline").Replace('\0', ' '));

            typeof(Service1).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
            Assert.True(host.WaitForExit(10000));
        }
    }
}
