/*
 * Prepares the live history database in a fixed order: it adds the template file if it is missing,
 * encrypts an unencrypted file, repairs corruption and then runs the V1 and V3 upgrades.
 * Encryption has to come first because every later connection opens the file with the history
 * password. The repair and V1 steps may swap in a fresh template before V3 runs.
 */
namespace Matrix.Workstation.History {
    using Common;
    using Common.Db;


    /// <summary>
    /// Ensures that there is a history database to work with and performs
    /// any necessary upgrades.
    /// </summary>
    internal sealed class HistoryDatabaseInitializer {
        public HistoryDatabaseInitializer(IMatrixFileSystem fileSystem) => FileSystem = fileSystem;


        IMatrixFileSystem FileSystem { get; }


        public void Run()
        {            
            FileSystem.LiveData.Workstation.AddIfMissing(FileSystem.Applications.HistoryDbTemplateFile);
            new HistoryDatabaseEncryptionUpgrade(FileSystem.LiveData.HistoryDbFile).Upgrade();

            using (var db = new DaoDatabase(FileSystem.LiveData.HistoryDbFile, WorkstationDB.HistoryPwd)) {
                new HistoryDatabaseCorruptionRepair(db, FileSystem).Run();
            }

            // This second connection is opened with compaction. The same connection and the same
            // definition object are used by both upgrade steps, one after the other.
            using (var db = new DaoDatabase(FileSystem.LiveData.HistoryDbFile, WorkstationDB.HistoryPwd, compact: true)) {
                var def = new DaoDatabaseDefinition(db);

                new HistoryDatabaseV1Upgrade(def, db, FileSystem).Upgrade();
                new HistoryDatabaseV3Upgrade(def, db).Upgrade();
            }
        }
    }
}
