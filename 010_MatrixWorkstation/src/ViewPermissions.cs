/*
 * Defines the view permissions, each setting CanOpen, CanClose and CanView from the logged-in
 * user's rights and, for licensed features, from the key permissions. The simple permissions pass
 * two security options to LoginViewPermission. The others recompute their flags in an update
 * method that runs once in the constructor and again on every user change or
 * KeyPermissionsChangedEvent. The licensed permissions also replace the permission error with a
 * licensing message whenever the key lacks UL control.
 */
using System;
using System.ComponentModel;
using Matrix.Common;
using Matrix.Common.Interop;
using Matrix.Workstation.Users;
using Prism.Mvvm;

namespace Matrix.Workstation
{
    internal sealed class MacrosViewPermission : ViewPermission
    {
        /// <summary>
        /// The subscriptions are not stored, so this object does not unsubscribe from either
        /// source.
        /// </summary>
        public MacrosViewPermission(IUserLoginService userLoginService, KeyPermissions keyPermissions, IObservable<KeyPermissionsChangedEvent> keyPermissionsChangedEvent)
        {
            UserLoginService = userLoginService;
            KeyPermissions = keyPermissions;
            UserLoginService.UserChanged.Subscribe(_ => UpdateProperties());
            // Key changes are received through SubscribeUi here, while the user-change
            // subscription and the other classes in this file use Subscribe.
            keyPermissionsChangedEvent.SubscribeUi(_ => UpdateProperties());
            UpdateProperties();
        }

        private IUserLoginService UserLoginService { get; }

        private KeyPermissions KeyPermissions { get; }

        public override string PermissionError
        {
            get
            {
                // The licensing message takes precedence over the base error whenever the key
                // lacks UL control, whatever the user's rights.
                if (!KeyPermissions.CanUlControl)
                {
                    return "Feature unavailable due to licensing".Translate(10915);
                }

                return base.PermissionError;
            }
        }

        private void UpdateProperties()
        {
            // CanOpen and CanClose depend only on the configure-system right; only CanView also
            // needs the license and point control.
            CanOpen = UserLoginService.User.Permissions.CanConfigureSystem;
            CanClose = UserLoginService.User.Permissions.CanConfigureSystem;
            CanView = KeyPermissions.CanUlControl && UserLoginService.User.Permissions.HasPointControl;
        }
    }

