// Stand-in for SQL Server written for this project: runs the T-SQL it receives in SQLite (Mono.Data.Sqlite), after a few rewrites.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// The database file: made anew at start, then one SqlSession per client connection.
    sealed class SqliteBackend
    {
        readonly string connectionString;

        /// <summary>
        /// Deletes any existing database file and its journal, WAL and shared-memory files, so
        /// every start begins with an empty database, whereas SQL Server keeps its databases across
        /// restarts.
        /// </summary>
        public SqliteBackend(string file)
        {
            foreach (string f in new[] { file, file + "-journal", file + "-wal", file + "-shm" })
                if (File.Exists(f)) File.Delete(f);
            connectionString = "Data Source=" + file + ";Version=3";
        }

        public SqlSession Open() { return new SqlSession(new SqliteConnection(connectionString)); }

        public void LoadSchema(string path)
        {
            using (var s = Open())
            {
                s.Execute("PRAGMA journal_mode=WAL");
                if (!File.Exists(path))
                {
                    Console.Error.WriteLine("SqlServer stand-in: schema file " + path + " not found; the database starts empty.");
                    return;
                }
                string text = Regex.Replace(File.ReadAllText(path), @"^\s*GO\s*$", ";", RegexOptions.Multiline | RegexOptions.IgnoreCase);
                s.Execute("BEGIN");
                foreach (var st in Sql.Split(text))
                {
                    // CREATE DATABASE statements are skipped and every table goes into the one
                    // SQLite file, so objects meant for separate databases share one namespace,
                    // unlike SQL Server, which keeps databases apart.
                    if (Sql.Ignored(st) || Regex.IsMatch(st.Text, @"^CREATE\s+DATABASE\b", RegexOptions.IgnoreCase)) continue;
                    try { s.Execute(st.Text); }
                    catch (Exception e) { throw new Exception("schema statement failed: " + SqlSession.Message(e) + "\n" + st.Text); }
                }
                s.Execute("COMMIT");
            }
        }
    }

    /// One SQLite connection serving one client connection.
    sealed class SqlSession : IDisposable
    {
        static readonly object WriteGate = new object(); // statements outside a transaction run one at a time
        static long lastTxId;
        readonly SqliteConnection conn;
        bool inTransaction;
        public long TxId;

        public SqlSession(SqliteConnection connection)
        {
            conn = connection;
            conn.Open();
            Execute("PRAGMA busy_timeout=10000");
            Execute("PRAGMA foreign_keys=ON");
        }

        public void Execute(string sql) { using (var cmd = new SqliteCommand(sql, conn)) cmd.ExecuteNonQuery(); }

        public void Begin()
        {
            if (inTransaction) throw new TdsError(50000, "A transaction is already open on this connection (the stand-in has no nested transactions).");
            Execute("BEGIN IMMEDIATE"); // take the write lock now: no deadlock on a later upgrade
            inTransaction = true;
            TxId = Interlocked.Increment(ref lastTxId);
        }

        public void Commit()
        {
            if (!inTransaction) throw new TdsError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            Execute("COMMIT");
            inTransaction = false;
        }

        public void Rollback()
        {
            // A rollback with no open transaction is silently ignored here, whereas SQL Server
            // answers a ROLLBACK TRANSACTION without a BEGIN TRANSACTION with error 3903.
            if (!inTransaction) return;
            inTransaction = false;
            try { Execute("ROLLBACK"); } catch (SqliteException) { } // SQLite may have rolled back already
        }

        public void Dispose() { Rollback(); conn.Dispose(); }

        /// Runs a batch: each statement's results and DONE; on an error ERROR + DONE(error) and the rest is skipped.
        public void Run(string sql, Dictionary<string, object> parameters, TokenWriter w)
        {
            List<Statement> statements;
            try { statements = Sql.Split(sql); }
            catch (Exception e) { w.Error(102, 16, Message(e)); w.Done(0x02, 0, 0); return; }
            foreach (var st in statements)
            {
                long mark = w.Mark, done = w.LastDone;
                try
                {
                    if (Sql.Ignored(st)) { w.Done(0x01, 0, 0); continue; }
                    if (inTransaction) RunOne(st, parameters, w);
                    else lock (WriteGate) RunOne(st, parameters, w);
                }
                catch (Exception e)
                {
                    // The first failing statement loses its partial output and ends the whole
                    // batch; SQL Server goes on with the next statement after statement-level
                    // errors such as a UNIQUE or FOREIGN KEY violation.
                    w.Rewind(mark, done);
                    w.Error(ErrorNumber(e), 16, Message(e));
                    w.Done(0x02, 0, 0);
                    return;
                }
            }
            if (statements.Count == 0) w.Done(0, 0, 0);
        }

        void RunOne(Statement st, Dictionary<string, object> parameters, TokenWriter w)
        {
            using (var cmd = new SqliteCommand(st.Text, conn) { CommandTimeout = 10 }) // seconds a locked database is waited for
            {
                foreach (string name in st.Parameters)
                {
                    object v;
                    if (!parameters.TryGetValue(name, out v)) throw new TdsError(137, "Must declare the scalar variable \"@" + name + "\".");
                    cmd.Parameters.Add(new SqliteParameter("@" + name, Conv.ToSqlite(v)));
                }
                using (var r = cmd.ExecuteReader())
                {
                    if (r.FieldCount == 0)
                    {
                        int command = st.Keyword == "INSERT" ? 0xC3 : st.Keyword == "DELETE" ? 0xC4 : st.Keyword == "UPDATE" ? 0xC5 : 0;
                        if (command != 0) w.Done(0x11, command, Math.Max(0, r.RecordsAffected));
                        else w.Done(0x01, 0, 0);
                        return;
                    }
                    var rows = new List<object[]>();
                    while (r.Read())
                    {
                        var row = new object[r.FieldCount];
                        for (int i = 0; i < row.Length; i++) row[i] = r.GetValue(i);
                        rows.Add(row);
                    }
                    var cols = new List<Column>();
                    // Column types come from SQLite's declared type or from the values returned,
                    // so an expression column can change type between calls, for example from int
                    // to bigint once one value passes int.MaxValue; SQL Server fixes a result's
                    // types from the query itself.
                    for (int i = 0; i < r.FieldCount; i++) cols.Add(Typing.Infer(r.GetName(i), r.GetDataTypeName(i), rows, i));
                    w.ColMetadata(cols);
                    foreach (var row in rows) w.Row(cols, row);
                    w.Done(0x11, 0xC1, rows.Count);
                }
            }
        }

        public static string Message(Exception e)
        {
            return Regex.Replace(e.Message.Trim(), @"\s*[\r\n]+\s*", ": ");
        }

        static int ErrorNumber(Exception e)
        {
            if (e is TdsError) return ((TdsError)e).Number;
            string m = e.Message;
            if (m.Contains("UNIQUE constraint failed")) return 2627;
            if (m.Contains("FOREIGN KEY constraint failed")) return 547;
            if (m.Contains("NOT NULL constraint failed")) return 515;
            if (m.Contains("no such table")) return 208;
            if (m.Contains("no such column")) return 207;
            if (m.Contains("syntax error")) return 102;
            if (m.Contains("database is locked")) return 1222;
            return 50000;
        }
    }

    sealed class Statement
    {
        public string Text, Keyword;
        public List<string> Parameters = new List<string>();
    }

    /// Splits a T-SQL batch into statements and rewrites the T-SQL that SQLite lacks.
    static class Sql
    {
        const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        static readonly Regex[] Patterns =
        {
            new Regex(@"\b(?:BIG)?INT\s+IDENTITY\s*(?:\(\s*\d+\s*,\s*\d+\s*\))?(?:\s+NOT\s+NULL)?\s+PRIMARY\s+KEY(?:\s+(?:NON)?CLUSTERED)?", I),
            new Regex(@"\(\s*MAX\s*\)", I),
            new Regex(@"\bSCOPE_IDENTITY\s*\(\s*\)|@@IDENTITY\b", I),
            new Regex(@"@@ROWCOUNT\b", I),
            new Regex(@"\bGETDATE\s*\(\s*\)", I),
            new Regex(@"\bdbo\s*\.\s*", I),
        };
        static readonly string[] Replacements =
        {
            "INTEGER PRIMARY KEY AUTOINCREMENT", "", "last_insert_rowid()", "changes()", "(datetime('now','localtime'))", "",
        };
        static readonly Regex Parameter = new Regex(@"(?<![\w@$#])@([A-Za-z_#][\w@$#]*)");

        /// Statements SQL Server accepts that mean nothing here (SET NOCOUNT ON, USE db, ...).
        public static bool Ignored(Statement st) { return st.Keyword == "SET" || st.Keyword == "USE"; }

        public static List<Statement> Split(string sql)
        {
            var list = new List<Statement>();
            var text = new StringBuilder();
            var code = new StringBuilder();
            var st = new Statement();
            Action flush = () =>
            {
                string c = code.ToString();
                for (int k = 0; k < Patterns.Length; k++) c = Patterns[k].Replace(c, Replacements[k]);
                foreach (Match m in Parameter.Matches(c))
                    if (!st.Parameters.Exists(p => p.Equals(m.Groups[1].Value, StringComparison.OrdinalIgnoreCase))) st.Parameters.Add(m.Groups[1].Value);
                text.Append(c);
                code.Clear();
            };
            Action end = () =>
            {
                flush();
                st.Text = text.ToString().Trim();
                if (st.Text.Length > 0)
                {
                    st.Keyword = Regex.Match(st.Text, @"^\w*").Value.ToUpperInvariant();
                    list.Add(st);
                }
                st = new Statement();
                text.Clear();
            };
            for (int i = 0; i < sql.Length;)
            {
                char ch = sql[i], next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                if (ch == '\'' || ch == '"' || ch == '[')
                {
                    int n = code.Length; // N'...' -> '...'
                    if (ch == '\'' && n > 0 && (code[n - 1] == 'N' || code[n - 1] == 'n') && (n == 1 || !IsWordChar(code[n - 2]))) code.Length--;
                    flush();
                    int j = EndOfQuoted(sql, i, ch == '[' ? ']' : ch);
                    string quoted = sql.Substring(i, j - i);
                    if (ch == '[' && quoted.Equals("[dbo]", StringComparison.OrdinalIgnoreCase) && j < sql.Length && sql[j] == '.') j++;
                    else text.Append(quoted);
                    i = j;
                }
                else if (ch == '-' && next == '-')
                {
                    while (i < sql.Length && sql[i] != '\n') i++;
                    code.Append(' ');
                }
                else if (ch == '/' && next == '*')
                {
                    int j = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = j < 0 ? sql.Length : j + 2;
                    code.Append(' ');
                }
                else if (ch == ';') { end(); i++; }
                else { code.Append(ch); i++; }
            }
            end();
            return list;
        }

        static bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$'; }

        static int EndOfQuoted(string s, int start, char close)
        {
            for (int i = start + 1; i < s.Length; i++)
            {
                if (s[i] != close) continue;
                if (i + 1 < s.Length && s[i + 1] == close) { i++; continue; } // doubled quote inside
                return i + 1;
            }
            throw new TdsError(105, "Unclosed quotation mark in the statement.");
        }
    }

    /// Gives each result column a TDS type: from its declared SQLite type, else from its values.
    static class Typing
    {
        static readonly Regex Declared = new Regex(@"^\s*(\w+)\s*(?:\(\s*(\d+)\s*(?:,\s*(\d+)\s*)?\))?", RegexOptions.CultureInvariant);

        public static Column Infer(string name, string declared, List<object[]> rows, int i)
        {
            var c = new Column { Name = name };
            Match m = Declared.Match(declared ?? "");
            int a = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : -1, b = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : -1;
            switch (m.Groups[1].Value.ToUpperInvariant())
            {
                case "INT": case "INTEGER": case "SMALLINT": case "TINYINT": c.Kind = ColKind.Int; break;
                case "BIGINT": c.Kind = ColKind.BigInt; break;
                case "BIT": case "BOOLEAN": c.Kind = ColKind.Bit; break;
                case "FLOAT": case "REAL": case "DOUBLE": c.Kind = ColKind.Float; break;
                case "DATETIME": case "DATETIME2": case "SMALLDATETIME": case "DATE": c.Kind = ColKind.DateTime; break;
                // Precision is capped at 28, where SQL Server allows DECIMAL and NUMERIC up to 38.
                case "DECIMAL": case "NUMERIC": c.Kind = ColKind.Decimal; c.Precision = (byte)(a > 0 ? Math.Min(a, 28) : 18); c.Scale = (byte)(b > 0 ? b : 0); break;
                case "MONEY": c.Kind = ColKind.Decimal; c.Precision = 19; c.Scale = 4; break;
                case "NVARCHAR": case "VARCHAR": case "NCHAR": case "CHAR":
                    c.Kind = a > 0 && a <= 4000 ? ColKind.NVarChar : ColKind.NVarCharMax; c.MaxChars = a; break;
                case "TEXT": case "NTEXT": c.Kind = ColKind.NVarCharMax; break;
                case "BLOB": case "VARBINARY": case "BINARY": case "IMAGE": c.Kind = ColKind.VarBinaryMax; break;
                default: return FromValues(c, rows, i);
            }
            foreach (var row in rows) // values that do not fit the declared type: type by the values instead
                if (!Fits(c, row[i])) return c.Kind == ColKind.NVarChar ? new Column { Name = name, Kind = ColKind.NVarCharMax } : FromValues(c, rows, i);
            return c;
        }

        static bool Fits(Column c, object v)
        {
            if (v == null || v is DBNull) return true;
            try
            {
                switch (c.Kind)
                {
                    case ColKind.Int: long n = Conv.ToLong(v); return n >= int.MinValue && n <= int.MaxValue;
                    case ColKind.BigInt: case ColKind.Bit: Conv.ToLong(v); return true;
                    case ColKind.Float: Conv.ToDouble(v); return true;
                    case ColKind.DateTime: Conv.ToDate(v); return true;
                    case ColKind.Decimal: Conv.ToDecimal(v); return true;
                    case ColKind.NVarChar: return Conv.ToText(v).Length <= c.MaxChars;
                    default: return true;
                }
            }
            catch (Exception) { return false; }
        }

        static Column FromValues(Column c, List<object[]> rows, int i)
        {
            bool anyInt = false, big = false, anyReal = false, anyText = false, anyBlob = false, allDates = true;
            foreach (var row in rows)
            {
                object v = row[i];
                if (v == null || v is DBNull) continue;
                if (v is long || v is int || v is short || v is byte || v is bool)
                {
                    anyInt = true;
                    long n = Conv.ToLong(v);
                    big |= n < int.MinValue || n > int.MaxValue;
                }
                else if (v is double || v is float || v is decimal) anyReal = true;
                else if (v is byte[]) anyBlob = true;
                else if (v is DateTime) anyText = true;
                else { anyText = true; allDates &= Conv.IsDateText(v.ToString()); }
            }
            c.Kind = anyBlob ? ColKind.VarBinaryMax
                : anyText ? (allDates && !anyInt && !anyReal ? ColKind.DateTime : ColKind.NVarCharMax)
                : anyReal ? ColKind.Float
                : anyInt ? (big ? ColKind.BigInt : ColKind.Int)
                : ColKind.NVarCharMax;
            return c;
        }
    }

    /// Value conversions between what SQLite gives or takes and what TDS carries.
    static class Conv
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly string[] DateFormats =
        {
            "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-ddTHH:mm:ss",
        };

        public static bool IsDateText(string s)
        {
            DateTime d;
            return DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out d);
        }

        /// A parameter value as SQLite should store it: integers, reals, text (dates as yyyy-MM-dd HH:mm:ss.fff), blobs.
        public static object ToSqlite(object v)
        {
            if (v == null) return DBNull.Value;
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is byte || v is short || v is int) return Convert.ToInt64(v, Inv);
            if (v is float) return Convert.ToDouble(v, Inv);
            if (v is decimal) // REAL when that is exact (compares right against expressions too), else text
            {
                decimal m = (decimal)v;
                double d = (double)m;
                return (decimal)d == m ? (object)d : m.ToString(Inv);
            }
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
            if (v is DateTimeOffset) return ((DateTimeOffset)v).ToString("yyyy-MM-dd HH:mm:ss.fffffff zzz", Inv);
            if (v is TimeSpan) return ((TimeSpan)v).ToString("c", Inv);
            if (v is Guid) return v.ToString().ToUpperInvariant();
            return v; // long, double, string, byte[]
        }

        public static long ToLong(object v)
        {
            if (v is string) return long.Parse((string)v, NumberStyles.Integer, Inv);
            if (v is double || v is float || v is decimal) return (long)Math.Round(Convert.ToDecimal(v, Inv));
            return Convert.ToInt64(v, Inv);
        }

        public static double ToDouble(object v) { return Convert.ToDouble(v, Inv); }

        public static decimal ToDecimal(object v)
        {
            if (v is string) return decimal.Parse((string)v, NumberStyles.Float, Inv);
            return Convert.ToDecimal(v, Inv);
        }

        public static DateTime ToDate(object v)
        {
            if (v is DateTime) return (DateTime)v;
            if (v is DateTimeOffset) return ((DateTimeOffset)v).DateTime;
            string s = v as string;
            DateTime d;
            if (s != null && DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out d)) return d;
            throw new FormatException("'" + v + "' is not a date");
        }

        public static string ToText(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
            if (v is double) return ((double)v).ToString("R", Inv);
            if (v is bool) return (bool)v ? "1" : "0";
            return Convert.ToString(v, Inv);
        }
    }
}
