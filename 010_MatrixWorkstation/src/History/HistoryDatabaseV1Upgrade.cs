/*
 * Treats a history database that has no HistoryVersion table as an old V1 layout. It copies that
 * file to a backup path, deletes it and restores the template, so later steps work on a fresh
 * database. A database that has the table is only opened and closed again.
 */
namespace Matrix.Workstation.History {
    using Common;
    using Common.Db;


    /// <summary>
    /// Ensures that a V1 history database is deleted.
    /// </summary>
    internal sealed class HistoryDatabaseV1Upgrade {
        public HistoryDatabaseV1Upgrade(DaoDatabaseDefinition databaseDefinition, DaoDatabase database, IMatrixFileSystem fileSystem)
        {
            DatabaseDefinition = databaseDefinition;
            FileSystem = fileSystem;
            Database = database;
        }


        DaoDatabaseDefinition DatabaseDefinition { get; }


        DaoDatabase Database { get; }


        IMatrixFileSystem FileSystem { get; }


        public void Upgrade()
        {
            Database.Open();
            if (!DatabaseDefinition.HasTable("HistoryVersion")) {
                // The connection is closed before the copy and delete, so that this object no
                // longer holds the file open while it is replaced.
                Database.Close();
                string dest = HistoryBackup.GetBackupFilePath(FileSystem);
                FileSystem.CopyFile(FileSystem.LiveData.HistoryDbFile, dest, false);
                FileSystem.DeleteFile(FileSystem.LiveData.HistoryDbFile);
                FileSystem.LiveData.Workstation.AddIfMissing(FileSystem.Applications.HistoryDbTemplateFile);
            }
            else {
                Database.Close();
            }
        }
    }
}
