/*
 * Builds and wires the history subsystem when the module is initialized: the database and its
 * writer, printer logging, SystemLogger and CommandLogger, the activity logger, automatic backup,
 * the menu entries and the History pane. The public properties are set only in Initialize, so
 * other modules must read them after it runs. The pane's view-model graph is built lazily on first
 * use and shared by the pane factory and DeviceHistoryRequest. Dispose tears down the printer, the
 * backup poll and the writer.
 */
using System;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.DataImport;
using Matrix.Workstation.History.ViewModels;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.History
{
    internal sealed class HistoryModule : IModule, IDisposable
    {
        public HistoryModule(ModularizationModule modularization, DataModule data, UserModule user)
        {
            this.Modularization = modularization;
            this.Data = data;
            this.User = user;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private UserModule User { get; }

        public HistoryDB HistoryDb { get; private set; }

        public HistoryWriter HistoryWriter { get; private set; }

        public IPrinterLogger PrinterLogger { get; private set; }

        public SystemLogger SystemLogger { get; private set; }

        public CommandLogger CommandLogger { get; private set; }

        public HistoryBackup HistoryBackup { get; private set; }

        public DeviceHistoryRequest DeviceHistoryRequest { get; private set; }

        private HistoryViewPermission HistoryViewPermission { get; set; }

        private HistoryDatabaseInitializer HistoryDatabaseInitializer { get; set; }

        void IModule.Initialize()
        {
            this.HistoryDb = new HistoryDB(this.Data.MatrixFileSystem.LiveData.HistoryDbFile);
            this.HistoryWriter = new HistoryWriter(this.HistoryDb);

            // GetOrAdd reuses a queue already held in AppExecution persistence and creates one
            // only if none exists.
            var printerLoggerQueue = AppExecution.Current.Persistence.GetOrAdd(() => new PrinterLoggerQueue());
            this.PrinterLogger = new PrinterLogger(new PrinterLoggerConfiguration(this.Data.WorkstationData), printerLoggerQueue);

            this.SystemLogger = new SystemLogger(
                this.HistoryWriter,
                this.PrinterLogger,
                new Client.ClientPrintLoggerConfiguration(this.Data.MatrixDataCache, this.Data.WorkstationData));

            // True when a DataImportResult is present in persistence; the flag is passed to
            // SystemActivityLogger.
            var settingsAreFresh = AppExecution.Current.Persistence.Get<DataImportResult>() != null;
            this.CommandLogger = new CommandLogger(this.SystemLogger, this.Data.MatrixDataCache);

            SystemActivityLogger.Run(this.SystemLogger, this.Modularization.EventAggregator, settingsAreFresh);

            // HistoryBackup's constructor starts its polling task here, before the database
            // initializer and writer initialization below.
            this.HistoryBackup = new HistoryBackup(this.Data.MatrixFileSystem, this.HistoryDb, this.Data.WorkstationData, this.SystemLogger, this.Modularization.ModularView);
            this.HistoryDatabaseInitializer = new HistoryDatabaseInitializer(Data.MatrixFileSystem);
            this.HistoryDatabaseInitializer.Run();
            // The writer is initialized only after HistoryDatabaseInitializer.Run has completed.
            this.HistoryWriter.Initialize();

            this.Modularization.ViewModelLocator.Register(new HistoryEntryCommand(this.Modularization.DialogService, this.SystemLogger));


            // The Lazy delays building the whole view-model graph until Value is first read,
            // either by the pane factory or through DeviceHistoryRequest.
            var historyPaneViewModel = this.GetHistoryPaneViewModelFactory();
            this.DeviceHistoryRequest = new DeviceHistoryRequest(this.Modularization.ModularView, historyPaneViewModel);
            this.HistoryViewPermission = new HistoryViewPermission(this.User.UserLoginService);

            // Every pane this factory creates gets the same view model, the one held by the Lazy.
            this.Modularization.ContentPaneCatalog.Add("History", () => new Views.HistoryPane(historyPaneViewModel.Value));
            this.Modularization.ViewModelLocator.Register(new HistoryMenuItem(this.Modularization.ModularView, this.HistoryViewPermission));
        }

        private Lazy<HistoryPaneViewModel> GetHistoryPaneViewModelFactory()
        {
            return new Lazy<HistoryPaneViewModel>(() =>
            {
                var dialogService = new DialogService();
                var dataAccessor = new HistoryDataAccessor(this.Data.MatrixFileSystem, this.Data.MatrixDataCache);
                var reportLoader = new HistoryReportLoader(dialogService, dataAccessor);

                var reportTreeViewModelFactory = new HistoryReportTreeViewModelFactory(this.Data.WorkstationData);
                var csvGenerator = new HistoryCsvGenerator(dataAccessor, dialogService);

                var recordViewerViewModel = new HistoryRecordViewerViewModel(dataAccessor, this.Data.WorkstationData);
                var eventExportViewModel = new HistoryReportControlViewModel(reportLoader, reportTreeViewModelFactory, dataAccessor, dialogService);
                var eventViewerViewModel = new HistoryGridControlViewModel(dataAccessor, dialogService, csvGenerator);
                var gridFilterViewModel = new HistoryGridFilterControlViewModel(dialogService, dataAccessor, this.Data.WorkstationData);

                var eventViewViewModel = new EventViewViewModel(dialogService, gridFilterViewModel, recordViewerViewModel, eventViewerViewModel, dataAccessor);

                // The backup command uses the module's DialogService, while the rest of this graph
                // uses the local DialogService created above.
                var backupCommand = new HistoryBackupCommand(this.HistoryBackup, this.Modularization.DialogService, this.User.UserLoginService, dataAccessor);
                return new HistoryPaneViewModel(eventViewViewModel, eventExportViewModel, dataAccessor, this.Data.MatrixFileSystem, this.Data.WorkstationData, this.HistoryViewPermission, backupCommand);
            });
        }

        public void Dispose()
        {
            (this.PrinterLogger as PrinterLogger)?.Dispose();
            this.HistoryBackup?.Dispose();
            this.HistoryWriter?.Dispose();
        }
    }
}
