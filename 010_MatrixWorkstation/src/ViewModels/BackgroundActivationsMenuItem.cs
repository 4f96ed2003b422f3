/*
 * Opens the events view for status class 11 from a menu. The item is shown only when the data
 * cache reports that status class as not visible and the current user has view permission.
 * Visibility is worked out in the constructor and again on every user change.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Matrix.Workstation.Users;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    /// Background Activations menu item
    /// </summary>
    internal sealed class BackgroundActivationsMenuItem : MenuItemViewModel
    {
        private const int AlarmStatusClass = 11;

        public BackgroundActivationsMenuItem(ModularView modularView, IMatrixDataCache matrixDataCache, IUserLoginService loginService)
            : base(Matrix.Common.TranslatorExtensions.TranslateUi("Background Activations", 4757))
        {
            ModularView = modularView;
            MatrixDataCache = matrixDataCache;
            LoginService = loginService;

            LoginService.UserChanged.Subscribe(_ =>
            {
                UpdateIsVisible();
            });

            UpdateIsVisible();
        }

        private ModularView ModularView { get; }

        private IUserLoginService LoginService { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        protected override void Execute()
        {
            // The view key includes the status class number, giving "StatusClassEvents_11".
            ModularView.AddOrShow($"StatusClassEvents_{AlarmStatusClass}");
        }

        private void UpdateIsVisible()
        {
            // If the cache has no entry for the status class, the "?? true" makes the first term
            // false, so the item stays hidden. A hidden status class and CanView true give
            // IsVisible true.
            this.IsVisible = !(MatrixDataCache.GetStatusClass(AlarmStatusClass)?.IsVisible ?? true)
                && LoginService.User.Permissions.CanView;
        }
    }
}
