/*
 * Keyboard command that logs out the current user unless the default user is already the current
 * one.
 */
using System;
using System.Windows.Input;

namespace Matrix.Workstation.Users
{
    using Common;

    internal sealed class UserLogOutCommand : ICommand
    {
        public UserLogOutCommand(IUserLoginService userLoginService)
        {
            UserLoginService = userLoginService;
        }

        public event EventHandler CanExecuteChanged;

        private IUserLoginService UserLoginService { get; }

        public bool CanExecute(object parameter)
        {
            // Always enabled; CanExecuteChanged is never raised.
            return true;
        }

        public void Execute(object parameter)
        {
            // A missing user counts as the default user, so nothing happens.
            if ((UserLoginService.User?.Id ?? DbUser.DefaultUserID) != DbUser.DefaultUserID)
                UserLoginService.LogOut();
        }
    }
}
