using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Xunit;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // The options pane over the workstation settings, the licence events and key monitor, and the step MatrixDataCacheUpdater
    // (out of the build) takes with EventFactory from a kernel event to the cache.
    [Collection("MatrixApplication")]
    public sealed class OptionsTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "OptionsTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mstStat;
        private readonly KeyPermissions key = new KeyPermissions(new HardwareKey());
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly SystemConfiguration configuration;
        private readonly ClientTransport transport;
        private readonly Queue<bool> answers = new Queue<bool>();
        private readonly List<string> messages = new List<string>();
        private readonly int north;

        // A system with network North, node N1, device L1D1 and the monitor-all profile.
        public OptionsTests()
        {
            fs = Installation.Create(root);
            data = Data();
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new MatrixDb(file))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)Matrix.Common.Interop.LdcSharedKernel.AppType.NfnGateway);
                north = network.NetworkNum;
                var node = new DbNode();
                db.NewNode(ref node, north, "N1", "Panel", 9);
                var device = new DbDevice();
                db.NewDevice(ref device, north, "N1", "L1D1", "Lobby smoke", 5, 0, "");
                var profile = new DbMonitoringProfile();
                db.NewMonitoringProfile(ref profile, "All");
                cache.Load(db);
                cache.LoadMonitoringProfile(db);
            }
            configuration = new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile);
            transport = new ClientTransport(cache, new Aggregator(), configuration, key, data, Login());
        }

        public void Dispose()
        {
            transport.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private WorkstationData Data() => new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), key);

        private static IUserLoginService Login() => new DataInitializationTests.Double<IUserLoginService>((n, a) => n == "get_UserChanged" ? new Subject<User>() : new User(new DbUser())).Object;

        private IDialogService Dialog() => new DataInitializationTests.Double<IDialogService>((n, a) => { messages.Add((string)a[0]); return n == "OpenPrompt" ? answers.Dequeue() : null; }).Object;

        // The pane opens on General loaded from the settings; an edit enables Save, and switching page asks and saves it
        // to WsConfig. The printer page saves to Workstation.mdb; without a monitoring profile it refuses and stays dirty.
        [Fact]
        public void TheOptionPagesLoadAndSaveTheWorkstationSettings()
        {
            var pane = new OptionsPaneViewModel(Dialog(), cache, configuration, transport, data, new PCHealth(), key, new OptionsViewPermission(Login()));
            pane.LoadCommand.Execute(null);
            var general = Assert.IsType<GeneralOptionsGroupViewModel>(pane.CurrentOptions);
            Assert.Equal(data.AutoNavigate, general.AutoNavigate);
            Assert.False(pane.SaveCommand.CanExecute(null));
            general.AutoNavigate = !data.AutoNavigate;
            Assert.True(pane.SaveCommand.CanExecute(null));

            answers.Enqueue(true);
            var printer = pane.Groups.OfType<PrinterOptionsGroupViewModel>().Single();
            pane.CurrentOptions = printer;
            Assert.Equal(general.AutoNavigate, Data().AutoNavigate);
            Assert.Equal(DbMonitoringProfile.MonitorAllProfileKey, printer.MonitoringProfile.Id);
            printer.Enabled = false;
            pane.SaveCommand.Execute(null);
            var saved = Data().EventPrinter;
            Assert.True(saved.Disabled);
            Assert.Equal(printer.OutputFormat.Name, saved.OutputFormatName);

            printer.MonitoringProfile = null;
            Assert.False(printer.Save());
            Assert.True(printer.HasChanges);
            Assert.Equal("Monitoring Profile required.", messages.Last());
        }

        // Without a licence the key events report at once that one is required, as an off-normal trouble event sent
        // through the seam. The key monitor polls only a key valid at start, and publishes when it turns invalid.
        [Fact]
        public void KeyEventsReportTheLicenceAndTheMonitorPublishesAKeyChange()
        {
            using (KeyEvents.Report(key, new ClientLocalEventCache(transport)))
                Assert.Equal(MLStrings.OneTimeLicenseRequired, Seam.FromHandle(transport.GetHandle()).Sent.First(c => c.Name == "SendEvent").Arguments[5]);

            var aggregator = new Aggregator();
            var changes = 0;
            using (aggregator.GetEvent<KeyPermissionsChangedEvent>().Subscribe(e => Interlocked.Increment(ref changes)))
            {
                Assert.Same(Disposable.Empty, KeyPermissionsMonitor.Run(key, aggregator));
                var checks = 0;
                var fading = new KeyPermissions(new DataInitializationTests.Double<IHardwareKey>((n, a) =>
                    n == "get_State" ? (Interlocked.Increment(ref checks) <= 2 ? KeyEnumState.ksAvailable : KeyEnumState.KEYST_MISSING_KEY)
                    : n == "get_SerialNumber" ? "" : n == "get_TrialMonths" ? 0 : n == "get_Brand" ? (object)KeyEnumBrand.Default : true).Object);
                using (KeyPermissionsMonitor.Run(fading, aggregator))
                    Assert.True(SpinWait.SpinUntil(() => changes == 1, 5000));
            }
        }

        // A kernel event becomes the cache's event through EventFactory as the updater adds it: off-normal (manual state)
        // with its off-normal name, monitored under the active profile; its delete removes it. A plain off-normal state
        // is off-normal too, and a normal state takes the normal name.
        [Fact]
        public void AKernelEventUpdatesTheCacheThroughEventFactory()
        {
            var factory = new EventFactory(cache, data, configuration);
            var alarm = new EvntPlStructEvent
            {
                Addr = new EvntPlStructAddr { Net = north, Node = "N1", Point = "L1D1" },
                Status = new EvntPlStructStatus { Num = 1, EngNorm = "Fire Normal", EngOff = "Fire Alarm" },
                State = EvntPlEnumState.MOManual
            };
            var e = factory.Create(alarm, false);
            cache.AddEvent(e);

            var cached = Assert.IsType<Event>(cache.Events.Single(x => x.Key == Event.GetKey(Device.GetKey(north, "N1", "L1D1"), 1)));
            Assert.Equal(new object[] { "Fire Alarm", true, true, true, "Lobby smoke" },
                new object[] { cached.Status, cached.IsOffnormal, cached.IsMonitored, cached.IsReliable, cached.Device.Description });

            var delete = factory.Create(alarm, true);
            Assert.True(delete.IsDeleted);
            cache.RemoveEvent(delete);
            Assert.Empty(cache.Events);

            alarm.State = EvntPlEnumState.kEvntPlOffNormWait;
            var plain = factory.Create(alarm, false);
            alarm.State = EvntPlEnumState.kEvntPlNormWait;
            var normal = factory.Create(alarm, false);
            Assert.Equal(new object[] { "Fire Alarm", true, "Fire Normal", false }, new object[] { plain.Status, plain.IsOffnormal, normal.Status, normal.IsOffnormal });
        }

        // The user-feature and automatic-printing groups save to WsConfig and a new load reads the values back.
        [Fact]
        public void EachOptionsGroupSavesAndReadsBack()
        {
            var user = new UserFeatureOptionsGroupViewModel(Dialog(), cache, Data(), key);
            user.Load();
            user.UserResponse1 = "Checked";
            user.InactivityTimeout = 7;
            Assert.True(user.Save());
            var print = new AutomaticPrintingOptionsGroupViewModel(Dialog(), cache, Data());
            print.Load();
            print.IsFloorplanPrinted = true;
            print.PageOrientation = PageOrientationForPrinting.Portrait;
            Assert.True(print.Save());

            var userBack = new UserFeatureOptionsGroupViewModel(Dialog(), cache, Data(), key);
            userBack.Load();
            Assert.Equal(("Checked", 7), (userBack.UserResponse1, userBack.InactivityTimeout));
            var printBack = new AutomaticPrintingOptionsGroupViewModel(Dialog(), cache, Data());
            printBack.Load();
            Assert.Equal((true, PageOrientationForPrinting.Portrait), (printBack.IsFloorplanPrinted, printBack.PageOrientation));
        }
    }
}
