namespace Matrix.Common.Db
{
    /// <summary>
    /// The database the suite opened through DAO. Calls that find it closed open it.
    /// </summary>
    public class DaoDatabase : SqliteDatabase, IDaoDatabase
    {
        public DaoDatabase(string filePath)
            : this(filePath, null)
        {
        }

        /// <param name="compact">Compacts the file when the database is disposed.</param>
        public DaoDatabase(string filePath, string password, bool compact = false)
            : this(filePath, password, compact, false)
        {
        }

        internal DaoDatabase(string filePath, string password, bool compact, bool create)
            : base(filePath, password, create)
        {
            CompactOnDispose = compact;
        }

        private bool CompactOnDispose { get; }

        public void Compact(bool repair, string password)
        {
            Execute("VACUUM");
        }

        public override void Dispose()
        {
            if (CompactOnDispose)
                Compact(true, null);
            base.Dispose();
        }
    }
}
