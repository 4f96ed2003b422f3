/*
 * Picks a system at startup and loads it. Initialize takes a given path, or asks the user for a
 * system, and ends the process when none is chosen. LoadSystem sorts its input into three cases: a
 * file in the live system directory, an IP address, or any other file. It shapes the
 * initialization procedure to match, runs it, and optionally asks for a new description. It then
 * resets the file locator and calls InitializeSystem, which loads the store and publishes the mode
 * change. After a successful login it publishes DataReady; a failed login shuts the application
 * down.
 */
using System;
using Matrix.Common;
using Matrix.Common.Data.Initialization;
using Prism.Events;

namespace Matrix.ConfigurationTool
{
    internal sealed class DataLoader
    {
        public DataLoader(IUserLoginService userLoginService, IEventAggregator eventAggregator, IDialogService dialogService, IMatrixFileSystem fileSystem, IDataStore dataStore, SystemFileLocator fileLocator, LocalSystemImporter localImporter, RemoteSystemImporter remoteImporter)
        {
            LocalImporter = localImporter;
            RemoteImporter = remoteImporter;
            DataStore = dataStore;
            UserLoginService = userLoginService;
            EventAggregator = eventAggregator;
            DialogService = dialogService;
            FileLocator = fileLocator;
            FileSystem = fileSystem;
        }

        public IDataStore DataStore { get; }

        private RemoteSystemImporter RemoteImporter { get; }

        private LocalSystemImporter LocalImporter { get; }

        private IMatrixFileSystem FileSystem { get; }

        private IDialogService DialogService { get; }

        private IEventAggregator EventAggregator { get; }

        private IUserLoginService UserLoginService { get; }

        private SystemFileLocator FileLocator { get; }

        public void Initialize(string dbPath)
        {
            // With a path given, the local importer runs under a progress dialog first, with no
            // directory argument. The same path is then loaded below.
            if (!string.IsNullOrEmpty(dbPath))
            {
                ((IProgressDialog)DialogService).ShowProgress(progressMonitor => LocalImporter.Import(progressMonitor, null), "Currently Importing...".Translate(6368), false);
            }
            else
            {
                // A null answer from the dialog means no system was chosen.
                dbPath = DialogService.GetSystem(FileSystem, LocalImporter, RemoteImporter);
            }

            if(dbPath != null)
                LoadSystem(dbPath);
            else
                Environment.Exit(0);
        }

        public void LoadSystem(string matrixDbFileOrIpAddress)
        {
            // A file counts as the live system file only when its directory matches the live
            // system directory. The comparison ignores case.
            bool isSystemFile = string.Equals(FileSystem.GetDirectoryName(matrixDbFileOrIpAddress), FileSystem.LiveSystem.Directory, StringComparison.OrdinalIgnoreCase);
            bool isIpAddress = matrixDbFileOrIpAddress.IsValidIPAddress();

            Configuration config = new Configuration(FileSystem.ConfigurationSystem).IncludeFloorplanToInfiniteCanvasUpgrader().IncludeProgress(FileSystem.LiveData.ConfigurationTool.Directory).IncludeAdminPasswordPrompt().UseRandomSystemDescription();

            // Cases: a live system file drops default files and asks for the system password. An
            // IP address asks only for the system password. Any other file asks for a new
            // description instead.
            if (isSystemFile)
            {
                config.ExcludeDefaultFiles();
            }

            if (isSystemFile || isIpAddress)
            {
                config.IncludeSystemPasswordPrompt();
            }

            if (!isSystemFile && !isIpAddress)
            {
                config.IncludeSystemDescriptionPrompt();
            }
                        
            // The procedure shows no window: its progress and the description prompt are taken here.
            // The administrator's password is asked by the login that follows (InitializeSystem).
            var procedure = Initializer.GetProcedure(config);
            if (config.IsProgressIncluded)
            {
                DialogService.ShowProgress(_ => procedure.Execute(), "Currently Loading...".Translate());
            }
            else
            {
                procedure.Execute();
            }

            if (config.IsSystemDescriptionPromptIncluded)
            {
                PromptSystemDescription(config.SystemDirectory.MatrixDataFile);
            }

            // The first flag is true for both live files and addresses, the second only for live
            // files. An IP address therefore passes (true, false).
            FileLocator.Reset(isSystemFile || isIpAddress, isSystemFile);

            InitializeSystem();
        }

        /// <summary>
        /// The user may rename the opened system; an empty answer keeps its description.
        /// </summary>
        private void PromptSystemDescription(string matrixDataFile)
        {
            var dataFile = new MatrixDataFile(matrixDataFile);
            var data = dataFile.Read();
            var description = DialogService.OpenTextInputPrompt("System Description".Translate(), "Description".Translate(2169), string.Empty, data.SystemDescription, 0);

            // An answer that is empty or only whitespace leaves the file unwritten.
            if (!string.IsNullOrWhiteSpace(description))
            {
                data.SystemDescription = description;
                dataFile.Write(data);
            }
        }

        private void InitializeSystem()
        {
            // The store is loaded before any event is published, so SystemModeChanged subscribers
            // see the new data. DataReady follows only a successful login.
            DataStore.Load();
            EventAggregator.GetEvent<SystemModeChangedEvent>().Publish();

            // On a failed login the WPF application is shut down and DataReady is never published.
            if (!UserLoginService.Login(FileLocator.IsLiveSystem))
            {
                System.Windows.Application.Current.Shutdown();
                return;
            }
            EventAggregator.GetEvent<DataReadyEvent>().Publish();
        }
    }
}
