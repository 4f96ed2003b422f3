using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.History;
using Matrix.Workstation.NetLogic;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // Issue 28 (first half): the NetLogic pane and the audio-group panes as their modules build them (the panes themselves don't
    // load under Mono, so the tests go through their view models). Network North: node N1 (type 9, whose menu NFS.cfg offers
    // Activate, 7) with devices L1D1 and L1D2, and the audio group Lobby paging L1D2's node.
    [Collection("MatrixApplication")]
    public sealed class FeaturePanesATests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "FeaturePanesATests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly KeyPermissions key;
        private readonly Login login = new Login();
        private readonly int north;

        public FeaturePanesATests()
        {
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.PlugInFileDirectory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            using (var mst = new DaoDatabase(fs.Applications.MstStatDbFile))
                mst.ExecuteNonQuery("INSERT INTO [NodeType] ([Id], [Name], [AppName]) VALUES (9, 'Panel', 'NFS')");
            File.WriteAllLines(Path.Combine(fs.Applications.PlugInFileDirectory, "NFS.cfg"), new[] { "[1]", "Name=Activate", "CommandId=7" });
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            // Past the licence gate: the key allows what the panes need (the stand-in key refuses NetLogic and paging).
            key = new KeyPermissions(new DataInitializationTests.Double<IHardwareKey>((n, a) =>
                n == "get_SerialNumber" ? "" : n == "get_TrialMonths" ? 0 : n == "get_Brand" ? (object)KeyEnumBrand.Default : n == "get_State" ? KeyEnumState.ksAvailable : true).Object);
            login.Set(SecurityOptionsEnum.AudioPage);
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new MatrixDb(file))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                north = network.NetworkNum;
                var gateway = new DbGateway();
                db.NewGateway(ref gateway, north, "10.0.0.5");
                var node = new DbNode();
                db.NewNode(ref node, north, "N1", "Panel", 9);
                var device = new DbDevice();
                db.NewDevice(ref device, north, "N1", "L1D1", "N1/L1D1", 5, 0, "");
                db.NewDevice(ref device, north, "N1", "L1D2", "N1/L1D2", 5, 0, "");
                var group = new DbAudioGroup();
                var target = new DbAudioPoint();
                db.NewAudioGroup(ref group, "Lobby", (int)DbAudioGroupTypeEnum.Evacuate, 0);
                db.NewAudioPoint(ref target, group.AudioGroupKey, 1, node.NodeKey.ToString(), 0);
                cache.Load(db);
            }
        }

        public void Dispose()
        {
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        // Job 1. An equation added in the NetLogic pane (named through the prompt, its condition any off-normal state of L1D1, its
        // action Activate on L1D2) is saved into Formulas.mdb, shown by the pane when it loads again, and, read back as
        // NetLogicService reads the cache, evaluated: L1D1 going off-normal activates L1D2 through the client seam.
        [Fact]
        public void AnEquationAddedInTheNetLogicPaneIsSavedAndEvaluated()
        {
            WorkstationDB.Create(fs.Applications.WorkstationDbTemplateFile);
            WorkstationDataInitializer.Run(fs);
            var data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), key);
            var formulas = Path.Combine(root, "Formulas.mdb");
            NetLogicDB.Create(formulas);
            var user = new DataInitializationTests.Double<IUserLoginService>((n, a) => n == "get_UserChanged" ? new Subject<User>() : n == "get_User" ? new User(new DbUser()) : null).Object;
            var factory = new NetLogicCommandServiceFactory(new CommandFileLocator(fs, mstStat), new CommandPermissions(cache, user, key));
            var dialog = new DataInitializationTests.Double<IDialogService>((n, a) => n == "OpenTextInputPrompt" ? "Doors" : (object)null).Object;
            // The module's NetLogicService loads the equation cache that the pane shares.
            NetLogicEquationCache Equations()
            {
                var equations = new NetLogicEquationCache(new NetLogicDB(formulas));
                equations.Load();
                return equations;
            }
            NetLogicPaneViewModel Pane() => new NetLogicPaneViewModel(dialog, Equations(), new NetLogicEditorOptionCache(cache, factory, mstStat), data, null);

            var pane = Pane();
            pane.LoadCommand.Execute(null);
            pane.AddEquationCommand.Execute(null);
            var condition = pane.CurrentEquation.Conditions.Single();
            condition.Network = condition.Networks.Single(n => n.Id == north);
            condition.Node = condition.Network.Nodes.Single(n => n.Address == "N1");
            condition.Device = condition.Node.Devices.Single(d => d.Address == "L1D1");
            condition.OffnormalStatus = condition.OffnormalStatuses.Single(s => s.IsAny);
            pane.CurrentEquation.AddOutputCommand.Execute(null);
            var output = pane.CurrentEquation.Outputs.Single();
            output.Device = output.Devices.Single(d => d.Address == "L1D2");
            Assert.Equal("Activate", output.Action.Name);
            pane.SaveCommand.Execute(null);

            var reloaded = Pane();
            reloaded.LoadCommand.Execute(null);
            Assert.Equal("Doors", reloaded.Equations.Single().Name);
            var saved = Equations();
            var configuration = new NetLogicConfiguration(new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile), cache, data);
            var client = new NetLogicClient(cache, configuration);
            var seam = new Seam();
            typeof(NetLogicClient).GetField("<Client>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(client, seam);
            var logger = new CommandLogger(new SystemLogger(new HistoryWriter(null), new DataInitializationTests.Double<IPrinterLogger>((n, a) => null).Object, new ClientPrintLoggerConfiguration(cache, data)), cache);
            var evaluator = new NetLogicEvaluator(client, factory, logger, configuration);
            evaluator.EvaluateEquations(saved.ToList());
            seam.Deliver(new EvntPlStructEvent { Addr = new EvntPlStructAddr { Net = north, Node = "N1", Point = "L1D1" }, Status = new EvntPlStructStatus { Num = 3 } });
            seam.Service();
            evaluator.EvaluateEquations(saved.ToList());

            Assert.Equal(new[] { $"7 {north} N1 9 L1D2" }, seam.Sent.Where(c => c.Name == "Send").Select(c =>
            {
                var r = new MatrixTcpProtocolReader((byte[])c.Arguments[1]);
                return $"{r.Action} {c.Arguments[0]} {r.GetUnicode()} {r.GetValue()} {r.GetUnicode()}";
            }));
        }

        // Job 2. Lobby, paged from the general audio pane: the launcher finds the driver the stand-in reports, takes the group
        // and opens the paging window (WPF, which fails to open under Mono); the window's Start Paging then reaches the audio
        // stand-in, which records the page of N1 through North's gateway.
        [Fact]
        public void AnAudioGroupPagedFromItsPaneReachesTheAudioStandIn()
        {
            var configuration = new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile);
            var system = WithoutUiThread.Create<NfnAudioSystem>(cache, configuration, new Aggregator(), key);
            T Get<T>(string name) => (T)(typeof(NfnAudioSystem).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(system)
                ?? typeof(NfnAudioSystem).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system));
            Get<Dictionary<int, NfnAudioNetwork>>("Networks").Add(north, Get<NfnAudioNetworkFactory>("NetworkFactory").Create(north));
            Get<ICollection<NfnAudioGroup>>("_audioGroups").Add(new NfnEvacuateAudioGroup(cache, cache.AudioGroups.Single(), system));
            var messages = new List<string>();
            var dialog = new DataInitializationTests.Double<IMessageDialog>((n, a) => { messages.Add((string)a[0]); return null; }).Object;
            using (var audio = new NfnAudioClient())
            using (var client = new NfnAudioClientService(audio, key))
            {
                var paging = new NfnAudioPagingServiceFactory(cache, system, fs, null, null);
                var launcher = new NfnAudioPagingDialogLauncher(dialog, system, client, login, new NfnAudioPagingWindowFactory(system, audio, paging), key);
                var pane = new NfnGeneralAudioGroupsViewModel(system, launcher, null);
                pane.LoadCommand.Execute(null);

                Assert.ThrowsAny<Exception>(() => pane.AudioGroups.Single().LaunchCommand.Execute(null));
                Assert.Empty(messages);
                Assert.Equal("Lobby", system.CurrentAudioGroup.Name);
                new NfnAudioPagingWindowViewModel(audio, paging, system, system.CurrentAudioGroup).StartPagingCommand.Execute(null);
                var page = audio.Sent.Single();
                Assert.Equal("StartSelectivePage", page.Name);
                Assert.Equal(north, ((Matrix.Common.Interop.LdcAoaKernel.Network[])page.Arguments[3]).Single().Net);
            }
        }
    }
}
