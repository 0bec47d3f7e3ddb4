using System.Data;
using System.Data.SqlClient;
using SYLERO.CarManager.ServiceHost.Common.Helpers;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// The services' connection to catalog SYLEROCarManager, built from the same settings as
    /// Program's connection check: SqlSource, SqlUser and the encrypted SqlPassword.
    /// </summary>
    internal static class DbHelper
    {
        private static string connectionString;

        public static IDbConnection GetConnection()
        {
            if (connectionString == null)
            {
                string password = "";
                if (!string.IsNullOrEmpty(CommonHelper.Instance.GetServiceConfig("SqlPassword")))
                {
                    password = Md5Helper.Instance.DecryptString(CommonHelper.Instance.GetServiceConfig("SqlPassword"), "<sql-password-key>");
                }
                connectionString = new SqlConnectionStringBuilder
                {
                    DataSource = CommonHelper.Instance.GetServiceConfig("SqlSource") ?? string.Empty,
                    InitialCatalog = "SYLEROCarManager",
                    UserID = CommonHelper.Instance.GetServiceConfig("SqlUser") ?? string.Empty,
                    Password = password
                }.ConnectionString;
            }
            return new SqlConnection(connectionString);
        }
    }
}
