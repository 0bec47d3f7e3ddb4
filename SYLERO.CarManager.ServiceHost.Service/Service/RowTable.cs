using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dapper;

namespace SYLERO.CarManager.ServiceHost.Service
{
    /// <summary>
    /// A table of the configuration and repair records: its columns (named as the properties of
    /// the Model class it stores), the column that links a row to its parent row, the IsHistory
    /// pair of history copies, and the tables below it. Writes take every value as a parameter;
    /// a DateTime the client left unset (DateTime.MinValue) is stored as NULL.
    /// </summary>
    internal class RowTable
    {
        public readonly string Name;
        public readonly string Parent;
        public readonly string Select;
        public readonly List<RowTable> Children = new List<RowTable>();
        private readonly string history;
        private readonly string insertColumns;
        private readonly string update;

        public RowTable(string name, string parent, string history, string columns, string select = null, params RowTable[] children)
        {
            Name = name;
            Parent = parent;
            this.history = history;
            var all = new List<string>();
            if (parent != null) all.Add(parent);
            if (history != null) all.AddRange(new[] { "IsHistory", history });
            all.Add(columns);
            insertColumns = string.Join(", ", all);
            update = string.Format("UPDATE {0} SET {1} WHERE Id = @Id", name, DbHelper.SetSql(columns));
            Select = select ?? "SELECT x.* FROM " + name + " x";
            Children.AddRange(children);
        }

        public static int Id(object item)
        {
            return (int)item.GetType().GetProperty("Id").GetValue(item);
        }

        /// <summary>
        /// Inserts item under parentId (a history copy of the row historyId when isHistory);
        /// returns the new id.
        /// </summary>
        public int Insert(IDbConnection conn, IDbTransaction transaction, object item, int parentId = 0, bool isHistory = false, int historyId = 0)
        {
            var param = DbHelper.Params(item);
            if (Parent != null) param.Add(Parent, parentId);
            if (history != null)
            {
                param.Add("IsHistory", isHistory);
                param.Add(history, historyId);
            }
            return DbHelper.Insert(conn, transaction, Name, insertColumns, param);
        }

        /// <summary>
        /// Writes the columns of item to its row; returns the rows changed.
        /// </summary>
        public int Update(IDbConnection conn, IDbTransaction transaction, object item)
        {
            var param = DbHelper.Params(item);
            param.Add("Id", Id(item));
            return conn.Execute(update, param, transaction);
        }

        /// <summary>
        /// The rows under parentId, in the order they were written.
        /// </summary>
        public List<T> Rows<T>(IDbConnection conn, IDbTransaction transaction, int parentId)
        {
            return conn.Query<T>(Select + " WHERE x." + Parent + " = @Id ORDER BY x.Id", new { Id = parentId }, transaction).ToList();
        }

        /// <summary>
        /// Deletes the rows ids with everything below them; returns the rows of this table deleted.
        /// </summary>
        public int Delete(IDbConnection conn, IDbTransaction transaction, IEnumerable<int> ids)
        {
            var list = ids.ToList();
            if (list.Count == 0) return 0;
            foreach (var child in Children)
            {
                child.Delete(conn, transaction, conn.Query<int>("SELECT Id FROM " + child.Name + " WHERE " + child.Parent + " IN @Ids", new { Ids = list }, transaction));
            }
            return conn.Execute("DELETE FROM " + Name + " WHERE Id IN @Ids", new { Ids = list }, transaction);
        }

        /// <summary>
        /// Makes the rows under parentId those of items: rows with an id are updated, the others
        /// inserted, rows no longer listed deleted. As a history copy every item is inserted,
        /// pointing at the row it copies. children saves what is below each item, given its id.
        /// </summary>
        public void Save<T>(IDbConnection conn, IDbTransaction transaction, IEnumerable<T> items, int parentId, bool isHistory, Action<T, int> children = null)
        {
            var kept = new List<int>();
            foreach (var item in items ?? new List<T>())
            {
                int id = Id(item);
                if (isHistory || id == 0 || Update(conn, transaction, item) == 0)
                    id = Insert(conn, transaction, item, parentId, isHistory, isHistory ? Id(item) : 0);
                kept.Add(id);
                children?.Invoke(item, id);
            }
            if (!isHistory)
            {
                Delete(conn, transaction, conn.Query<int>("SELECT Id FROM " + Name + " WHERE " + Parent + " = @ParentId AND Id NOT IN @Kept",
                    new { ParentId = parentId, Kept = kept }, transaction));
            }
        }
    }
}
