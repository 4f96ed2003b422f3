/*
 * Menu item that reloads the default docking layout, shown only while the current user can
 * configure the system.
 */
using System;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    /// <summary>
    /// Allows the user to reset the layout to the default layout.
    /// This is only enabled when the user is logged in.
    /// </summary>
    internal sealed class ResetLayoutMenuItem : MenuItemViewModel
    {
        public ResetLayoutMenuItem(IUserLoginService userLoginService, DefaultLayoutFactory defaultLayoutFactory, ModularView modularView) : base("Restore Default Layout".TranslateUi(10790))
        {
            UserLoginService = userLoginService;
            DefaultLayoutFactory = defaultLayoutFactory;
            ModularView = modularView;

            // Visibility is refreshed on every user change, and the direct call below sets it for
            // the user already present at construction.
            UserLoginService.UserChanged.Subscribe(_ => UpdateIsVisible());
            UpdateIsVisible();
        }

        private IUserLoginService UserLoginService { get; }
        private DefaultLayoutFactory DefaultLayoutFactory { get; }
        private ModularView ModularView { get; }

        private void UpdateIsVisible()
        {
            IsVisible = UserLoginService.User.Permissions.CanConfigureSystem;
        }

        protected override void Execute()
        {
            // Unlike LayoutManager.Reset, this loads the default layout at once, without waiting
            // for UI idle or checking the permission again; only the item's visibility keeps it
            // from other users.
            ModularView.Load(DefaultLayoutFactory.Create());
        }
    }
}
