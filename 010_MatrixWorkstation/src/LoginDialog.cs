/*
 * Shows the login window modally over the main window and returns the user id its view model
 * recorded. ShowDialog blocks until the window closes, so the id is read only after the user has
 * finished.
 */
using System.Windows;
using Matrix.Common;
using Matrix.Common.Ui.ViewModels;
using Matrix.Common.Ui.Views;

namespace Matrix.Workstation
{
    /// <summary>
    /// A dialog that prompts the user to login.
    /// </summary>
    internal sealed class LoginDialog : ILoginDialog
    {
        public LoginDialog(ILoginService loginService)
        {
            LoginService = loginService;
        }

        private ILoginService LoginService { get; }

        public int? Open(bool canLogOut, IMatrixDataCache matrixDataCache)
        {
            var vm = new LoginWindowViewModel(LoginService, canLogOut, true, matrixDataCache);
            var dialog = new LoginWindow(vm)
            {
                Owner = Application.Current.MainWindow
            };
            dialog.ShowDialog();
            return vm.ResultUserId;
        }
    }
}
