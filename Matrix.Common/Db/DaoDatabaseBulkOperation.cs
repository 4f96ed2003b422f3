using System;

namespace Matrix.Common.Db
{
    /// <summary>
    /// Walks every row of a table and edits some of them, all in one transaction that EndUpdate
    /// (or Dispose) commits.
    /// </summary>
    public sealed class DaoDatabaseBulkOperation : IDisposable
    {
        private IRecordset recordset;
        private bool isEditing;

        /// <param name="password">SQLite has no password: it is accepted and ignored.</param>
        public DaoDatabaseBulkOperation(string filePath, string password)
        {
            Database = new DaoDatabase(filePath, password);
        }

        private DaoDatabase Database { get; }

        public bool IsEndOfFile => recordset == null || recordset.IsEof;

        /// <summary>Starts on the first row of <paramref name="table"/>.</summary>
        public void BeginUpdate(string table)
        {
            recordset?.Dispose();
            Database.Open();
            Database.BeginTransaction();
            recordset = Database.GetRecordset($"SELECT * FROM {SqliteDatabase.Quote(table)}");
        }

        public object GetValue(string field) => recordset[field];

        public void BeginEditRecord() => isEditing = true;

        public void SetValue(string field, object value)
        {
            if (!isEditing)
                throw new InvalidOperationException("BeginEditRecord was not called.");
            recordset[field] = value;
        }

        public void EndRecord() => isEditing = false;

        public void MoveNext() => recordset.MoveNext();

        public void EndUpdate()
        {
            recordset?.Dispose();
            recordset = null;
            Database.Commit();
        }

        public void Dispose()
        {
            EndUpdate();
            Database.Dispose();
        }
    }
}
