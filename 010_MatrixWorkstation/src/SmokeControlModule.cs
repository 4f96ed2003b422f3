/*
 * Builds the smoke-control services and panes, but only when the key permissions allow smoke
 * control. Otherwise every public property stays null. One verification object is shared by the
 * icon set. The control state feeds the commander and the operations view model. One view
 * permission, which follows KeyPermissionsChangedEvent, governs both panes and their menu items.
 * Dispose releases the services that were created.
 */
namespace Matrix.Workstation
{
    using AdviseEvents;
    using Commands;
    using Common;
    using Panes;
    using SmokeControl;
    using System;
    using ViewModels;
    using Views;

    internal sealed class SmokeControlModule : IModule, IDisposable
    {
        public SmokeControlModule(ModularizationModule modularization, DataModule data, CommandModule command, Users.UserModule user, Client.ClientModule client, History.HistoryModule historyModule, AdviseEventModule adviseEventModule)
        {
            Modularization = modularization;
            Data = data;
            Command = command;
            User = user;
            Client = client;
            History = historyModule;
            AdviseEvent = adviseEventModule;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private CommandModule Command { get; }

        private Users.UserModule User { get; }

        private Client.ClientModule Client { get; }

        private History.HistoryModule History { get; }

        public SmokeControlCommandFactoryBase SmokeControlCommandFactory { get; private set; }

        public SmokeControlCommander SmokeControlCommander { get; private set; }

        public SmokeControlControlState SmokeControlControlState { get; private set; }

        public SmokeControlIcons SmokeControlIcons { get; private set; }

        public SmokeControlTroubleEventService SmokeControlTroubleEventService { get; private set; }

        public TroubleEventGenerator TroubleEventGenerator { get; private set; }

        public SmokeControlHistoryService SmokeControlHistoryService { get; private set; }

        public SmokeControlDeviceActivationTimer SmokeControlDeviceActivationTimer { get; private set; }

        AdviseEventModule AdviseEvent { get; }

        void IModule.Initialize()
        {
            // Tested once at initialization. A later key permission change does not create or
            // remove these services.
            if (Data.KeyPermissions.CanSmokeControl)
            {
                // The verification reads the client's local event cache and the system
                // configuration, and is passed to the icon set.
                var verification = new SmokeControlVerification(Client.ClientLocalEventCache, Data.SystemConfiguration, Data.MatrixDataCache);
                SmokeControlIcons = new SmokeControlIcons(Data.MatrixDataCache, Modularization.EventAggregator, verification);
                // Built before the commander and the operations view model, because both receive
                // it.
                SmokeControlControlState = new SmokeControlControlState(Data.MatrixDataCache, Data.WorkstationData, Modularization.EventAggregator);
                SmokeControlCommander = new SmokeControlCommander(Data, Command.LogClientController, Data.KeyPermissions, User.UserLoginService, Modularization.EventAggregator, SmokeControlControlState);

                // Built before the trouble event service, which takes it as a dependency.
                TroubleEventGenerator = new TroubleEventGenerator(Client.ClientTransport);
                SmokeControlTroubleEventService = new SmokeControlTroubleEventService(Data.MatrixDataCache, Modularization.EventAggregator, TroubleEventGenerator);
                SmokeControlHistoryService = new SmokeControlHistoryService(Data.MatrixDataCache, History.SystemLogger, Modularization.EventAggregator, User.UserLoginService);

                SmokeControlDeviceActivationTimer = new SmokeControlDeviceActivationTimer(Data, Modularization.EventAggregator, Data.MatrixDataCache, AdviseEvent.AdviseEventsRepository);

                // Shared by both panes and both menu items, so they all follow the same user and
                // key permission changes.
                var smokeControlViewPermission = new SmokeControlViewPermission(User.UserLoginService, Data.KeyPermissions, Modularization.EventAggregator.GetEvent<KeyPermissionsChangedEvent>());
                // Lazy, so the operations pane and its view model are created only when the
                // catalog first asks for them.
                var soPane = new Lazy<SmokeOperationsPane>(() => new SmokeOperationsPane(new SmokeOperationsViewModel(Data, Data.MatrixDataCache, Modularization.EventAggregator, smokeControlViewPermission, Command.LogClientController, SmokeControlCommander, SmokeControlControlState)));
                Modularization.ContentPaneCatalog.Add("SmokeOperations", soPane);
                Modularization.ViewModelLocator.Register(new SmokeControlOperationMenuItem(Modularization.ModularView, smokeControlViewPermission, Data.KeyPermissions, Modularization.DialogService));

                // Also lazy. It registers under "SmokeControlDeviceStates" with its own menu item.
                var dsPane = new Lazy<Views.SmokeControlDeviceStatus>(() => new Views.SmokeControlDeviceStatus(new SmokeControlDeviceStatusViewModel(Data.MatrixDataCache, Modularization.EventAggregator, smokeControlViewPermission, Data.WorkstationData, User)));
                Modularization.ContentPaneCatalog.Add("SmokeControlDeviceStates", dsPane);
                Modularization.ViewModelLocator.Register(new SmokeControlDeviceStatusMenuItem(Modularization.ModularView, smokeControlViewPermission, Data.KeyPermissions, Modularization.DialogService));
            }
        }

        public void Dispose()
        {
            // Null-conditional, because these properties stay null when smoke control is not
            // permitted or Initialize never ran.
            SmokeControlIcons?.Dispose();
            SmokeControlControlState?.Dispose();
            SmokeControlCommander?.Dispose();
            SmokeControlTroubleEventService?.Dispose();
            SmokeControlHistoryService?.Dispose();
        }
    }
}
