using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Ui.ViewModels;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // The operator's commands as CommandModule and AcknowledgeModule wire them (the modules' views don't load under Mono), over
    // ClientTransport and the seam's stand-in, which records what is sent. A key double grants UL control: the stand-in key
    // has none, and every command path stops without it.
    [Collection("MatrixApplication")]
    public sealed class CommandTests : IDisposable
    {
        private const int OffNormal = (int)EvntPlEnumState.kEvntPlOffNormWait;
        private readonly string root = Path.Combine(Path.GetTempPath(), "CommandTests-" + Guid.NewGuid());
        private readonly Aggregator aggregator = new Aggregator();
        private readonly Login login = new Login();
        private readonly List<string> dialogs = new List<string>();
        private readonly KeyPermissions key;
        private readonly SystemConfiguration configuration;
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly ClientTransport transport;
        private readonly Seam client;
        private readonly CommandLogger logger;
        private readonly DeviceCommandExecutor executor;
        private readonly MacroExecuter macros;
        private readonly IAdviseEventReporter advise;
        private readonly int north;
        private bool confirm;
        private int seen;

        // Network North with nodes N1 (devices L1D1, L1D2) and N2 (L2D1), both of node type 9 whose plug-in menu NFS.cfg offers
        // Activate (7) and Disable (8, needing the Disable right); macro Lights activates L1D1 and L2D1, macro Doors disables
        // L1D1. The workstation controls both nodes; Ann may control points, acknowledge in the field, silence and reset.
        public CommandTests()
        {
            MatrixApplication.RootPath = root;
            var fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.PlugInFileDirectory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            using (var mst = new DaoDatabase(fs.Applications.MstStatDbFile))
                mst.ExecuteNonQuery("INSERT INTO [NodeType] ([Id], [Name], [AppName]) VALUES (9, 'Panel', 'NFS')");
            File.WriteAllLines(Path.Combine(fs.Applications.PlugInFileDirectory, "NFS.cfg"),
                new[] { "[1]", "Name=Activate", "CommandId=7", "[2]", "Name=Disable", "CommandId=8", "UserSecurity=512" });
            WorkstationDB.Create(fs.Applications.WorkstationDbTemplateFile);
            WorkstationDataInitializer.Run(fs);
            key = new KeyPermissions(new DataInitializationTests.Double<IHardwareKey>((n, a) =>
                n == "get_State" ? KeyEnumState.ksAvailable : n == "get_SerialNumber" ? "" : n == "get_TrialMonths" ? 0 : n == "get_Brand" ? (object)KeyEnumBrand.Default : true).Object);
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), key);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new MatrixDb(file))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                north = network.NetworkNum;
                var node = new DbNode();
                db.NewNode(ref node, north, "N1", "Panel", 9);
                db.NewNode(ref node, north, "N2", "Panel", 9);
                var device = new DbDevice();
                foreach (var point in new[] { "N1/L1D1", "N1/L1D2", "N2/L2D1" })
                    db.NewDevice(ref device, north, point.Substring(0, 2), point.Substring(3), point, 5, 0, "");
                var macro = new DbMacro();
                var option = new DbMacroOption();
                db.NewMacro(ref macro, "Lights");
                db.NewMacroOption(ref option, macro.MacroKey, north, "N1", "L1D1", 7);
                db.NewMacroOption(ref option, macro.MacroKey, north, "N2", "L2D1", 7);
                db.NewMacro(ref macro, "Doors");
                db.NewMacroOption(ref option, macro.MacroKey, north, "N1", "L1D1", 8);
                cache.Load(db);
            }
            cache.Networks.Single(n => n.Address == north).Nodes.ToList().ForEach(n => ((Node)n).HasControl = true);
            login.Set(SecurityOptionsEnum.PointControl | SecurityOptionsEnum.HasLocalControl | SecurityOptionsEnum.FieldAcknowledge | SecurityOptionsEnum.Silence | SecurityOptionsEnum.Reset);
            configuration = new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile);
            transport = new ClientTransport(cache, aggregator, configuration, key, data, login);
            client = Seam.FromHandle(transport.GetHandle());
            logger = new CommandLogger(new SystemLogger(new HistoryWriter(null), new DataInitializationTests.Double<IPrinterLogger>((n, a) => null).Object, new ClientPrintLoggerConfiguration(cache, data)), cache);
            var locator = new CommandFileLocator(fs, mstStat);
            executor = new DeviceCommandExecutor(locator, transport, logger, login);
            advise = new DataInitializationTests.Double<IAdviseEventReporter>((n, a) => { dialogs.Add("Advise: " + ((AdviseEvent)a[0]).Description); return null; }).Object;
            var dialog = new DataInitializationTests.Double<IDialogService>((n, a) => { dialogs.Add(n); return n == nameof(IDialogService.OpenPrompt) ? (object)confirm : null; }).Object;
            macros = new MacroExecuter(dialog, login, new MacroCommandService(locator, new CommandPermissions(cache, login, key), cache, executor), advise,
                new MacroCommandSelectionDialog(), logger, key);
            // The NFN properties service's start (its permissions) is no command.
            Sent();
        }

        public void Dispose()
        {
            transport.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private IDevice Point(string node, string device) => cache.GetDevice(Device.GetKey(north, node, device));

        private Macro MacroNamed(string name) => cache.Macros.Single(m => m.Name == name);

        // What the seam recorded since the last call: a device command as its name, action, network, node, node type, device,
        // the status and state of its cause, and its sub code (1: the inverse); any other call as its name and arguments.
        private string[] Sent()
        {
            var all = client.Sent.ToList();
            var fresh = all.Skip(seen).Select(c =>
            {
                if (c.Name != "Send")
                    return c.Name + " " + string.Join(" ", c.Arguments);
                var message = (byte[])c.Arguments[1];
                var r = new MatrixTcpProtocolReader(message);
                return $"{c.Arguments[2]} {r.Action} {c.Arguments[0]} {r.GetUnicode()} {r.GetValue()} {r.GetUnicode()} {r.GetValue()} {r.GetValue()} {message[4]}";
            }).ToArray();
            seen = all.Count;
            return fresh;
        }

        // An object as its constructor makes it, less its subscriptions on the UI thread's dispatcher (SubscribeUi), which
        // can't be made under Mono (Rx builds a DispatcherSynchronizationContext with a priority, a constructor that Mono's
        // WindowsBase lacks): the constructor's other properties are set by name.
        private static T Build<T>(params (string Name, object Value)[] properties)
        {
            var o = (T)FormatterServices.GetUninitializedObject(typeof(T));
            foreach (var p in properties)
                typeof(T).GetField($"<{p.Name}>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, p.Value);
            return o;
        }

        // The main event list as EventListModule makes it, taking the published events.
        private MainEventListService EventList()
        {
            var subscriptions = new List<IDisposable>();
            var list = Build<MainEventListService>(("EventAggregator", aggregator), ("Subscriptions", subscriptions),
                ("MonitoredEventMap", new ValueSortedDictionary<string, IEvent>(StringComparer.Ordinal, new EventPriorityComparer())));
            var onUpdate = (Action<IEvent>)Delegate.CreateDelegate(typeof(Action<IEvent>), list, "OnEventUpdate");
            subscriptions.Add(aggregator.GetEvent<EventUpdateEvent>().Subscribe(e => onUpdate(e.Event)));
            return list;
        }

        // An off-normal event put in the cache; with publish, handed on as MatrixDataCacheUpdater does.
        private void Add(string node, string device, int status, uint priority, bool publish = true, Action<Event> set = null)
        {
            var e = new Event((Device)Point(node, device), status) { IsOffnormal = true, StateId = OffNormal, Priority = priority };
            set?.Invoke(e);
            cache.AddEvent(e);
            if (publish)
                aggregator.Publish(new EventUpdateEvent(e));
        }

        // A device command goes to the seam as a user message for the device, with the status and state of its first
        // monitored off-normal event (none: zeros), inverted on request; an action that its node type's menu lacks sends nothing.
        [Fact]
        public void ADeviceCommandReachesTheSeamForTheChosenDevice()
        {
            executor.Execute(7, Point("N1", "L1D2"));
            Add("N1", "L1D1", Status.Trouble, 1, false);
            executor.Execute(7, Point("N1", "L1D1"), true);
            executor.Execute(99, Point("N1", "L1D1"));

            Assert.Equal(new[] { $"Activate 7 {north} N1 9 L1D2 0 0 0", $"Activate 7 {north} N1 9 L1D1 {Status.Trouble} {OffNormal} 1" }, Sent());
        }

        // A macro sends each option's command to its device; after a declined confirmation nothing is sent.
        [Fact]
        public void AMacroSendsEachOptionsCommandAfterItsConfirmation()
        {
            var lights = MacroNamed("Lights");
            macros.Execute(new Macro(new DbMacro { MacroKey = lights.Id, Description = "Lights", RequireConfirmation = true }, lights.MacroOptions));
            Assert.Empty(Sent());

            macros.Execute(lights);
            Assert.Equal(new[] { $"Activate 7 {north} N1 9 L1D1 0 0 0", $"Activate 7 {north} N2 9 L2D1 0 0 0" }, Sent());
            Assert.Equal(new[] { nameof(IDialogService.OpenPrompt) }, dialogs);
        }

        // A macro is refused whole, with a message and an advise event, when a node of it is not controlled or a command
        // needs a right the user lacks; a user without point control is refused silently, unless the run overrides it.
        [Fact]
        public void AMacroIsRefusedWholeWithoutNodeControlOrTheUsersRights()
        {
            var node = (Node)Point("N2", "L2D1").Node;
            node.HasControl = false;
            macros.Execute(MacroNamed("Lights"));
            node.HasControl = true;
            macros.Execute(MacroNamed("Doors"));
            login.Set(SecurityOptionsEnum.Disable);
            macros.Execute(MacroNamed("Lights"));
            Assert.Empty(Sent());
            Assert.Equal(4, dialogs.Count);
            Assert.Equal(2, dialogs.Count(d => d.StartsWith("Advise")));

            macros.Execute(MacroNamed("Doors"), "Timer", true);
            Assert.Equal(new[] { $"Disable 8 {north} N1 9 L1D1 0 0 0" }, Sent());
        }

        // F4 acknowledges the top unacknowledged event of the main list, as required with field acknowledge (mode 3); a
        // second press on the same top event does nothing. With block acknowledge, a new top event acknowledges every
        // unacknowledged event, field acknowledging only the first of each node (mode 1 for the rest); a fire alarm on top is
        // acknowledged alone.
        [Fact]
        public void F4AcknowledgesTheTopEventOrBlockAcknowledgesAllButAFireAlarm()
        {
            using (var list = EventList())
            {
                var f4 = new KeyCommand(Key.F4, new AcknowledgeCommandViewModel(Build<SystemAcknowledgeCommander>(("MainEventListService", list),
                    ("UserLoginService", login), ("ClientTransport", transport), ("SystemConfiguration", configuration), ("WorkstationData", data),
                    ("MatrixDataCache", cache), ("KeyPermissions", key))));
                string Ack(string node, string device, int status, int mode) =>
                    $"Acknowledge {north} {node} {device} {status} kEvntPlOffNormWait ACKed by Ann on {IPHelper.LocalHostName} {mode}";
                Add("N1", "L1D1", Status.Trouble, 2);
                Add("N2", "L2D1", Status.Trouble, 3);
                Add("N1", "L1D2", Status.Trouble, 4);

                f4.Command.Execute(null);
                f4.Command.Execute(null);
                Assert.Equal(new[] { Ack("N1", "L1D1", Status.Trouble, 3) }, Sent());

                data.IsBlockAcknowledgeEnabled = true;
                Add("N1", "L1D1", Status.Fault, 1);
                f4.Command.Execute(null);
                Assert.Equal(new[] { Ack("N1", "L1D1", Status.Fault, 3), Ack("N1", "L1D1", Status.Trouble, 1), Ack("N2", "L2D1", Status.Trouble, 3), Ack("N1", "L1D2", Status.Trouble, 1) }, Sent());

                Add("N2", "L2D1", Status.FireAlarm, 0);
                f4.Command.Execute(null);
                Assert.Equal(new[] { Ack("N2", "L2D1", Status.FireAlarm, 3) }, Sent());
            }
        }

        // Silence and reset go once to each node with a monitored off-normal event of the cache that is no advise event;
        // both offer no mode to a user without the right.
        [Fact]
        public void SilenceAndResetGoOncePerNodeOfTheCachedOffnormalEvents()
        {
            var silence = new SystemSilenceCommander(aggregator, login, transport, configuration, cache, logger);
            var reset = new SystemResetCommander(login, transport, configuration, cache, logger);
            Add("N1", "L1D1", Status.Trouble, 1, false);
            Add("N1", "L1D2", Status.FireAlarm, 0, false);
            Add("N2", "L2D1", Status.Advise, 2, false, e => e.IsAdvise = true);
            Add("N2", "L2D1", Status.Trouble, 3, false, e => e.IsOffnormal = false);
            silence.Silence();
            reset.Reset();
            Assert.Equal(new[] { $"Silence {north} N1 255", $"Reset {north} N1 255 0" }, Sent());
            Add("N2", "L2D1", Status.Fault, 4, false);
            silence.Silence();
            Assert.Equal(new[] { $"Silence {north} N1 255", $"Silence {north} N2 255" }, Sent());

            Assert.Equal(new object[] { SystemSilenceMode.Panel | SystemSilenceMode.Nac, SystemResetMode.Panel | SystemResetMode.Nac }, new object[] { silence.Mode, reset.Mode });
            login.Set(SecurityOptionsEnum.HasLocalControl);
            Assert.Equal(new object[] { SystemSilenceMode.None, SystemResetMode.None }, new object[] { silence.Mode, reset.Mode });
        }

        // An event left unacknowledged past the timeout (minutes; the first sighting is moved back past it) reports an
        // advise event, logs the user out and runs the configured macro, overriding the user's missing point control.
        [Fact]
        public void TheUnacknowledgedEventTimerLogsOutAndRunsTheMacro()
        {
            data.UnackSupervision = true;
            data.UnacknowledgedEventTimeout = 1;
            data.UnackMacro = "Lights";
            login.Set(SecurityOptionsEnum.HasLocalControl);
            using (var list = EventList())
            {
                Add("N1", "L1D1", Status.Trouble, 1);
                using (var timer = new UnacknowledgedEventTimer(list, new UnacknowledgedEventTimeOutAction(macros, cache, key, login, advise), new UnacknowledgedEventTimerConfiguration(data)))
                {
                    var firstSeen = typeof(UnacknowledgedEventTimer).GetProperty("LastAcknowledge", BindingFlags.NonPublic | BindingFlags.Instance);
                    Assert.True(SpinWait.SpinUntil(() => firstSeen.GetValue(timer) != null, 5000));
                    firstSeen.SetValue(timer, DateTime.Now.AddMinutes(-2));
                    Assert.True(SpinWait.SpinUntil(() => client.Sent.Count() == seen + 2, 10000));
                }
            }

            Assert.Equal(new[] { $"Activate 7 {north} N1 9 L1D1 {Status.Trouble} {OffNormal} 0", $"Activate 7 {north} N2 9 L2D1 0 0 0" }, Sent());
            Assert.Equal(new[] { "Advise: Unacked Event Timeout" }, dialogs);
            Assert.Equal(1, login.LogOuts);
        }

    }
}
