using System;
using Prism.Mvvm;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Users;
using System.Reactive.Linq;

namespace Matrix.Workstation
{
    /// <summary>
    /// Provides the base for controlling view permissions for <see cref="ContentPaneViewPermissionBehavior"/>.
    /// </summary>
    internal abstract class ViewPermission
    {
        public event EventHandler CanOpenChanged;
        public event EventHandler CanCloseChanged;
        public event EventHandler CanViewChanged;

        private bool _canOpen;
        private bool _canClose;
        private bool _canView;

        #region Public Properties

        /// <summary>
        /// Returns a value indicating whether the view can be opened.
        /// </summary>
        public bool CanOpen
        {
            get => _canOpen;
            // SetField raises the event only when the value actually changes.
            protected set => ObjectExtensions.SetField(ref _canOpen, value, () => CanOpenChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Returns a value indicating whether the view can be closed.
        /// </summary>
        public bool CanClose
        {
            get => _canClose;
            protected set => ObjectExtensions.SetField(ref _canClose, value, () => CanCloseChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Returns a value indicating whether the view can be seen.
        /// </summary>
        public bool CanView
        {
            get => _canView;
            protected set => ObjectExtensions.SetField(ref _canView, value, () => CanViewChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>
        /// Returns the reason why it can't currently be viewed.
        /// </summary>
        public virtual string PermissionError => "Insufficient User Permissions".Translate(10190);

        #endregion
    }

    /// <summary>
    /// Allows view-level view permissions for login security.
    /// This depends on a user logging in to be allowed to open, close or view the pane that uses this.
    /// </summary>
    internal abstract class LoginViewPermission : ViewPermission
    {
        /// <summary>
        /// Subscribes for the object's lifetime and computes the initial state immediately.
        /// </summary>
        protected LoginViewPermission(IUserLoginService userLoginService, SecurityOptionsEnum openSecurityOption, SecurityOptionsEnum viewSecurityOption)
        {
            ViewSecurityOption = (int)viewSecurityOption;
            OpenSecurityOption = (int)openSecurityOption;
            UserLoginService = userLoginService;
            UserLoginService.UserChanged.Subscribe(_ => UpdateProperties());
            UpdateProperties();
        }

        private IUserLoginService UserLoginService { get; }

        private int OpenSecurityOption { get; }
        private int ViewSecurityOption { get; }

        private void UpdateProperties()
        {
            CanOpen = UserLoginService.User.Permissions.HasPermission(OpenSecurityOption);

            // Even if someone has permission to open, they shouldn't be able to close
            // until the system has been configured, since they can later un-configure the system.
            // So they have to have the actual system configurer permissions to be able to close it.
            CanClose = UserLoginService.User.Permissions.CanConfigureSystem || CanOpen;
            
            CanView = UserLoginService.User.Permissions.HasPermission(ViewSecurityOption);
        }
    }

    /// <summary>
    /// Allows the Network Node Explorer to be opened or closed only by
    /// people with the Diagnostics permission.
    /// </summary>
    internal sealed class NfnExplorerViewPermission : LoginViewPermission
    {
        public NfnExplorerViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, SecurityOptionsEnum.Diagnostics, SecurityOptionsEnum.Diagnostics)
        {
        }
    }

    /// <summary>
    /// Allows the <see cref="LEDPanel"/> to be opened or closed only by
    /// people with the Status Class permission.
    /// </summary>
    internal class StatusClassViewPermission : LoginViewPermission
    {
        public StatusClassViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, SecurityOptionsEnum.StatusClass, SecurityOptionsEnum.StatusClass)
        {
        }
    }

    /// <summary>
    /// Allows the <see cref="SilencedPanel"/> to be opened or closed only by
    /// people with the Status Class permission.
    /// </summary>
    internal sealed class SilencedPanelViewPermission : StatusClassViewPermission
    {
        public SilencedPanelViewPermission(IUserLoginService userLoginService)
            : base(userLoginService)
        {
        }
    }

    /// <summary>
    /// Allows view-level view permissions for test monitoring.
    /// This depends on a user logging in and the key having the test monitoring option enabled.
    /// </summary>
    internal abstract class TestMonitoringViewPermissions : ViewPermission
    {
        protected TestMonitoringViewPermissions(IUserLoginService userLoginService,
            SecurityOptionsEnum openSecurityOption, SecurityOptionsEnum viewSecurityOption,
            IObservable<KeyPermissionsChangedEvent> keyPermissionsChangedEvent, IHardwareKey key)
        {
            ViewSecurityOption = (int)viewSecurityOption;
            OpenSecurityOption = (int)openSecurityOption;
            UserLoginService = userLoginService;
            Key = key;
            UserLoginService.UserChanged.Subscribe(_ => UpdateProperties());
            keyPermissionsChangedEvent.Subscribe(_ => UpdateProperties());
            UpdateProperties();
        }

        private IUserLoginService UserLoginService { get; }
        private int OpenSecurityOption { get; }
        private int ViewSecurityOption { get; }
        private IHardwareKey Key { get; set; }

        private void UpdateProperties()
        {
            // Both the licence key option and the user permission are needed; either changing
            // re-evaluates.
            CanOpen = Key.CanUseTestMonitoring && UserLoginService.User.Permissions.HasPermission(OpenSecurityOption);

            // Even if someone has permission to open, they shouldn't be able to close
            // until the system has been configured, since they can later un-configure the system.
            // So they have to have the actual system configurer permissions to be able to close it.
            CanClose = UserLoginService.User.Permissions.CanConfigureSystem || CanOpen;

            CanView = Key.CanUseTestMonitoring && UserLoginService.User.Permissions.HasPermission(ViewSecurityOption);
        }
    }
}
