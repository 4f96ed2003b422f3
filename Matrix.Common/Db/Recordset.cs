/*
 * Runs one SELECT and converts every row into .NET values at once, then serves the rows through a
 * cursor that MoveNext advances until IsEof. For a query over a single table, the constructor
 * rewrites the SQL so that each row's rowid comes back first, and it keeps those rowids beside the
 * rows. Setting a field then writes it back with an UPDATE by that rowid. Between BeginNewRecord
 * and EndNewRecord, set values are collected instead and inserted as one new row. On a join, the
 * fields can also be found as "Table.Field" from the reader's schema.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace Matrix.Common.Db
{
    /// <summary>
    /// The rows of a query, read at once. On a single-table query each row keeps its rowid, by
    /// which a field that is set is written back.
    /// </summary>
    internal sealed class Recordset : AdoRecordset
    {
        /// <summary>
        /// The alias of the hidden rowid field. Read skips it by starting at ordinal 1, so no
        /// caller sees it by name or by index.
        /// </summary>
        private const string RowIdColumn = "__RowId__";

        /// <summary>
        /// One array per row, already converted by FieldValue.FromDb and in field order.
        /// </summary>
        private readonly List<object[]> rows = new List<object[]>();
        /// <summary>
        /// Parallel to rows: rowIds[i] belongs to rows[i]. It is filled only when the rowid was
        /// read, that is, when Table is not null.
        /// </summary>
        private readonly List<long> rowIds = new List<long>();
        /// <summary>
        /// Case-insensitive. When two fields share a name, the first one keeps it.
        /// </summary>
        private readonly Dictionary<string, int> fieldIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        private string[] names;
        private string[] declaredTypes;
        /// <summary>
        /// The index of the current row. It equals rows.Count at the end, and at once when the
        /// query returns no rows.
        /// </summary>
        private int position;
        /// <summary>
        /// Not null only between BeginNewRecord and EndNewRecord. While set, the indexer's setter
        /// fills it and no UPDATE is run.
        /// </summary>
        private Dictionary<string, object> newRecord;

        public Recordset(SqliteDatabase database, string sql, object[] parameters)
        {
            Database = database;
            // Gives the table name and the column list text, or null for a join, DISTINCT, GROUP
            // BY, UNION or any SQL the pattern does not match.
            Table = AccessSql.GetTable(sql, out var columns);
            if (Table != null)
            {
                // The rowid is read as a hidden first field: SELECT * FROM [T] becomes
                // SELECT [T].rowid AS [__RowId__], * FROM [T].
                var selectAt = sql.IndexOf(columns, StringComparison.Ordinal);
                // Example: "SELECT [A], [B] FROM [T] WHERE x" becomes "SELECT [T].rowid AS
                // [__RowId__], [A], [B] FROM [T] WHERE x". The column list is found with its first
                // occurrence in the SQL.
                var withRowId = sql.Substring(0, selectAt) + SqliteDatabase.Quote(Table) + ".rowid AS " + SqliteDatabase.Quote(RowIdColumn) + ", " + sql.Substring(selectAt);
                try
                {
                    Read(withRowId, parameters, true);
                    return;
                }
                catch (Microsoft.Data.Sqlite.SqliteException)
                {
                    // A view has no rowid: its rows are read only.
                    Table = null;
                }
            }
            // Reached for every query that GetTable rejects, and after the rowid read failed. The
            // original SQL is read with no hidden field.
            Read(sql, parameters, false);
        }

        private SqliteDatabase Database { get; }

        /// <summary>The table rows are written to, null when the query is read only.</summary>
        private string Table { get; set; }

        public bool IsEof => position >= rows.Count;

        public int FieldCount => names.Length;

        public object this[string name]
        {
            // Throws ArgumentException for an unknown name, and InvalidOperationException past the
            // last row.
            get => CurrentRow[GetIndex(name)];
            set => SetValue(name, value);
        }

        /// <summary>
        /// The index counts only visible fields; the hidden rowid is not one of them.
        /// </summary>
        public object this[int index] => CurrentRow[index];

        private object[] CurrentRow
        {
            get
            {
                if (IsEof)
                    throw new InvalidOperationException("No current record.");
                return rows[position];
            }
        }

        public string GetFieldName(int index) => names[index];

        public object FindValueOrDefault(string name, object defaultValue)
        {
            // Only a missing field name gives the default. Past the last row, CurrentRow still
            // throws.
            return fieldIndexes.TryGetValue(name, out var index) ? CurrentRow[index] : defaultValue;
        }

        public void MoveNext()
        {
            if (!IsEof)
                position++;
        }

        public void BeginNewRecord()
        {
            // Flushes any record already begun before the read-only check, so a pending row is
            // inserted before the next one starts.
            EndNewRecord();
            if (Table == null)
                throw new InvalidOperationException("The recordset is read only.");
            newRecord = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        }

        public void EndNewRecord()
        {
            if (newRecord == null)
                return;

            var record = newRecord;
            // Cleared before the insert runs, so a failing insert still ends the new-record mode
            // and drops its values.
            newRecord = null;
            var fields = record.Keys.ToList();
            // With no field set, a row of defaults is inserted. Example: setting Name and Age
            // gives "INSERT INTO [T] ([Name], [Age]) VALUES (@p0, @p1)". The new row is not added
            // to rows.
            var sql = fields.Count == 0
                ? $"INSERT INTO {SqliteDatabase.Quote(Table)} DEFAULT VALUES"
                : $"INSERT INTO {SqliteDatabase.Quote(Table)} ({string.Join(", ", fields.Select(SqliteDatabase.Quote))}) VALUES ({string.Join(", ", fields.Select((f, i) => "@p" + i))})";
            Database.ExecuteNonQuery(sql, fields.Select(f => record[f]).ToArray());
        }

        /// <summary>
        /// Close only inserts a pending new record; the rows that were read stay readable.
        /// </summary>
        public void Close() => EndNewRecord();

        public void Dispose() => Close();

        /// <summary>
        /// Yields this same object each time and advances after each step, so a caller must take
        /// the values before the next step, as Select(...).ToList() does. Enumeration starts at the
        /// current position; it does not rewind.
        /// </summary>
        public IEnumerator<IRecordset> GetEnumerator()
        {
            while (!IsEof)
            {
                yield return this;
                MoveNext();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void Read(string sql, object[] parameters, bool hasRowId)
        {
            using (var command = Database.CreateCommand(sql, parameters))
            using (var reader = command.ExecuteReader())
            {
                // 1 when the hidden rowid sits at ordinal 0, so the visible field i is read at
                // reader ordinal i + first.
                var first = hasRowId ? 1 : 0;
                names = new string[reader.FieldCount - first];
                declaredTypes = new string[names.Length];
                for (int i = 0; i < names.Length; i++)
                {
                    names[i] = reader.GetName(i + first);
                    declaredTypes[i] = reader.GetDataTypeName(i + first);
                    if (!fieldIndexes.ContainsKey(names[i]))
                        fieldIndexes.Add(names[i], i);
                }
                // Only join queries get "Table.Field" names. GetTable has already left Table null
                // for them.
                if (Regex.IsMatch(sql, @"\bJOIN\b", RegexOptions.IgnoreCase))
                    AddTableNames(reader, first);

                while (reader.Read())
                {
                    var row = new object[names.Length];
                    for (int i = 0; i < row.Length; i++)
                    {
                        row[i] = FieldValue.FromDb(reader.GetValue(i + first), declaredTypes[i]);
                    }
                    rows.Add(row);
                    if (hasRowId)
                        rowIds.Add(reader.GetInt64(0));
                }
            }
        }

        /// <summary>
        /// The fields of a join are also found as "Table.Field", as Jet names the fields that two
        /// tables share.
        /// </summary>
        private void AddTableNames(IDataReader reader, int first)
        {
            DataTable schema;
            try
            {
                schema = reader.GetSchemaTable();
            }
            catch (Microsoft.Data.Sqlite.SqliteException)
            {
                // A library built without column metadata: the fields keep their plain names.
                return;
            }
            if (schema == null || !schema.Columns.Contains("BaseTableName"))
                return;
            foreach (DataRow column in schema.Rows)
            {
                // The schema gives reader ordinals. Subtracting first maps them to visible
                // indexes, and the rowid column comes out negative and is skipped.
                var index = Convert.ToInt32(column["ColumnOrdinal"]) - first;
                var table = column["BaseTableName"] as string;
                // Example: in a join of Email and Pager that both have Name, "Email.Name" and
                // "Pager.Name" each reach their own field, while plain "Name" stays on the first.
                if (index >= 0 && !string.IsNullOrEmpty(table) && !fieldIndexes.ContainsKey(table + "." + names[index]))
                    fieldIndexes.Add(table + "." + names[index], index);
            }
        }

        private int GetIndex(string name)
        {
            if (fieldIndexes.TryGetValue(name, out var index))
                return index;
            throw new ArgumentException($"Item not found in this collection: {name}.", nameof(name));
        }

        private void SetValue(string name, object value)
        {
            // An unknown name throws here, before any row is written.
            var index = GetIndex(name);
            if (newRecord != null)
            {
                // Stored under the field's own name, so names that differ in case, or a
                // "Table.Field" name, set one entry, and a second set overwrites the first.
                newRecord[names[index]] = value;
                return;
            }
            if (Table == null)
                throw new InvalidOperationException("The recordset is read only.");

            // Fetched before the UPDATE, so at the end of the rows the setter throws and runs no
            // SQL.
            var row = CurrentRow;
            Database.ExecuteNonQuery($"UPDATE {SqliteDatabase.Quote(Table)} SET {SqliteDatabase.Quote(names[index])} = @p0 WHERE rowid = @p1", value, rowIds[position]);
            // The stored value takes the round trip through ToDb and FromDb, so it reads as a
            // fresh query would. Example: true on a YESNO field is written as 1 and reads back as
            // true.
            row[index] = FieldValue.FromDb(FieldValue.ToDb(value), declaredTypes[index]);
        }
    }
}
