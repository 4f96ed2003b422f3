/*
 * Adds a menu entry that opens the pane registered as "SecurityLog". The entry is gated by a
 * permission built on the PermRWSecurityLog security option, which is passed in both of the
 * LoginViewPermission base-constructor slots.
 */
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Users;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    sealed class SecurityLogMenuItem : PermissionMenuItem
    {
        public SecurityLogMenuItem(ModularView modularView, SecurityLogPermission viwePermission)
            : base(Common.MLStrings.SecurityLogMenuString, viwePermission)
        {
            ModularView = modularView;
        }

        private ModularView ModularView { get; }

        protected override void Execute()
        {
            ModularView.AddOrShow("SecurityLog");
        }
    }

    sealed class SecurityLogPermission: LoginViewPermission
    {
        public SecurityLogPermission(IUserLoginService userLoginService)
                :base(userLoginService, SecurityOptionsEnum.PermRWSecurityLog, SecurityOptionsEnum.PermRWSecurityLog)
            {
        }
    }
}
