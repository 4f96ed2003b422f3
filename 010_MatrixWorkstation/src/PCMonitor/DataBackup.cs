/*
 * Copies the live data directory into a user-chosen backup directory while holding the data lock.
 * It first rejects a backup directory that overlaps the live one. It then asks before overwriting
 * existing backup data. Next it creates an empty file with the chosen name, which
 * DataRestoreFileDialog later accepts only if it is zero-length, and finally runs the copy dialog.
 * It returns true only when the copy path completes.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using Matrix.Common;
    using Matrix.Common.Data.Initialization;

    internal sealed class DataBackup : IDataBackup
    {
        public DataBackup(IMatrixFileSystem fileSystem, IDialogService dialogService, IDataLock dataLock)
            => (FileSystem, this.DialogService, this.DataLock) = (fileSystem, dialogService, dataLock);

        private IMatrixFileSystem FileSystem { get; }

        private IDialogService DialogService { get; }

        private IDataLock DataLock { get; }

        public bool Backup(IDataDirectory backupDirectory, string backupFileName)
        {
            var originDirectory = this.FileSystem.LiveData.Directory;
            // The paths are compared over the length of the shorter one, so either being a prefix
            // of the other is rejected. For example, live "C:\Data" and backup "C:\Data\Bak" share
            // the 7-character prefix "C:\Data".
            var minLength = Math.Min(backupDirectory.Directory.Length, originDirectory.Length);
            if (string.Equals(originDirectory.Substring(0, minLength), backupDirectory.Directory.Substring(0, minLength), StringComparison.OrdinalIgnoreCase))
            {
                this.DialogService.OpenMessage(TranslatorExtensions.Translate("Backup folder must not include the system folders", 6817, Array.Empty<string>()));
                return false;
            }

            // An existing database file in the target triggers an overwrite prompt. Declining it
            // returns false.
            if (backupDirectory.LiveSystem.Contains(SystemDirectory.MatrixDbFileName) && !this.DialogService.OpenPrompt(TranslatorExtensions.Translate("Backup data already exists in the specified folder. Overwrite?", 6818, Array.Empty<string>())))
            {
                return false;
            }

            // If either mutex cannot be taken, the method returns false without any message.
            if (this.DataLock.Try())
            {
                try
                {
                    try
                    {
                        // The file is created and disposed at once, leaving an empty file. A
                        // failure here is only logged, and the copy still runs.
                        using (this.FileSystem.Create(backupDirectory.GetFilePath(backupFileName)))
                        {
                        }
                    }
                    catch (Exception exception)
                    {
                        LoggerProvider.Current.Log(exception);
                    }

                    FileCopyWindow.ShowDialog(originDirectory, backupDirectory.Directory);
                }
                finally
                {
                    // The lock is released even if the copy dialog throws. The success message is
                    // reached only after a normal return.
                    this.DataLock.Release();
                }

                this.DialogService.OpenMessage(TranslatorExtensions.Translate("Data backed up to %1", 5894, new[] { backupDirectory.Directory }));
                return true;
            }

            return false;
        }
    }
}
