/*
 * Defines a permission-gated menu item that opens the pane registered as "MonitoringProfiles"
 * through ModularView, together with the login-based permission it checks.
 */
namespace Matrix.Workstation {
    using Matrix.Common;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Workstation.Users;


    internal sealed class MonitoringProfilesMenuItem : PermissionMenuItem {
        public MonitoringProfilesMenuItem(Views.ModularView modularView, MonitoringProfilesViewPermission viewPermission) : base(Matrix.Common.TranslatorExtensions.TranslateUi("Monitoring Profiles", 6101), viewPermission) {
            this.ModularView = modularView;
        }

        private Views.ModularView ModularView { get; }

        protected override void Execute() => this.ModularView.AddOrShow("MonitoringProfiles");
    }

    internal sealed class MonitoringProfilesViewPermission : LoginViewPermission {
        /// <summary>
        /// The same security option value is passed as both base arguments.
        /// </summary>
        public MonitoringProfilesViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, (SecurityOptionsEnum)2048u, (SecurityOptionsEnum)2048u) {
        }
    }
}
