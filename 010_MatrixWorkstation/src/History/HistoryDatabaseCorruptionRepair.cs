namespace Matrix.Workstation.History {
    using Common;
    using Common.Db;


    /// <summary>
    /// Ensures that a history database is not corrupt.
    /// </summary>
    internal sealed class HistoryDatabaseCorruptionRepair {
        public HistoryDatabaseCorruptionRepair(DaoDatabase database, IMatrixFileSystem fileSystem)
        {
            Database = database;
            FileSystem = fileSystem;
        }


        DaoDatabase Database { get; }


        IMatrixFileSystem FileSystem { get; }


        /// <summary>
        /// Failing to open or to read one row counts as corruption. The file is backed up and then
        /// replaced with a blank template.
        /// </summary>
        public void Run()
        {
            try {
                Database.Open();
                Database.GetRecordset("SELECT TOP 1 * FROM [history]").Dispose();
            }
            catch {
                // It is assumed that the history database is corrupt
                Database.Close();
                string dest = HistoryBackup.GetBackupFilePath(FileSystem);
                FileSystem.CopyFile(FileSystem.LiveData.HistoryDbFile, dest, false);
                FileSystem.DeleteFile(FileSystem.LiveData.HistoryDbFile); // delete the corrupt history database
                FileSystem.LiveData.Workstation.AddIfMissing(FileSystem.Applications.HistoryDbTemplateFile); // recreate the history database from the template
            }
        }
    }
}