    /// <summary>
    /// Acknowledged events, new events, floorplan, overview, navigation and DCC nodes all pass
    /// Monitor and None; only smoke control and system explorer pass the same option twice.
    /// </summary>
    internal sealed class AcknowlegedEventsViewPermission : LoginViewPermission
    {
        public AcknowlegedEventsViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, LdcSharedKernel.SecurityOptionsEnum.Monitor, LdcSharedKernel.SecurityOptionsEnum.None)
        {
        }
    }

    internal sealed class NewEventsViewPermission : LoginViewPermission
    {
        public NewEventsViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, LdcSharedKernel.SecurityOptionsEnum.Monitor, LdcSharedKernel.SecurityOptionsEnum.None)
        {
        }
    }

    /// <summary>
    /// Adds CanControl, with its own change notification, on top of the flags of the base login
    /// permission.
    /// </summary>
    internal sealed class SmokeControlViewPermission : LoginViewPermission, INotifyPropertyChanged
    {
        private bool _canControl;

        public SmokeControlViewPermission(IUserLoginService userLoginService, KeyPermissions keyPermissions, IObservable<KeyPermissionsChangedEvent> keyPermissionsChangedEvent)
            : base(userLoginService, LdcSharedKernel.SecurityOptionsEnum.PointControl, LdcSharedKernel.SecurityOptionsEnum.PointControl)
        {
            KeyPermissions = keyPermissions;
            userLoginService.UserChanged.Subscribe(_ => UpdateCanControl(userLoginService));
            keyPermissionsChangedEvent.Subscribe(_ => UpdateCanControl(userLoginService));
            // Runs once now so the flags are right before the first user or key change.
            UpdateCanControl(userLoginService);
        }

        private KeyPermissions KeyPermissions { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool CanControl
        {
            get { return _canControl; }
            // ObjectExtensions.SetField stores the value and is given RaisePropertyChanged for
            // CanControl as its callback.
            set { ObjectExtensions.SetField(ref _canControl, value, () => RaisePropertyChanged("CanControl")); }
        }

        private void RaisePropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public override string PermissionError
        {
            get
            {
                if (!KeyPermissions.CanUlControl)
                {
                    return "Feature unavailable due to licensing".Translate(10915);
                }

                return base.PermissionError;
            }
        }

        /// <summary>
        /// Overwrites the flags after every user or key change, using point control and
        /// configure-system rights and the key's UL control.
        /// </summary>
        private void UpdateCanControl(IUserLoginService userLoginService)
        {
            CanControl = userLoginService.User.Permissions.HasPointControl;
            CanOpen = userLoginService.User.Permissions.HasPointControl;
            // This line must follow the CanOpen assignment because it reads CanOpen; for example,
            // a user who can configure but lacks point control gets CanOpen false and CanClose
            // true.
            CanClose = userLoginService.User.Permissions.CanConfigureSystem || CanOpen;
            // CanView alone depends on the key: a user with point control but no UL control can
            // open the view but not view it.
            CanView = KeyPermissions.CanUlControl && userLoginService.User.Permissions.HasPointControl;
        }
    }

    internal sealed class FloorplanViewPermission : LoginViewPermission
    {
        public FloorplanViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, LdcSharedKernel.SecurityOptionsEnum.Monitor, LdcSharedKernel.SecurityOptionsEnum.None)
        {
        }
    }

    internal sealed class OverviewViewPermission : LoginViewPermission
    {
        public OverviewViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, LdcSharedKernel.SecurityOptionsEnum.Monitor, LdcSharedKernel.SecurityOptionsEnum.None)
        {
        }
    }

    internal sealed class NavigationViewPermission : LoginViewPermission
    {
        public NavigationViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, LdcSharedKernel.SecurityOptionsEnum.Monitor, LdcSharedKernel.SecurityOptionsEnum.None)
        {
        }
    }

    /// <summary>
    /// Builds its flags from the key's CanUlAudioPage together with the user's configure and
    /// audio-page rights.
    /// </summary>
    internal sealed class EmergencyAudioViewPermission : ViewPermission
    {
        public EmergencyAudioViewPermission(IUserLoginService userLoginService, KeyPermissions keyPermissions, IObservable<KeyPermissionsChangedEvent> keyPermissionsChangedEvent)
        {
            UserLoginService = userLoginService;
            KeyPermissions = keyPermissions;
            UserLoginService.UserChanged.Subscribe(_ => UpdateProperties());
            keyPermissionsChangedEvent.Subscribe(_ => UpdateProperties());
            UpdateProperties();
        }

        private IUserLoginService UserLoginService { get; }

        private KeyPermissions KeyPermissions { get; }

        public override string PermissionError
        {
            get
            {
                // The error message checks CanUlControl, while the flags below use CanUlAudioPage;
                // each is evaluated separately.
                if (!KeyPermissions.CanUlControl)
                {
                    return "Feature unavailable due to licensing".Translate(10915);
                }

                return base.PermissionError;
            }
        }

        private void UpdateProperties()
        {
            // Needs both the UL audio-page license and the configure right; for example, a
            // configuring user on a key without it gets CanOpen false but CanClose true.
            CanOpen = KeyPermissions.CanUlAudioPage && UserLoginService.User.Permissions.CanConfigureSystem;
            // Must come after CanOpen; because CanOpen already requires the configure right, the
            // result equals that right.
            CanClose = UserLoginService.User.Permissions.CanConfigureSystem || CanOpen;
            CanView = KeyPermissions.CanUlAudioPage && UserLoginService.User.Permissions.CanAudioPage;
        }
    }

    /// <summary>
    /// Uses the same formulas as the emergency permission, except that the key flag is CanAudioPage
    /// rather than CanUlAudioPage.
    /// </summary>
    internal sealed class GeneralAudioViewPermission : ViewPermission
    {
        public GeneralAudioViewPermission(IUserLoginService userLoginService, KeyPermissions keyPermissions, IObservable<KeyPermissionsChangedEvent> keyPermissionsChangedEvent)
        {
            UserLoginService = userLoginService;
            KeyPermissions = keyPermissions;
            UserLoginService.UserChanged.Subscribe(_ => UpdateProperties());
            keyPermissionsChangedEvent.Subscribe(_ => UpdateProperties());
            UpdateProperties();
        }

        private IUserLoginService UserLoginService { get; }

        private KeyPermissions KeyPermissions { get; }

        public override string PermissionError
        {
            get
            {
                if (!KeyPermissions.CanUlControl)
                {
                    return "Feature unavailable due to licensing".Translate(10915);
                }

                return base.PermissionError;
            }
        }

        private void UpdateProperties()
        {
            // Needs the key's CanAudioPage and the configure right, which makes CanClose below
            // equal to the configure right.
            CanOpen = KeyPermissions.CanAudioPage && UserLoginService.User.Permissions.CanConfigureSystem;
            CanClose = UserLoginService.User.Permissions.CanConfigureSystem || CanOpen;
            CanView = KeyPermissions.CanAudioPage && UserLoginService.User.Permissions.CanAudioPage;
        }
    }

    internal sealed class DccNodesViewPermission : LoginViewPermission
    {
        public DccNodesViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, LdcSharedKernel.SecurityOptionsEnum.Monitor, LdcSharedKernel.SecurityOptionsEnum.None)
        {
        }
    }

    internal sealed class SystemExplorerViewPermission : LoginViewPermission
    {
        /// <summary>
        /// Passes ConfigureSystem for both options, so only users with that right meet either one.
        /// </summary>
        public SystemExplorerViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, LdcSharedKernel.SecurityOptionsEnum.ConfigureSystem, LdcSharedKernel.SecurityOptionsEnum.ConfigureSystem)
        {
        }
    }
}
