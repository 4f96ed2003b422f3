/*
 * Decides whether the logged-in user may view, open and close the armed/disarmed points pane. The
 * flags are computed once at construction and again on every user change.
 */
using System;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    #region Non-Shared Members

    internal sealed class ArmedDisarmedViewPermission : ViewPermission
    {
        #region Construction and Finalization

        public ArmedDisarmedViewPermission(
            IUserLoginService userLoginService,
            SystemConfiguration systemConfiguration)
        {
            UserLoginService = userLoginService;
            SystemConfiguration = systemConfiguration;

            // The subscription keeps the flags in step with whoever is currently logged in.
            UserLoginService.UserChanged.Subscribe(_ => UpdateProperties());

            UpdateProperties();
        }

        #endregion

        #region Non-Public Members

        private SystemConfiguration SystemConfiguration { get; }

        private IUserLoginService UserLoginService { get; }

        private void UpdateProperties()
        {
            CanView = !SystemConfiguration.IsSingleNfn &&
                UserLoginService.User.Permissions.CanView;
            CanOpen = CanView;
            // Closing is allowed to system configurators even when viewing is denied, such as on a
            // single-NFN system.
            CanClose = UserLoginService.User.Permissions.CanConfigureSystem ||
                CanOpen;
        }

        #endregion
    }

    #endregion
}
