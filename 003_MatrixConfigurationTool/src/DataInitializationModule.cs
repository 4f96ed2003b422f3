/*
 * Declares the Prism events used to signal data readiness, reloading, save requests and
 * application closing. It also wires up the services that load and save system data. Initialize
 * builds both importers first because DataLoader takes them as arguments, and it starts the saving
 * service before the loader. It then records the logged-in user's first name for security logging.
 */
using System;
using JetBrains.Annotations;
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Events;
using System.Linq;

namespace Matrix.ConfigurationTool
{
    internal sealed class DataReadyEvent : PubSubEvent { }

    internal sealed class DataReloadingEvent : PubSubEvent { }

    /// <summary>
    /// The payload is a nullable bool that subscribers receive with each save request.
    /// </summary>
    internal sealed class DataSaveRequestedEvent : PubSubEvent<bool?> { }

    internal sealed class ApplicationClosingEvent : PubSubEvent { }

    internal sealed class DataInitializationModule : IModule
    {
        public DataInitializationModule(DataModule data, [NotNull] ModularizationModule modularization, [NotNull] UsersModule user)
        {
            Data = data;
            Modularization = modularization;
            User = user;
        }

        private DataModule Data { get; }
        private ModularizationModule Modularization { get; }
        private UsersModule User { get; }

        public RemoteSystemImporter RemoteSytemImporter { get; private set; }
        public LocalSystemImporter LocalSystemImporter { get; private set; }
        public DataLoader DataLoader { get; private set; }
        public SystemSavingService SystemSavingService { get; private set; }

        public void Initialize()
        {
            RemoteSytemImporter = new RemoteSystemImporter(Data.MatrixFileSystem);
            LocalSystemImporter = new LocalSystemImporter(Data.MatrixFileSystem);
            DataLoader = new DataLoader(User.UserLoginService, Modularization.EventAggregator, Modularization.DialogService, Data.MatrixFileSystem, Data.DataStore, Data.SystemFileLocator, LocalSystemImporter, RemoteSytemImporter);

            SystemSavingService = new SystemSavingService(Data.DataStore, Data.MatrixFileSystem, Modularization.DialogService, Modularization.EventAggregator);
            SystemSavingService.Initialize();

            // Index 0 of GetCommandLineArgs is the program path, so this passes the first real
            // argument, or null when none is given.
            DataLoader.Initialize(Environment.GetCommandLineArgs().Skip(1).FirstOrDefault());

            var user = new DbUser();
            // The user record is filled by ref from the key of the currently logged-in user.
            DataLoader.DataStore.MatrixDb.GetUser(ref user, DataLoader.DataStore.GetCurrentlyLoggedInUserId());
            // The first name is stored in SecurityLogDB.currentlyLoggedInUser only for users whose
            // UserKey is not 2.
            if (!user.UserKey.Equals(2)) { SecurityLogDB.currentlyLoggedInUser = user.FirstName; }
        }

        public void Dispose()
        {
        }
    }
}
