/*
 * Tries to open the workstation database without a password, and only if that works reopens it
 * with the workstation password and compacts it with that password, so a file that already needs
 * the password is left as it is.
 */
namespace Matrix.Workstation
{
    using Matrix.Common.Db;

    internal sealed class DatabaseEncryptionUpgrade
    {
        public DatabaseEncryptionUpgrade(string filePath)
        {
            this.FilePath = filePath;
        }

        private string FilePath { get; }

        public void Upgrade()
        {
            bool isCompacted = false;
            using (var database = new DaoDatabase(this.FilePath))
            {
                try
                {
                    database.Open();
                }
                catch
                {
                    // Any failure to open counts as already converted.
                    isCompacted = true;
                }
            }

            if (!isCompacted)
            {
                using (var database = new DaoDatabase(this.FilePath, WorkstationDB.WorkStationPwd, true))
                {
                    database.Compact(true, WorkstationDB.WorkStationPwd);
                }
            }
        }
    }
}
