/*
 * Wires up user features: user accessor, login service and login dialog over the data module, then
 * the UserLoginService, the inactivity logout service, the F2 logout key and the login menu item.
 */
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;

namespace Matrix.Workstation.Users
{
    using Common;
    using Common.Ui.ViewModels;

    /// <summary>
    /// The <see cref="Workstation.Users"/> module which manages the areas affected by a logged on user.
    /// </summary>
    internal sealed class UserModule : IModule
    {
        public UserModule(ModularizationModule modularization, DataModule data)
        {
            Modularization = modularization;
            Data = data;
        }

        private ModularizationModule Modularization { get; }

        private DataModule Data { get; }

        public IUserLoginService UserLoginService { get; private set; }

        private UserActivityService UserActivityService { get; set; }


        void IModule.Initialize()
        {
            var userAccessor = new UserAccessor(Data.MatrixDataCache, Data.MatrixDbWriter);
            var loginService = new LoginService(userAccessor, Data.SystemDataFile, new History.UserLoginFailedLogger(Modularization.EventAggregator));
            var loginDialog = new LoginDialog(loginService);
            // Must exist before the inactivity service, key command and menu item, which all take
            // it. Its constructor may already trigger a logout.
            UserLoginService = new UserLoginService(Data, Modularization.EventAggregator, loginDialog, loginService);

            UserActivityService = new UserActivityService(UserLoginService, Data.WorkstationData);

            Modularization.KeyCommandCatalog.Add(new KeyCommand(Key.F2, new UserLogOutCommand(UserLoginService)));
            Modularization.ViewModelLocator.Register(new UserLoginMenuItem(UserLoginService));
        }

        public void Dispose()
        {
            (UserLoginService as UserLoginService)?.Dispose();
            // UserLoginService is disposed through its concrete type, which completes its
            // UserChanged stream; then the inactivity monitor is stopped.
            UserActivityService?.Dispose();
        }
    }
}
