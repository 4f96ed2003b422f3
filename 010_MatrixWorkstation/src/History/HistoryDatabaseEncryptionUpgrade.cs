namespace Matrix.Workstation.History {
    using Common.Db;


    /// <summary>
    /// Leaving a history database unencrypted is a security vulnerability, so this supports upgrading history databases
    /// from an unencrypted to an encrypted state.
    /// </summary>
    internal sealed class HistoryDatabaseEncryptionUpgrade {
        public HistoryDatabaseEncryptionUpgrade(string filePath) => FilePath = filePath;


        string FilePath { get; }


        public void Upgrade()
        {
            bool wasEncrypted = false;

            // Opening without a password fails on an encrypted file, and any exception is taken to
            // mean the file is encrypted.
            using (var db = new DaoDatabase(FilePath)) {
                try {
                    db.Open();
                }
                catch {
                    wasEncrypted = true;
                }
            }

            if (wasEncrypted) {
                return;
            }

            using (var db = new DaoDatabase(FilePath, WorkstationDB.HistoryPwd, compact: true)) {
                // Compacting with the password rewrites the file in encrypted form.
                db.Compact(true, WorkstationDB.HistoryPwd);
            }
        }
    }
}
