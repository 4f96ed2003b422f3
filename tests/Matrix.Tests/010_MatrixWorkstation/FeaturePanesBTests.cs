using System;
using System.IO;
using System.Linq;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Signs;
using Matrix.Workstation.ViewModels;
using Matrix.Tests.ConfigurationTool;
using Xunit;
using static Matrix.Tests.Workstation.WithoutUiThread;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // The view models behind the smoke-control, signs and monitoring-profile panes, driven as their XAML drives them (the
    // views don't load under Mono), over ClientTransport and the seams' stand-ins. The control profiles pane's take-control
    // is followed in ControlSignsUlcTests.AControlProfileRequestsControlOfItsNodes through the same view model.
    [Collection("MatrixApplication")]
    public sealed class FeaturePanesBTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "FeaturePanesBTests-" + Guid.NewGuid());
        private readonly Aggregator aggregator = new Aggregator();
        private readonly Login login = new Login();
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly SystemConfiguration configuration;
        private readonly KeyPermissions key = new KeyPermissions(new HardwareKey());
        private readonly ClientTransport transport;
        private readonly CommandLogger logger;
        private readonly DataModule module = new DataModule();
        private readonly int north, night;

        // Network North with nodes N1 (fan F1 switched by the points C2 and C3) and N2; monitoring profile Night leaves N2
        // out; sign controller Lobby. Ann may control points and configure the system.
        public FeaturePanesBTests()
        {
            fs = Installation.Create(root);
            Directory.CreateDirectory(Path.GetDirectoryName(fs.LiveSystem.MatrixDbFile));
            MatrixDb.Create(fs.LiveSystem.MatrixDbFile);
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), key);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                north = network.NetworkNum;
                foreach (var address in new[] { "N1", "N2" })
                {
                    var node = new DbNode();
                    db.NewNode(ref node, north, address, "Panel", 9);
                }
                var device = new DbDevice();
                foreach (var (address, type) in new[] { ("F1", DeviceType.SmokeControl_Fan), ("C2", 5), ("C3", 5) })
                    db.NewDevice(ref device, north, "N1", address, address, type, 0, "");
                db.NewDevice(ref device, north, "N2", "L1D1", "L1D1", 5, 0, "");
                var profile = new DbMonitoringProfile();
                db.NewMonitoringProfile(ref profile, "Night");
                night = profile.MonitoringProfileKey;
                db.AddExclusion(night, north, "N2");
                var sign = new DbOutputAppliance();
                db.NewOutputAppliance(ref sign, "Lobby", "10.0.0.9", (int)AppType.AnnunciatorLcd);
                cache.Load(db);
                cache.LoadMonitoringProfile(db);
            }
            login.Set(SecurityOptionsEnum.PointControl | SecurityOptionsEnum.HasLocalControl | SecurityOptionsEnum.ConfigureSystem);
            configuration = new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile);
            transport = new ClientTransport(cache, aggregator, configuration, key, data, login);
            logger = new CommandLogger(new SystemLogger(new HistoryWriter(null), new DataInitializationTests.Double<IPrinterLogger>((n, a) => null).Object, new ClientPrintLoggerConfiguration(cache, data)), cache);
            typeof(DataModule).GetProperty(nameof(DataModule.MatrixDataCache)).SetValue(module, cache);
            typeof(DataModule).GetProperty(nameof(DataModule.WorkstationData)).SetValue(module, data);
            typeof(DataModule).GetProperty(nameof(DataModule.MatrixFileSystem)).SetValue(module, fs);
        }

        public void Dispose()
        {
            transport.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private IDevice Point(string node, string device) => cache.GetDevice(Device.GetKey(north, node, device));

        // Runs what an async-void command posts, keeping what it throws: the step after the panel commands publishes through
        // Application.Current.Dispatcher, which no WPF application provides under the tests.
        private sealed class PostedInline : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                try { d(state); } catch (Exception) { }
            }
        }

        private sealed class Yes : IPromptDialog
        {
            public bool OpenPrompt(string message, string caption = "") => true;
        }

        // Job 3. The On radio button of the fan's widget (schematic and operations panes) runs the widget's command with
        // Switch2Command: the commander's manual-on command releases C3 and activates C2 through the seam.
        [Fact]
        public void TheWidgetsOnButtonSwitchesTheFanThroughTheSeam()
        {
            Point("N1", "F1").SmokeControlDevice = new SmokeControlDevices { Switch2ControlDevice = Point("N1", "C2"), Switch3ControlDevice = Point("N1", "C3"), Switch2Text = "On", Switch3Text = "Off" };
            var state = new SmokeControlControlState(cache, data, aggregator);
            var commander = new SmokeControlCommander(module, new LogClientController(transport, logger, login), key, login, aggregator, state);
            var widget = new SmokeControlWidgetViewModel(fs, cache, new LogClientController(transport, logger, login), aggregator, Point("N1", "F1"), true, commander);
            var client = Seam.FromHandle(transport.GetHandle());

            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new PostedInline());
            try { widget.SmokeControlOperationCommand.Execute(SmokeControlDeviceMode.Switch2Command); }
            finally { SynchronizationContext.SetSynchronizationContext(context); }

            Assert.True(SpinWait.SpinUntil(() => client.Sent.Count(c => c.Name == "Activate") == 2, 5000));
            Assert.Equal(new[] { $"{north} N1 C3 0", $"{north} N1 C2 255" },
                client.Sent.Where(c => c.Name == "Activate").Select(c => string.Join(" ", c.Arguments.Take(4).Select(a => a is Enum e ? Convert.ToInt32(e) : a))));
        }

        // Job 4. With Override ticked (the UL warning accepted) and the sign checked, Send overrides it with the typed text and
        // Release releases it, at the sign controller's stand-in.
        [Fact]
        public void TheSignsPaneOverridesAndReleasesTheCheckedSign()
        {
            using (var signs = new SignService(cache, data, login, logger))
            {
                var id = (uint)signs.Servers.Single().Id;
                var output = LdcOutputKernel.OutputClient.Current;
                var updated = new ManualResetEventSlim();
                signs.SignUpdate += (s, e) => updated.Set();
                output.Deliver(new LdcOutputKernel.OutputClientEventDataSignUpdate(id, "S1", new LdcOutputKernel.OutputClientStructSignStatus { Online = true, MsgLn1 = "Welcome" }));
                Assert.True(updated.Wait(5000));

                var pane = new SignsPaneViewModel(signs, new Yes(), null, true);
                pane.LoadCommand.Execute(null);
                Assert.Equal(new[] { "Welcome" }, pane.SignServers.Single().Signs.Single().Lines.Select(l => l.Text));
                pane.IsOverrideEnabled = true;
                pane.SignServers.Single().Signs.Single().Override = true;
                pane.OverrideText = "Evacuate";
                pane.OverrideCommand.Execute(null);
                pane.ReleaseCommand.Execute(null);

                Assert.Equal(new[] { $"Activate {id} S1 Evacuate", $"Release {id} S1" },
                    output.Sent.Where(c => c.Name == "Activate" || c.Name == "Release").Select(c => c.Name + " " + string.Join(" ", c.Arguments)));
            }
        }

        // Job 5. Activate on a profile of the monitoring profiles pane makes it the active profile; the cache updater then
        // marks each event by it and the main event list keeps the monitored ones only.
        [Fact]
        public void AMonitoringProfileActivatedFromThePaneFiltersTheMainList()
        {
            var updater = Create<MatrixDataCacheUpdater>(cache, configuration, aggregator, mstStat, data, null, key);
            var list = EventListTests.MainList(aggregator, data);
            aggregator.GetEvent<EventMonitoringUpdateEvent>().Subscribe(e => Call(list, "OnEventMonitoringUpdate", e));
            var service = new UserMonitoringProfileService(aggregator, data, cache);
            var fan = new Event((Device)Point("N1", "C2"), Status.PointActive) { IsOffnormal = true, SequenceNumber = 1 };
            var other = new Event((Device)Point("N2", "L1D1"), Status.PointActive) { IsOffnormal = true, SequenceNumber = 2 };
            cache.AddEvent(fan);
            cache.AddEvent(other);

            var profile = service.GetMonitoringProfiles().Single(p => p.Id == night);
            new MonitoringProfileViewModel(profile, service, module, null).ActivateCommand.Execute(null);

            Assert.Equal(night, data.ActiveMonitoringProfile);
            Assert.Equal(new[] { false }, new[] { other.IsMonitored });
            Assert.Equal(new IEvent[] { fan }, list.MonitoredEvents);
        }
    }
}
