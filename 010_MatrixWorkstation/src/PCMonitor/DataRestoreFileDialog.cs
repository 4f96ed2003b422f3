/*
 * Lets the user pick a backup marker file and returns the data directory that holds it, or null.
 * The file must exist and be empty, like the marker DataBackup creates. Its folder must contain
 * the system database file and must not be the live data directory itself. Each rejection except
 * the last shows a message.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using System.IO;
    using Matrix.Common;
    using static Matrix.Common.TranslatorExtensions;

    internal sealed class DataRestoreFileDialog : IDataRestoreDialog
    {
        public DataRestoreFileDialog(IMatrixFileSystem fileSystem, IDialogService dialogService)
            => (this.FileSystem, this.DialogService) = (fileSystem, dialogService);

        private IDialogService DialogService { get; }

        private IMatrixFileSystem FileSystem { get; }

        public IDataDirectory GetDirectory()
        {
            var defaultFolder = this.FileSystem.Matrix.DefaultDataBackup;
            defaultFolder.Create();
            // The default backup folder is created so the open dialog can start in it. A cancelled
            // dialog yields null.
            var filePath = this.DialogService.GetReadFile(defaultFolder.Directory, true, null);
            if (filePath == null || !this.FileSystem.FileExists(filePath))
            {
                return null;
            }

            using (var input = File.Open(filePath, FileMode.Open, FileAccess.Read))
            {
                // Any content in the chosen file means it is not the zero-length marker written by
                // a backup, so it is rejected.
                if (input.Length != 0L)
                {
                    this.DialogService.OpenMessage(Translate("The file chosen is not a valid backup file.", 8409), Translate("Restore System Data", 6822));
                    return null;
                }
            }

            var backupDirectory = this.FileSystem.GetDataDirectory(this.FileSystem.GetDirectoryName(filePath));
            if (!backupDirectory.LiveSystem.Contains(SystemDirectory.MatrixDbFileName))
            {
                this.DialogService.OpenMessage(Translate("The path does not contain system data.", 6823), Translate("Restore System Data", 6822));
                return null;
            }

            var originDirectory = this.FileSystem.LiveData.Directory;
            // Picking the live data directory itself returns null without a message. The
            // case-insensitive match treats "C:\DATA" and "c:\data" as the same.
            return string.Equals(backupDirectory.Directory, originDirectory, StringComparison.OrdinalIgnoreCase) ? null : backupDirectory;
        }
    }
}
