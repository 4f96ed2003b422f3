using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Subjects;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Ui;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.PCMonitor;
using Matrix.Workstation.Users;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;
using WebServer = Matrix.Workstation.PCMonitor.WebServer;

namespace Matrix.Tests.Workstation
{
    // PC monitor and backup/restore as PCMonitorModule wires them (the module is not yet in the build). Exit/shutdown and the
    // licence-expiry log-out are part-7 cycle files and are not tested here.
    [Collection("MatrixApplication")]
    public sealed class PCMonitorTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "PCMonitorTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mstStat;
        private readonly ClientTransport transport;
        private readonly List<string> messages = new List<string>();
        private readonly Queue<bool> answers = new Queue<bool>();
        private readonly IDialogService dialog;

        public PCMonitorTests()
        {
            fs = Installation.Create(root);
            Directory.CreateDirectory(fs.LiveSystem.Directory);
            MatrixDb.Create(fs.LiveSystem.MatrixDbFile);
            var key = new KeyPermissions(new HardwareKey());
            var data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), key);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            transport = new ClientTransport(new MatrixDataCache(mstStat, new MatrixData()), new Aggregator(),
                new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile), key, data, Login());
            dialog = new DataInitializationTests.Double<IDialogService>((n, a) => { messages.Add((string)a[0]); return n == "OpenPrompt" ? answers.Dequeue() : null; }).Object;
        }

        public void Dispose()
        {
            transport.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private static IUserLoginService Login() => new DataInitializationTests.Double<IUserLoginService>((n, a) => n == "get_UserChanged" ? new Subject<User>() : new User(new DbUser())).Object;

        private Seam Client => Seam.FromHandle(transport.GetHandle());

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 5000));

        private string[] Networks()
        {
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
                return db.GetNetworkList().Select(n => n.Description).ToArray();
        }

        // The hardware monitor sends the fan and CPU temperature states at start and on each change until disposed;
        // the software monitor starts with the buzzer off; the file server serves the live data folder; the web server
        // writes its page (no configuration tools: a message) and serves it over HTTP.
        [Fact]
        public void TheMonitorsReportAndTheServersServeTheLiveData()
        {
            var health = new PCHealth { IsAudibleActive = true };
            using (SoftwareMonitor.Run(health))
                Assert.False(health.IsAudibleActive);
            using (HardwareMonitor.Run(health, new ClientLocalEventCache(transport), "WS1"))
                health.SetFanTrouble(true);
            health.SetTemperatureTrouble(true);
            Assert.Equal(new[] { $"Fan {EvntPlEnumState.EPLST_NORMAL} Fan on computer WS1", $"Temp {EvntPlEnumState.EPLST_NORMAL} CPU Temperature on computer WS1", $"Fan {EvntPlEnumState.EPLST_ABNORMAL} Fan on computer WS1" },
                Client.Sent.Where(c => c.Name == "SendEvent").Select(c => $"{c.Arguments[0]} {c.Arguments[3]} {c.Arguments[4]}"));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            FileTransport.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var copy = Path.Combine(root, "Copy");
            using (FileServer.Run(fs))
                Assert.True(new FileTransport(new byte[] { 127, 0, 0, 1 }, AppType.Ipm).GetDirectory("Workstation", copy));
            Assert.True(File.Exists(Path.Combine(copy, "WsConfig.dat")));

            var process = new DataInitializationTests.Double<IProcess>((n, a) => true).Object;
            using (WebServer.Run(fs, new WebConfigurationToolAccessor(mstStat, fs, process)))
            {
                WaitFor(() => File.Exists(fs.LiveData.WebConfigurationWebPageFile));
                Assert.Contains("There are no applications available for configuration", new WebClient().DownloadString("http://127.0.0.1/"));
            }
        }

        // The PC report names this computer and, with no hardware key, the missing licence, then lists the
        // programs and libraries found under the install folder with their versions.
        [Fact]
        public void ThePCReportNamesTheComputerTheLicenceAndTheInstalledBinaries()
        {
            File.Copy(typeof(PCHealth).Assembly.Location, Path.Combine(fs.Applications.Directory, "Matrix.Common.dll"));
            var report = new PCReportGenerator(fs, mstStat, new HardwareKey()).Generate();

            Assert.Contains($"Computer Name:  {Environment.MachineName}", report);
            Assert.Contains("****LICENSE IS MISSING****", report);
            Assert.Contains("Matrix.Common.dll: \t\t1.0.0.0", report);
        }

        // A backup of the live data (with its marker file, in a folder the file dialog chose) restored after the system changed brings the system back.
        [Fact]
        public void DataBackupThenDataRestoreRoundTripsTheSystem()
        {
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
            }
            var backup = fs.GetDataDirectory(Path.Combine(root, "Backup"));
            Directory.CreateDirectory(backup.Directory);
            Assert.True(new DataBackup(fs, dialog, new DataLock(new MatrixSystemMutex(), new MatrixConfigurationSystemMutex())).Backup(backup, "Backup.dat"));
            Assert.True(File.Exists(backup.GetFilePath("Backup.dat")));
            Assert.Equal($"Data backed up to {backup.Directory}", messages.Single());

            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "South", (int)AppType.NfnGateway);
            }
            var progress = new List<int>();
            new DataRestore(fs, dialog, null).Restore(backup, new DataInitializationTests.Double<IProgressReporter>((n, a) => { if (n == "SetProgress") progress.Add((int)a[0]); return null; }).Object);

            Assert.Equal(new[] { "Site", "North" }, Networks());
            Assert.Equal(100, progress.Last());
        }

        // Backup refuses a folder that overlaps the live data and keeps an existing backup unless the user agrees;
        // restore goes ahead only when the user agrees and no other suite program runs.
        [Fact]
        public void BackupAndRestoreRefuseWhatTheirRulesForbid()
        {
            var backup = new DataBackup(fs, dialog, new DataLock(new MatrixSystemMutex(), new MatrixConfigurationSystemMutex()));
            Assert.False(backup.Backup(fs.GetDataDirectory(fs.LiveSystem.Directory), "Backup.dat"));
            var existing = fs.GetDataDirectory(Path.Combine(root, "Backup"));
            Directory.CreateDirectory(existing.LiveSystem.Directory);
            File.WriteAllText(existing.LiveSystem.MatrixDbFile, "old");
            answers.Enqueue(false);
            Assert.False(backup.Backup(existing, "Backup.dat"));
            Assert.Equal("old", File.ReadAllText(existing.LiveSystem.MatrixDbFile));

            var running = true;
            var restore = new DataRestore(fs, dialog, new DataInitializationTests.Double<IApplicationSuite>((n, a) => running).Object);
            foreach (var answer in new[] { false, true, true })
                answers.Enqueue(answer);
            Assert.False(restore.Prepare());
            Assert.False(restore.Prepare());
            running = false;
            Assert.True(restore.Prepare());
            Assert.Equal(new[] { "Backup folder must not include the system folders", "Backup data already exists in the specified folder. Overwrite?", "Restore may not be performed while applications are running." },
                messages.Where(m => !m.StartsWith("Other applications")));
        }

        // Export sends the database update to all workstations only when the user confirms.
        [Fact]
        public void ExportSendsTheDatabaseUpdateOnlyWhenConfirmed()
        {
            var export = new ExportMenuItem(transport, Login(), dialog, new MatrixDataCache(mstStat, new MatrixData()));
            answers.Enqueue(false);
            answers.Enqueue(true);
            export.Execute(null);
            Assert.DoesNotContain(Client.Sent, c => c.Name == "Send");
            export.Execute(null);
            Assert.Equal(ClientEnums.ROUTING_ADDRESS_NETWORK_LEVEL, Client.Sent.Single(c => c.Name == "Send").Arguments[0]);
        }
    
        private sealed class Aggregator : IEventAggregator
        {
            public IObservable<T> GetEvent<T>() => new Subject<T>();

            public void Publish<T>(T e) { }
        }
    }
}
