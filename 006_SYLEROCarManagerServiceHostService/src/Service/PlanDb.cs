using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Inserts of the plan and purchase-plan records, whose DateTime members a client may leave
    /// unset (DateTime.MinValue, which a DATETIME column cannot hold: it is stored as NULL).
    /// </summary>
    internal static class PlanDb
    {
        /// <summary>
        /// The record's simple members as parameters, an unset DateTime as NULL.
        /// </summary>
        public static DynamicParameters Params(object record)
        {
            var parameters = new DynamicParameters();
            foreach (var property in record.GetType().GetProperties())
            {
                var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (!(type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)))
                    continue;
                object value = property.GetValue(record);
                if (value is DateTime && (DateTime)value == DateTime.MinValue)
                    value = null;
                else if (type.IsEnum && value != null)
                    value = Convert.ToInt32(value);
                parameters.Add(property.Name, value, type == typeof(DateTime) ? DbType.DateTime : (DbType?)null);
            }
            return parameters;
        }

        /// <summary>
        /// Inserts the record into table (columns: a comma list of its members and of extra's) and
        /// returns the new id.
        /// </summary>
        public static int Insert(IDbConnection conn, IDbTransaction tx, string table, string columns, object record, object extra = null)
        {
            string values = string.Join(", ", columns.Split(',').Select(c => "@" + c.Trim()));
            var parameters = Params(record);
            parameters.AddDynamicParams(extra);
            return conn.ExecuteScalar<int>(string.Format("INSERT INTO {0} ({1}) VALUES ({2}); SELECT CAST(SCOPE_IDENTITY() AS INT)", table, columns, values), parameters, tx);
        }

        /// <summary>
        /// Inserts every record of a list, each after setParent has set its parent's id.
        /// </summary>
        public static void InsertAll<T>(IDbConnection conn, IDbTransaction tx, string table, string columns, IEnumerable<T> records, Action<T> setParent)
        {
            foreach (var record in records ?? Enumerable.Empty<T>())
            {
                setParent(record);
                Insert(conn, tx, table, columns, record);
            }
        }

        /// <summary>
        /// "A = @A, B = @B" for an UPDATE of the given columns.
        /// </summary>
        public static string Set(string columns)
        {
            return string.Join(", ", columns.Split(',').Select(c => c.Trim() + " = @" + c.Trim()));
        }
    }
}
