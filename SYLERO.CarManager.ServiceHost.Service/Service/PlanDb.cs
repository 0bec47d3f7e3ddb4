using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// The lists of rows below a plan or purchase-plan record.
    /// </summary>
    internal static class PlanDb
    {
        /// <summary>
        /// Inserts every record of a list, each after setParent has set its parent's id.
        /// </summary>
        public static void InsertAll<T>(IDbConnection conn, IDbTransaction tx, string table, string columns, IEnumerable<T> records, Action<T> setParent)
        {
            foreach (var record in records ?? Enumerable.Empty<T>())
            {
                setParent(record);
                DbHelper.Insert(conn, tx, table, columns, DbHelper.Params(record));
            }
        }
    }
}
