/*
 * Restores system data from a backup. Prepare asks the user to confirm and refuses while any other
 * suite application is running. Restore deletes the live data directory and copies the backup into
 * it, forwarding each copy step to a progress reporter. Any exception during the restore is logged
 * and not rethrown, so callers see no failure result.
 */
namespace Matrix.Workstation.PCMonitor
{
    using System;
    using Matrix.Common.Ui;
    using Matrix.Common;
    using static Matrix.Common.TranslatorExtensions;

    internal sealed class DataRestore : IDataRestore, IDataRestorePreparer
    {
        public DataRestore(IMatrixFileSystem fileSystem, IDialogService dialogService, IApplicationSuite applicationSuite)
            => (this.FileSystem, this.DialogService, this.ApplicationSuite) = (fileSystem, dialogService, applicationSuite);

        private IMatrixFileSystem FileSystem { get; }

        private IDialogService DialogService { get; }

        private IApplicationSuite ApplicationSuite { get; }

        public bool Prepare()
        {
            if (this.DialogService.OpenPrompt(Translate("Other applications may not be run while a restore is in progress.  " + "Please close all other applications before attempting this operation.", 6819) + Environment.NewLine + Translate("Continue with restore?", 6820), Translate("Restore System Data", 6822)))
            {
                // A confirmed prompt alone is not enough: if ApplicationSuite.IsRunning finds
                // another suite executable running, a message is shown and the method returns
                // false.
                if (!this.ApplicationSuite.IsRunning)
                {
                    return true;
                }

                this.DialogService.OpenMessage(Translate("Restore may not be performed while applications are running.", 6821), Translate("Restore System Data", 6822));
            }

            return false;
        }

        public void Restore(IDataDirectory dataDirectory, IProgressReporter progressReporter)
        {
            try
            {
                var path = this.FileSystem.LiveData.Directory;
                // The live directory is deleted before copying, so files absent from the backup do
                // not remain. If the copy later throws, the exception is only logged.
                this.FileSystem.DeleteDirectory(path);

                using var xCopy = new XCopy();
                // Each progress event updates the status text with the source and destination
                // paths, and the bar with the percentage.
                xCopy.ProgressChanged += (sender, e) =>
                {
                    progressReporter.SetStatus(Translate("Copying %1 to %2", 5908, new[] { e.From, e.To }));
                    progressReporter.SetProgress(e.Percent);
                };

                xCopy.Execute(dataDirectory.Directory, path);
            }
            catch (Exception exception)
            {
                // The whole delete-and-copy sequence shares this handler. It logs the failure with
                // an extra true flag and returns normally.
                LoggerProvider.Current.Log(string.Format("Data Restore Failed:{0}{1}", Environment.NewLine, exception), true);
            }
        }
    }
}
