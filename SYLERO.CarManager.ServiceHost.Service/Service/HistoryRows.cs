using System.Collections.Generic;
using Dapper;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Tables whose records keep their earlier versions (documents, software): a current row has
    /// IsHistory = 0 and IsDelete = 0; a history row has IsHistory = 1 and, in its link column,
    /// the id of the record it was a version of.
    /// </summary>
    internal static class HistoryRows
    {
        private const string CurrentRow = " WHERE Id = @Id AND IsHistory = 0 AND IsDelete = 0";

        /// <summary>
        /// Copies the current row into a history row, then updates it with set; false when no
        /// current row has the record's Id.
        /// </summary>
        public static bool Modify(string table, string fields, string linkColumn, string set, object record)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                conn.Execute("INSERT INTO " + table + " (" + fields + ", IsDelete, IsHistory, " + linkColumn + ") SELECT " + fields + ", IsDelete, 1, Id FROM " + table + CurrentRow, record, transaction);
                return conn.Execute("UPDATE " + table + " SET " + set + CurrentRow, record, transaction) > 0;
            });
        }

        /// <summary>
        /// Marks every record deleted, or none when one is not a current row.
        /// </summary>
        public static bool Delete<T>(string table, List<T> records)
        {
            return DbHelper.InTransaction((conn, transaction) =>
                conn.Execute("UPDATE " + table + " SET IsDelete = 1" + CurrentRow, records, transaction) == records.Count);
        }
    }
}
