/*
 * Runs EncryptConfig's private static Main through reflection and checks the configuration files
 * it writes under MatrixApplication.SystemResourcePath. With six arguments Main takes the
 * passwords from them. With none it reads EncryptConfigTool/ConfigurationPass.DAT, and keys
 * missing there become empty values. The constructor copies UpdateFilePermission.exe into
 * Applications/System under the temporary root, because one test checks that Main ran it.
 */
using System;
using System.IO;
using System.Reflection;
using Matrix.Common;
using Matrix.Common.Db;
using Xunit;

namespace Matrix.Tests.EncryptConfig
{
    // Program.Main runs against MatrixApplication's static root, so these tests share one folder in turn.
    [Collection("MatrixApplication")]
    public sealed class ProgramTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "EncryptConfigTests-" + Guid.NewGuid());

        public ProgramTests()
        {
            // The permission updater is copied from the test output folder into
            // Applications/System under the root.
            var updater = Path.Combine(root, "Applications", "System");
            Directory.CreateDirectory(updater);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateFilePermission.exe"), Path.Combine(updater, "UpdateFilePermission.exe"));
            MatrixApplication.RootPath = root;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private static void Main(params string[] args)
        {
            // Main is non-public, so it is found with the NonPublic and Static binding flags, and
            // the string array is wrapped as its single argument. Exceptions thrown inside Main
            // arrive wrapped in TargetInvocationException.
            typeof(global::EncryptConfig.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        /// <summary>
        /// Opens the named KeyValueFile under SystemResourcePath.
        /// </summary>
        private KeyValueFile Output(string name) => new KeyValueFile(Path.Combine(MatrixApplication.SystemResourcePath, name));

        [Fact]
        public void SixArgumentsAreEncryptedAndReadBackByDecryptConfiguration()
        {
            // The third, fourth and fifth arguments are expected under verifierDbPw, matrixDbPw
            // and historyDbPw; the first two are not checked here.
            Main("oldMatrix", "oldHistory", "verifier", "matrix", "history", "cert");

            using (var file = Output("EncryptedConfiguration.DAT"))
            {
                // matrixDbPw is not stored as plain text, but DecryptConfiguration recovers it,
                // while historyDbPw and verifierDbPw decode through GetEnc.
                Assert.NotEqual("matrix", file.Get("matrixDbPw", null));
                Assert.Equal("history", file.GetEnc("historyDbPw", null));
                Assert.Equal("verifier", file.GetEnc("verifierDbPw", null));
            }
            Assert.Equal("matrix", DecryptConfiguration.Decrypt("matrixDbPw"));
        }

        [Fact]
        public void NoArgumentsReadTheSettingsFileAndMissingKeysAreEmpty()
        {
            // The settings file sits in EncryptConfigTool under SystemResourcePath, and Main reads
            // it when given no arguments.
            var settings = new KeyValueFile(Path.Combine(MatrixApplication.SystemResourcePath, "EncryptConfigTool", "ConfigurationPass.DAT"));
            settings.Set("matrixDbPw", "fromFile");
            settings.Save();

            Main();

            Assert.Equal("fromFile", DecryptConfiguration.Decrypt("matrixDbPw"));
            // historyDbPw is missing from the settings file and decrypts to an empty string.
            Assert.Equal("", DecryptConfiguration.Decrypt("historyDbPw"));
        }

        [Fact]
        public void MissingSettingsFileStillWritesEmptyValues()
        {
            Main();

            using (var file = Output("EncryptedConfiguration.DAT"))
            {
                // An empty value is still stored in encrypted form, so the raw text is not empty.
                Assert.NotEqual("", file.Get("matrixDbPw", ""));
                Assert.Equal("", file.GetEnc("matrixDbPw", null));
            }
        }

        [Fact]
        public void CertificateFileHoldsThePathsAndPasswordUnderDpapi()
        {
            // Only the sixth argument, the certificate password, is checked here.
            Main("a", "b", "c", "d", "e", "certPassword");

            using (var file = Output("CertificateConfiguration.DAT"))
            {
                Assert.NotEqual("certPassword", file.Get("CertPwd", null));
                Assert.Equal("certPassword", file.GetDPAPIEnc("CertPwd", null));
                // The key file paths must equal Program's constants, while the certificate paths
                // are checked only by how their file names end.
                Assert.Equal(global::EncryptConfig.Program.KeyFileName, file.GetDPAPIEnc("KeyFilePath", null));
                Assert.Equal(global::EncryptConfig.Program.CsrKeyFileName, file.GetDPAPIEnc("CsrKeyFilePath", null));
                Assert.EndsWith("ws.crt", file.GetDPAPIEnc("CertFilePath", null));
                Assert.EndsWith("ca.crt", file.GetDPAPIEnc("CACertFilePath", null));
            }
        }

        [Fact]
        public void SecurityLogFolderIsCreatedAndThePermissionUpdaterRuns()
        {
            var folder = Path.GetDirectoryName(MatrixFileSystem.SecurityLogDbPath);
            // The folder is removed beforehand only when it exists and is empty, so Main has to
            // create it.
            if (Directory.Exists(folder) && Directory.GetFileSystemEntries(folder).Length == 0)
                Directory.Delete(folder);

            Main("a", "b", "c", "d", "e", "f");

            Assert.True(Directory.Exists(folder));
            // The updater's log is searched for anywhere under the root; exactly one has to exist,
            // and it has to contain operation 2.
            var log = Directory.GetFiles(root, "UpdateFilePermission.log", SearchOption.AllDirectories);
            Assert.Contains("operation 2", File.ReadAllText(Assert.Single(log)));
        }
    }
}
