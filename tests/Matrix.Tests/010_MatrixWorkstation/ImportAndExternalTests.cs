using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Subjects;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.DataImport;
using Matrix.Workstation.ExternalApplications;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // Part 5: the system import from another workstation, the external programs' launchers and test monitoring's trouble events.
    [Collection("MatrixApplication")]
    public sealed class ImportAndExternalTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ImportAndExternalTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly Login login = new Login();
        private readonly List<int> programs = new List<int>();

        // The installed catalog, which names the Configuration Tool's program.
        public ImportAndExternalTests()
        {
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            using (var db = new DaoDatabase(fs.Applications.MstStatDbFile))
                db.Execute("INSERT INTO [AppType] ([Id], [Name], [AppClass], [ExecutableName], [CanRunAtStartup]) VALUES (4, 'SysLdrCfg', 0, 'ConfigTool.sh', 0)");
        }

        public void Dispose()
        {
            programs.ForEach(pid => Process.GetProcessById(pid).Kill());
            Directory.Delete(root, true);
        }

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 5000));

        private static ISystemImporter RemoteImporter(MatrixFileSystem fs) =>
            new RemoteFileImporterFactory(fs).Create(new FileTransport(new byte[] { 127, 0, 0, 1 }, AppType.idWSMsgMngr));

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // A program that writes its id and arguments to "started" in its working folder, then stays (so that no process of
        // the test ends while ProcessManager reads the list of processes: Mono can't name one that has ended).
        private static void Program(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "#!/bin/sh\necho $$ \"$@\" > started\nexec sleep 60\n");
            Process.Start("chmod", $"+x \"{file}\"").WaitForExit();
        }

        private string Started(string file)
        {
            var started = Path.Combine(Path.GetDirectoryName(file), "started");
            WaitFor(() => File.Exists(started) && File.ReadAllText(started).EndsWith("\n"));
            var words = File.ReadAllText(started).Trim().Split(new[] { ' ' }, 2);
            programs.Add(int.Parse(words[0]));
            return words.ElementAtOrDefault(1) ?? "";
        }

        // Another workstation's file server offers its live system; the importer that DataImportModule's factory makes copies
        // it, subfolders too, into this live system under SystemImporter, and the reporter hears the start, progress and success.
        [Fact]
        public void TheLiveSystemOfAnotherWorkstationIsImported()
        {
            var remote = new SystemDirectory(Path.Combine(root, "Remote", "System"));
            remote.CreateSubDirectories();
            MatrixDb.Create(remote.MatrixDbFile);
            using (var db = new MatrixDb(remote.MatrixDbFile))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
            }
            File.WriteAllText(remote.DeviceIcons.GetFilePath("smoke.bmp"), "icon");
            var reporter = new Reporter();
            FileTransport.Port = FreePort();
            using (var server = new FileTransportServer(AppType.idWSMsgMngr, Path.Combine(root, "Remote")))
            {
                server.Start();
                Assert.True(new SystemImporter(new MatrixSystemMutex(), reporter).Import(RemoteImporter(fs)));
            }

            Assert.Equal(new[] { "Started Workstation", "50", "100", "Success" }, reporter.Log);
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
                Assert.Contains("North", db.GetNetworkList().Select(n => n.Description));
            Assert.Equal("icon", File.ReadAllText(Path.Combine(fs.LiveSystem.Directory, "Devices", "smoke.bmp")));
        }

        // With no workstation serving, the import reports its failure; while another thread holds the system, no import starts.
        [Fact]
        public void AnUnreachableSourceFailsAndABusySystemRefusesTheImport()
        {
            FileTransport.Port = FreePort();
            var reporter = new Reporter();
            Assert.False(new SystemImporter(new MatrixSystemMutex(), reporter).Import(RemoteImporter(fs)));
            Assert.Equal(new[] { "Started Workstation", "Failed" }, reporter.Log);

            using (var taken = new ManualResetEventSlim())
            using (var done = new ManualResetEventSlim())
            {
                var holder = new Thread(() =>
                {
                    var mutex = new MatrixSystemMutex();
                    mutex.Wait();
                    taken.Set();
                    done.Wait();
                    mutex.Release();
                });
                holder.Start();
                taken.Wait();
                var busy = new Reporter();
                Assert.False(new SystemImporter(new MatrixSystemMutex(), busy).Import(RemoteImporter(fs)));
                Assert.Empty(busy.Log);
                done.Set();
                holder.Join();
            }
        }

        // The Configuration Tool's launcher starts the catalog's program for the Configuration Tool in its own folder with the
        // live system's database; the VeriFire 1020 launcher starts the installed VeriFire 1020.
        [Fact]
        public void TheLaunchersStartTheConfiguredPrograms()
        {
            var tool = Path.Combine(MatrixApplication.GetApplicationPath(AppType.SysLdrCfg), "ConfigTool.sh");
            Program(tool);
            Program(fs.Pc.VeriFire1020File);
            login.Set(SecurityOptionsEnum.ConfigureSystem);

            var configure = new ConfigurationToolMenuItem(fs, new ProcessManager(), login);
            var veriFire = new VeriFire1020MenuItem(fs, new ProcessManager(), login);
            Assert.True(configure.IsVisible && veriFire.IsVisible);
            configure.Execute(null);
            Assert.Equal(fs.LiveSystem.MatrixDbFile, Started(tool));
            veriFire.Execute(null);
            Assert.Equal("", Started(fs.Pc.VeriFire1020File));
        }

        // A VeriFire tool that isn't installed is not offered; an installed one only to a user who may configure the system,
        // following log-ins; a Configuration Tool that isn't there is not started (and no error is shown).
        [Fact]
        public void MissingToolsAreNotOfferedNorStarted()
        {
            login.Set(SecurityOptionsEnum.ConfigureSystem);
            Assert.False(new VeriFire1020MenuItem(fs, new ProcessManager(), login).IsVisible);
            Assert.False(new VeriFireToolsMenuItem(fs, new ProcessManager(), login).IsVisible);
            new ConfigurationToolMenuItem(fs, new ProcessManager(), login).Execute(null);

            Program(fs.Pc.VeriFireToolsFile);
            login.Set(0);
            var veriFire = new VeriFireToolsMenuItem(fs, new ProcessManager(), login);
            Assert.False(veriFire.IsVisible);
            login.Set(SecurityOptionsEnum.ConfigureSystem);
            Assert.True(veriFire.IsVisible);
        }

        // With no key the service's gate stays shut: a test-monitored trouble published to it is not taken up. Behind the gate,
        // the configuration pane hands the changed nodes to TestMonitoringTroubleEventsGenerator: a node put under test monitoring
        // sends its trouble through the seam; a node taken out whose trouble the cache holds sends the restore.
        [Fact]
        public void TestMonitoredNodesRaiseTheirTroubleAndRestoreIt()
        {
            WorkstationDB.Create(fs.Applications.WorkstationDbTemplateFile);
            WorkstationDataInitializer.Run(fs);
            var permissions = new KeyPermissions(new HardwareKey());
            var data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), permissions);
            var cache = new MatrixDataCache(new MstStatDB(fs.Applications.MstStatDbFile), new MatrixData());
            int north;
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new MatrixDb(file))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                north = network.NetworkNum;
                foreach (var name in new[] { "N1", "N2" })
                {
                    var node = new DbNode();
                    db.NewNode(ref node, north, name, "Panel", 9);
                }
                var device = new DbDevice();
                db.NewDevice(ref device, north, "N1", "WS", "Workstation", 5, 0, "");
                cache.Load(db);
            }
            var aggregator = new Aggregator();
            login.Set(0);
            using (var transport = new ClientTransport(cache, aggregator, new SystemConfiguration(permissions, fs.LiveSystem.MatrixDataFile), permissions, data, login))
            {
                var ws = (Device)cache.GetDevice(Device.GetKey(north, "N1", "WS"));
                var service = new TestMonitoringService(aggregator, transport);
                var raised = 0;
                service.EventUpdate += (s, e) => raised++;
                aggregator.Publish(new EventUpdateEvent(new Event(ws, Status.Trouble) { IsTestMonitored = true, IsOffnormal = true }));
                Assert.Equal(0, raised);
                Assert.Empty(service.GetEvents());

                cache.AddEvent(new Event(ws, Status.Trouble) { DeviceDescription = "North: N2", IsOffnormal = true });
                var nodes = new[] { "N1", "N2" }.Select(n => new TestMonitoredNodeViewModel(cache.GetNode(Node.GetKey(north, n)))).ToList();
                nodes[1].IsMonitored = false;
                TestMonitoringTroubleEventsGenerator.GenerateTroubleEvents(new ClientLocalEventCache(transport), nodes, cache);

                Assert.Equal(new object[] { "North: N1", EvntPlEnumState.OFNOR, "North: N2", EvntPlEnumState.NORMAL },
                    Seam.FromHandle(transport.GetHandle()).Sent.Where(c => c.Name == "SendEvent").SelectMany(c => new[] { c.Arguments[0], c.Arguments[3] }));
            }
        }

        private sealed class Reporter : IImportStatusReporter
        {
            public List<string> Log { get; } = new List<string>();

            public void OnStarted(string source) => Log.Add("Started " + source);

            public void Report(int percent) => Log.Add(percent.ToString());

            public void Report(string status) => Log.Add(status);

            public void OnFailure(string errorMessage) => Log.Add("Failed");

            public void OnSuccess() => Log.Add("Success");
        }

    }
}
