using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.StatusClasses;
using Matrix.Workstation.ViewModels;
using Xunit;
using static Matrix.Tests.Workstation.WithoutUiThread;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using AdviseList = Matrix.Workstation.AdviseEvents.AdviseEvents;
using ListType = Matrix.Workstation.MainEventListService.ListType;

namespace Matrix.Tests.Workstation
{
    // The main event list and the lists beside it, as EventListModule, AudibleModule and StatusClassModule wire them (the
    // modules' views don't load under Mono). The step from the client seam to EventUpdateEvent (MatrixDataCacheUpdater) is followed in
    // ModuleCatalogTests, so each event is published as it would publish it; a profile change (EventMonitoringUpdateEvent, which
    // SubscribeUi delivers on the UI thread) is handed to the handler directly.
    [Collection("MatrixApplication")]
    public sealed class EventListTests : IDisposable
    {
        private const int Fire = 1, Hidden = 3, Trouble = 8;
        private readonly string root = Path.Combine(Path.GetTempPath(), "EventListTests-" + Guid.NewGuid());
        private readonly Aggregator aggregator = new Aggregator();
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly int north;

        // Network 1 (the local network) and North with nodes N1 and N2, each with devices L1D1 and L1D2; status classes Fire,
        // a hidden class, advise and trouble.
        public EventListTests()
        {
            fs = Installation.Create(root);
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), null);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new DaoDatabase(file))
                db.ExecuteNonQuery("INSERT INTO [StatusClass] ([StatusClass], [Description], [Visible]) VALUES (1, 'Fire', 1), (3, 'Hidden', 0), (6, 'Advise', 1), (8, 'Trouble', 1)");
            using (var db = new MatrixDb(file))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "Local", (int)AppType.Workstation);
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
                north = network.NetworkNum;
                foreach (var net in new[] { 1, north })
                    foreach (var node in new[] { "N1", "N2" })
                    {
                        var dbNode = new DbNode();
                        db.NewNode(ref dbNode, net, node, "Panel " + node, 9);
                        foreach (var point in new[] { "L1D1", "L1D2" })
                        {
                            var device = new DbDevice();
                            db.NewDevice(ref device, net, node, point, point, 5, 0, "");
                        }
                    }
                cache.Load(db);
            }
        }

        public void Dispose()
        {
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        // An event of a device on North, as EventFactory makes it (off-normal, monitored, reliable).
        private Event Ev(string node, string point, int status, uint priority, uint sequence, int statusClass = Fire, Action<Event> set = null)
        {
            var e = new Event((Device)cache.GetDevice(Device.GetKey(north, node, point)), status)
            {
                Priority = priority, SequenceNumber = sequence, IsOffnormal = true, Time = new DateTime(2024, 5, 1, 10, 0, 0),
                StatusClass = cache.GetStatusClass(statusClass), OffnormalStatusClass = cache.GetStatusClass(statusClass)
            };
            set?.Invoke(e);
            return e;
        }

        private void Publish(params IEvent[] events) => events.ToList().ForEach(e => aggregator.Publish(new EventUpdateEvent(e)));

        // The main list as its constructor would finish it after SubscribeUi.
        internal static MainEventListService MainList(IEventAggregator aggregator, WorkstationData data)
        {
            var list = Create<MainEventListService>(aggregator, data);
            typeof(MainEventListService).GetField("<MonitoredEventMap>k__BackingField", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(list, new ValueSortedDictionary<string, IEvent>(StringComparer.Ordinal, new EventPriorityComparer()));
            return list;
        }

        // Injected events are listed by priority (lowest number first), then by sequence; the top unacknowledged event is
        // published each time it changes, with focus when the update itself became the top.
        [Fact]
        public void TheMainListOrdersInjectedEventsByPriorityThenSequenceAndPublishesTheTopEvent()
        {
            var tops = new List<HighestPriorityEventUpdateEvent>();
            var updates = new List<MainEventListUpdateEventArgs>();
            aggregator.GetEvent<HighestPriorityEventUpdateEvent>().Subscribe(tops.Add);
            var list = MainList(aggregator, data);
            list.Update += (s, e) => updates.Add(e);
            var trouble = Ev("N1", "L1D1", 4, 5, 10, Trouble);
            var fire = Ev("N1", "L1D2", 1, 1, 12);
            var earlierFire = Ev("N2", "L1D1", 1, 1, 11);
            var later = Ev("N2", "L1D2", 1, 1, 13);
            Publish(trouble, fire, earlierFire, later);

            Assert.Equal(new[] { earlierFire, fire, later, trouble }, list.MonitoredEvents);
            Assert.Same(earlierFire, list.HighestPriorityUnacknowledgedEvent);
            Assert.Equal(new IEvent[] { trouble, fire, earlierFire }, tops.Select(t => t.Event));
            Assert.True(tops.All(t => t.IsNewestEvent));
            Assert.True(updates.All(u => u.Action == MainEventListService.Action.Add && u.ListType == ListType.Unacknowledged));
        }

        // An update replaces the listed copy: an acknowledged copy moves the event to the acknowledged list and the top to
        // the next unacknowledged one (none left: the top acknowledged one), a deleted copy only removes it; events outside the
        // main list (background, advise, arm/disarm, walk test, test monitored, unmonitored) are ignored. The panels' sequence
        // numbers wrap around: 2 follows uint.MaxValue.
        [Fact]
        public void AcknowledgedAndDeletedCopiesMoveOrRemoveTheEventAndOthersStayOut()
        {
            var tops = new List<HighestPriorityEventUpdateEvent>();
            var updates = new List<string>();
            aggregator.GetEvent<HighestPriorityEventUpdateEvent>().Subscribe(tops.Add);
            var list = MainList(aggregator, data);
            list.Update += (s, e) => updates.Add($"{e.Action} {e.ListType} {e.Event.Device.Address}");
            var wrapped = Ev("N1", "L1D1", 1, 1, 2);
            var first = Ev("N1", "L1D2", 1, 1, uint.MaxValue);
            Publish(wrapped, first);
            Publish(Ev("N2", "L1D1", 1, 0, 1, set: e => e.IsBackground = true), Ev("N2", "L1D1", 1, 0, 1, set: e => e.IsAdvise = true),
                Ev("N2", "L1D1", 1, 0, 1, set: e => e.IsArmDisarm = true), Ev("N2", "L1D1", 1, 0, 1, set: e => e.IsWalkTest = true),
                Ev("N2", "L1D1", 1, 0, 1, set: e => e.IsTestMonitored = true), Ev("N2", "L1D1", 1, 0, 1, set: e => e.IsMonitored = false));
            Assert.Equal(new[] { first, wrapped }, list.MonitoredEvents);
            updates.Clear();
            tops.Clear();

            var acknowledged = Ev("N1", "L1D2", 1, 1, uint.MaxValue, set: e => e.IsClientAcknowledged = true);
            Publish(acknowledged);
            Assert.Equal(new[] { "Remove Unacknowledged L1D2", "Add Acknowledged L1D2" }, updates);
            Assert.Same(wrapped, list.HighestPriorityUnacknowledgedEvent);
            Assert.False(tops.Single().IsNewestEvent);

            var wrappedAcknowledged = Ev("N1", "L1D1", 1, 1, 2, set: e => e.IsClientAcknowledged = true);
            Publish(wrappedAcknowledged);
            Assert.Null(list.HighestPriorityUnacknowledgedEvent);
            Assert.Same(acknowledged, tops.Last().Event);
            updates.Clear();

            Publish(Ev("N1", "L1D2", 1, 1, uint.MaxValue, set: e => e.IsDeleted = true));
            Assert.Equal(new[] { "Remove Acknowledged L1D2" }, updates);
            Assert.Equal(new[] { wrappedAcknowledged }, list.MonitoredEvents);
            Assert.Same(wrappedAcknowledged, tops.Last().Event);
        }

        // A change of monitoring profile (delivered on the UI thread) replaces the list: Load, then an add per listed
        // event; its top is the top unacknowledged event, or none, and never takes focus.
        [Fact]
        public void AProfileChangeReloadsTheListAndItsTop()
        {
            var tops = new List<HighestPriorityEventUpdateEvent>();
            var updates = new List<string>();
            aggregator.GetEvent<HighestPriorityEventUpdateEvent>().Subscribe(tops.Add);
            var list = MainList(aggregator, data);
            list.Load += (s, e) => updates.Add("Load");
            list.Update += (s, e) => updates.Add($"{e.Action} {e.ListType} {e.Event.Device.Address}");
            Publish(Ev("N2", "L1D2", 1, 1, 1));
            updates.Clear();
            var acknowledged = Ev("N1", "L1D1", 1, 1, 5, set: e => e.IsClientAcknowledged = true);
            var trouble = Ev("N1", "L1D2", 4, 5, 6, Trouble);
            Call(list, "OnEventMonitoringUpdate", new EventMonitoringUpdateEvent(null, new IEvent[]
                { trouble, acknowledged, Ev("N2", "L1D1", 1, 1, 7, set: e => e.IsDeleted = true), Ev("N2", "L1D1", 1, 1, 7, set: e => e.IsBackground = true) }));

            Assert.Equal(new[] { "Load", "Add Unacknowledged L1D2", "Add Acknowledged L1D1" }, updates);
            Assert.Equal(new IEvent[] { acknowledged, trouble }, list.MonitoredEvents);
            Assert.Same(trouble, tops.Last().Event);
            Assert.False(tops.Last().IsNewestEvent);

            Call(list, "OnEventMonitoringUpdate", new EventMonitoringUpdateEvent(null, new IEvent[] { acknowledged }));
            Assert.Null(tops.Last().Event);
        }

        // The silenced list (behind the silenced panels pane) holds each main-list silence event while it is off-normal,
        // the first copy seen, and tells each change; other events and repeats do not touch it.
        [Fact]
        public void TheSilencedListHoldsOffnormalSilenceEventsUntilTheyClear()
        {
            var monitor = Create<SilenceEventMonitor>(aggregator);
            var changes = new List<string>();
            monitor.SilencedEventsChanged += (s, e) => changes.Add(string.Join(",", e.Select(x => x.Node.Address)));
            var n1 = Ev("N1", "L1D1", 7, 1, 1, set: e => e.IsSilence = true);
            Publish(n1, Ev("N1", "L1D1", 7, 1, 2, set: e => e.IsSilence = true), Ev("N2", "L1D1", 7, 1, 3, set: e => e.IsSilence = true),
                Ev("N1", "L1D2", 1, 1, 4), Ev("N1", "L1D2", 7, 1, 5, set: e => { e.IsSilence = true; e.IsTestMonitored = true; }));
            Assert.Equal(new[] { "N1", "N2" }, changes);
            Assert.Same(n1, monitor.SilencedNodeEvents.Single(e => e.Node.Address == "N1"));

            Publish(Ev("N1", "L1D1", 7, 1, 6, set: e => { e.IsSilence = true; e.IsOffnormal = false; }), Ev("N2", "L1D1", 7, 1, 7, set: e => { e.IsSilence = true; e.IsDeleted = true; }),
                Ev("N2", "L1D1", 7, 1, 8, set: e => { e.IsSilence = true; e.IsDeleted = true; }));
            Assert.Equal(new[] { "N1", "N2", "N1", "N2" }, changes);
            Assert.False(monitor.HasSilencedEvents);

            Call(monitor, "OnEventMonitoringUpdate", new EventMonitoringUpdateEvent(null, new IEvent[] { n1, Ev("N2", "L1D1", 7, 1, 9, set: e => e.IsOffnormal = false) }));
            Assert.Equal("N1", changes.Last());
        }

        // The status-class tiles count the off-normal monitored events of each visible class; a hidden class counts under
        // trouble, advise counts what the advise repository holds; advise, walk-test, test-monitored and unmonitored events count
        // nowhere; a tile shows unacknowledged events while one of its events is. A profile change recounts every class.
        [Fact]
        public void TheStatusClassTilesCountTheOffnormalEventsOfEachClass()
        {
            var monitor = Create<StatusClassMonitor>(cache, aggregator, null);
            var tiles = new StatusClassesViewModel(monitor, null, null);
            string Counts() => string.Join(" ", tiles.OrderBy(t => t.Id).Select(t => $"{t.EnglishName}:{t.EventCount}{(t.HasUnacknowledgedEvents ? "!" : "")}"));
            Assert.Equal("Fire:0 Advise:0 Trouble:0", Counts());

            Publish(Ev("N1", "L1D1", 1, 1, 1, set: e => e.IsClientAcknowledged = true), Ev("N1", "L1D2", 1, 1, 2, Hidden),
                Ev("N2", "L1D1", 1, 1, 3, set: e => e.IsAdvise = true), Ev("N2", "L1D1", 1, 1, 3, set: e => e.IsWalkTest = true),
                Ev("N2", "L1D1", 1, 1, 3, set: e => e.IsTestMonitored = true), Ev("N2", "L1D1", 1, 1, 3, set: e => e.IsMonitored = false));
            Call(monitor, "OnAdviseEventsUpdate", new AdviseList(new AdviseEvent[2]));
            Assert.Equal("Fire:1 Advise:2 Trouble:1!", Counts());

            Publish(Ev("N1", "L1D2", 1, 1, 4, Hidden, e => e.IsOffnormal = false), Ev("N1", "L1D1", 1, 1, 5, set: e => e.IsDeleted = true));
            Assert.Equal("Fire:0 Advise:2 Trouble:0", Counts());

            Call(monitor, "OnEventMonitoringUpdate", new EventMonitoringUpdateEvent(null, new IEvent[] { Ev("N2", "L1D2", 1, 1, 6), Ev("N2", "L1D1", 4, 1, 7, Trouble, e => e.IsOffnormal = false) }));
            Assert.Equal("Fire:1! Advise:2 Trouble:0", Counts());
        }

        // Loaded as their panes load them on a new installation, the New and Acknowledged panes have the
        // indicator and the 7 data columns; an alarm from the main list shows in New, and its acknowledged copy moves it to
        // Acknowledged. The status class's pane is not followed: its Load subscribes on the UI thread first, and its filter is
        // made with its WPF pane.
        [Fact]
        public void AnAlarmShowsInTheNewEventsPaneAndMovesToTheAcknowledgedPane()
        {
            var list = MainList(aggregator, data);
            var newEvents = new NewEventsPaneViewModel(list, null, aggregator, data, cache, null);
            var acknowledged = new AcknowledgedEventsPaneViewModel(list, null, aggregator, data, cache, null);
            newEvents.LoadCommand.Execute(null);
            acknowledged.LoadCommand.Execute(null);
            Assert.Equal(new[] { null, "Point", "Reported Time", "Status", "Network", "Node", "Point Type", "Description" }, newEvents.ColumnDefinitions.Select(c => c.Header));
            Assert.Equal(8, acknowledged.ColumnDefinitions.Count);

            Publish(Ev("N1", "L1D1", 1, 1, 1));
            Assert.Equal("L1D1", newEvents.Single().DeviceAddress);
            Assert.Empty(acknowledged);

            Publish(Ev("N1", "L1D1", 1, 1, 1, set: e => e.IsClientAcknowledged = true));
            Assert.Empty(newEvents);
            Assert.Equal("L1D1", acknowledged.Single().DeviceAddress);
        }

        // Activate on a profile of the monitoring profiles pane makes it the active profile; the cache updater
        // then marks each event by it and the main event list keeps the monitored ones only. Profile Night leaves N2 out.
        [Fact]
        public void AMonitoringProfileActivatedFromThePaneFiltersTheMainList()
        {
            var night = new DbMonitoringProfile();
            using (var db = new MatrixDb(Path.Combine(root, "Matrix.mdb")))
            {
                db.NewMonitoringProfile(ref night, "Night");
                db.AddExclusion(night.MonitoringProfileKey, north, "N2");
                cache.LoadMonitoringProfile(db);
            }
            var key = new KeyPermissions(new HardwareKey());
            var module = new DataModule();
            typeof(DataModule).GetProperty(nameof(DataModule.MatrixDataCache)).SetValue(module, cache);
            var updater = Create<MatrixDataCacheUpdater>(cache, new SystemConfiguration(key, fs.LiveSystem.MatrixDataFile), aggregator, mstStat, data, null, key);
            var list = MainList(aggregator, data);
            aggregator.GetEvent<EventMonitoringUpdateEvent>().Subscribe(e => Call(list, "OnEventMonitoringUpdate", e));
            var service = new UserMonitoringProfileService(aggregator, data, cache);
            var kept = Ev("N1", "L1D1", Status.PointActive, 1, 1);
            var other = Ev("N2", "L1D1", Status.PointActive, 1, 2);
            cache.AddEvent(kept);
            cache.AddEvent(other);

            var profile = service.GetMonitoringProfiles().Single(p => p.Id == night.MonitoringProfileKey);
            new MonitoringProfileViewModel(profile, service, module, null).ActivateCommand.Execute(null);

            Assert.Equal(night.MonitoringProfileKey, data.ActiveMonitoringProfile);
            Assert.False(other.IsMonitored);
            Assert.Equal(new IEvent[] { kept }, list.MonitoredEvents);
        }
    }
}
