using System;
using System.Configuration;
using System.IO;

namespace SYLERO.CarManager.ServiceHost.Common.Helpers
{
    /// <summary>
    /// Settings of the running exe, its folder and the operation log.
    /// </summary>
    public class CommonHelper
    {
        private static readonly CommonHelper instance = new CommonHelper();
        private static readonly object locker = new object();

        public static CommonHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Reads an appSetting of the running exe's config file; null when it is missing.
        /// </summary>
        public string GetServiceConfig(string key)
        {
            lock (locker)
            {
                var setting = Open().AppSettings.Settings[key];
                return setting == null ? null : setting.Value;
            }
        }

        /// <summary>
        /// Writes an appSetting into the running exe's config file.
        /// </summary>
        public void SetServiceConfig(string key, string value)
        {
            lock (locker)
            {
                var config = Open();
                if (config.AppSettings.Settings[key] == null)
                    config.AppSettings.Settings.Add(key, value);
                else
                    config.AppSettings.Settings[key].Value = value;
                config.Save(ConfigurationSaveMode.Modified);
            }
        }

        /// <summary>
        /// The exe's folder, ending with a separator.
        /// </summary>
        public string GetCurrentDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Records an operation in the daily operation log beside the exe.
        /// </summary>
        public void WritLogs(string message)
        {
            lock (locker)
            {
                string dir = Path.Combine(GetCurrentDirectory(), "Log");
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, "Operation" + DateTime.Now.ToString("yyyy-MM-dd") + ".log"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}{2}", DateTime.Now, message, Environment.NewLine));
            }
        }

        private static Configuration Open()
        {
            return ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }
    }
}
