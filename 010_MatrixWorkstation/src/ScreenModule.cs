/*
 * Sets up screen navigation when the module is initialized. It builds the screen tree, its view
 * model and a navigation permission based on the user login service, then registers the navigation
 * pane, the F3 home-screen key and the navigation menu item.
 */
namespace Matrix.Workstation
{
    using Common;
    using Common.Ui.ViewModels;
    using Panes;
    using System;
    using System.Windows.Input;
    using Users;
    using ViewModels;

    internal sealed class ScreenModule : IModule, IDisposable
    {
        public ScreenModule(ModularizationModule modularization, DataModule data, UserModule user)
        {
            Modularization = modularization;
            Data = data;
            User = user;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        private UserModule User { get; }

        public ScreenTree ScreenTree { get; private set; }

        public ScreenTreeViewModel ScreenTreeViewModel { get; private set; }

        void IModule.Initialize()
        {
            // Has to run before the view model is created, because the view model is built from
            // this tree.
            ScreenTree = new ScreenTree(Data.MatrixDataCache, Modularization.EventAggregator, Data.WorkstationData);

            var permission = new NavigationViewPermission(User.UserLoginService);

            ScreenTreeViewModel = new ScreenTreeViewModel(ScreenTree, Modularization.EventAggregator, permission);
            // Lazy, so the pane view is created only when the catalog first asks for it.
            var navigationPane = new Lazy<NavigationPane>(() => new NavigationPane(ScreenTreeViewModel));
            Modularization.KeyCommandCatalog.Add(new KeyCommand(Key.F3, new HomeScreenCommand(ScreenTreeViewModel)));
            Modularization.ContentPaneCatalog.Add("NavigationTree", navigationPane);
            Modularization.ViewModelLocator.Register(new NavigationTreeMenuItem(Modularization.ModularView, permission));
        }

        public void Dispose()
        {
            // Null-conditional, because ScreenTree stays null if Initialize never ran.
            ScreenTree?.Dispose();
        }
    }
}
