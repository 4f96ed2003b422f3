/*
 * Starts the certificate manager: Main hands this application type, a name, a title and a number
 * to the shared loader, and the loader's call to Start opens the certificate manager window.
 */
using System;
using System.Windows;

namespace Matrix.CertificateManager
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    internal sealed partial class App : Application, Matrix.Common.Ui.IAppStart
    {
        [STAThread]
        public static void Main()
        {
            Matrix.Common.Ui.AppLoader.Run<App>("CertificateManager", "Certificate Manager", 11331, null);
        }

        void Matrix.Common.Ui.IAppStart.Start()
        {
            CertificateManagerView certificateManagerView = new CertificateManagerView();
            certificateManagerView.Show();
        }
    }
}
