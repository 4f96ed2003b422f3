using System;
using System.Collections.Generic;

namespace Matrix.Common.Db
{
    /// <summary>
    /// A database file of the suite (Matrix.mdb, Workstation.mdb, History ...). The files keep
    /// their Access names but are SQLite files.
    /// </summary>
    public interface IDatabase : IDisposable
    {
        string FilePath { get; }

        /// <summary>Opens the file; opening an open database does nothing.</summary>
        void Open();

        void Close();

        /// <summary>Runs the statement; false when the database refuses it (a table that exists ...).</summary>
        bool Execute(string sql);

        /// <summary>
        /// Reads the rows of the query at once; a recordset on one table writes its fields back
        /// by name.
        /// </summary>
        IRecordset GetRecordset(string sql);

        /// <summary>The query is <paramref name="format"/> filled in by string.Format.</summary>
        IRecordset GetRecordset(string format, params object[] args);
    }

    public interface IDaoDatabase : IDatabase
    {
        /// <summary>
        /// Rewrites the file compactly (VACUUM). SQLite has no password: the password is
        /// accepted and ignored.
        /// </summary>
        void Compact(bool repair, string password);
    }

    /// <summary>
    /// The rows of a query with a current row. Enumerating moves the current row forward and
    /// yields the recordset itself at each row.
    /// </summary>
    public interface IRecordset : IEnumerable<IRecordset>, IDisposable
    {
        bool IsEof { get; }

        int FieldCount { get; }

        /// <summary>
        /// A field of the current row by name (case-insensitive; "Table.Field" for a field of a
        /// join). Null for a Null value. Setting it writes the row back at once, or fills the
        /// record begun by BeginNewRecord.
        /// </summary>
        object this[string name] { get; set; }

        object this[int index] { get; }

        string GetFieldName(int index);

        /// <summary>The field's value, or <paramref name="defaultValue"/> when the query has no such field.</summary>
        object FindValueOrDefault(string name, object defaultValue);

        void MoveNext();

        /// <summary>Starts a new row; EndNewRecord, Close or Dispose inserts it.</summary>
        void BeginNewRecord();

        void EndNewRecord();

        void Close();
    }
}
