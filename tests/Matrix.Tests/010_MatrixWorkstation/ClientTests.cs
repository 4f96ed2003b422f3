using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.Diagnostic;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // The panel-network client built as ClientModule builds it (the module's views don't load under Mono), over the seam's stand-in:
    // what a test hands in (Deliver) ClientTransport services every 50 ms and publishes; what it sends the seam records (Sent).
    // The NFN properties service runs over the NfnProperties stand-in on the same client.
    [Collection("MatrixApplication")]
    public sealed class ClientTests : IDisposable
    {
        private const int FireAlarm = 1;
        private readonly string root = Path.Combine(Path.GetTempPath(), "ClientTests-" + Guid.NewGuid());
        private readonly Aggregator aggregator = new Aggregator();
        private readonly Login login = new Login();
        private readonly KeyPermissions permissions = new KeyPermissions(new HardwareKey());
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly ClientTransport transport;
        private readonly Seam client;
        private readonly int north;

        // A system with network North (a gateway network), node N1 and its device L1D1; a user with field acknowledge and silence.
        public ClientTests()
        {
            var fs = Installation.Create(root);
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), permissions);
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
                var device = new DbDevice();
                db.NewDevice(ref device, north, "N1", "L1D1", "Lobby smoke", 5, 0, "");
                cache.Load(db);
            }
            login.Set(SecurityOptionsEnum.FieldAcknowledge | SecurityOptionsEnum.Silence);
            transport = new ClientTransport(cache, aggregator, new SystemConfiguration(permissions, fs.LiveSystem.MatrixDataFile), permissions, data, login);
            client = Seam.FromHandle(transport.GetHandle());
        }

        public void Dispose()
        {
            transport.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 5000));

        private static T Await<T>(Task<T> task)
        {
            Assert.True(task.Wait(5000));
            return task.Result;
        }

        private static ClientStructConn Connection(int network, byte host = 5) =>
            new ClientStructConn { Net = network, Addr = new AppAddr { IP = new byte[] { 10, 0, 0, host }, AppType = (int)AppType.NfnGateway }, State = ClientEnumConnState.StateConnected };

        private EvntPlStructEvent Alarm() => new EvntPlStructEvent
        {
            Addr = new EvntPlStructAddr { Net = north, Node = "N1", Point = "L1D1" },
            Status = new EvntPlStructStatus { Num = FireAlarm, EngNorm = "Fire Normal", EngOff = "Fire Alarm" },
            State = EvntPlEnumState.kEvntPlOffNormWait
        };

        // The cache's event of L1D1, as EventFactory makes it.
        private Event CacheEvent(int status, string name, Action<Event> set = null)
        {
            var fire = new StatusClass(new DbStatusClass { StatusClassNum = 1, Description = "Fire" });
            var e = new Event((Device)cache.GetDevice(Device.GetKey(north, "N1", "L1D1")), status)
            {
                Status = name, EventDescription = "Smoke in lobby", DeviceDescription = "Lobby smoke", IsReliable = true, IsOffnormal = true, StatusClass = fire, OffnormalStatusClass = fire,
                Time = new DateTime(2024, 5, 1, 10, 0, 0), ReceivedTime = new DateTime(2024, 5, 1, 10, 0, 2)
            };
            set?.Invoke(e);
            return e;
        }

        private static List<HistoryRecord> Records(HistoryDB history) =>
            history.GetHistoryRecords(null, history.GetSortedSequenceNumbers(null, HistoryDB.HistoryTable.SeqNum, true), new EmptyCancelled()).ToList();

        private HistoryWriter Writer(out HistoryDB history)
        {
            var file = Path.Combine(root, "History.mdb");
            HistoryDB.Create(file);
            history = new HistoryDB(file);
            var writer = new HistoryWriter(history);
            writer.Initialize();
            return writer;
        }

        // A gateway connection and a fire alarm handed in through the seam are published by ClientTransport. The step from
        // the alarm to EventUpdateEvent (MatrixDataCacheUpdater with EventFactory) is followed in ModuleCatalogTests, so the test publishes
        // the event that it would; ClientHistoryLogger writes it to History.mdb and ClientPrintLogger prints it in the printer's
        // output format. Local events given to ClientLocalEventCache go out through the seam, the latching ones again on report.
        [Fact]
        public void AConnectionAndAnAlarmFromTheSeamReachTheAggregatorHistoryAndPrinter()
        {
            var printer = new Printer { IsRunning = true };
            var connections = new ConcurrentQueue<ClientTransportConnectionEvent>();
            var alarms = new ConcurrentQueue<ClientTransportEventEvent>();
            using (var writer = Writer(out var history))
            using (aggregator.GetEvent<ClientTransportConnectionEvent>().Subscribe(connections.Enqueue))
            using (aggregator.GetEvent<ClientTransportEventEvent>().Subscribe(alarms.Enqueue))
            using (new ClientHistoryLogger(aggregator, data, writer, cache))
            using (new ClientPrintLogger(aggregator, new ClientPrintLoggerConfiguration(cache, data), printer))
            {
                client.Deliver(Connection(north));
                client.Deliver(Alarm());
                WaitFor(() => connections.Count == 1 && alarms.Count == 1);
                Assert.Equal(new byte[] { 10, 0, 0, 5 }, connections.Single().Gateway.Addr.IP);
                var alarm = alarms.Single();
                Assert.False(alarm.IsDeleted);

                aggregator.Publish(new EventUpdateEvent(CacheEvent(alarm.Event.Status.Num, alarm.Event.Status.EngOff)));

                var record = Records(history).Single();
                Assert.Equal(new object[] { new DateTime(2024, 5, 1, 10, 0, 0), new DateTime(2024, 5, 1, 10, 0, 2), "Fire Alarm - Smoke in lobby", "Fire", "Smoke in lobby", "N/A", north, "N1", "L1D1", "Lobby smoke" },
                    new object[] { record.ActualTimeLocal, record.ReceivedTime, record.EventStatus, record.StatusClass, record.EventDescription, record.CardInfo, record.NetworkNumber, record.NodeAddress, record.DeviceAddress, record.DeviceDescription });
                var text = printer.Printed.Single();
                Assert.StartsWith("*****", text);
                Assert.Contains("Lobby smoke", text);
                Assert.Contains("Status: Fire Alarm - Smoke in lobby", text);
            }

            var local = new ClientLocalEventCache(transport);
            local.Add(new ClientLocalEvent("WS", DeviceType.Workstation, Status.Trouble, EvntPlEnumState.evntNormal255, "Printer", "Printer offline"));
            local.Add(new ClientLocalEvent("WS", DeviceType.Workstation, Status.Fault, EvntPlEnumState.evntNormal0, "Disk", "Disk full"));
            local.ReportEventsToClient();
            local.ReportEventsToClient();
            Assert.Equal(new[] { "Printer offline", "Disk full", "Printer offline", "Printer offline" }, client.Sent.Where(c => c.Name == "SendEvent").Select(c => c.Arguments[5]));
        }

        // What the loggers leave out: history skips events the panel held before the connection, a reset-to-history
        // delete and, when the workstation asks, background statuses; the printer skips those too but prints reset-to-history,
        // skips advise, background and test-monitored events, and prints nothing while it is not running.
        [Fact]
        public void HistoryAndPrinterLeaveOutWhatTheirRulesExclude()
        {
            var printer = new Printer { IsRunning = true };
            data.HistoryNoBackgroundEvents = true;
            using (var writer = Writer(out var history))
            using (new ClientHistoryLogger(aggregator, data, writer, cache))
            using (new ClientPrintLogger(aggregator, new ClientPrintLoggerConfiguration(cache, data), printer))
            {
                void Publish(int status, string name, Action<Event> set) => aggregator.Publish(new EventUpdateEvent(CacheEvent(status, name, set)));
                Publish(FireAlarm, "Existing", e => e.IsExistingEvent = true);
                Publish(Status.ResetToHistory, "Reset", e => e.IsDeleted = true);
                Publish(Status.PointActive, "Active", e => e.IsBackground = true);
                Publish(Status.Trouble, "Advise", e => e.IsAdvise = true);
                Publish(Status.Trouble, "Tested", e => e.IsTestMonitored = true);
                printer.IsRunning = false;
                Publish(FireAlarm, "Unprinted", null);

                Assert.Equal(new[] { "Advise", "Test Monitoring: Tested", "Unprinted" }, Records(history).Select(r => r.EventStatus.Replace(" - Smoke in lobby", "")));
                Assert.Contains("Reset", printer.Printed.Single());
            }
        }

        // Clear All Events shows only in diagnostics mode, asks first, and clears every event through the seam in the
        // user's name; with no key (no UL control) the clear is local.
        [Fact]
        public void ClearAllEventsAsksThenClearsThroughTheSeam()
        {
            var diagnostics = new Diagnostics();
            var answers = new Queue<bool>(new[] { false, true });
            var item = new ClearEventsMenuItem(transport, login, new Prompt(answers), new ClientDebuggerViewPermission(diagnostics), permissions);
            Assert.False(item.IsVisible);
            diagnostics.IsEnabled.OnNext(true);
            Assert.True(item.IsVisible);

            item.Execute(null);
            item.Execute(null);
            Assert.Empty(answers);
            var clear = client.Sent.Single(c => c.Name == "ClearEvent");
            Assert.Equal(new object[] { EvntPlEnumClearScope.clrAll, 1, "", "", 0, "", 0, "User Ann cleared all events", true }, clear.Arguments);
        }

        // The debugger pane lists the seam's gateway connections under their network ("2 - North"; a connection of a
        // network the system lacks is left out), its transactions and its events; a transaction's end refreshes the list, and
        // closing the pane empties it.
        [Fact]
        public void TheDebuggerListsTheSeamsConnectionsTransactionsAndEvents()
        {
            using (var service = new ClientDebuggerService(cache, transport, aggregator))
            {
                var pane = new ClientDebuggerPaneViewModel(service, new ClientDebuggerViewPermission(new Diagnostics()));
                var transaction = new ClientStructTrans { Net = north, Node = "N1", Desc = "Activate L1D1", RetriesLeft = 3 };
                client.Deliver(Connection(north));
                client.Deliver(Connection(99, 6));
                client.Deliver(transaction);
                client.Deliver(Alarm());
                WaitFor(() => transport.GetEvents().Any());

                pane.LoadCommand.Execute(null);
                var network = pane.Networks.Single();
                var gateway = network.Gateways.Single();
                Assert.Equal(new[] { $"{north} - North", "10.0.0.5", "Connected" }, new[] { network.Title, gateway.Name, gateway.State });
                Assert.Equal("Activate L1D1", pane.Transactions.Single().Description);
                var alarm = pane.Events.Single();
                Assert.Equal(new[] { $"{north} - North N1 L1D1", "Fire Alarm", "Offnormal", "Unacked" }, new[] { alarm.Address, alarm.Status, alarm.State, alarm.AcknowledgeState });

                client.Deliver(transaction, true);
                WaitFor(() => pane.Transactions.Count == 0);
                pane.CloseCommand.Execute(null);
                Assert.Empty(pane.Networks);
                Assert.Empty(pane.Events);
            }
        }

        // The NFN explorer's service: its requests go out through the seam (after the user's permissions, field acknowledge
        // and silence = 35), and the panels' replies answer them in order: the root, a panel's sub-tree, then a command.
        [Fact]
        public void NfnPropertiesBrowsesTheTreeAndRunsACommand()
        {
            var service = transport.NfnPropertiesService;
            var nfn = NfnProperties.Of(transport.GetHandle());
            var tree = service.GetRoot().ToTask();
            var panel = service.GetSubTreeItems("S1").ToTask();
            nfn.Reply(new[] { new NfnTreeItem("P1", "Panel 1", "S1") });
            nfn.Reply(new[] { new NfnTreeItem("D1", "Detector 1", null) });
            Assert.Equal("S1", Await(tree).Single().SubTreeId);
            Assert.Equal("Detector 1", Await(panel).Single().Text);

            var result = service.ExecuteCommand("D1", "TEST").ToTask();
            nfn.Reply(new NfnCommandResult(NfnCommandResultType.Success, "Done"));
            Assert.Equal("Done", Await(result).Message);
            var sent = client.Sent.Where(c => c.Name.StartsWith("Nfn.")).ToList();
            Assert.Equal(new[] { "Nfn.SetPermissions", "Nfn.GetRoot", "Nfn.GetSubTreeItems", "Nfn.ExecuteCommand" }, sent.Select(c => c.Name));
            Assert.Equal(new object[] { 35L, 0 }, sent[0].Arguments);
            Assert.Equal(new object[] { "D1", "TEST" }, sent[3].Arguments);
        }

        // A panel that can't answer fails its request; a tree update the panels send unasked goes to TreeUpdatedAsync and
        // answers no request.
        [Fact]
        public void AnNfnErrorFailsItsRequestAndAnUnaskedUpdateAnswersNone()
        {
            var service = transport.NfnPropertiesService;
            var nfn = NfnProperties.Of(transport.GetHandle());
            var updates = new ConcurrentQueue<IReadOnlyCollection<NfnTreeItem>>();
            service.TreeUpdatedAsync += (s, e) => updates.Enqueue(e);
            var page = service.GetProperties("PP1").ToTask();
            var tree = service.GetRoot().ToTask();
            nfn.Reply(new NfnError("PP1"));
            nfn.Reply(new[] { new NfnTreeItem("P2", "Panel 2", "S2") }, true);
            nfn.Reply(new[] { new NfnTreeItem("P1", "Panel 1", "S1") });

            Assert.Equal("P1", Await(tree).Single().Id);
            Assert.Equal("PP1", Assert.ThrowsAny<AggregateException>(() => page.Wait(5000)).InnerException.Message);
            Assert.Equal("P2", updates.Single().Single().Id);
        }


        private sealed class Printer : IPrinterLogger
        {
            public List<string> Printed { get; } = new List<string>();

            public bool IsRunning { get; set; }

            public void Print(string text) => Printed.Add(text);
        }

        private sealed class Diagnostics : IDiagnostics
        {
            public BehaviorSubject<bool> IsEnabled { get; } = new BehaviorSubject<bool>(false);

            IObservable<bool> IDiagnostics.IsEnabled => IsEnabled;

            public string GenerateChallenge() => null;

            public bool Enter(string response) => false;

            public void Exit() { }
        }

        private sealed class Prompt : IPromptDialog
        {
            private readonly Queue<bool> answers;

            public Prompt(Queue<bool> answers) => this.answers = answers;

            public bool OpenPrompt(string message, string caption = "") => answers.Dequeue();
        }
    }
}
