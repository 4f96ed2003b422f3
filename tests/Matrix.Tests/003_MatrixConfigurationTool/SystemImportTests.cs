/*
 * Tests LocalSystemImporter and RemoteSystemImporter, which copy a system's database and files
 * into the configuration system under MatrixApplication's root. CreateSystem builds a source
 * folder with a database, a drawing and a device icon. The remote tests serve such a folder
 * through FileTransportServer on a free loopback port. Each import returns a DataLoadResult, and
 * the tests then check the database version and the copied files.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.ConfigurationTool;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The import writes to the configuration system under MatrixApplication's static root.
    [Collection("MatrixApplication")]
    public sealed class SystemImportTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "SystemImportTests-" + Guid.NewGuid());

        public SystemImportTests()
        {
            Directory.CreateDirectory(root);
            MatrixApplication.RootPath = root;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// A new MatrixFileSystem is built on every read, so the path follows the current root.
        /// </summary>
        private static ISystemDirectory ConfigurationSystem => new MatrixFileSystem().ConfigurationSystem;

        // A system with its database, a floor plan drawing and a device icon.
        private SystemDirectory CreateSystem(string directory)
        {
            // The subdirectories have to exist before files are written into BackgroundObjects and
            // DeviceIcons.
            var system = new SystemDirectory(Path.Combine(root, directory));
            system.CreateSubDirectories();
            MatrixDb.Create(system.MatrixDbFile);
            File.WriteAllText(system.BackgroundObjects.GetFilePath("1.draw"), "drawing");
            File.WriteAllText(system.DeviceIcons.GetFilePath("smoke.bmp"), "icon");
            return system;
        }

        private static int FreePort()
        {
            // Binding to port 0 lets the operating system choose an unused port, which is read
            // back from the local endpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void ASystemIsImportedFromALocalFolderInPlaceOfTheOldOne()
        {
            var source = CreateSystem("Source");
            ConfigurationSystem.CreateSubDirectories();
            // A file found only in the old configuration system, used to show that the import
            // replaces its files.
            File.WriteAllText(ConfigurationSystem.Images.GetFilePath("old.png"), "old");

            // Import takes a progress reporter and the path of the source's database file.
            var result = new LocalSystemImporter(new MatrixFileSystem()).Import(new Progress(), source.MatrixDbFile);

            Assert.Equal(DataLoadResult.Loaded, result);
            // Verify checks the version of the copied database.
            Assert.True(MatrixDBVersion.Verify(ConfigurationSystem.MatrixDbFile));
            Assert.True(ConfigurationSystem.BackgroundObjects.Contains("1.draw"));
            Assert.True(ConfigurationSystem.DeviceIcons.Contains("smoke.bmp"));
            // old.png is gone, so the old system's files were removed.
            Assert.False(ConfigurationSystem.Images.Contains("old.png"));
        }

        // The configuration system chosen as its own source keeps its files.
        [Fact]
        public void ASystemImportedFromTheConfigurationSystemItselfKeepsItsFiles()
        {
            ConfigurationSystem.CreateSubDirectories();
            MatrixDb.Create(ConfigurationSystem.MatrixDbFile);
            File.WriteAllText(ConfigurationSystem.DeviceIcons.GetFilePath("smoke.bmp"), "icon");

            // The source and the destination are the same database file.
            var result = new LocalSystemImporter(new MatrixFileSystem()).Import(new Progress(), ConfigurationSystem.MatrixDbFile);

            Assert.Equal(DataLoadResult.Loaded, result);
            Assert.True(ConfigurationSystem.DeviceIcons.Contains("smoke.bmp"));
        }

        [Fact]
        public void AFolderWithoutASystemDatabaseEndsInVersionError()
        {
            var source = CreateSystem("Source");
            // The folder keeps its other files but loses its database.
            File.Delete(source.MatrixDbFile);

            Assert.Equal(DataLoadResult.VersionError, new LocalSystemImporter(new MatrixFileSystem()).Import(new Progress(), source.MatrixDbFile));
        }

        [Fact]
        public void ASystemIsImportedFromAnotherWorkstation()
        {
            CreateSystem(Path.Combine("Remote", "System"));
            // The transport port is static, so the server and the importer both use this free
            // port.
            FileTransport.Port = FreePort();
            // The server is rooted at Remote, whose System subfolder holds the system created
            // above.
            using (var server = new FileTransportServer(AppType.SystemService, Path.Combine(root, "Remote")))
            {
                server.Start();

                // The workstation address is given as the loopback bytes 127.0.0.1.
                var result = new RemoteSystemImporter(new MatrixFileSystem()).Import(new Progress(), new byte[] { 127, 0, 0, 1 });

                Assert.Equal(DataLoadResult.Loaded, result);
            }
            // Checked after the server is disposed, because the import has already written into
            // the local configuration system.
            Assert.True(MatrixDBVersion.Verify(ConfigurationSystem.MatrixDbFile));
            Assert.True(ConfigurationSystem.BackgroundObjects.Contains("1.draw"));
            Assert.True(ConfigurationSystem.DeviceIcons.Contains("smoke.bmp"));
        }

        // The import always clears the update mark, so that the workstation does not take the copy in.
        [Fact]
        public void WithNoWorkstationThereTheRemoteImportFails()
        {
            var fileSystem = new MatrixFileSystem();
            // LiveData and a LastUpdate mark are written first, so the test can see the mark
            // cleared.
            fileSystem.LiveData.Create();
            new SystemDataFile(fileSystem.LiveData.SystemDataFile).WriteLastUpdate(DateTime.Now);
            // No server listens on this port, so the import cannot connect.
            FileTransport.Port = FreePort();

            Assert.Equal(DataLoadResult.Failed, new RemoteSystemImporter(fileSystem).Import(new Progress(), new byte[] { 127, 0, 0, 1 }));
            using (var file = new KeyValueFile(fileSystem.LiveData.SystemDataFile))
                Assert.True(string.IsNullOrEmpty(file.Get("LastUpdate", null)));
        }

        /// <summary>
        /// Progress and status reports are discarded.
        /// </summary>
        private sealed class Progress : IProgressReporter
        {
            public void SetProgress(int percent)
            {
            }

            public void SetStatus(string status)
            {
            }
        }
    }
}
