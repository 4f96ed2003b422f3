/*
 * Entry point that passes this App type to AppLoader.Run; its IAppStart Start method creates and
 * shows the license manager window.
 */
using System.Windows;
using Matrix.Common.Ui;

namespace Matrix.LicenseManager
{
    sealed partial class App : Application, IAppStart
    {
        [System.STAThread]
        public static void Main()
        {
            AppLoader.Run<App>("LICENSEMANAGER", "License Manager", 11331, null);
        }

        public void Start()
        {
            LicenseMangerView window = new LicenseMangerView();
            window.Show();
        }
    }
}
