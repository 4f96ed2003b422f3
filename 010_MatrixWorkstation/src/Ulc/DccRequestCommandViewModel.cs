/*
 * Button that asks the DCC control service for control. It is applicable only for users with
 * point-control permission, and this is re-checked on every user change.
 */
using System;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Ulc
{
    internal sealed class DccRequestCommandViewModel : CommandButtonViewModel
    {
        public DccRequestCommandViewModel(DccControlService dccControlService, Users.IUserLoginService userLoginService)
        {
            DccControlService = dccControlService;
            UserLoginService = userLoginService;
            UserLoginService.UserChanged.Subscribe(_ => UpdateIsApplicable());
            // Also computed at construction, so the button starts in the right state before any
            // user change.
            UpdateIsApplicable();
        }

        private DccControlService DccControlService { get; }
        private Users.IUserLoginService UserLoginService { get; }

        private void UpdateIsApplicable()
        {
            IsApplicable = UserLoginService.User.Permissions.HasPointControl;
        }

        protected override void Execute()
        {
            DccControlService.RequestControl();
        }
    }
}
