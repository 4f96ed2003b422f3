/*
 * Backs up data to a named file in a given directory and returns a boolean result.
 */
using Matrix.Common;

namespace Matrix.Workstation.PCMonitor
{
    public interface IDataBackup
    {
        bool Backup(IDataDirectory backupDirectory, string backupFileName);
    }
}
