/*
 * Opens a non-modal splash window for the workstation app type and passes in the hardware key;
 * each call to Open builds a new window.
 */
using System.Windows;
using Matrix.Common;
using Matrix.Common.Interop;
using Matrix.Common.Ui.ViewModels;
using Matrix.Common.Ui.Views;

namespace Matrix.Workstation
{
    internal sealed class SplashDialog
    {
        public SplashDialog(IHardwareKey hardwareKey)
        {
            HardwareKey = hardwareKey;
        }

        private IHardwareKey HardwareKey { get; }

        public void Open()
        {
            Window window = new SplashWindow(new MatrixSplashWindowViewModel(LdcSharedKernel.AppType.Workstation, HardwareKey, true));
            window.Show();
        }
    }
}
