/*
 * Runs CertificateManagerViewModel against key and certificate files that CertificateFiles writes.
 * The tests check the certificate list the view model builds, when its Activate command is
 * enabled, and which files activation copies into the installed places. Each test writes its files
 * before constructing the view model, because the list is checked straight after construction. A
 * file is picked through Choose, which sets the private full path by reflection and then the
 * visible name. Activation runs inside Record.Exception, so its ending does not stop the file
 * checks that follow.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using Matrix.CertificateManager;
using Matrix.Common;
using Matrix.Tests.Common.CertificateManagement;
using Xunit;

namespace Matrix.Tests.CertificateManager
{
    // The view model loads under Mono; its message box (WPF) does not, so a command that ends in a
    // message stops there with an exception, after the work that the tests look at is done.
    [Collection("MatrixApplication")]
    public sealed class CertificateManagerViewModelTests
    {
        /// <summary>
        /// Chooses the certificate file as BrowseFile does after the file dialog.
        /// </summary>
        private static void Choose(CertificateManagerViewModel viewModel, string fileName)
        {
            // The full path is set first, in lower case, so the name setter on the next line
            // already finds it. If the private field is renamed, GetField gives null and this line
            // throws NullReferenceException.
            typeof(CertificateManagerViewModel).GetField("CertificateFileFullName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(viewModel, fileName.ToLower());
            viewModel.CertificateFileName = Path.GetFileName(fileName);
        }

        [Fact]
        public void InstalledCertificateIsListed()
        {
            using (var files = new CertificateFiles())
            {
                var key = CertificateFiles.NewKey();
                files.WriteKey(key, files.InstalledKey);
                // The key and certificate are written as a matching pair under the installed
                // names. AB12-CD34 is the text that the Subject check below finds as CN=AB12-CD34.
                files.WriteCertificate(key, files.InstalledCertificate, "AB12-CD34");

                var viewModel = new CertificateManagerViewModel();

                var certificate = Assert.Single(viewModel.CeritificateCollection);
                Assert.Contains("CN=AB12-CD34", certificate.Subject);
                // UniqueId is only checked for being filled, not for any particular value.
                Assert.False(string.IsNullOrEmpty(viewModel.UniqueId));
            }
        }

        [Fact]
        public void WithoutConfigurationTheListSaysSo()
        {
            // Without the configuration, the view model lists nothing and shows the
            // data-not-available text as its no-certificate message.
            using (new CertificateFiles(writeConfiguration: false))
            {
                var viewModel = new CertificateManagerViewModel();

                Assert.Empty(viewModel.CeritificateCollection);
                Assert.True(viewModel.ShowNoDataMessage);
                Assert.Equal(MLStrings.SSLConfigDataNotAvailable, viewModel.NoCertificateAdded);
            }
        }

        [Fact]
        public void ActivateIsEnabledOnceACrtFileIsChosen()
        {
            using (var files = new CertificateFiles())
            {
                var certificate = Path.Combine(files.Folder, "issued.crt");
                files.WriteCertificate(CertificateFiles.NewKey(), certificate);
                var viewModel = new CertificateManagerViewModel();
                var raised = 0;
                // Counting CanExecuteChanged checks that choosing a file tells bound controls to
                // query the command again, not only that CanExecute changes.
                viewModel.ActivateFileCommand.CanExecuteChanged += (sender, e) => raised++;
                // The command is disabled before a file is chosen, even though a .crt file already
                // exists in the folder.
                Assert.False(viewModel.ActivateFileCommand.CanExecute(null));

                Choose(viewModel, certificate);

                Assert.True(raised > 0);
                Assert.True(viewModel.ActivateFileCommand.CanExecute(null));
                Assert.True(viewModel.CanActivate);
            }
        }

        [Fact]
        public void ActivateInstallsTheCertificateOfThePendingKey()
        {
            using (var files = new CertificateFiles())
            {
                var key = CertificateFiles.NewKey();
                // Only the pending key exists, so activation has to pair the chosen certificate
                // with this key.
                files.WriteKey(key, files.PendingKey);
                var certificate = Path.Combine(files.Folder, "issued.crt");
                files.WriteCertificate(key, certificate, "AB12-CD34");
                var viewModel = new CertificateManagerViewModel();
                Choose(viewModel, certificate);

                // Record.Exception catches and ignores any exception here. The assertions below
                // check the files instead.
                Record.Exception(() => viewModel.ActivateFileCommand.Execute(null));

                // Both the chosen certificate and the pending key must end up, with the same text,
                // in the installed locations.
                Assert.Equal(File.ReadAllText(certificate), File.ReadAllText(files.InstalledCertificate));
                Assert.Equal(File.ReadAllText(files.PendingKey), File.ReadAllText(files.InstalledKey));
                // The list is refreshed after activation and shows the newly installed
                // certificate.
                Assert.Contains("CN=AB12-CD34", Assert.Single(viewModel.CeritificateCollection).Subject);
            }
        }

        [Fact]
        public void ActivateRefusesACertificateOfAnotherKey()
        {
            using (var files = new CertificateFiles())
            {
                files.WriteKey(CertificateFiles.NewKey(), files.PendingKey);
                var certificate = Path.Combine(files.Folder, "other.crt");
                // Two separate NewKey calls give a key and a certificate that do not belong
                // together.
                files.WriteCertificate(CertificateFiles.NewKey(), certificate);
                var viewModel = new CertificateManagerViewModel();
                Choose(viewModel, certificate);

                Record.Exception(() => viewModel.ActivateFileCommand.Execute(null));

                // A refused certificate leaves neither installed file behind, and the list stays
                // empty.
                Assert.False(File.Exists(files.InstalledCertificate));
                Assert.False(File.Exists(files.InstalledKey));
                Assert.Empty(viewModel.CeritificateCollection);
            }
        }
    }
}
