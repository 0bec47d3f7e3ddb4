using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// The one shape of the type tables of documents, software, platform cars and systems
    /// (Id, TypeName), stored in the table named after T.
    /// </summary>
    internal static class TypeTable<T>
    {
        private static readonly string Table = typeof(T).Name;

        public static int Add(T type)
        {
            return DbHelper.Insert("INSERT INTO " + Table + " (TypeName) VALUES (@TypeName)", type);
        }

        public static bool Modify(T type)
        {
            return DbHelper.Execute("UPDATE " + Table + " SET TypeName = @TypeName WHERE Id = @Id", type) > 0;
        }

        /// <summary>
        /// Deletes every type, or none when one is missing or, given usedSql (a COUNT of the
        /// records of type @Id), still in use.
        /// </summary>
        public static bool Delete(List<T> types, string usedSql = null)
        {
            return DbHelper.InTransaction((conn, transaction) =>
                (usedSql == null || types.All(t => conn.ExecuteScalar<int>(usedSql, t, transaction) == 0))
                && conn.Execute("DELETE FROM " + Table + " WHERE Id = @Id", types, transaction) == types.Count);
        }

        public static List<T> GetAll()
        {
            return DbHelper.Query<T>("SELECT * FROM " + Table + " ORDER BY Id");
        }

        public static T GetById(int id)
        {
            return DbHelper.QueryFirst<T>("SELECT * FROM " + Table + " WHERE Id = @Id", new { Id = id });
        }

        public static bool IsHave(string typeName)
        {
            return DbHelper.Scalar<int>("SELECT COUNT(*) FROM " + Table + " WHERE TypeName = @TypeName", new { TypeName = typeName }) > 0;
        }
    }
}
