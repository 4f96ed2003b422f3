using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Matrix.Common.Db
{
    /// <summary>
    /// What DaoDatabase and AdoDatabase share: both stood over the Jet engine, which does not run
    /// here; both open the same SQLite file.
    /// </summary>
    public abstract class SqliteDatabase : IDatabase
    {
        private SqliteConnection connection;

        /// <param name="password">
        /// SQLite has no password: it is accepted and ignored, so the callers keep passing theirs.
        /// </param>
        protected SqliteDatabase(string filePath, string password, bool create)
        {
            FilePath = filePath;
            Create = create;
        }

        public string FilePath { get; }

        // A new file is made only by the schema code (MatrixDb.Create); everywhere else a missing
        // file is an error, as with Jet.
        private bool Create { get; }

        internal bool IsInTransaction { get; private set; }

        public void Open()
        {
            if (connection != null)
                return;

            // The callers build Windows paths; the native library does not see MONO_IOMAP.
            var path = Path.DirectorySeparatorChar == '/' ? FilePath.Replace('\\', '/') : FilePath;
            var builder = new SqliteConnectionStringBuilder
            {
                DataSource = path,
                Mode = Create ? SqliteOpenMode.ReadWriteCreate : SqliteOpenMode.ReadWrite,
                // Without pooling, Close releases the file, so it can be copied or moved.
                Pooling = false
            };
            var newConnection = new SqliteConnection(builder.ToString());
            try
            {
                newConnection.Open();
                // Reads the header, so a file that is not a database fails here, not later.
                using (var command = newConnection.CreateCommand())
                {
                    command.CommandText = "PRAGMA schema_version";
                    command.ExecuteScalar();
                }
            }
            catch
            {
                newConnection.Dispose();
                throw;
            }
            connection = newConnection;
        }

        public void Close()
        {
            if (connection == null)
                return;

            if (IsInTransaction)
                Commit();
            connection.Dispose();
            connection = null;
        }

        public bool Execute(string sql)
        {
            try
            {
                ExecuteNonQuery(AccessSql.Translate(sql));
                return true;
            }
            catch (SqliteException)
            {
                return false;
            }
        }

        public IRecordset GetRecordset(string sql) => new Recordset(this, AccessSql.Translate(sql), new object[0]);

        public IRecordset GetRecordset(string format, params object[] args) => GetRecordset(string.Format(CultureInfo.InvariantCulture, format, args));

        public virtual void Dispose() => Close();

        /// <summary>Runs SQL whose values are the parameters @p0, @p1 ...</summary>
        internal int ExecuteNonQuery(string sql, params object[] parameters)
        {
            using (var command = CreateCommand(sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        internal object ExecuteScalar(string sql, params object[] parameters)
        {
            using (var command = CreateCommand(sql, parameters))
            {
                var value = command.ExecuteScalar();
                return value is DBNull ? null : value;
            }
        }

        /// <summary>Inserts a row and gives its rowid (the INTEGER PRIMARY KEY, where the table has one).</summary>
        internal int Insert(string sql, params object[] parameters)
        {
            ExecuteNonQuery(sql, parameters);
            return Convert.ToInt32(ExecuteScalar("SELECT last_insert_rowid()"));
        }

        /// <summary>A recordset whose query takes its values as the parameters @p0, @p1 ...</summary>
        internal Recordset Query(string sql, params object[] parameters) => new Recordset(this, sql, parameters);

        internal SqliteCommand CreateCommand(string sql, object[] parameters)
        {
            Open();
            var command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < parameters.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, FieldValue.ToDb(parameters[i]));
            }
            return command;
        }

        internal void BeginTransaction()
        {
            if (IsInTransaction)
                return;
            ExecuteNonQuery("BEGIN");
            IsInTransaction = true;
        }

        internal void Commit()
        {
            if (!IsInTransaction)
                return;
            IsInTransaction = false;
            ExecuteNonQuery("COMMIT");
        }

        /// <summary>A name in square brackets, as Access SQL writes it; SQLite reads it the same.</summary>
        internal static string Quote(string name) => "[" + name + "]";
    }

    /// <summary>
    /// The few Access SQL forms that SQLite reads otherwise. All other SQL that the code holds is
    /// passed as written (square-bracket names, TRUE/FALSE, nested joins are SQLite too).
    /// </summary>
    internal static class AccessSql
    {
        private static readonly Regex Top = new Regex(@"^\s*SELECT\s+(DISTINCT\s+)?TOP\s+(\d+)\s+", RegexOptions.IgnoreCase);
        private static readonly Regex DeleteStar = new Regex(@"^\s*DELETE\s+\*\s+FROM\s", RegexOptions.IgnoreCase);

        // A quoted string (left as it is) or a #date# literal.
        private static readonly Regex DateLiteral = new Regex(@"'(?:[^']|'')*'|#([^#'\r\n]+)#");

        // One table after FROM, and no join: the only queries whose rows can be written back.
        private static readonly Regex SingleTable = new Regex(@"^\s*SELECT\s+(?<columns>.*?)\s+FROM\s+(\[(?<table>[^\]]+)\]|(?<table>\w+))(\s+(AS\s+)?\w+)?\s*(WHERE\b|ORDER\b|;|$)", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static string Translate(string sql)
        {
            var top = Top.Match(sql);
            if (top.Success)
            {
                // SELECT TOP n ... becomes SELECT ... LIMIT n.
                sql = "SELECT " + top.Groups[1].Value + sql.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[2].Value;
            }
            // #03/15/2021 10:30:00# (invariant culture) becomes the text a DATETIME field holds.
            sql = DateLiteral.Replace(sql, m => m.Groups[1].Success && DateTime.TryParse(m.Groups[1].Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                ? "'" + FieldValue.ToDb(date) + "'"
                : m.Value);
            return DeleteStar.Replace(sql, "DELETE FROM ");
        }

        /// <summary>The table that a single-table SELECT reads, or null.</summary>
        public static string GetTable(string sql, out string columns)
        {
            var match = SingleTable.Match(sql);
            columns = match.Success ? match.Groups["columns"].Value : null;
            return match.Success && !Regex.IsMatch(columns, @"^\s*DISTINCT\b", RegexOptions.IgnoreCase) && !Regex.IsMatch(sql, @"\b(GROUP\s+BY|UNION)\b", RegexOptions.IgnoreCase)
                ? match.Groups["table"].Value
                : null;
        }
    }

    /// <summary>
    /// Values between .NET and SQLite: a field reads back as the type that Jet gave for its
    /// declared type (LONG/INTEGER/COUNTER int, SHORT short, YESNO bool, DOUBLE double,
    /// DATETIME DateTime ...); Null reads as null.
    /// </summary>
    internal static class FieldValue
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

        public static object ToDb(object value)
        {
            switch (value)
            {
                case null:
                case DBNull _:
                    return DBNull.Value;
                case bool b:
                    return b ? 1L : 0L;
                case Enum e:
                    return Convert.ToInt64(e, CultureInfo.InvariantCulture);
                case DateTime d:
                    return d.ToString(DateFormat, CultureInfo.InvariantCulture);
                case Guid g:
                    return g.ToString();
                case char c:
                    return c.ToString();
                case float f:
                    return (double)f;
                case decimal m:
                    return (double)m;
                default:
                    return value;
            }
        }

        public static object FromDb(object raw, string declaredType)
        {
            if (raw == null || raw is DBNull)
                return null;

            try
            {
                switch (GetTypeName(declaredType))
                {
                    case "BIT":
                    case "YESNO":
                    case "BOOLEAN":
                    case "BOOL":
                    case "LOGICAL":
                        return raw is string s ? bool.Parse(s) : Convert.ToInt64(raw, CultureInfo.InvariantCulture) != 0;
                    case "BYTE":
                    case "TINYINT":
                        return Convert.ToByte(raw, CultureInfo.InvariantCulture);
                    case "SHORT":
                    case "SMALLINT":
                    case "INTEGER2":
                        return Convert.ToInt16(raw, CultureInfo.InvariantCulture);
                    case "BIGINT":
                        return Convert.ToInt64(raw, CultureInfo.InvariantCulture);
                    case "SINGLE":
                    case "FLOAT4":
                        return Convert.ToSingle(raw, CultureInfo.InvariantCulture);
                    case "DOUBLE":
                    case "FLOAT":
                    case "FLOAT8":
                    case "REAL":
                    case "NUMBER":
                        return Convert.ToDouble(raw, CultureInfo.InvariantCulture);
                    case "CURRENCY":
                    case "MONEY":
                    case "DECIMAL":
                    case "NUMERIC":
                        return Convert.ToDecimal(raw, CultureInfo.InvariantCulture);
                    case "DATETIME":
                    case "DATE":
                    case "TIME":
                    case "TIMESTAMP":
                        return raw is double oa ? DateTime.FromOADate(oa) : DateTime.Parse(Convert.ToString(raw, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    case "GUID":
                    case "UNIQUEIDENTIFIER":
                        return raw is byte[] bytes ? new Guid(bytes) : Guid.Parse(raw.ToString());
                    case "TEXT":
                    case "VARCHAR":
                    case "CHAR":
                    case "NVARCHAR":
                    case "MEMO":
                    case "LONGTEXT":
                    case "STRING":
                        return Convert.ToString(raw, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception exception) when (exception is FormatException || exception is InvalidCastException || exception is OverflowException)
            {
                // A value that does not fit its column's type (SQLite stores it anyway) reads as stored.
            }

            // LONG, INTEGER, COUNTER and expressions such as COUNT(*): Jet's Long is 32 bits.
            if (raw is long l && l >= int.MinValue && l <= int.MaxValue)
                return (int)l;
            return raw;
        }

        private static string GetTypeName(string declaredType)
        {
            if (string.IsNullOrEmpty(declaredType))
                return string.Empty;
            var name = declaredType.Trim().ToUpperInvariant();
            var end = name.IndexOfAny(new[] { ' ', '(' });
            return end < 0 ? name : name.Substring(0, end);
        }
    }
}
