using System;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.ViewModels;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;

namespace Matrix.Tests.Workstation
{
    // The view models behind the event and options panes, as their XAML loads them (the panes don't load under Mono). The
    // security log and system explorer panes' view models are followed in PopupAndExplorerTests.
    [Collection("MatrixApplication")]
    public sealed class EventAndFloorplanPaneTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "EventAndFloorplanPaneTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly Aggregator aggregator = new Aggregator();
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly int north;

        // Network North, node N1, device L1D1, the Fire status class and the monitor-all profile.
        public EventAndFloorplanPaneTests()
        {
            fs = Installation.Create(root);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new DaoDatabase(file))
                db.ExecuteNonQuery("INSERT INTO [StatusClass] ([StatusClass], [Description], [Visible]) VALUES (1, 'Fire', 1)");
            using (var db = new MatrixDb(file))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", (int)AppType.NfnGateway);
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
        }

        public void Dispose()
        {
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private WorkstationData Data() => new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), null);

        private Event Alarm(bool acknowledged) => new Event((Device)cache.GetDevice(Device.GetKey(north, "N1", "L1D1")), 1)
        {
            Priority = 1, SequenceNumber = 1, IsOffnormal = true, IsClientAcknowledged = acknowledged, Time = new DateTime(2024, 5, 1, 10, 0, 0),
            StatusClass = cache.GetStatusClass(1), OffnormalStatusClass = cache.GetStatusClass(1)
        };

        // Job 1. Loaded as their panes load them on a new installation, the New and Acknowledged panes have the indicator and
        // the 7 data columns; an alarm from the main list shows in New, and its acknowledged copy moves it to Acknowledged.
        [Fact]
        public void AnAlarmShowsInTheNewEventsPaneAndMovesToTheAcknowledgedPane()
        {
            var data = Data();
            var list = EventListTests.MainList(aggregator, data);
            var newEvents = new NewEventsPaneViewModel(list, null, aggregator, data, cache, null);
            var acknowledged = new AcknowledgedEventsPaneViewModel(list, null, aggregator, data, cache, null);
            newEvents.LoadCommand.Execute(null);
            acknowledged.LoadCommand.Execute(null);
            Assert.Equal(new[] { null, "Point", "Reported Time", "Status", "Network", "Node", "Point Type", "Description" }, newEvents.ColumnDefinitions.Select(c => c.Header));
            Assert.Equal(8, acknowledged.ColumnDefinitions.Count);

            aggregator.Publish(new EventUpdateEvent(Alarm(false)));
            Assert.Equal("L1D1", newEvents.Single().DeviceAddress);
            Assert.Empty(acknowledged);

            aggregator.Publish(new EventUpdateEvent(Alarm(true)));
            Assert.Empty(newEvents);
            Assert.Equal("L1D1", acknowledged.Single().DeviceAddress);
        }

        // Job 4. The user-feature and automatic-printing groups save to WsConfig and a new load reads the values back.
        [Fact]
        public void EachOptionsGroupSavesAndReadsBack()
        {
            var dialog = new DataInitializationTests.Double<IDialogService>((n, a) => null).Object;
            var user = new UserFeatureOptionsGroupViewModel(dialog, cache, Data(), new KeyPermissions(new HardwareKey()));
            user.Load();
            user.UserResponse1 = "Checked";
            user.InactivityTimeout = 7;
            Assert.True(user.Save());
            var print = new AutomaticPrintingOptionsGroupViewModel(dialog, cache, Data());
            print.Load();
            print.IsFloorplanPrinted = true;
            print.PageOrientation = PageOrientationForPrinting.Portrait;
            Assert.True(print.Save());

            var userBack = new UserFeatureOptionsGroupViewModel(dialog, cache, Data(), new KeyPermissions(new HardwareKey()));
            userBack.Load();
            Assert.Equal(("Checked", 7), (userBack.UserResponse1, userBack.InactivityTimeout));
            var printBack = new AutomaticPrintingOptionsGroupViewModel(dialog, cache, Data());
            printBack.Load();
            Assert.Equal((true, PageOrientationForPrinting.Portrait), (printBack.IsFloorplanPrinted, printBack.PageOrientation));
        }
    }
}
