/*
 * Menu item that backs up system data to a file chosen by the user. It is shown only to users who
 * may configure the system, and it is refused while test monitoring is active. The chosen file's
 * folder becomes the backup data directory, and the file name is handed on to IDataBackup.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using Matrix.Workstation.Users;
    using Matrix.Workstation.ViewModels;
    using Matrix.Common;
    using static Matrix.Common.TranslatorExtensions;

    internal sealed class BackupMenuItem : MenuItemViewModel
    {
        public BackupMenuItem(IUserLoginService userLoginService, IFileDialog fileDialog, IMatrixFileSystem fileSystem, IDataBackup dataBackup, IMatrixDataCache matrixDataCache)
            : base(Translate("Back Up System Data...", 5887))
        {
            this.FileDialog = fileDialog;
            this.FileSystem = fileSystem;
            this.DataBackup = dataBackup;
            this.MatrixDataCache = matrixDataCache;
            // Visibility is recomputed on each UserChanged notification. It reads the service's
            // current user rather than the value that was pushed.
            userLoginService.UserChanged.Subscribe(user => this.IsVisible = userLoginService.User.Permissions.CanConfigureSystem);
        }

        private IMatrixDataCache MatrixDataCache { get; }

        private IFileDialog FileDialog { get; }

        private IMatrixFileSystem FileSystem { get; }

        private IDataBackup DataBackup { get; }

        protected override void Execute()
        {
            // The null check lets the item work without a data cache. While test monitoring runs,
            // a warning is shown and nothing is backed up.
            if (this.MatrixDataCache is not null && this.MatrixDataCache.IsTestMonitoringActive)
            {
                new DialogService().OpenMessage(MLStrings.BackupProhibitedOnTestMonitoringActive, MLStrings.Warning);
                return;
            }

            var defaultFolder = this.FileSystem.Matrix.DefaultDataBackup;
            // The default backup folder is created first so the save dialog can open in it.
            defaultFolder.Create();
            var filePath = this.FileDialog.GetWriteFile(defaultFolder.Directory, "Backup.dat", false);
            if (filePath != null)
            {
                // Only the folder of the chosen path is the backup target. The file name goes to
                // DataBackup, which creates that file in the folder.
                var backupFolder = this.FileSystem.GetDataDirectory(this.FileSystem.GetDirectoryName(filePath));
                this.DataBackup.Backup(backupFolder, this.FileSystem.GetFileName(filePath));
            }
        }
    }
}
