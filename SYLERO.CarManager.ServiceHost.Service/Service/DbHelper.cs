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
        private const string NewId = "; SELECT CAST(SCOPE_IDENTITY() AS INT)";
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
            return Scalar<int>(sql + NewId, param);
        }

        /// <summary>
        /// Inserts a row of the given columns (a comma list) inside a transaction and returns its id.
        /// </summary>
        public static int Insert(IDbConnection conn, IDbTransaction transaction, string table, string columns, object param)
        {
            return conn.ExecuteScalar<int>(InsertSql(table, columns) + NewId, param, transaction);
        }

        /// <summary>
        /// "INSERT INTO table (A, B) VALUES (@A, @B)" for a comma list of columns.
        /// </summary>
        public static string InsertSql(string table, string columns)
        {
            return string.Format("INSERT INTO {0} ({1}) VALUES ({2})", table, columns, string.Join(", ", Split(columns).Select(c => "@" + c)));
        }

        /// <summary>
        /// "A = @A, B = @B" for an UPDATE of a comma list of columns.
        /// </summary>
        public static string SetSql(string columns)
        {
            return string.Join(", ", Split(columns).Select(c => c + " = @" + c));
        }

        /// <summary>
        /// A record's members as parameters, a DateTime the client left unset (MinValue, which SQL
        /// Server's DATETIME cannot hold) as NULL, then the members of extra (link ids and the like).
        /// </summary>
        public static DynamicParameters Params(object record, object extra = null)
        {
            var parameters = new DynamicParameters(record);
            foreach (var property in record.GetType().GetProperties())
            {
                if (property.PropertyType == typeof(System.DateTime) && (System.DateTime)property.GetValue(record, null) == System.DateTime.MinValue)
                    parameters.Add(property.Name, null, DbType.DateTime);
            }
            if (extra != null)
            {
                foreach (var property in extra.GetType().GetProperties())
                    parameters.Add(property.Name, property.GetValue(extra, null));
            }
            return parameters;
        }

        private static IEnumerable<string> Split(string columns)
        {
            return columns.Split(',').Select(c => c.Trim());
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
