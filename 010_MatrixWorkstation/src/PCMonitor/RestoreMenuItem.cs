/*
 * Menu item that restores system data while holding the data lock. It is shown only to users who
 * may configure the system, and it is blocked while test monitoring is active. The user first
 * picks a backup through the restore dialog, then confirms in IDataRestore.Prepare. The restore
 * then runs inside AppExecution.Current.Restart, with a progress window fed by
 * DataRestore.Restore.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using System.IO;
    using Matrix.Common;
    using Matrix.Common.Ui.Views;
    using Matrix.Workstation.Users;
    using Matrix.Workstation.ViewModels;
    using static Matrix.Common.TranslatorExtensions;

    internal sealed class RestoreMenuItem : MenuItemViewModel
    {
        public RestoreMenuItem(IUserLoginService userLoginService, IDataRestore dataRestore, IDataRestoreDialog dialog, IDataLock dataLock, IMatrixDataCache matrixDataCache)
            : base(Translate("Restore System Data...", 5888))
        {
            this.DataRestore = dataRestore;
            this.Dialog = dialog;
            this.DataLock = dataLock;
            this.MatrixDataCache = matrixDataCache;
            userLoginService.UserChanged.Subscribe(user => this.IsVisible = userLoginService.User.Permissions.CanConfigureSystem);
        }

        private IMatrixDataCache MatrixDataCache { get; }

        private IDataRestore DataRestore { get; }

        private IDataRestoreDialog Dialog { get; }

        private IDataLock DataLock { get; }

        protected override void Execute()
        {
            if (this.MatrixDataCache is not null && this.MatrixDataCache.IsTestMonitoringActive)
            {
                new DialogService().OpenMessage(MLStrings.RestoreProhibitedOnTestMonitoringActive, MLStrings.Warning);
                return;
            }

            // If the lock cannot be taken, the item returns silently. Otherwise the lock is held
            // through directory selection and restore, and released in finally.
            if (this.DataLock.Try())
            {
                try
                {
                    var dataDirectory = this.Dialog.GetDirectory();
                    // Short-circuit evaluation means the confirmation prompt appears only after a
                    // valid backup directory was returned.
                    if (dataDirectory != null && this.DataRestore.Prepare())
                    {
                        // dataDirectory is captured by the lambda, so the restore reads from the
                        // folder chosen above. The final false argument is passed through to
                        // ProgressWindow.ShowDialog.
                        AppExecution.Current.Restart(() => ProgressWindow.ShowDialog(Translate("Restoring system data from %1", 6828, new[] { dataDirectory.Directory }), progressReporter => this.DataRestore.Restore(dataDirectory, progressReporter), false));
                    }
                }
                finally
                {
                    this.DataLock.Release();
                }
            }
        }
    }
}
