/*
 * Tracks two things: whether the current user may move and resize layout panes, which follows
 * CanConfigureSystem, and whether panes may float, which is fixed at construction. The most
 * recently constructed instance is published through the static Current.
 */
using System;
using System.Reactive.Linq;
using Matrix.Workstation.Users;
using Prism.Mvvm;

namespace Matrix.Workstation
{
    internal sealed class LayoutMoveResizePermisson : BindableBase
    {
        private bool _canMoveResize;

        public LayoutMoveResizePermisson(IUserLoginService userLoginService, bool canFloat)
        {
            // Each new instance overwrites Current, so readers see the latest one.
            Current = this;

            UserLoginService = userLoginService;
            UserLoginService.UserChanged.Subscribe(_ => CanMoveResize = UserLoginService.User.Permissions.CanConfigureSystem);
            CanMoveResize = UserLoginService.User.Permissions.CanConfigureSystem;
            CanFloat = canFloat;
        }

        public event EventHandler CanMoveResizeChanged;

        private IUserLoginService UserLoginService { get; }

        public bool CanMoveResize
        {
            get => _canMoveResize;
            private set
            {
                // CanMoveResizeChanged fires only when SetProperty reports a real change, so a
                // user switch that keeps the same permission raises neither it nor the property
                // change notification.
                if (SetProperty(ref _canMoveResize, value))
                {
                    CanMoveResizeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool CanFloat { get; }

        public static LayoutMoveResizePermisson Current { get; private set; }
    }
}
