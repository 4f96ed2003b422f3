/*
 * Decides whether a file can serve as a history database, and prepares it on the way. The
 * extension must be .HIS or .MDB in any case, and the file must exist. Its read-only flag is
 * cleared. It is then opened, with the history password if encrypted, and must hold at least 20
 * rows in HistoryConfigTable. Finally the upgrader runs, and any exception while opening, counting
 * or upgrading gives false.
 */
using System;
using System.IO;

namespace Matrix.Workstation.History
{
    using Common.Db;

    internal static class HistoryDbValidator
    {
        public static bool Validate(string filePath)
        {
            var extension = Path.GetExtension(filePath);
            if (extension == null || !extension.ToUpperInvariant().In(".HIS", ".MDB"))
                return false;

            if (!File.Exists(filePath))
                return false;

            var attributes = File.GetAttributes(filePath);
            // The flag is cleared before opening and stays cleared even if the later checks fail.
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                File.SetAttributes(filePath, attributes & ~FileAttributes.ReadOnly);

            var isEncrypted = WorkstationDB.isDatabaseEncrypted(filePath);
            try
            {
                string password = null;
                if (isEncrypted)
                    password = WorkstationDB.HistoryPwd;

                using (var database = new AdoDatabase(filePath, password))
                {
                    database.Open();
                    using (var recordset = database.GetRecordset("SELECT COUNT(*) FROM [HistoryConfigTable]"))
                    {
                        // An empty result or fewer than 20 configuration rows rejects the file.
                        if (recordset.IsEof || (int)recordset[0] < 20)
                            return false;
                    }
                }

                // The upgrade runs only on a file that passed every check, and inside the try, so
                // an upgrade failure also returns false.
                HistoryDbUpgrader.Upgrade(filePath);
            }
            catch
            {
                return false;
            }

            return true;
        }
    }
}
