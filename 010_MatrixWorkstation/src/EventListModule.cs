/*
 * Wires up the event list feature from services that other modules expose. Initialize builds the
 * shared services, registers menu items with the view model locator, and registers content panes
 * in the pane catalog under string keys. Objects built early in Initialize are handed to later
 * ones, so the construction order matters: the device context menu factory, silence monitor,
 * arm/disarm cache and walk test service must exist before the factories and panes that take them.
 * Services created here hold aggregator subscriptions, and Dispose releases them.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Windows.Threading;
    using Matrix.Common;
    using Matrix.Common.Ui;
    using Matrix.Common.Ui.ViewModels;
    using Matrix.Workstation.Commands;
    using Matrix.Workstation.History;
    using Matrix.Workstation.Panes;
    using Matrix.Workstation.Users;
    using Matrix.Workstation.ViewModels;
    using Matrix.Workstation.Views;

    internal sealed class EventListModule : IModule, IDisposable
    {
        /// <summary>
        /// Only stores the other modules; nothing is built until Initialize runs and reads their
        /// members, so whatever those modules hold at that moment is what gets wired in.
        /// </summary>
        public EventListModule(
            ModularizationModule modularization, DataModule data, HistoryModule history, Client.ClientModule client,
            UserModule user, NfnAudioModule nfnAudio, SmokeControlModule smokeControl, NfnExplorerModule nfnExplorer,
            CommandModule command) {
            this.Modularization = modularization;
            this.Data = data;
            this.History = history;
            this.Client = client;
            this.User = user;
            this.NfnAudio = nfnAudio;
            this.SmokeControl = smokeControl;
            this.NfnExplorer = nfnExplorer;
            this.Command = command;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private HistoryModule History { get; }

        private Client.ClientModule Client { get; }

        private UserModule User { get; }

        private NfnAudioModule NfnAudio { get; }

        private SmokeControlModule SmokeControl { get; }

        private NfnExplorerModule NfnExplorer { get; }

        private CommandModule Command { get; }


        /// <summary>
        /// These properties stay null until Initialize assigns them, which is why Dispose uses
        /// null-conditional calls.
        /// </summary>
        private SilenceEventMonitor SilenceEventMonitor { get; set; }

        /// <summary>
        /// Kept only so Dispose can release the handle returned by LinkedMediaAutoActivator.Run;
        /// nothing else in this class reads it.
        /// </summary>
        private System.IDisposable LinkedMediaAutoActivatorSubscription { get; set; }

        private DevicePopupService DevicePopupService { get; set; }

        private ArmDisarmEventCache ArmDisarmEventCache { get; set; }

        private WalkTestService WalkTestService { get; set; }

        /// <summary>
        /// Public so other code can reach the shared main event list service and factories, but
        /// they are null until Initialize has run.
        /// </summary>
        public MainEventListService MainEventListService { get; private set; }

        public EventListPaneFactory EventListPaneFactory { get; private set; }

        public DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; private set; }

        void IModule.Initialize() {
            // Built first because LinkedMediaAutoActivator, EventListPaneFactory and several pane
            // view models below are given this factory.
            this.DeviceContextMenuViewModelFactory = new DeviceContextMenuViewModelFactory(
                this.Data.WorkstationData, this.User.UserLoginService, this.Data.MatrixDataCache,
                this.Data.MatrixFileSystem, this.Command.DeviceCommandAccessor, this.NfnAudio.NfnAudioSystem,
                this.Data.KeyPermissions, this.History.SystemLogger, this.Modularization.DialogService,
                this.Modularization.ModularView, new LinkedMediaAudioPlayer(this.NfnAudio.NfnAudioSystem),
                this.Command.DeviceCommandExecutor, this.History.DeviceHistoryRequest, this.Client.ClientTransport,
                this.NfnExplorer.NfnExplorerPaneViewModel, this.Client.ClientLocalEventCache,
                this.SmokeControl.SmokeControlCommander);

            // A single instance is shared by the acknowledged and new events panes and the print
            // menu item, so all three work from one event map.
            this.MainEventListService = new MainEventListService(
                this.Modularization.EventAggregator, this.Data.WorkstationData);

            // The silenced panels pane factory and the audibles silenced indicator both use this
            // one monitor.
            this.SilenceEventMonitor = new SilenceEventMonitor(this.Modularization.EventAggregator);

            this.LinkedMediaAutoActivatorSubscription = LinkedMediaAutoActivator.Run(
                this.Modularization.EventAggregator, this.Data.WorkstationData, this.DeviceContextMenuViewModelFactory,
                this.NfnAudio.NfnAudioSystem, this.User.UserLoginService);

            this.DevicePopupService = new DevicePopupService(
                this.Modularization.EventAggregator, this.Data.WorkstationData, this.Data.MatrixDataCache);

            this.ArmDisarmEventCache = new ArmDisarmEventCache(this.Modularization.EventAggregator);

            // Each consumer here and below is given its own new EventListReportPrinter rather than
            // a shared one.
            this.EventListPaneFactory = new EventListPaneFactory(
                new EventListReportPrinter(), this.Data.WorkstationData, this.Data.MatrixDataCache,
                this.Modularization.EventAggregator, this.Client.ClientTransport, this.History.CommandLogger, 
                this.User.UserLoginService, this.Data.KeyPermissions, this.Modularization.DialogService,
                this.DeviceContextMenuViewModelFactory);

            // Permission objects are created once and passed to both the menu item and the pane or
            // factory of a view, so the two apply one rule.
            var silencedPanelViewPermission = new SilencedPanelViewPermission(this.User.UserLoginService);

            var armedPanelViewPermission =
                new ArmedDisarmedViewPermission(this.User.UserLoginService, this.Data.SystemConfiguration);

            var silencedPanelsContentPaneFactory = new SilencedPanelsContentPaneFactory(
                this.Data.MatrixDataCache, this.Modularization.EventAggregator, new EventListReportPrinter(),
                this.SilenceEventMonitor, this.Data.WorkstationData, silencedPanelViewPermission);

            var acknowledgedEventsViewPermission = new AcknowlegedEventsViewPermission(this.User.UserLoginService);

            this.Modularization.ViewModelLocator.Register(
                new AcknowledgedEventsMenuItem(
                    this.Modularization.ModularView, acknowledgedEventsViewPermission
                ));

            var newEventsViewPermission = new NewEventsViewPermission(this.User.UserLoginService);

            this.Modularization.ViewModelLocator.Register(
                new NewEventsMenuItem(this.Modularization.ModularView, newEventsViewPermission));

            // This is registered as a delegate. The lambda reads this module's properties when it
            // is invoked, and each invocation builds a new pane and view model.
            this.Modularization.ContentPaneCatalog.Add("AcknowledgedEvents", () =>
                new AcknowledgedEventsPane(new AcknowledgedEventsPaneViewModel(
                    this.MainEventListService,
                    this.DeviceContextMenuViewModelFactory,
                    this.Modularization.EventAggregator,
                    this.Data.WorkstationData,
                    this.Data.MatrixDataCache,
                    acknowledgedEventsViewPermission
                )));

            this.Modularization.ContentPaneCatalog.Add("NewEvents", () =>
                new NewEventsPane(new NewEventsPaneViewModel(
                    this.MainEventListService,
                    this.DeviceContextMenuViewModelFactory,
                    this.Modularization.EventAggregator,
                    this.Data.WorkstationData,
                    this.Data.MatrixDataCache,
                    newEventsViewPermission
                )));

            // The armed/disarmed and audibles silenced entries are registered as factory objects,
            // not delegates, and take the cache, monitor and permissions built above.
            this.Modularization.ContentPaneCatalog.Add("ArmedDisarmedEvents",
                new ArmedDisarmedContentPaneFactory(
                    this.EventListPaneFactory, armedPanelViewPermission, this.ArmDisarmEventCache));

            this.Modularization.ContentPaneCatalog.Add("AudiblesSilenced",
                new AudibleSilencedEventsContentPaneFactory(
                    this.EventListPaneFactory,
                    this.Data.SystemConfiguration,
                    silencedPanelsContentPaneFactory, silencedPanelViewPermission,
                    this.Data.MatrixDataCache, this.Modularization.EventAggregator));

            // The key is a composite format string with four placeholders, and the linked media
            // factory is registered under that pattern instead of a fixed name.
            this.Modularization.ContentPaneCatalog.Add("LinkedMedia_{0}_{1}_{2}_{3}",
                new LinkedMediaContentPaneFactory(
                    this.Data.MatrixDataCache, this.Data.MatrixFileSystem, this.Data.WorkstationData,
                    this.NfnAudio.NfnAudioSystem, new LinkedMediaViewPermission(this.User.UserLoginService)));

            this.Modularization.ViewModelLocator.Register(
                new ArmedDisarmedMenuItem(this.Modularization.ModularView, armedPanelViewPermission));

            this.Modularization.ViewModelLocator.Register(
                new EventPrintMenuItem(
                    this.MainEventListService, new EventListReportPrinter(), this.User.UserLoginService, this.Data.WorkstationData));

            this.Modularization.ViewModelLocator.Register(
                new AudiblesSilencedIndicatorViewModel(this.Modularization.ModularView, this.SilenceEventMonitor, silencedPanelViewPermission));

            var systemExplorerPermission = new SystemExplorerViewPermission(this.User.UserLoginService);

            // Wrapped in Lazy, so the pane and its view model are built the first time Value is
            // read, and that one instance is reused afterwards.
            Lazy<SystemExplorerPane> systemExplorerPane = new Lazy<SystemExplorerPane>(
                () => new SystemExplorerPane(new SystemExplorerPaneViewModel(this.Data.MatrixDataCache,
                    this.Client.ClientTransport, this.Data.MstStatDb, this.Data.WorkstationData, this.Modularization.EventAggregator,
                    this.DeviceContextMenuViewModelFactory, systemExplorerPermission)));

            this.Modularization.ContentPaneCatalog.Add("SystemExplorer", systemExplorerPane);

            this.Modularization.ViewModelLocator.Register(new SystemExplorerMenuItem(this.Modularization.ModularView, systemExplorerPermission));

            // Created before the walk test pane's Lazy so that the pane gets this instance. It
            // subscribes in its constructor, so walk test events are collected before the pane is
            // ever opened.
            this.WalkTestService = new WalkTestService(this.Modularization.EventAggregator);

            var walkTestViewPermission = new WalkTestViewPermission(this.User.UserLoginService);

            Lazy<WalkTestEventsPane> walkTestEventsPane = new Lazy<WalkTestEventsPane>(
                () => new WalkTestEventsPane(new WalkTestEventsPaneViewModel(
                    this.WalkTestService, this.Modularization.DialogService, new EventListReportPrinter(), this.Data.WorkstationData,
                    walkTestViewPermission)));

            // WalkTestPointsMenuItem opens this pane through ModularView.AddOrShow using this
            // exact key, so the two strings must stay identical.
            this.Modularization.ContentPaneCatalog.Add("WalkTestEvents", walkTestEventsPane);

            this.Modularization.ViewModelLocator.Register(new WalkTestPointsMenuItem(this.Modularization.ModularView, walkTestViewPermission));

            var securityLogViewPermission = new SecurityLogPermission(this.User.UserLoginService);

            Lazy<SecurityLogPane> securityLogPane = new Lazy<SecurityLogPane>(
                () => new SecurityLogPane(new SecurityLogViewModel(securityLogViewPermission, this.Data.MatrixFileSystem)));

            this.Modularization.ContentPaneCatalog.Add("SecurityLog", securityLogPane);

            this.Modularization.ViewModelLocator.Register(new SecurityLogMenuItem(this.Modularization.ModularView, securityLogViewPermission));
        }

        /// <summary>
        /// Each call is null-conditional because these properties are null until Initialize assigns
        /// them, for example if Initialize threw partway through.
        /// </summary>
        public void Dispose() {
            this.WalkTestService?.Dispose();
            this.DevicePopupService?.Dispose();
            this.SilenceEventMonitor?.Dispose();
            this.LinkedMediaAutoActivatorSubscription?.Dispose();
            this.MainEventListService?.Dispose();
            this.ArmDisarmEventCache?.Dispose();
        }
    }
}
