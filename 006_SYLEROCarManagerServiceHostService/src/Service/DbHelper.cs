using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;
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

        /// <summary>
        /// The rows of a query, mapped to T.
        /// </summary>
        public static List<T> Query<T>(string sql, object param = null)
        {
            using (var conn = GetConnection())
            {
                return conn.Query<T>(sql, param).ToList();
            }
        }

        /// <summary>
        /// The first row of a query, or null.
        /// </summary>
        public static T QueryFirst<T>(string sql, object param = null)
        {
            return Query<T>(sql, param).FirstOrDefault();
        }

        /// <summary>
        /// The first column of the first row of a query, such as a COUNT(*).
        /// </summary>
        public static T Scalar<T>(string sql, object param = null)
        {
            using (var conn = GetConnection())
            {
                return conn.ExecuteScalar<T>(sql, param);
            }
        }

        /// <summary>
        /// Runs a statement (once per element where param is a list) and returns the rows it
        /// changed.
        /// </summary>
        public static int Execute(string sql, object param = null)
        {
            using (var conn = GetConnection())
            {
                return conn.Execute(sql, param);
            }
        }

        /// <summary>
        /// Runs an INSERT and returns the new row's id.
        /// </summary>
        public static int Insert(string sql, object param)
        {
            return Scalar<int>(sql + "; SELECT CAST(SCOPE_IDENTITY() AS INT)", param);
        }

        /// <summary>
        /// Runs work in one transaction, committed when work returns and rolled back when it throws.
        /// </summary>
        public static T InTransaction<T>(System.Func<IDbConnection, IDbTransaction, T> work)
        {
            using (var conn = GetConnection())
            {
                conn.Open();
                using (var transaction = conn.BeginTransaction())
                {
                    T result = work(conn, transaction);
                    transaction.Commit();
                    return result;
                }
            }
        }

        /// <summary>
        /// One page of rows (pageIndex counts from 1) and, in totalCount, the number of all rows
        /// that match. from, where and orderBy are SQL text; their values go in param.
        /// </summary>
        public static List<T> Page<T>(string select, string from, string where, string orderBy, object param, int pageIndex, int pageSize, out int totalCount)
        {
            var parameters = new DynamicParameters(param);
            parameters.Add("PageStart", (pageIndex - 1) * pageSize + 1);
            parameters.Add("PageEnd", pageIndex * pageSize);
            using (var conn = GetConnection())
            {
                totalCount = conn.ExecuteScalar<int>(string.Format("SELECT COUNT(*) FROM {0} WHERE {1}", from, where), parameters);
                return conn.Query<T>(string.Format(
                    "SELECT * FROM (SELECT ROW_NUMBER() OVER (ORDER BY {3}) AS RowNum, {0} FROM {1} WHERE {2}) AS t WHERE RowNum BETWEEN @PageStart AND @PageEnd ORDER BY RowNum",
                    select, from, where, orderBy), parameters).ToList();
            }
        }

        /// <summary>
        /// The LIKE pattern of a key word: rows that contain it, or every row for an empty one.
        /// </summary>
        public static string Like(string keyWord)
        {
            return "%" + (keyWord ?? "") + "%";
        }
    }
}
