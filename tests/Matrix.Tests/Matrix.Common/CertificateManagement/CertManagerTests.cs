/*
 * Tests how CertManager judges certificate and key files that CertificateFiles writes into a fresh
 * temporary installation for each test. Each test builds its files inside a using block, so the
 * root is deleted afterwards, and the configuration is written by the constructor before
 * CertManager is called. Most tests compare the status that IsValidCertificate returns for one
 * certificate and key pairing. The last test reads the installed certificate's subject and issuer.
 */
using System.IO;
using Matrix.Common.CertificateManagement;
using Xunit;

namespace Matrix.Tests.Common.CertificateManagement
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, and they must not here, because
    /// CertificateFiles points the static MatrixApplication.RootPath at its own temporary root.
    /// </summary>
    [Collection("MatrixApplication")]
    public sealed class CertManagerTests
    {
        [Fact]
        public void CertificateOfThePendingKeyMatches()
        {
            // Holds the temporary root until the end of the block, where Dispose deletes it.
            using (var files = new CertificateFiles())
            {
                var key = CertificateFiles.NewKey();
                files.WriteKey(key, files.PendingKey);
                var certificate = Path.Combine(files.Folder, "issued.crt");
                files.WriteCertificate(key, certificate);

                // These checks show the configuration written by the constructor can be read back,
                // and that it names the same pending key path this test wrote.
                Assert.True(CertManager.IsValidSSLConfigDataAvailable);
                Assert.Equal(files.PendingKey, CertManager.WsCsrkeyFileName);
                // The configured name is passed in, not files.PendingKey, so the lookup itself is
                // part of the test.
                Assert.Equal(CertManager.CertifcateStatus.Success, CertManager.IsValidCertificate(certificate, CertManager.WsCsrkeyFileName));
            }
        }

        [Fact]
        public void CertificateOfAnotherKeyIsNotMatched()
        {
            using (var files = new CertificateFiles())
            {
                files.WriteKey(CertificateFiles.NewKey(), files.PendingKey);
                var certificate = Path.Combine(files.Folder, "other.crt");
                // A second NewKey call gives an unrelated key pair, so the certificate's public
                // key is not the pending key's.
                files.WriteCertificate(CertificateFiles.NewKey(), certificate);

                Assert.Equal(CertManager.CertifcateStatus.CsrNotMatched, CertManager.IsValidCertificate(certificate, files.PendingKey));
            }
        }

        [Fact]
        public void KeyThatTheConfiguredPasswordDoesNotOpenIsAnInvalidConfiguration()
        {
            using (var files = new CertificateFiles())
            {
                var key = CertificateFiles.NewKey();
                // The key is encrypted under a password other than CertificateFiles.Password,
                // which is the password stored as CertPwd in the configuration.
                files.WriteKey(key, files.PendingKey, "another-password");
                var certificate = Path.Combine(files.Folder, "issued.crt");
                files.WriteCertificate(key, certificate);

                Assert.Equal(CertManager.CertifcateStatus.InvalidSslConfig, CertManager.IsValidCertificate(certificate, files.PendingKey));
            }
        }

        [Fact]
        public void FileThatIsNoCertificateIsInvalid()
        {
            using (var files = new CertificateFiles())
            {
                files.WriteKey(CertificateFiles.NewKey(), files.PendingKey);
                var certificate = Path.Combine(files.Folder, "notes.crt");
                // Plain text with a .crt name, so the file exists but holds no PEM certificate.
                File.WriteAllText(certificate, "not a certificate");

                Assert.Equal(CertManager.CertifcateStatus.InvalidCertificate, CertManager.IsValidCertificate(certificate, files.PendingKey));
            }
        }

        [Fact]
        public void WithoutConfigurationNoCertificateIsChecked()
        {
            // The certificate folder exists, but no configuration, key or certificate file is
            // written.
            using (var files = new CertificateFiles(writeConfiguration: false))
            {
                Assert.False(CertManager.IsValidSSLConfigDataAvailable);
                Assert.Equal(CertManager.CertifcateStatus.InvalidSslConfig, CertManager.IsValidCertificate(files.InstalledCertificate, files.InstalledKey));
            }
        }

        [Fact]
        public void InstalledCertificateIsRead()
        {
            using (var files = new CertificateFiles())
            {
                // The workstation ID becomes the CN of the subject, and every certificate from
                // this helper names CN=Test CA as issuer.
                files.WriteCertificate(CertificateFiles.NewKey(), files.InstalledCertificate, "AB12-CD34");

                var certificate = CertManager.GetInstalledCertificateInfo();

                // Contains rather than Equal, because the subject also carries C, O and OU parts.
                Assert.Contains("CN=AB12-CD34", certificate.Subject);
                Assert.Equal("CN=Test CA", certificate.Issuer);
                Assert.Contains("AB12-CD34", certificate.ToString());
            }
        }
    }
}
