/*
 * Command that prints the floorplan for the selected screen. It can run only when the current user
 * has local control and a printer is available. It raises `CanExecuteChanged` on every user change
 * so bound controls re-query it. The floorplan control and screen id are passed on to
 * `FloorplanPrinter`.
 */
using System;
using System.Windows.Input;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    #region Non-Shared Members

    internal sealed class FloorplanPrintCommand : ICommand
    {
        public FloorplanPrintCommand(
            FloorplanPrinter floorplanPrinter,
            IUserLoginService userLoginService,
            ScreenTreeViewModel screenTreeViewModel)
        {
            FloorplanPrinter = floorplanPrinter;
            UserLoginService = userLoginService;
            ScreenTreeViewModel = screenTreeViewModel;
            UserLoginService.UserChanged.Subscribe(
                _ => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // A parameter of any other type becomes null here and is passed on as null.
            var floorplanControlHost = parameter as FloorplanControl;

            // With no screen selected, id 0 is used.
            var screenId = ScreenTreeViewModel.SelectedScreen?.Id ?? 0;

            FloorplanPrinter.PrintFloorplan(floorplanControlHost, screenId);
        }

        public bool CanExecute(object parameter)
        {
            // Printer availability is read on each query, but only a user change raises
            // `CanExecuteChanged`.
            return UserLoginService.User.Permissions.HasLocalControl && FloorplanPrinter.HasPrinter;
        }

        #endregion

        #region Non-Public Members

        private FloorplanPrinter FloorplanPrinter { get; }

        private ScreenTreeViewModel ScreenTreeViewModel { get; }

        private IUserLoginService UserLoginService { get; }

        #endregion
    }

    #endregion
}
