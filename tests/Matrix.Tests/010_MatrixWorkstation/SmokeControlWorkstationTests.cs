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
using Matrix.Workstation.History;
using Matrix.Workstation.SmokeControl;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // Smoke control as SmokeControlModule and FloorplanModule wire it (the modules' views don't load under Mono), over ClientTransport
    // and the seam's stand-in, which records what is sent; history goes to a live History.mdb. No table holds a device's
    // smoke-control points or its assigned devices: the tests set them, as the cache would.
    [Collection("MatrixApplication")]
    public sealed class SmokeControlWorkstationTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "SmokeControlWorkstationTests-" + Guid.NewGuid());
        private readonly Aggregator aggregator = new Aggregator();
        private readonly Login login = new Login();
        private readonly KeyPermissions key = new KeyPermissions(new HardwareKey());
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly SystemConfiguration configuration;
        private readonly ClientTransport transport;
        private readonly Seam client;
        private readonly string historyFile;
        private readonly HistoryWriter writer;
        private readonly SystemLogger logger;
        private readonly int north;

        // Network North, nodes N1 and N2; on N1 the key switch K1, fan F1, damper D1, operation O1 and the points C2, C3, C4
        // (control), M2, M3 (monitor) and FI (fault indicator). Verification times out after 1 s. Ann may control points.
        public SmokeControlWorkstationTests()
        {
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.Directory);
            Directory.CreateDirectory(Path.GetDirectoryName(fs.LiveSystem.MatrixDbFile));
            MatrixDb.Create(fs.LiveSystem.MatrixDbFile);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            WorkstationDB.Create(fs.Applications.WorkstationDbTemplateFile);
            WorkstationDataInitializer.Run(fs);
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), key);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData { SmokeControlTimeout = 1 });
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                north = network.NetworkNum;
                var node = new DbNode();
                db.NewNode(ref node, north, "N1", "Panel", 9);
                db.NewNode(ref node, north, "N2", "Panel", 9);
                var device = new DbDevice();
                foreach (var (address, description, type) in new[] { ("K1", "Key", 5), ("F1", "Fan 1", DeviceType.SmokeControl_Fan), ("D1", "Damper 1", DeviceType.SmokeControl_Damper),
                    ("O1", "Purge", DeviceType.SmokeControl_Operation), ("C2", "C2", 5), ("C3", "C3", 5), ("C4", "C4", 5), ("M2", "M2", 5), ("M3", "M3", 5), ("FI", "FI", 5) })
                    db.NewDevice(ref device, north, "N1", address, description, type, 0, "");
                cache.Load(db);
            }
            login.Set(SecurityOptionsEnum.PointControl | SecurityOptionsEnum.HasLocalControl);
            configuration = new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile);
            transport = new ClientTransport(cache, aggregator, configuration, key, data, login);
            client = Seam.FromHandle(transport.GetHandle());
            historyFile = Path.Combine(root, "History.mdb");
            HistoryDB.Create(historyFile);
            writer = new HistoryWriter(new HistoryDB(historyFile));
            writer.Initialize();
            logger = new SystemLogger(writer, new DataInitializationTests.Double<IPrinterLogger>((n, a) => null).Object, new ClientPrintLoggerConfiguration(cache, data));
        }

        public void Dispose()
        {
            transport.Dispose();
            writer.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private IDevice Point(string device) => cache.GetDevice(Device.GetKey(north, "N1", device));

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 5000));

        // What the seam was asked for under a name, each call as its arguments.
        private string[] Sent(string name, params int[] arguments) =>
            client.Sent.Where(c => c.Name == name).Select(c => string.Join(" ", arguments.Select(i => c.Arguments[i] is Enum e ? Convert.ToInt32(e) : c.Arguments[i]))).ToArray();

        // History as the history pane reads it, beside the writer.
        private List<HistoryRecord> Records()
        {
            using (var history = new HistoryDB(historyFile))
                return history.GetHistoryRecords(null, history.GetSortedSequenceNumbers(null, HistoryDB.HistoryTable.SeqNum, true), new EmptyCancelled()).ToList();
        }

        // F1 opens by C2 (its monitor M2), closes by C3 and reports faults by FI; O1 runs by M3 alone.
        private void Configure()
        {
            Point("F1").SmokeControlDevice = new SmokeControlDevices
            {
                Switch2ControlDevice = Point("C2"), Switch2MonitorDevice = Point("M2"), Switch3ControlDevice = Point("C3"), FaultIndictorDevice = Point("FI"),
                Switch1Text = "Auto", Switch2Text = "On", Switch3Text = "Off", Switch2LEDText = "Running", Switch3LEDText = "Stopped", FaultLEDText = "Failed"
            };
            Point("O1").SmokeControlDevice = new SmokeControlDevices { Switch3MonitorDevice = Point("M3"), Switch3LEDText = "Purging" };
            foreach (var point in new[] { "C2", "M2", "C3", "FI" })
                Point(point).AssignedSCSIDevices.Add(Point("F1"));
            Point("M3").AssignedSCSIDevices.Add(Point("O1"));
        }

        // Runs what an async-void command posts, keeping what it throws: the step after the panel commands publishes through
        // Application.Current.Dispatcher, which no WPF application provides under the tests.
        private sealed class PostedInline : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state)
            {
                try { d(state); } catch (Exception) { }
            }
        }

        private void Publish(string device, int status, bool offnormal = true, bool deleted = false) =>
            aggregator.Publish(new EventUpdateEvent(new Event((Device)Point(device), status) { IsOffnormal = offnormal, IsDeleted = deleted }));

        // The smoke-control pane's control command switches the workstation's local-control lockout point (the first
        // local one) through the seam, logged in the user's name (CommandLogger's records carry it as their action); it has
        // node control while the cache's node of that point has, following that node's updates only. With no local-control
        // point it has control and sends nothing.
        [Fact]
        public void TheControlCommandSwitchesTheLocalControlPointThroughTheSeam()
        {
            var command = new SmokeControlControlCommand(data, new LogClientController(transport, new CommandLogger(logger, cache), login), cache, aggregator.GetEvent<NodeUpdateEvent>());
            Assert.True(command.HasNodeControl);
            command.EnableControl();
            Assert.Empty(Sent("Activate"));

            data.SaveSmokeControlLockOutDevices(new[] { new SmokeControlLockOutDevice(0, north, "N2", "K2", false, "WS2"), new SmokeControlLockOutDevice(0, north, "N1", "K1", true, "WS1") });
            Assert.False(command.HasNodeControl);
            var n1 = (Node)Point("K1").Node;
            n1.HasControl = true;
            aggregator.Publish(new NodeUpdateEvent(cache.GetNode(Node.GetKey(north, "N2"))));
            Assert.False(command.HasNodeControl);
            aggregator.Publish(new NodeUpdateEvent(n1));
            Assert.True(command.HasNodeControl);

            command.EnableControl();
            command.DisableControl();
            Assert.Equal(new[] { $"{north} N1 K1 255", $"{north} N1 K1 0" }, Sent("Activate", 0, 1, 2, 3));
            Assert.Equal(new[] { "Command 'Smoke Control Activate' sent by user Ann", "Command 'Smoke Control Deactivate' sent by user Ann" },
                Records().Select(r => r.ActionDescription));
        }

        // A switch button of the operation's widget (the operations pane) runs the widget's command with
        // Switch2Command: the commander's operation command releases the other switches' points (C3, C4) and activates C2
        // through the seam.
        [Fact]
        public void TheOperationWidgetsSwitchButtonCommandsTheOperationThroughTheSeam()
        {
            Point("O1").SmokeControlDevice = new SmokeControlDevices
            {
                Switch2ControlDevice = Point("C2"), Switch3ControlDevice = Point("C3"), Switch4ControlDevice = Point("C4"), Switch2Text = "Purge", Switch3Text = "Exhaust", Switch4Text = "Off"
            };
            var module = new DataModule();
            typeof(DataModule).GetProperty(nameof(DataModule.MatrixDataCache)).SetValue(module, cache);
            typeof(DataModule).GetProperty(nameof(DataModule.WorkstationData)).SetValue(module, data);
            typeof(DataModule).GetProperty(nameof(DataModule.MatrixFileSystem)).SetValue(module, fs);
            var state = new SmokeControlControlState(cache, data, aggregator);
            var commander = new SmokeControlCommander(module, new LogClientController(transport, new CommandLogger(logger, cache), login), key, login, aggregator, state);
            var widget = new SmokeControlWidgetViewModel(fs, cache, new LogClientController(transport, new CommandLogger(logger, cache), login), aggregator, Point("O1"), true, commander);

            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new PostedInline());
            try { widget.SmokeControlOperationCommand.Execute(SmokeControlDeviceMode.Switch2Command); }
            finally { SynchronizationContext.SetSynchronizationContext(context); }

            WaitFor(() => Sent("Activate").Length == 3);
            Assert.Equal(new[] { $"{north} N1 C3 0", $"{north} N1 C4 0", $"{north} N1 C2 255" }, Sent("Activate", 0, 1, 2, 3));
        }

        // The operations widget of a device reads the device's switch points: F1's monitor M2 active shows it on, and its
        // control points let it be controlled.
        [Fact]
        public void TheOperationsWidgetShowsAndControlsTheDeviceThroughItsSwitchPoints()
        {
            Configure();
            cache.AddEvent(new Event((Device)Point("M2"), Status.PointActive) { IsOffnormal = true });
            var widget = new SmokeControlOperationsWidgetViewModel(fs, cache, null, aggregator, null, Point("F1"));
            widget.CanControl = true;
            Assert.Equal((true, true), (widget.IsWidgetStatusOn, widget.CanControl));
        }

        // A command left unverified past the timeout raises one trouble event of the icon's verification timer (the
        // other kind of verification doesn't count) and its verification clears it; every start first clears the icon's
        // event, and a command already verified starts no timer.
        [Fact]
        public void AnUnverifiedCommandRaisesOneTroubleAfterTheTimeoutUntilItIsVerified()
        {
            var verification = new SmokeControlVerification(new ClientLocalEventCache(transport), configuration, cache);
            var fan = new SmokeControlIcon(new Icon(new DbIcon { IconKey = 7, Caption = "Fan 1" }), false) { IsOffVerified = true };
            var damper = new SmokeControlIcon(new Icon(new DbIcon { IconKey = 8, Caption = "Damper 1" }), false) { IsOffVerified = true };
            using (verification.Run())
            {
                verification.VerifyOff(damper);
                verification.VerifyOn(fan);
                WaitFor(() => Sent("SendEvent").Length == 3);
                Thread.Sleep(1500);
                Assert.Equal(3, Sent("SendEvent").Length);
                fan.IsOnVerified = true;
                WaitFor(() => Sent("SendEvent").Length == 4);
            }

            Assert.Equal(new[] { "Damper 1 Verification 0", "Fan 1 Verification 0", "Fan 1 Verification " + (int)EvntPlEnumState.EvntPlEnum_At_Trouble, "Fan 1 Verification 0" }, Sent("SendEvent", 0, 3));
            Assert.All(client.Sent.Where(c => c.Name == "SendEvent"), c => Assert.Equal(new object[] { DeviceType.Clock, Status.Trouble, "Smoke control verification timer expired" }, new[] { c.Arguments[1], c.Arguments[2], c.Arguments[5] }));
        }

        // At start the trouble service raises a configuration trouble, through the seam, for each smoke-control device
        // lacking its switch points: a fan or operation needs a switch 2 or 3 point, a damper the control points of switches 2
        // and 3, and of switch 4 too when it has a fourth mode.
        [Fact]
        public void TheTroubleServiceFlagsSmokeControlDevicesLackingTheirSwitchPoints()
        {
            Configure();
            Point("D1").SmokeControlDevice = new SmokeControlDevices { Switch2ControlDevice = Point("C2"), Switch3ControlDevice = Point("C3"), Switch4Text = "Half" };
            Point("O1").SmokeControlDevice = new SmokeControlDevices { Switch2MonitorDevice = Point("M2") };
            Point("K1").SmokeControlDevice = new SmokeControlDevices();

            new SmokeControlTroubleEventService(cache, aggregator, new TroubleEventGenerator(transport)).Dispose();
            WaitFor(() => Sent("AddEvent").Length == 1);
            Thread.Sleep(200);
            Assert.Equal(new[] { $"{north} N1 D1 {Status.Trouble} 255 Smoke control device not configured: D1" }, Sent("AddEvent", 0, 2, 3, 6, 7, 10));

            Point("D1").SmokeControlDevice = new SmokeControlDevices { Switch2ControlDevice = Point("C2"), Switch2MonitorDevice = Point("M2"), Switch3MonitorDevice = Point("M3") };
            Point("O1").SmokeControlDevice = new SmokeControlDevices { Switch4MonitorDevice = Point("C4") };
            new SmokeControlTroubleEventService(cache, aggregator, new TroubleEventGenerator(transport)).Dispose();
            WaitFor(() => Sent("AddEvent").Length == 3);
            Assert.Equal(new[] { "D1", "O1" }, Sent("AddEvent", 3).Skip(1).OrderBy(d => d));
        }

        // The trouble service follows the assigned devices' events: the fault indicator's activation raises the fan's
        // fault and its restoral clears it (its other off-normal events don't); any assigned point's trouble raises it and its
        // restoral or deletion clears it. Other activations, and events of points with no assigned device, change nothing.
        [Fact]
        public void TheTroubleServiceRaisesAndClearsTheFaultFromTheAssignedPoints()
        {
            Configure();
            var service = new SmokeControlTroubleEventService(cache, aggregator, new TroubleEventGenerator(transport));
            Publish("FI", Status.PointActive);
            Publish("FI", Status.PointActive, false);
            Publish("C2", Status.PointActive);
            Publish("C4", Status.Trouble);
            Publish("FI", Status.Trouble);
            Publish("C2", Status.Trouble, true, true);
            service.Dispose();

            Assert.Equal(new[] { "F1 255", "F1 0", "F1 255", "F1 0" }, Sent("AddEvent", 3, 7));
            Assert.All(client.Sent.Where(c => c.Name == "AddEvent"), c => Assert.Equal(new object[] { "Fan 1", "Fan Fault" }, new[] { c.Arguments[9], c.Arguments[10] }));
        }

        // Smoke-control history: a command's execution is logged under the device in the user's name; a point's
        // activation logs the state of the devices assigned to it (the fault indicator's LED text, open while the open
        // monitor is active, an operation's switch text), restorals as restored, closed or Off (...). A monitor point's
        // off-normal event that is no activation is not logged.
        [Fact]
        public void HistoryLogsCommandsAndTheStatusChangesOfTheAssignedDevices()
        {
            Configure();
            var service = new SmokeControlHistoryService(cache, logger, aggregator, login);
            aggregator.Publish(new SmokeControlCommandExecutionEvent(Point("F1"), SmokeControlDeviceMode.Switch2Command));
            void Logged(string device, int status, bool offnormal, int count)
            {
                Publish(device, status, offnormal);
                WaitFor(() => Records().Count == count);
            }
            Publish("M2", Status.Trouble);
            Logged("FI", Status.PointActive, true, 2);
            Logged("M2", Status.PointActive, true, 3);
            Logged("M2", Status.PointActive, false, 4);
            Logged("FI", Status.PointActive, false, 5);
            Logged("M3", Status.PointActive, true, 6);
            Logged("M3", Status.PointActive, false, 7);
            service.Dispose();

            Assert.Equal(new[] { " |Fan 1 - On by Ann", "Failed|Fan 1 changed to Failed", "Running|Fan 1 changed to Running", "Stopped|Fan 1 changed to Stopped",
                "Failed Restored|Fan 1 changed to Failed Restored", "Purging|Purge changed to Purging", "Off (Purging)|Purge changed to Off (Purging)" },
                Records().Select(r => r.EventStatus + "|" + r.EventDescription));
            Assert.All(Records(), r => Assert.Equal(new object[] { north, "N1" }, new object[] { r.NetworkNumber, r.NodeAddress }));
        }

    }
}
