/*
 * Wires the test monitoring feature into the workstation when the module is initialized. It
 * creates the event service, the session timeout service and the monitoring profile service. It
 * also registers two lazily built content panes and adds their menu items. Both panes share one
 * TestMonitoringService and one TestMonitoringTimeoutService, so the event list and the session
 * timers are common to them. Pane objects are built on first use, while the services exist from
 * Initialize onward; Dispose releases the three services.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Reactive.Linq;

    using Matrix.Common;
    using Matrix.Common.Ui.ViewModels;
    using Matrix.Common.Ui.Views;
    using Matrix.Workstation.AdviseEvents;
    using Matrix.Workstation.Client;
    using Matrix.Workstation.History;
    using Matrix.Workstation.ViewModels;
    using Matrix.Workstation.Users;
    using Matrix.Workstation.Views;

    internal sealed class TestMonitoringModule : IModule, IDisposable
    {
        /// <summary>
        /// Only selected members of the other modules are kept, such as the history module's
        /// SystemLogger and the event list module's device context menu factory.
        /// </summary>
        public TestMonitoringModule(
            ModularizationModule modularization,
            EventListModule eventList,
            DataModule data,
            UserModule user,
            EventListModule eventListModule,
            ClientModule clientModule,
            HistoryModule historyModule,
            AdviseEventModule adviseEvent,
            HardwareKey key)
        {
            this.Modularization = modularization;
            this.Data = data;
            this.User = user;
            this.DeviceContextMenuViewModelFactory = eventListModule.DeviceContextMenuViewModelFactory;
            this.ClientModule = clientModule;
            this.SystemLogger = historyModule.SystemLogger;
            this.AdviseEvent = adviseEvent;
            this.Key = key;
        }
        
        private AdviseEventModule AdviseEvent { get; }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private UserModule User { get; }

        private SystemLogger SystemLogger { get; }

        private UserMonitoringProfileService UserMonitoringProfileService { get; set; }

        private TestMonitoringService MonitoringService { get; set; }

        private TestMonitoringTimeoutService TestMonitoringSessionTimeoutService { get; set; }

        private DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }

        private ClientModule ClientModule { get; }

        // Used to verify kp secure permission for TestMonitooring DM change setting.
        private HardwareKey Key { get; }

        /// <summary>
        /// An explicit interface implementation, so it is reached only through IModule, as
        /// ModuleCatalog.Load calls it.
        /// </summary>
        void IModule.Initialize()
        {
            // The same key-permission event feeds both permission objects, so both react to
            // hardware key changes.
            var keyPermissionsChangedEvent = this.Modularization.EventAggregator.GetEvent<KeyPermissionsChangedEvent>();
            // One permission object serves both the pane view model and the menu item, so the two
            // agree on access.
            var permission = new TestMonitoringWindowViewPermission(this.User.UserLoginService, keyPermissionsChangedEvent, this.Key);
            this.MonitoringService = new TestMonitoringService(this.Modularization.EventAggregator, this.ClientModule.ClientTransport);
            // Creating the service starts no timers; they start only when SetTestMonitoringTimeout
            // runs or the configured timeout changes.
            this.TestMonitoringSessionTimeoutService = new TestMonitoringTimeoutService(this.Data, this.AdviseEvent.AdviseEventsRepository);
            // Lazy defers building the pane and its view model until the catalog first asks for
            // it.
            var testMonitoring = new Lazy<TestMonitoringPane>(
                () => new TestMonitoringPane(
                    new TestMonitoringPaneViewModel(
                        this.MonitoringService,
                        this.Data,
                        this.Modularization.EventAggregator,
                        permission,
                        this.Modularization.DialogService,
                        this.DeviceContextMenuViewModelFactory,
                        this.TestMonitoringSessionTimeoutService,
                        this.User.UserLoginService,
                        this.ClientModule.ClientTransport)));
            // TestMonitoringMenuItem opens this pane by passing the same "TestMonitoring" key to
            // AddOrShow.
            this.Modularization.ContentPaneCatalog.Add("TestMonitoring", testMonitoring);
            // The configuration pane is gated by its own permission type, separate from the window
            // view permission.
            var secondaryConfigPermission = new TestMonitoringConfigurationViewPermission(
                this.User.UserLoginService,
                keyPermissionsChangedEvent,
                this.Key);
            this.UserMonitoringProfileService = new UserMonitoringProfileService(
                this.Modularization.EventAggregator,
                this.Data.WorkstationData,
                this.Data.MatrixDataCache);
            // The configuration view model gets the same timeout service as the monitoring pane,
            // plus the whole user and client modules.
            var testMonitoringConfiguration = new Lazy<Views.TestMonitoringConfiguration>(
                () => new Views.TestMonitoringConfiguration(new TestMonitoringConfigurationPaneViewModel(this.UserMonitoringProfileService, secondaryConfigPermission, this.Data, this.Modularization.EventAggregator, this.Modularization.DialogService, this.TestMonitoringSessionTimeoutService, this.User, this.SystemLogger, this.ClientModule)));
            // The configuration pane is registered under the separate key "TestMonitorConfig".
            this.Modularization.ContentPaneCatalog.Add("TestMonitorConfig", testMonitoringConfiguration);
            this.Modularization.ViewModelLocator.Register(new TestMonitoringMenuItem(this.Modularization.ModularView, permission));
            this.Modularization.ViewModelLocator.Register(new TestMonitoringConfigurationMenuItem(this.Modularization.ModularView, secondaryConfigPermission));
        }

        /// <summary>
        /// The null-conditional calls cover Dispose running before Initialize has created the
        /// services.
        /// </summary>
        public void Dispose()
        {
            this.UserMonitoringProfileService?.Dispose();
            this.MonitoringService?.Dispose();
            this.TestMonitoringSessionTimeoutService?.Dispose();
        }
    }
}
