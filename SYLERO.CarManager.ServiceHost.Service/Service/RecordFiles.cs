using System.Collections;
using System.Collections.Generic;
using Dapper;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// Records whose files are rows of a table of their own (checks, deliveries): a record and its
    /// files are written and deleted in one transaction. The file statements take the file rows as
    /// their parameters, the others the record (@Id).
    /// </summary>
    internal static class RecordFiles
    {
        /// <summary>
        /// Inserts the record, then the files that filesOf gives for its new id.
        /// </summary>
        public static bool Add(string insert, object record, string insertFile, System.Func<int, IEnumerable> filesOf)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                int id = conn.ExecuteScalar<int>(insert + "; SELECT CAST(SCOPE_IDENTITY() AS INT)", record, transaction);
                conn.Execute(insertFile, filesOf(id), transaction);
                return id > 0;
            });
        }

        /// <summary>
        /// Updates the record and, when it exists, replaces the files deleteFiles removes with the
        /// given ones; false when no record has the Id.
        /// </summary>
        public static bool Modify(string update, object record, string deleteFiles, string insertFile, IEnumerable files)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                if (conn.Execute(update, record, transaction) == 0)
                    return false;
                conn.Execute(deleteFiles, record, transaction);
                conn.Execute(insertFile, files, transaction);
                return true;
            });
        }

        /// <summary>
        /// Deletes the records with their files; true when every record was there.
        /// </summary>
        public static bool Delete<T>(string deleteFiles, string delete, List<T> records)
        {
            return DbHelper.InTransaction((conn, transaction) =>
            {
                conn.Execute(deleteFiles, records, transaction);
                return conn.Execute(delete, records, transaction) == records.Count;
            });
        }
    }
}
