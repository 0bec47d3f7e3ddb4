/*
 * Starts the service's executable as a separate process from a copy of the build output, and
 * expects it to exit and log a dongle-not-found entry. It then runs Service1 inside a second
 * AppDomain through ServiceRunner, checking that its start launches the host executable from the
 * service's folder and that its stop ends it. ServiceRunner crosses the domain boundary because it
 * derives from MarshalByRefObject. It reaches the protected start and stop methods and the private
 * process field by reflection.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CarManagerWindowsService;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    public class WindowsServiceTests
    {
        [Fact]
        public void MainEndsWhenTheDongleRefusesTheLogin()
        {
            // A fresh temp folder per run, so the Log folder read below holds only this run's
            // file.
            string dir = Path.Combine(Path.GetTempPath(), "carmanager-service-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(Host.Bin))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            var process = Host.Mono(Path.Combine(dir, "CarManagerWindowsService.exe"));
            // The process must end on its own within 30 seconds.
            Assert.True(process.WaitForExit(30000));
            string log = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "Log"))[0]);
            Assert.Contains("[service]未找到加密锁HaspNotFound", log);
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Runs Service1 in a domain whose base folder is the test output with its closing
        /// separator, as a service process has it (the test runner's own domain has none).
        /// </summary>
        public class ServiceRunner : MarshalByRefObject
        {
            private readonly Service1 service = new Service1();

            public int Start()
            {
                // OnStart gets an empty argument array. The started process is then read from the
                // private _currentProcess field, and only its Id goes back to the test domain.
                typeof(Service1).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
                return ((Process)typeof(Service1).GetField("_currentProcess", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service)).Id;
            }

            public void Stop()
            {
                typeof(Service1).GetMethod("OnStop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, null);
            }
        }

        [Fact]
        public void OnStartStartsTheHostFromItsFolderAndOnStopEndsIt()
        {
            // Trimming and then appending gives exactly one closing separator, whatever the
            // runner's base folder ends with.
            string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var domain = AppDomain.CreateDomain("service", null, new AppDomainSetup { ApplicationBase = dir });
            var runner = (ServiceRunner)domain.CreateInstanceFromAndUnwrap(typeof(ServiceRunner).Assembly.Location, typeof(ServiceRunner).FullName);

            var host = Process.GetProcessById(runner.Start());
            Assert.False(host.HasExited);
            // /proc/<id>/cmdline separates arguments with NUL bytes; replacing them with spaces
            // lets the expected path be found in one string.
            Assert.Contains(dir + "SYLERO.CarManager.ServiceHost.Start.exe", File.ReadAllText("/proc/" + host.Id + "/cmdline").Replace('\0', ' '));

            runner.Stop();
            // Stop must end the host within 10 seconds, before the domain is unloaded.
            Assert.True(host.WaitForExit(10000));
            AppDomain.Unload(domain);
        }
    }
}
