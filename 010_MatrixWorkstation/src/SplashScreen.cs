/*
 * Shows the workstation splash window at once and returns a handle whose disposal closes the
 * window through InvokeUiIdle on the current application.
 */
using System;
using System.Windows;

using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Ui.ViewModels;
using Matrix.Common.Ui.Views;

namespace Matrix.Workstation
{
    internal static class SplashScreen
    {
        public static IDisposable Show(IHardwareKey hardwareKey)
        {
            var splashWindow = new SplashWindow(
                new MatrixSplashWindowViewModel(AppType.Workstation, hardwareKey, false));

            splashWindow.Show();

            var disposable = Disposable.Create(() =>
                Application.Current.InvokeUiIdle(splashWindow.Close));

            return disposable;

        }
    }
}
