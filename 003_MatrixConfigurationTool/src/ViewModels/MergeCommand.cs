using System.IO;
using Matrix.Common;
using Matrix.Common.Data.Initialization;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    ///  This command allows you to merge another database into the currently loaded one.
    /// </summary>
    ///
    // Ignore Spelling: bak
    //
    internal sealed class MergeCommand : MenuCommand
    {
        #region Constructors
        /// <summary>
        ///  Creates a new exemplar.
        /// </summary>
        /// <param name="fileSystem">The IMatrixFileSystem to use.</param>
        /// <param name="dialogService">The IDialogService to use.</param>
        /// <param name="eventAggregator">The IEventAggregator to use.</param>
        /// <param name="fileLocator">The SystemFileLocator to use.</param>
        /// <param name="dataStore">The IDataStore to use.</param>
        /// <param name="hardwareKey">The IHardwareKey to use.</param>
        public MergeCommand(IMatrixFileSystem fileSystem, IDialogService dialogService, Prism.Events.IEventAggregator eventAggregator, SystemFileLocator fileLocator, IDataStore dataStore, IHardwareKey hardwareKey)
        {
            DataStore = dataStore;
            HardwareKey = hardwareKey;

            FileSystem = fileSystem;
            DialogService = dialogService;
            EventAggregator = eventAggregator;
            FileLocator = fileLocator;
        }
        #endregion

        #region Properties
        /// <summary>
        ///  Gets the IMatrixFilSystem to use.
        /// </summary>
        private IMatrixFileSystem FileSystem { get; }

        /// <summary>
        ///  Gets the IDialogService to use.
        /// </summary>
        private IDialogService DialogService { get; }

        /// <summary>
        ///  Gets the IEventAggregator to use.
        /// </summary>
        private Prism.Events.IEventAggregator EventAggregator { get; }

        /// <summary>
        ///  Gets the system file locator to use.
        /// </summary>
        private SystemFileLocator FileLocator { get; }

        /// <summary>
        ///  Gets the data store to use.
        /// </summary>
        private IDataStore DataStore { get; }

        /// <summary>
        ///  Gets the hardware key to use.
        /// </summary>
        private IHardwareKey HardwareKey { get; }
        #endregion

        #region MenuCommand Implementation
        /// <summary>
        ///  Performs the command's action.
        /// </summary>
        protected override void Execute()
        {
            string mergeFile = DialogService.GetMatrixDatabase();

            // A null path means the file dialog was cancelled, so nothing has been touched yet and
            // the command simply ends.
            if (mergeFile == null)
            {
                return;
            }

            string currentMatrixDatabase = FileSystem.ConfigurationSystem.MatrixDbFile;
            // Both backups use the same file name, one beside the current database and one beside
            // the merge source, so a merge source in the current system directory would share the
            // backup path.
            string currentBackupMatrixFile = FileSystem.ConfigurationSystem.Directory.CombinePaths("MatrixBak.mdb");
            string mergeBackupMatrixFile = Path.GetDirectoryName(mergeFile).CombinePaths("MatrixBak.mdb");

            // Merging a database into itself is refused, as is any file that fails the first
            // version check; the second check then only decides whether an upgrade is needed.
            if (mergeFile == currentMatrixDatabase || !MatrixDBVersion.Verify(mergeFile, true))
            {
                DialogService.OpenMessage("This database is not valid for merging.".Translate(10753), string.Empty);
                return;
            }

            bool success = true;

            if (!MatrixDBVersion.Verify(mergeFile, false))
            {
                if (!DialogService.YesNo("The selected database must be upgraded before merging. Continue?".Translate(10754), string.Empty))
                {
                    return;
                }

                // The upgrade writes into the selected file in place, so a copy is taken first to
                // restore it if the upgrade reports failure. The copy is made without overwriting,
                // so a leftover backup at that path would make it fail.
                FileSystem.CopyFile(mergeFile, mergeBackupMatrixFile, false);

                try
                {
                    success = new Upgrader(
                        new Configuration(FileSystem.FromMatrixDbFile(mergeFile))
                        .IncludeFloorplanToInfiniteCanvasUpgrader().UseRandomSystemDescription()
                        .IncludeProgress(FileSystem.LiveData.ConfigurationTool.Directory)).Execute();

                    if (!success)
                    {
                        FileSystem.CopyFile(mergeBackupMatrixFile, mergeFile, true);
                        DialogService.OpenMessage("Database merge failed.".Translate(10755), string.Empty);
                        return;
                    }
                }
                catch
                {
                    FileSystem.CopyFile(mergeBackupMatrixFile, mergeFile, true);
                    throw;
                }
                finally
                {
                    // The backup is removed whether the upgrade succeeded, failed or threw; an
                    // exception restores the source file from it first.
                    FileSystem.DeleteFile(mergeBackupMatrixFile);
                }
            }

            // Give the rest of the app a chance to release references to the database, then close it.
            EventAggregator.GetEvent<DataReloadingEvent>().Publish();
            // The current database must be closed before it is copied and then rewritten by the
            // merge.
            DataStore.MatrixDb.Dispose();

            // This backup is the only way back if the merge fails, so it is taken after the
            // database is closed and before anything is merged.
            bool backupTaken = false;
            try
            {
                FileSystem.CopyFile(currentMatrixDatabase, currentBackupMatrixFile, false);
                backupTaken = true;

                //
                // Merge the databases.
                //
                DatabaseMerger merger = new DatabaseMerger();
                SystemDirectoryMerger directoryMerger = new SystemDirectoryMerger(FileSystem.FromMatrixDbFile(mergeFile), FileLocator);

                // success is assigned inside the progress callback, so the check below assumes
                // ShowProgress returns only after the merge has finished.
                DialogService.ShowProgress(progressReporter =>
                { success = merger.Run(directoryMerger, progressReporter); }, "Merging Databases".Translate(10751), true);

                if (!success)
                {
                    FileSystem.CopyFile(currentBackupMatrixFile, currentMatrixDatabase, true);
                    DialogService.OpenMessage("Database merge failed.".Translate(10755), string.Empty);
                }
            }
            catch
            {
                if (backupTaken)
                {
                    FileSystem.CopyFile(currentBackupMatrixFile, currentMatrixDatabase, true);
                }
                throw;
            }
            finally
            {
                // The backup is deleted on both paths, after any restore, so it does not linger for
                // the next merge.
                FileSystem.DeleteFile(currentBackupMatrixFile);
                // DataReadyEvent is published even after a failed merge, so listeners reload from the
                // restored file.
                EventAggregator.GetEvent<DataReadyEvent>().Publish();
            }
        }
        #endregion
    }
}
