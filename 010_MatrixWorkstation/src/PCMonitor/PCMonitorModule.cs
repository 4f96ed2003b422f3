/*
 * Builds the services for the PC running the workstation when the module initializes. These are
 * shutdown handling, license advice events, backup and restore, and the menu items registered with
 * the view model locator; the application suite item is added only when the key is not the UK
 * brand. It then starts background services and keeps their disposables: health polling every 5 s,
 * the file server, the operating system monitor, the web server, application suite autostart, and
 * the hardware and software monitors. Dispose releases them in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Workstation.Client;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.PCMonitor
{
    /// <summary>
    /// Provides functionality for the PC running the workstation and monitors the PC.
    /// </summary>
    internal sealed class PCMonitorModule : IModule, IDisposable
    {
        public PCMonitorModule(
            ModularizationModule modularization,
            DataModule data,
            UserModule user,
            Client.ClientModule client,
            AppExecution appExecution,
            History.HistoryModule history)
        {
            Modularization = modularization;
            User = user;
            Client = client;
            AppExecution = appExecution;
            History = history;
            Data = data;
        }


        private AppExecution AppExecution { get; }
        private DataModule Data { get; }
        private ModularizationModule Modularization { get; }
        private UserModule User { get; }
        private Client.ClientModule Client { get; }
        private History.HistoryModule History { get; }
        /// <summary>
        /// Handles the PC Shutdown.
        /// </summary>
        public ShutdownService ShutdownService
        {
            // Set in Initialize; null until then.
            get;
            private set;
        }
        public PCHealth PCHealth
        {
            // Set in Initialize from application persistence; null until then.
            get;
            private set;
        }

        private IEnumerable<IDisposable> Subscriptions
        {
            get;
            set;
        }
        public LicenseAdviseEvent LicenseAdviseEvent
        {
            // Set in Initialize; it links license checks to advise events, shutdown handling and
            // dialogs.
            get;
            set;
        }

        void IModule.Initialize()
        {
            var process = new Common.Ui.ProcessWrapper();
            var dispatcher = new Common.Ui.DispatcherWrapper();
            var pcReportGenerator = new PCReportGenerator(Data.MatrixFileSystem, Data.MstStatDb, Data.HardwareKey);
            ShutdownService = new ShutdownService(
                Data.MatrixDataCache,
                Modularization.EventAggregator,
                User.UserLoginService, AppExecution, History.SystemLogger);
            LicenseAdviseEvent = new LicenseAdviseEvent(new Common.SoftwareLicensing.LicenseChecker(),
                  Client.AdviseEvent.AdviseEventsRepository, ShutdownService, Modularization.DialogService);
            var webConfigurationToolAccessor = new WebConfigurationToolAccessor(
                Data.MstStatDb,
                Data.MatrixFileSystem,
                process);
            var applicationSuite = new ApplicationSuite(
                Data.MatrixFileSystem,
                Data.HardwareKey,
                process);
            // One lock over both the system and configuration mutexes, shared by backup and by the
            // restore menu item.
            var dataLock = new DataLock(
                Data.MatrixSystemMutex,
                Data.ConfigurationSystemMutex);
            var dataBackup = new DataBackup(
                Data.MatrixFileSystem,
                Modularization.DialogService,
                dataLock);
            var dataRestore = new DataRestore(
                Data.MatrixFileSystem,
                Modularization.DialogService,
                applicationSuite);
            var dataRestoreFileDialog = new DataRestoreFileDialog(
                Data.MatrixFileSystem,
                Modularization.DialogService);

            // Each Create opens a new DAO database on the live database file with
            // MatrixDb.MatDBPwd. Compact and repair uses it together with the system mutex.
            var matrixDbFactory = new Factory<Common.Db.IDaoDatabase>(() =>
                new Common.Db.DaoDatabase(Data.MatrixFileSystem.LiveSystem.MatrixDbFile, MatrixDb.MatDBPwd));

            
            Modularization.ViewModelLocator.Register<CompactAndRepairMenuItem>(new CompactAndRepairMenuItem(
                User.UserLoginService,
                matrixDbFactory,
                Data.MatrixSystemMutex,
                Modularization.DialogService));
            // GetOrAdd reuses an instance already stored in persistence and constructs a new one
            // only if none exists. The poll and monitors below all get this same instance.
            this.PCHealth = AppExecution.Current.Persistence.GetOrAdd<PCHealth>(() => new PCHealth());
            Modularization.ViewModelLocator.Register<SecureWindowsMenuItem>(new SecureWindowsMenuItem(
                Data.MatrixFileSystem, process, User.UserLoginService));
            Modularization.ViewModelLocator.Register<PCReportMenuItem>(new PCReportMenuItem(
                Data.MatrixFileSystem, pcReportGenerator, Modularization.DialogService, dispatcher));
            // The application suite menu item is registered only when the key is not the UK brand;
            // autostart below runs either way.
            if (!Data.KeyPermissions.IsUKBrand)
            {
                Modularization.ViewModelLocator.Register(new ApplicationSuiteMenuItem(applicationSuite));
            }
            Modularization.ViewModelLocator.Register(
                new ExportMenuItem(Client.ClientTransport, User.UserLoginService,
                    Modularization.DialogService, Data.MatrixDataCache));
            Modularization.ViewModelLocator.Register(
                new BackupMenuItem(
                    User.UserLoginService,
                    Modularization.DialogService,
                    Data.MatrixFileSystem,
                    dataBackup,
                    Data.MatrixDataCache));
            Modularization.ViewModelLocator.Register(
                new RestoreMenuItem(
                    User.UserLoginService,
                    dataRestore,
                    dataRestoreFileDialog,
                    dataLock,
                    Data.MatrixDataCache));
            // Disposal runs in reverse, so the software and hardware monitors stop before the web,
            // file and OS services, and the PCHealth poll, created first, stops last.
            this.Subscriptions = new IDisposable[]
            {
                TaskHelpers.Poll(PCHealth.Service, (int)TimeSpan.FromSeconds(5).TotalMilliseconds),
                FileServer.Run(Data.MatrixFileSystem),
                OperatingSystemMonitor.Run(Client.ClientLocalEventCache),
                WebServer.Run(
                    Data.MatrixFileSystem,
                    webConfigurationToolAccessor),
                ApplicationSuite.AutoStart(
                    applicationSuite,
                    Data.HardwareKey),

                HardwareMonitor.Run(
                    PCHealth,
                    Client.ClientLocalEventCache,
                    Data.SystemConfiguration.LocalHost),
                SoftwareMonitor.Run(PCHealth),
            };
        }

        /// <summary>
        /// Does nothing if Initialize never ran.
        /// </summary>
        public void Dispose()
        {
            // Dispose in reverse order
            Subscriptions?.Reverse().ForEach(s => s.Dispose());
        }
    }
}
