using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    ///  This command allows you to open another system and load its contents.
    /// </summary>
    ///
    internal sealed class OpenCommand : MenuCommand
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
        /// <param name="dataLoader">The DataLoader to use.</param>
        /// <param name="localImporter">The LocalSystemImporter to use.</param>
        /// <param name="remoteImporter">The RemoteSystemImporter to use.</param>
        public OpenCommand(IMatrixFileSystem fileSystem, IDialogService dialogService, Prism.Events.IEventAggregator eventAggregator, SystemFileLocator fileLocator, IDataStore dataStore, DataLoader dataLoader, LocalSystemImporter localImporter, RemoteSystemImporter remoteImporter)
        {
            DataStore = dataStore;
            DataLoader = dataLoader;
            LocalImporter = localImporter;
            RemoteImporter = remoteImporter;

            FileSystem = fileSystem;
            DialogService = dialogService;
            EventAggregator = eventAggregator;
            FileLocator = fileLocator;

            // Visibility is set at construction because it is only refreshed again after an
            // Execute.
            UpdateVisibility();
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
        ///  Gets the data loader to use.
        /// </summary>
        private DataLoader DataLoader { get; }

        /// <summary>
        ///  Gets the local system importer to use.
        /// </summary>
        private LocalSystemImporter LocalImporter { get; }

        /// <summary>
        ///  Gets the remote system importer to use.
        /// </summary>
        private RemoteSystemImporter RemoteImporter { get; }
        #endregion

        #region MenuCommand Implementation
        /// <summary>
        ///  Performs the command's action.
        /// </summary>
        protected override void Execute()
        {
            // A null result means the user cancelled the save prompt; any other value, whether
            // changes were saved or discarded, lets the open proceed.
            if (DialogService.AskForSaveChanges(EventAggregator, FileLocator.IsLiveSystem).HasValue)
            {
                string systemDirectory = DialogService.GetSystem(FileSystem, LocalImporter, RemoteImporter);

                // A null or empty directory means no system was chosen, so the loaded database
                // stays open and unchanged.
                if (!string.IsNullOrEmpty(systemDirectory))
                {
                    // Give the rest of the app a chance to release references to the database, then close it.
                    EventAggregator.GetEvent<DataReloadingEvent>().Publish();
                    // The current database is closed before loading so the new system replaces it;
                    // the reloading event goes first so other parts can release their references
                    // while it is still open.
                    DataStore.MatrixDb.Dispose();

                    DataLoader.LoadSystem(systemDirectory);
                }
            }

            // Runs whether or not a system was opened, so the command hides itself once a live
            // system is loaded.
            UpdateVisibility();
        }

        /// <summary>
        ///  Updates the visibility of the command based on the current system configuration.
        /// </summary>
        private void UpdateVisibility()
        {
            // Opening another system is offered only when the loaded system is not live.
            IsVisible = !FileLocator.IsLiveSystem;
        }
        #endregion
    }
}
