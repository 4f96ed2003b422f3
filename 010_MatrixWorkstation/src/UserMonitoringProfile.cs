/*
 * Defines the Walk Test Points menu item and its login-based permission. Execute opens the pane
 * under the "WalkTestEvents" key, which must match the key used when that pane is added to the
 * catalog.
 */
namespace Matrix.Workstation {
    using Matrix.Common;
    using Matrix.Common.Interop.LdcSharedKernel;
    using Matrix.Workstation.Users;

    internal sealed class WalkTestPointsMenuItem : PermissionMenuItem {
        public WalkTestPointsMenuItem(Views.ModularView modularView, WalkTestViewPermission viwePermission) : base(Matrix.Common.TranslatorExtensions.TranslateUi("Walk Test Points", 6788), viwePermission) => this.ModularView = modularView;

        private Views.ModularView ModularView { get; }

        protected override void Execute() => this.ModularView.AddOrShow("WalkTestEvents");
    }

    internal sealed class WalkTestViewPermission : LoginViewPermission {
        /// <summary>
        /// EnableEventList is passed as both base arguments.
        /// </summary>
        public WalkTestViewPermission(IUserLoginService userLoginService)
            : base(userLoginService, SecurityOptionsEnum.EnableEventList, SecurityOptionsEnum.EnableEventList) { }
    }
}
