/*
 * Wires the floorplan, overview and, when the key permits it, smoke-control screens into the
 * modular shell. Initialize always creates the auto-navigation service, and creates the
 * automatic-printing service only when the key allows printing. It then registers each pane as a
 * Lazy in the content pane catalog and a matching menu item with the view-model locator. Each view
 * permission object is built once and handed to both its pane and its menu item, so both consult
 * the same instance. Panes and their view models are built only when the Lazy is first read,
 * drawing shared services from the modules given to the constructor.
 */
using System;
using Matrix.Common;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    internal sealed class FloorplanModule : IModule, IDisposable
    {
        public FloorplanModule
        (
            ModularizationModule modularization,
            DataModule data,
            UserModule user,
            AdviseEventModule adviseEvent,
            NfnAudioModule nfnAudio,
            SmokeControlModule smokeControl,
            ScreenModule screen,
            CommandModule command,
            EventListModule eventList,
            ClientModule client
        )
        {
            Modularization = modularization;
            Data = data;
            User = user;
            AdviseEvent = adviseEvent;
            NfnAudio = nfnAudio;
            SmokeControl = smokeControl;
            Screen = screen;
            Command = command;
            EventList = eventList;
            Client = client;
        }

        private ClientModule Client { get; }
        private ModularizationModule Modularization { get; }
        private DataModule Data { get; }
        private UserModule User { get; }
        private AdviseEventModule AdviseEvent { get; }
        private NfnAudioModule NfnAudio { get; }
        private SmokeControlModule SmokeControl { get; }
        private ScreenModule Screen { get; }
        private CommandModule Command { get; }
        private EventListModule EventList { get; }
        /// <summary>
        /// Created in Initialize and kept for the module's lifetime; Dispose does not release it.
        /// </summary>
        private AutoNavigationService AutoNavigationService { get; set; }
        /// <summary>
        /// Stays null unless the key permitted automatic printing when Initialize ran, which is why
        /// Dispose uses a null-conditional call.
        /// </summary>
        private AutomaticPrintingService AutomaticPrintingService { get; set; }

        void IModule.Initialize()
        {
            AutoNavigationService = new AutoNavigationService
            (
                Modularization.EventAggregator,
                Data.WorkstationData,
                Screen.ScreenTreeViewModel
            );

            // The permission is read once here; a later change to the key neither creates nor
            // removes the service.
            if (Data.KeyPermissions.CanAutomaticPrint)
            {
                AutomaticPrintingService = new AutomaticPrintingService
                (
                    Modularization.EventAggregator,
                    Data.MatrixDataCache,
                    Data.MatrixFileSystem,
                    Data.WorkstationData,
                    AdviseEvent.AdviseEventsRepository,
                    new ScreenLinkPrinter()
                );
            }

            var floorplanViewPermission = new FloorplanViewPermission(User.UserLoginService);

            var overviewViewPermission = new OverviewViewPermission(User.UserLoginService);

            // Lazy defers building the view model and its print command until the catalog first
            // asks for the pane, so startup does not pay for a floorplan that is never opened.
            var floorplanPane = new Lazy<FloorplanPane>
            (
                () => new FloorplanPane
                (
                    new FloorplanViewModel
                    (
                        Data.MatrixDataCache,
                        Data.MatrixFileSystem,
                        Screen.ScreenTree,
                        Modularization.EventAggregator,
                        Data.WorkstationData,
                        Screen.ScreenTreeViewModel,
                        Command.MacroExecuter,
                        EventList.DeviceContextMenuViewModelFactory,
                        new FloorplanPrintCommand
                        (
                            new FloorplanPrinter(Data.MatrixDataCache, Data.WorkstationData),
                            User.UserLoginService,
                            Screen.ScreenTreeViewModel
                        ),
                        NfnAudio.NfnAudioPagingDialogLauncher,
                        floorplanViewPermission,
                        SmokeControl.SmokeControlIcons,
                        Client.ClientLocalEventCache
                    )
                )
            );

            var overviewPane = new Lazy<OverviewPane>(() => new OverviewPane(overviewViewPermission));

            Modularization.ContentPaneCatalog.Add("Overview", overviewPane);
            // The floorplan factory receives the overview Lazy as well as its own, so both panes
            // resolve to the single instances created here.
            Modularization.ContentPaneCatalog.Add("Floorplan", new FloorplanContentPaneFactory(floorplanPane, overviewPane));

            Modularization.ViewModelLocator.Register
            (
                new OverviewMenuItem(Modularization.ModularView, overviewViewPermission)
            );

            Modularization.ViewModelLocator.Register
            (
                new FloorplanMenuItem(Modularization.ModularView, floorplanViewPermission)
            );

            // The smoke-control pane and menu item are registered only if the key allowed smoke
            // control when Initialize ran.
            if (Data.KeyPermissions.CanSmokeControl)
            {
                // Unlike the other permissions, this one also takes the key permissions and their
                // change event, so its answer can follow key changes made after startup.
                var smokeControlViewPermission = new SmokeControlViewPermission
                (
                    User.UserLoginService,
                    Data.KeyPermissions,
                    Modularization.EventAggregator.GetEvent<KeyPermissionsChangedEvent>()
                );

                // Built eagerly, outside the Lazy, so the command exists from Initialize onward
                // even if the smoke-control pane is never opened.
                var smokeControlCommand = new SmokeControlControlCommand
                (
                    Data.WorkstationData,
                    Command.LogClientController,
                    Data.MatrixDataCache,
                    Modularization.EventAggregator.GetEvent<NodeUpdateEvent>()
                );

                var smokeControlPane = new Lazy<SmokeControlPane>
                (
                    () => new SmokeControlPane
                    (
                        new SmokeControlPaneViewModel
                        (
                            Data,
                            Data.MatrixDataCache,
                            Data.WorkstationData,
                            Data.MatrixFileSystem,
                            Modularization.EventAggregator,
                            Command.LogClientController,
                            smokeControlViewPermission,
                            smokeControlCommand,
                            SmokeControl.SmokeControlControlState,
                            Modularization.DialogService,
                            Client,
                            SmokeControl.SmokeControlCommander,
                            Modularization.ModularView,
                            User
                        )
                    )
                );

                Modularization.ContentPaneCatalog.Add("SmokeControl", smokeControlPane);

                Modularization.ViewModelLocator.Register
                (
                    new SmokeControlMenuItem
                    (
                        Modularization.ModularView,
                        smokeControlViewPermission,
                        Data.KeyPermissions,
                        Modularization.DialogService
                    )
                );
            }
        }

        /// <summary>
        /// Only the printing service is released here; on a module that was never initialized the
        /// null-conditional call does nothing.
        /// </summary>
        public void Dispose()
        {
            AutomaticPrintingService?.Dispose();
        }
    }
}
