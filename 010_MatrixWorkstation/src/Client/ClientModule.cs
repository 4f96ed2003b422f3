/*
 * Builds the workstation's client-side services once the modularization, data, user, history,
 * advise-event and diagnostics modules exist, and releases them on disposal. Initialize creates
 * the ClientTransport first, from the data cache, event aggregator, system configuration, key
 * permissions, workstation data and login service. The local event cache and debugger service are
 * built on that transport, and the history, print and advise-event loggers are built from the
 * event aggregator and the history and advise-event objects. It then registers a debugger pane
 * factory and two menu items. Dispose uses null-conditional calls, so disposing before Initialize
 * throws nothing.
 */
using Matrix.Common;

namespace Matrix.Workstation.Client
{
    internal sealed class ClientModule : IModule
    {
        public ClientModule(ModularizationModule modularization, DataModule data, Users.UserModule user, History.HistoryModule history, AdviseEvents.AdviseEventModule adviseEvent, Diagnostic.DiagnosticsModule diagnostics)
        {
            Modularization = modularization;
            Data = data;
            User = user;
            History = history;
            AdviseEvent = adviseEvent;
            Diagnostics = diagnostics;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        public AdviseEvents.AdviseEventModule AdviseEvent { get; }

        private Users.UserModule User { get; }

        private History.HistoryModule History { get; }

        private Diagnostic.DiagnosticsModule Diagnostics { get; }

        public ClientTransport ClientTransport { get; private set; }

        public ClientLocalEventCache ClientLocalEventCache { get; private set; }

        public ClientDebuggerService ClientDebuggerService { get; private set; }

        private ClientHistoryLogger ClientHistoryLogger { get; set; }

        private ClientPrintLogger ClientPrintLogger { get; set; }

        private ClientAdviseEventMonitor ClientAdviseEventMonitor { get; set; }

        /// <summary>
        /// Every service property stays null until this runs. ClientTransport has to come first
        /// because the event cache, the debugger service and the clear-events menu item are all
        /// given it.
        /// </summary>
        void IModule.Initialize()
        {
            ClientTransport = new ClientTransport(Data.MatrixDataCache, Modularization.EventAggregator, Data.SystemConfiguration, Data.KeyPermissions, Data.WorkstationData, User.UserLoginService);
            ClientLocalEventCache = new ClientLocalEventCache(ClientTransport);
            ClientDebuggerService = new ClientDebuggerService(Data.MatrixDataCache, ClientTransport, Modularization.EventAggregator);

            ClientHistoryLogger = new ClientHistoryLogger(Modularization.EventAggregator, Data.WorkstationData, History.HistoryWriter, Data.MatrixDataCache);
            ClientPrintLogger = new ClientPrintLogger(Modularization.EventAggregator, new ClientPrintLoggerConfiguration(Data.MatrixDataCache, Data.WorkstationData), History.PrinterLogger);
            ClientAdviseEventMonitor = new ClientAdviseEventMonitor(Modularization.EventAggregator, AdviseEvent.AdviseEventsRepository, Data.MatrixDataCache);

            // One permission object is shared by the debugger pane's view model and the
            // clear-events menu item.
            var clientDebuggerViewPermission = new ClientDebuggerViewPermission(Diagnostics.Diagnostics);
            // The lambda reads ClientDebuggerService only when the catalog calls it, so pane and
            // view model are built on demand under the key "ClientDebugger".
            Modularization.ContentPaneCatalog.Add<ClientDebuggerPane>("ClientDebugger", () => new ClientDebuggerPane(new ClientDebuggerPaneViewModel(ClientDebuggerService, clientDebuggerViewPermission)));
            Modularization.ViewModelLocator.Register(new ClientDebugMenuItem(Modularization.ModularView, Diagnostics.Diagnostics));
            Modularization.ViewModelLocator.Register(new ClearEventsMenuItem(ClientTransport, User.UserLoginService, Modularization.DialogService, clientDebuggerViewPermission, Data.KeyPermissions));
        }

        public void Dispose()
        {
            ClientPrintLogger?.Dispose();
            ClientHistoryLogger?.Dispose();
            ClientDebuggerService?.Dispose();
            ClientAdviseEventMonitor?.Dispose();
            // The transport is disposed last, after the debugger service that was built around it.
            ClientTransport?.Dispose();
        }
    }
}
