using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Dapper;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SYLERO.CarManager.Tests
{
    /// <summary>
    /// The SQL Server stand-in and the host as a user starts them: Start.exe runs from a copy of
    /// the build folder, its config pointed at the stand-in and at ports of its own.
    /// </summary>
    public class Host : IDisposable
    {
        public static readonly string Root = FindRoot();
        public static readonly string Bin = Path.Combine(Root, "bin", "Debug");

        public readonly string Dir = Path.Combine(Path.GetTempPath(), "carmanager-" + Guid.NewGuid().ToString("N"));
        public readonly int SqlPort = FreePort();
        public readonly int Port = FreePort();
        /// <summary>
        /// The Web API and the socket listen on every address of their ports: the tests reach
        /// them on this machine's loopback.
        /// </summary>
        public readonly string Ip = "127.0.0.1";
        public readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        private Process sql;
        private Process start;

        public Host() : this(null)
        {
        }

        /// <summary>
        /// Starts the stand-in, lets seed write rows before the host loads them, then starts the
        /// host and waits until it has opened its Web API.
        /// </summary>
        protected Host(Action<Host> seed)
        {
            Directory.CreateDirectory(Dir);
            foreach (var file in Directory.GetFiles(Bin))
                File.Copy(file, Path.Combine(Dir, Path.GetFileName(file)));
            StartSql();
            seed?.Invoke(this);
            string config = Path.Combine(Dir, "SYLERO.CarManager.ServiceHost.Start.exe.config");
            File.WriteAllText(config, File.ReadAllText(config)
                .Replace("127.0.0.1,1433", "127.0.0.1," + SqlPort)
                .Replace("key=\"Port\" value=\"8080\"", "key=\"Port\" value=\"" + Port + "\""));
            start = Mono(Path.Combine(Dir, "SYLERO.CarManager.ServiceHost.Start.exe"));
            Until(() => File.ReadAllText(config).Contains("key=\"IsServiceStart\" value=\"1\""), "the host to open its Web API");
        }

        public string Url(string pathAndQuery)
        {
            return string.Format("http://{0}:{1}/api/{2}", Ip, Port, pathAndQuery);
        }

        public JObject Get(string pathAndQuery)
        {
            return JObject.Parse(Http.GetStringAsync(Url(pathAndQuery)).Result);
        }

        public JObject Post(string path, object body)
        {
            var content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            return JObject.Parse(Http.PostAsync(Url(path), content).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Logs in through api/User/GetTokenTimespan and api/User/Login as a client does, with the
        /// login token "SYLERO.&lt;ticks&gt;" encrypted with the key the host names; returns the
        /// whole answer, its Message being the session token.
        /// </summary>
        public JObject Login(string userName, string passWord)
        {
            long ticks = long.Parse(Http.GetStringAsync(Url("User/GetTokenTimespan")).Result);
            return Post("User/Login", new { Token = Encrypt("SYLERO." + ticks, "CHANGEME"), Data = new { UserName = userName, PassWord = passWord, ExtendEx = "127.0.0.1" } });
        }

        /// <summary>
        /// What a client does to make a text that Md5Helper.DecryptString reads.
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            using (var md5 = MD5.Create())
            using (var aes = Aes.Create())
            {
                byte[] k = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor(k, k).TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// A connection to the stand-in's database, for seeding and checking rows.
        /// </summary>
        public System.Data.SqlClient.SqlConnection Db()
        {
            return new System.Data.SqlClient.SqlConnection(string.Format(
                "Data Source=127.0.0.1,{0};Initial Catalog=SYLEROCarManager;User ID=sa;Password=", SqlPort));
        }

        public string Log()
        {
            var dir = Path.Combine(Dir, "Log");
            return Directory.Exists(dir) ? string.Join("\n", Directory.GetFiles(dir).Select(File.ReadAllText)) : "";
        }

        public static Process Mono(string exe, params string[] args)
        {
            var psi = new ProcessStartInfo("mono", string.Join(" ", new[] { "\"" + exe + "\"" }.Concat(args)))
            {
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            var process = Process.Start(psi);
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            return process;
        }

        public static void Until(Func<bool> done, string what, int seconds = 60)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!done())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("waited for " + what);
                Thread.Sleep(200);
            }
        }

        private void StartSql()
        {
            sql = Mono(Path.Combine(Dir, "SqlServer.exe"), "--port", SqlPort.ToString(), "--user", "sa",
                "--schema", "\"" + Path.Combine(Root, "sql", "SYLEROCarManager.sql") + "\"", "--db", "\"" + Path.Combine(Dir, "SYLEROCarManager.db") + "\"");
            string line;
            while ((line = sql.StandardOutput.ReadLine()) != null && !line.Contains("listening"))
            {
            }
            Assert.NotNull(line);
        }

        private static int FreePort()
        {
            while (true)
            {
                var first = new TcpListener(IPAddress.Loopback, 0);
                first.Start();
                int port = ((IPEndPoint)first.LocalEndpoint).Port;
                first.Stop();
                try
                {
                    var next = new TcpListener(IPAddress.Loopback, port + 1);
                    next.Start();
                    next.Stop();
                    return port;
                }
                catch (SocketException)
                {
                }
            }
        }

        private static string FindRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "CarManager.slnx")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public void Dispose()
        {
            foreach (var process in new[] { start, sql })
            {
                try
                {
                    process?.Kill();
                    process?.WaitForExit(5000);
                }
                catch (InvalidOperationException)
                {
                }
            }
            try
            {
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// One host for the tests that only call its API.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<Host>
    {
    }
}
