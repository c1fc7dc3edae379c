// Stand-in for System.Data.SqlServerCe (SQL Server Compact), which is Windows-only and can't be had here.
// It holds only the members the code calls and hands each one on to SQLite (System.Data.SQLite).
// The SQL Server Compact forms that the given SQL uses are run on SQLite: TOP n becomes LIMIT n,
// DELETE without FROM gets it, GETDATE, DATEADD, DATEDIFF, CHARINDEX and LEN are SQL functions,
// and INFORMATION_SCHEMA.COLUMNS (TABLE_NAME, COLUMN_NAME) is read from SQLite's own catalogue.
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        internal readonly SQLiteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            // SQL Server Compact keywords other than the file mean nothing to SQLite; a missing file is an error, as in SQL Server Compact.
            var given = new SQLiteConnectionStringBuilder(connectionString);
            var builder = new SQLiteConnectionStringBuilder { DataSource = given.DataSource, FailIfMissing = true };
            Inner = new SQLiteConnection(builder.ConnectionString);
        }

        public ConnectionState State { get { return Inner.State; } }

        public void Open()
        {
            Inner.Open();
            SqlCeFunctions.Bind(Inner);
        }

        public void Close() { Inner.Close(); }

        public SqlCeCommand CreateCommand() { return new SqlCeCommand(this); }

        public void Dispose() { Inner.Dispose(); }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        private readonly SqlCeConnection connection;

        internal SqlCeCommand(SqlCeConnection connection)
        {
            this.connection = connection;
            Parameters = new SqlCeParameterCollection();
        }

        public string CommandText { get; set; }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (var command = ToSQLite()) return command.ExecuteNonQuery();
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(ToSQLite().ExecuteReader());
        }

        internal SQLiteCommand ToSQLite()
        {
            var command = new SQLiteCommand(SqlCeFunctions.Translate(CommandText), connection.Inner);
            foreach (var parameter in Parameters.Items) command.Parameters.AddWithValue(parameter.Key, parameter.Value);
            return command;
        }

        public void Dispose() { }
    }

    public sealed class SqlCeParameterCollection
    {
        internal readonly List<KeyValuePair<string, object>> Items = new List<KeyValuePair<string, object>>();

        public void AddWithValue(string parameterName, object value)
        {
            Items.Add(new KeyValuePair<string, object>(parameterName, value ?? DBNull.Value));
        }
    }

    public sealed class SqlCeDataReader : IDisposable
    {
        private readonly SQLiteDataReader inner;

        internal SqlCeDataReader(SQLiteDataReader inner) { this.inner = inner; }

        public bool Read() { return inner.Read(); }

        public object this[int index] { get { return inner[index]; } }

        public object this[string name] { get { return inner[name]; } }

        public void Dispose() { inner.Dispose(); }
    }

    public sealed class SqlCeDataAdapter : IDisposable
    {
        public SqlCeCommand SelectCommand { get; set; }

        public int Fill(DataSet dataSet, string srcTable)
        {
            using (var adapter = new SQLiteDataAdapter(SelectCommand.ToSQLite())) return adapter.Fill(dataSet, srcTable);
        }

        public void Dispose() { }
    }

    /// <summary>
    /// The SQL Server Compact forms of the given SQL, on SQLite.
    /// </summary>
    internal static class SqlCeFunctions
    {
        private static readonly DateTime SqlZeroDate = new DateTime(1900, 1, 1);

        internal static string Translate(string sql)
        {
            // SELECT TOP n ... : the limit goes at the end of the same SELECT, found by balancing brackets.
            Match top;
            while ((top = Regex.Match(sql, @"\bSELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase)).Success)
            {
                int depth = 0, end = top.Index + top.Length;
                for (; end < sql.Length; end++)
                {
                    if (sql[end] == '(') depth++;
                    else if (sql[end] == ')' && depth-- == 0) break;
                }
                sql = sql.Substring(0, top.Index) + "SELECT " + sql.Substring(top.Index + top.Length, end - top.Index - top.Length).TrimEnd()
                    + " LIMIT " + top.Groups[1].Value + " " + sql.Substring(end);
            }
            sql = Regex.Replace(sql, @"^\s*DELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.COLUMNS\b", "(SELECT m.name AS TABLE_NAME, p.name AS COLUMN_NAME FROM sqlite_master AS m JOIN pragma_table_info(m.name) AS p WHERE m.type = 'table')", RegexOptions.IgnoreCase);
            // The date part is a bare word in SQL Server Compact; SQLite takes it as a string.
            return Regex.Replace(sql, @"\b(DATEADD|DATEDIFF)\s*\(\s*(\w+)\s*,", "$1('$2',", RegexOptions.IgnoreCase);
        }

        internal static void Bind(SQLiteConnection connection)
        {
            connection.BindFunction(new SQLiteFunctionAttribute("GETDATE", 0, FunctionType.Scalar), new Scalar(a => DateTime.Now));
            connection.BindFunction(new SQLiteFunctionAttribute("DATEADD", 3, FunctionType.Scalar), new Scalar(a => Add(Convert.ToString(a[0]), Convert.ToInt32(a[1]), ToDate(a[2]))));
            connection.BindFunction(new SQLiteFunctionAttribute("DATEDIFF", 3, FunctionType.Scalar), new Scalar(a => Difference(Convert.ToString(a[0]), ToDate(a[1]), ToDate(a[2]))));
            connection.BindFunction(new SQLiteFunctionAttribute("CHARINDEX", 2, FunctionType.Scalar), new Scalar(a => Convert.ToString(a[1]).IndexOf(Convert.ToString(a[0]), StringComparison.OrdinalIgnoreCase) + 1));
            connection.BindFunction(new SQLiteFunctionAttribute("LEN", 1, FunctionType.Scalar), new Scalar(a => a[0] is DBNull ? (object)DBNull.Value : Convert.ToString(a[0]).TrimEnd(' ').Length));
        }

        /// <summary>
        /// A date is a DATETIME text, or a number of days from 1900-01-01 as in SQL Server.
        /// </summary>
        private static DateTime ToDate(object value)
        {
            if (value is DateTime) return (DateTime)value;
            if (value is long || value is int || value is double) return SqlZeroDate.AddDays(Convert.ToDouble(value));
            return DateTime.Parse(Convert.ToString(value), CultureInfo.InvariantCulture);
        }

        private static DateTime Add(string part, int number, DateTime date)
        {
            switch (part.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return date.AddYears(number);
                case "month": case "mm": case "m": return date.AddMonths(number);
                case "day": case "dd": case "d": return date.AddDays(number);
                case "week": case "wk": case "ww": return date.AddDays(7 * number);
                case "hour": case "hh": return date.AddHours(number);
                case "minute": case "mi": case "n": return date.AddMinutes(number);
                case "second": case "ss": case "s": return date.AddSeconds(number);
                default: throw new ArgumentException("DATEADD: unknown date part " + part);
            }
        }

        private static long Difference(string part, DateTime from, DateTime to)
        {
            switch (part.ToLowerInvariant())
            {
                case "year": case "yy": case "yyyy": return to.Year - from.Year;
                case "month": case "mm": case "m": return (to.Year - from.Year) * 12 + to.Month - from.Month;
                case "day": case "dd": case "d": return (long)(to.Date - from.Date).TotalDays;
                case "hour": case "hh": return (long)(to - from).TotalHours;
                case "minute": case "mi": case "n": return (long)(to - from).TotalMinutes;
                case "second": case "ss": case "s": return (long)(to - from).TotalSeconds;
                default: throw new ArgumentException("DATEDIFF: unknown date part " + part);
            }
        }

        private sealed class Scalar : SQLiteFunction
        {
            private readonly Func<object[], object> body;

            internal Scalar(Func<object[], object> body) { this.body = body; }

            public override object Invoke(object[] args) { return body(args); }
        }
    }
}
