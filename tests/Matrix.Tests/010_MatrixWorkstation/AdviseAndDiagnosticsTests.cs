using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.DataImport;
using Matrix.Workstation.Diagnostic;
using Matrix.Workstation.History;
using Xunit;

namespace Matrix.Tests.Workstation
{
    // Advise events as AdviseEventModule wires them (the module and AdviseEventsRepository are not yet in the build: Reporter
    // does what the repository's Add does, add to the cache and then publish the event), and the advanced diagnostics window
    // and menu items over Diagnostics, whose mode accepts no response here (DebugMode is a stand-in).
    public sealed class AdviseAndDiagnosticsTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "AdviseAndDiagnosticsTests-" + Guid.NewGuid());

        public AdviseAndDiagnosticsTests()
        {
            Directory.CreateDirectory(root);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        // The module logs the events made on this workstation to history, then reports the import result: no result
        // reports nothing; a failed one its header, each audit line and the error, in that order. An event received
        // from the network joins the list but is not logged again.
        [Fact]
        public void TheImportResultIsReportedAndOnlyLocalEventsReachHistory()
        {
            var path = Path.Combine(root, "History.mdb");
            HistoryDB.Create(path);
            var history = new HistoryDB(path);
            var writer = new HistoryWriter(history);
            writer.Initialize();
            var reporter = new Reporter();
            using (reporter.Received.LogLocalEvents(writer.Write))
            {
                reporter.LogImportResult(null);
                reporter.LogImportResult(new DataImportResult("Host", false, new List<string> { "a", "b" }, "failed"));
                reporter.Add(new AdviseEvent(new Event(new Device(new Node(new Network(2) { Name = "N2" }, "3"), "L1D5"), 1) { EventDescription = "remote" }));
            }

            Assert.Equal(new[] { "Importing from Host", "a", "b", "failed", "remote" }, reporter.Cache.Select(e => e.Description));
            using (var rows = history.GetRecordset("SELECT NetNum, NodeAddr, PointAddr FROM History ORDER BY SeqNum"))
                Assert.Equal(Enumerable.Repeat("1 Workstation System Data", 4), rows.Select(r => $"{r["NetNum"]} {r["NodeAddr"]} {r["PointAddr"]}").ToList());
        }

        // The cache keeps the latest MaxCount events, dropping the oldest; a snapshot (AdviseEvents) keeps what it held
        // when the cache is cleared.
        [Fact]
        public void TheCacheKeepsTheLatestEventsAndASnapshotOutlivesClear()
        {
            var cache = new AdviseEventCache();
            for (var i = 0; i <= AdviseEventCache.MaxCount; i++)
                cache.Add(new AdviseEvent(i.ToString(), "d"));
            var snapshot = new AdviseEvents(cache);
            cache.Clear();

            Assert.Empty(cache);
            Assert.Equal(Enumerable.Range(1, AdviseEventCache.MaxCount).Select(i => i.ToString()), snapshot.Select(e => e.Description));
        }

        // The window gets a challenge when it loads; the stand-in mode refuses any response: the window shows
        // "Invalid Response" and stays open, the mode stays off and the Exit item hidden.
        [Fact]
        public void AResponseIsRefusedAndTheModeStaysOff()
        {
            var messages = new List<string>();
            var dialog = new DataInitializationTests.Double<IMessageDialog>((n, a) => { messages.Add((string)a[0]); return null; }).Object;
            var prompt = new DataInitializationTests.Double<IPromptDialog>((n, a) => true).Object;
            using (var diagnostics = new Diagnostics())
            {
                var window = new AdvancedDiagnosticsWindowViewModel(diagnostics, dialog);
                var exit = new AdvancedDiagnosticsExitMenuItem(diagnostics, prompt);
                window.LoadCommand.Execute(null);
                window.ChallengeResponse = "12345678";

                Assert.NotEmpty(window.Challenge);
                Assert.False(window.StartCommand.Execute(true));
                Assert.Equal(new[] { "Invalid Response" }, messages);
                Assert.False(exit.IsVisible);
            }
        }

        // Behind the gate (a mode double): an accepted response closes the window without a message; the Exit item
        // shows while the mode is on and leaves it only when the prompt is confirmed; the Advanced Diagnostics item
        // opens the factory's window.
        [Fact]
        public void TheExitItemFollowsTheModeAndExitsOnlyWhenConfirmed()
        {
            var mode = new Mode();
            var confirm = false;
            var messages = 0;
            var window = new AdvancedDiagnosticsWindowViewModel(mode, new DataInitializationTests.Double<IMessageDialog>((n, a) => messages++).Object);
            var exit = new AdvancedDiagnosticsExitMenuItem(mode, new DataInitializationTests.Double<IPromptDialog>((n, a) => confirm).Object);

            Assert.True(window.StartCommand.Execute(true));
            Assert.Equal((0, true), (messages, exit.IsVisible));
            exit.Execute(null);
            Assert.True(exit.IsVisible);
            confirm = true;
            exit.Execute(null);
            Assert.False(exit.IsVisible);

            var factoryType = typeof(IFactory<>).MakeGenericType(Type.GetType("System.Windows.Window, PresentationFramework"));
            var opened = 0;
            var factory = typeof(DataInitializationTests.Double<>).MakeGenericType(factoryType).GetConstructors()[0]
                .Invoke(new object[] { (Func<string, object[], object>)((n, a) => { opened++; return Activator.CreateInstance(factoryType.GetGenericArguments()[0]); }) });
            var item = (Matrix.Workstation.ViewModels.MenuItemViewModel)Activator.CreateInstance(typeof(AdvancedDiagnosticsMenuItem),
                factory.GetType().GetProperty("Object").GetValue(factory));
            item.Execute(null);
            Assert.Equal(1, opened);
        }

        private sealed class Reporter : IAdviseEventReporter
        {
            public AdviseEventCache Cache { get; } = new AdviseEventCache();

            public Subject<AdviseEvent> Received { get; } = new Subject<AdviseEvent>();

            public void Add(AdviseEvent adviseEvent)
            {
                Cache.Add(adviseEvent);
                Received.OnNext(adviseEvent);
            }
        }

        private sealed class Mode : IDiagnostics
        {
            private readonly BehaviorSubject<bool> enabled = new BehaviorSubject<bool>(false);

            public IObservable<bool> IsEnabled => enabled;

            public string GenerateChallenge() => "1";

            public bool Enter(string response)
            {
                enabled.OnNext(true);
                return true;
            }

            public void Exit() => enabled.OnNext(false);
        }
    }
}
