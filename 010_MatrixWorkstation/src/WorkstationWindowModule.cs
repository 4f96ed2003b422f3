/*
 * Builds and shows the main workstation window when the module initializes: it registers the
 * window's menu items and top-event view model, fills the menu popup and left area, attaches the
 * dock controller and creates the LayoutManager. The layout is tied to the window: it is saved
 * when the window closes with CanClose set, and the "RESET_LAYOUT" process message resets it.
 * After the window is shown, the splash screen is disposed and the jump list is created. Dispose
 * force-closes the main window and then disposes the layout manager and jump list.
 */
using System;
using System.Linq;
using System.Windows;
using Matrix.Common;
using Matrix.Workstation.PCMonitor;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    internal sealed class WorkstationWindowModule : IModule
    {
        public WorkstationWindowModule(ModularizationModule modularization, EventListModule eventList, DataModule data, UserModule user, PCMonitorModule pcMonitor)
        {
            Modularization = modularization;
            EventList = eventList;
            Data = data;
            User = user;
            PCMonitor = pcMonitor;
        }

        private ModularizationModule Modularization { get; }
        private DataModule Data { get; }
        private UserModule User { get; }
        private EventListModule EventList { get; }
        private PCMonitorModule PCMonitor { get; }
        private LayoutManager LayoutManager { get; set; }
        private IDisposable JumpList { get; set; }

        void IModule.Initialize()
        {
            // One default layout factory is shared by the reset menu item and the LayoutManager,
            // so both rebuild the same default layout.
            DefaultLayoutFactory defaultLayoutFactory = new DefaultLayoutFactory(Data.KeyPermissions, Modularization.ContentPaneCatalog);
            // The instance is not stored here; it stays reachable through
            // LayoutMoveResizePermisson.Current, which its constructor sets, and the multi-monitor
            // permission decides whether panes may float.
            new LayoutMoveResizePermisson(User.UserLoginService, Data.KeyPermissions.CanUseMultiMonitor);

            // The menu items are registered before MenuViewModel, which is built from the same
            // locator.
            Modularization.ViewModelLocator.Register(new ResetLayoutMenuItem(User.UserLoginService, defaultLayoutFactory, Modularization.ModularView));
            Modularization.ViewModelLocator.Register(new AboutMenuItem(new SplashDialog(Data.HardwareKey)));
            Modularization.ViewModelLocator.Register(new ExitMenuItem(Modularization.DialogService, PCMonitor.ShutdownService, User.UserLoginService));
            Modularization.ViewModelLocator.Register(new TopEventViewModel(Modularization.EventAggregator, Data.WorkstationData, EventList.MainEventListService, EventList.DeviceContextMenuViewModelFactory));
            Modularization.ViewModelLocator.Register(new MenuViewModel(Modularization.ViewModelLocator));

            WorkstationWindow workstationWindow = new WorkstationWindow(new WorkstationWindowViewModel(User.UserLoginService, Modularization.KeyCommandCatalog));
            // The menu button's popup holds the menu (Menu closes its parent popup on a click).
            workstationWindow.MenuPopup.Child = new Matrix.Common.Ui.Views.Menu { DataContext = Modularization.ViewModelLocator.Get<MenuViewModel>() };
            // Under it the left area shows each view model that a module registered and that is no menu
            // item (the window's templates draw them); what no module registered is left out.
            var locator = Modularization.ViewModelLocator;
            workstationWindow.LeftArea.DataContext = new object[]
            {
                locator.Get<TopEventViewModel>(), locator.Get<StatusClasses.StatusClassesViewModel>(),
                locator.Get<Commands.AcknowledgeCommandViewModel>(), locator.Get<Commands.SilenceCommandViewModel>(), locator.Get<Commands.ResetCommandViewModel>(),
                locator.Get<AudiblesSilencedIndicatorViewModel>(), locator.Get<FireSuppressedIndicatorViewModel>(),
                locator.Get<Ulc.AlarmSignalsCanceledIndicatorViewModel>(), locator.Get<Ulc.AudiblesAutomaticSilenceIndicatorViewModel>(),
                locator.Get<Ulc.AlarmSignalCancelCommandViewModel>(), locator.Get<Ulc.AlarmSignalCommandViewModel>(),
                locator.Get<Ulc.DccControlIndicatorViewModel>(), locator.Get<Ulc.DccRequestCommandViewModel>()
            }.Where(viewModel => viewModel != null).ToList();
            // The dock controller is attached to ModularView before LayoutManager is created with
            // that same ModularView.
            Modularization.ModularView.Attach(new DockController(workstationWindow.DockManager));

            LayoutManager = new LayoutManager(Modularization.EventAggregator, Data.WorkstationData, Data.KeyPermissions, defaultLayoutFactory, Modularization.ModularView);

            // The layout is saved only when the window is actually allowed to close; otherwise it stays
            // open (the program runs until Shutdown, which closes it through ForceClose).
            workstationWindow.Closing += (sender, e) =>
            {
                if (workstationWindow.CanClose)
                {
                    LayoutManager.SaveFinal();
                }
                else
                {
                    e.Cancel = true;
                }
            };

            // The layout can be reset from another process by sending "RESET_LAYOUT" over the
            // process channel.
            Modularization.MatrixProcessChannelMessageHandler.Add("RESET_LAYOUT", LayoutManager.Reset);

            // Setting MainWindow lets Dispose find this window again through
            // Application.Current.MainWindow; the splash screen is disposed only after the window
            // is shown.
            Application.Current.MainWindow = workstationWindow;
            workstationWindow.Show();
            Data.SplashScreen.Dispose();

            // The jump list is kept as an IDisposable so Dispose can release it.
            JumpList = WorkstationJumpList.Create();
        }

        public void Dispose()
        {
            (Application.Current?.MainWindow as WorkstationWindow)?.ForceClose();
            // The window is closed first, so its Closing handler, which may call
            // LayoutManager.SaveFinal, runs before LayoutManager is disposed.
            LayoutManager?.Dispose();
            JumpList?.Dispose();
        }
    }
}
