/*
 * Decides whether the control profiles view may be opened, viewed or closed by the current user.
 * The flags are recomputed from the licence, workstation settings and user permissions at
 * construction and again whenever the user or the key permissions change.
 */
using System;

using Matrix.Common;

namespace Matrix.Workstation.NodeControl
{
    internal sealed class ControlProfilesViewPermission : Users.ViewPermission
    {
        public ControlProfilesViewPermission(SystemConfiguration systemConfiguration, WorkstationData workstationData, Users.IUserLoginService userLoginService, KeyPermissions keyPermissions, IObservable<KeyPermissionsChangedEvent> keyPermissionsChangedEvent)
        {
            SystemConfiguration = systemConfiguration;
            WorkstationData = workstationData;
            UserLoginService = userLoginService;
            KeyPermissions = keyPermissions;

            UserLoginService.UserChanged.Subscribe(_ => UpdateProperties());
            keyPermissionsChangedEvent.SubscribeUi(_ => UpdateProperties());

            UpdateProperties();
        }

        private SystemConfiguration SystemConfiguration { get; }

        private WorkstationData WorkstationData { get; }

        private Users.IUserLoginService UserLoginService { get; }

        private KeyPermissions KeyPermissions { get; }

        public override string PermissionError
        {
            get
            {
                // Licensing is reported first; any other reason comes from the base class.
                if (!KeyPermissions.CanUlControl)
                {
                    return "Feature unavailable due to licensing".Translate();
                }

                return base.PermissionError;
            }
        }

        private void UpdateProperties()
        {
            // All three conditions must hold, so a configuration with a single workstation is
            // never treated as licensed here.
            bool isLicensed = KeyPermissions.CanUlControl && WorkstationData.UseNodeControl && SystemConfiguration.MaximumWorkstations > 1;

            CanOpen = isLicensed && UserLoginService.User.Permissions.CanChangeControlProfile;
            // Users allowed to configure the system may close the view even when it is unlicensed.
            CanClose = UserLoginService.User.Permissions.CanConfigureSystem || CanOpen;
            CanView = isLicensed && UserLoginService.User.Permissions.CanChangeControlProfile;
        }
    }
}
