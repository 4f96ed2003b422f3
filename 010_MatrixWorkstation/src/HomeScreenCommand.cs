/*
 * Command that can always execute and, when run, asks the screen tree to select the home screen
 * id; the command parameter is ignored.
 */
using System;
using System.Windows.Input;

using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    internal sealed class HomeScreenCommand : ICommand
    {
        public HomeScreenCommand(ScreenTreeViewModel screenTreeViewModel)
        {
            ScreenTreeViewModel = screenTreeViewModel;
        }

        public event EventHandler CanExecuteChanged;

        private ScreenTreeViewModel ScreenTreeViewModel { get; }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => ScreenTreeViewModel.SelectScreenCommand.Execute(Matrix.Common.DbScreen.HomeScreenId);
    }
}
