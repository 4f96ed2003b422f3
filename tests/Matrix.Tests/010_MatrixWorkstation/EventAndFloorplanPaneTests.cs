using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.Commands;
using Matrix.Workstation.History;
using Matrix.Workstation.History.ViewModels;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using SecurityOptionsEnum = Matrix.Common.Interop.LdcSharedKernel.SecurityOptionsEnum;

namespace Matrix.Tests.Workstation
{
    // The view models behind the event, floor-plan and options panes and the device menu, as their XAML loads them (the panes
    // don't load under Mono). The security log and system explorer panes' view models are followed in PopupAndExplorerTests.
    [Collection("MatrixApplication")]
    public sealed class EventAndFloorplanPaneTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "EventAndFloorplanPaneTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly Aggregator aggregator = new Aggregator();
        private readonly Login login = new Login();
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly int north, lobby;

        // Network North, node N1 (node type 9, whose plug-in menu is NFN.cfg), device L1D1, the Fire status class, the
        // monitor-all profile and the screen Lobby with the background picture lobby.png; a user who may view.
        public EventAndFloorplanPaneTests()
        {
            fs = Installation.Create(root);
            using (var mst = new DaoDatabase(fs.Applications.MstStatDbFile))
                mst.ExecuteNonQuery("INSERT INTO [NodeType] ([Id], [Name], [AppName]) VALUES (9, 'Panel', 'NFN')");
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
                var screen = new DbScreen();
                db.NewScreen(ref screen, DbScreen.HomeScreenId, 0, "Lobby", "lobby.png", "");
                lobby = screen.ScreenKey;
                cache.Load(db);
                cache.LoadMonitoringProfile(db);
            }
            login.Set(SecurityOptionsEnum.Monitor);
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
        // The status class's pane is not followed: its Load subscribes on the UI thread first, and its filter is made with its WPF pane.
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

        // Job 2. The menu of an event row (its Context, from the factory with the parts EventListModule gives it) offers L1D1's
        // plug-in commands: Activate needs the control licence, which the test's key lacks; the NFN explorer item is an
        // application. Panes open through the dock, whose WPF types Mono lacks: the device history hands the history pane's
        // view model (before its Load, which needs no other part for this) L1D1 as its filter, then stops at the dock, and the
        // explorer item, enabled, goes to the dock.
        [Fact]
        public void TheDeviceMenuOffersItsCommandsTheDevicesHistoryAndTheNfnExplorer()
        {
            Directory.CreateDirectory(fs.Applications.PlugInFileDirectory);
            File.WriteAllLines(Path.Combine(fs.Applications.PlugInFileDirectory, "NFN.cfg"),
                new[] { "ApplicationName=NFNEX", "[1]", "Name=Activate", "CommandId=7", "[2]", "Name=NFN Explorer", "Application=1" });
            var key = new KeyPermissions(new HardwareKey());
            var dock = new ModularView(new ContentPaneCatalog());
            var history = (HistoryPaneViewModel)FormatterServices.GetUninitializedObject(typeof(HistoryPaneViewModel));
            var factory = new DeviceContextMenuViewModelFactory(Data(), login, cache, fs, new DeviceCommandAccessor(new CommandFileLocator(fs, mstStat), new CommandPermissions(cache, login, key)),
                null, key, null, null, dock, null, null, new DeviceHistoryRequest(dock, new Lazy<HistoryPaneViewModel>(() => history)), null,
                new Lazy<NfnExplorerPaneViewModel>(() => new NfnExplorerPaneViewModel(null, null, login, null, aggregator, cache, null, null, key)), null, null);
            var pane = new NewEventsPaneViewModel(EventListTests.MainList(aggregator, Data()), factory, aggregator, Data(), cache, null);
            pane.LoadCommand.Execute(null);
            aggregator.Publish(new EventUpdateEvent(Alarm(false)));
            var menu = pane.Single().Context;

            Assert.Equal(new[] { "Activate (Not Available)", "NFN Explorer" }, menu.PanelCommands.Select(c => c.Name));
            Assert.IsType<TypeLoadException>(Record.Exception(() => menu.DeviceHistoryCommand.Execute(null)));
            var filter = (DeviceAddress)typeof(HistoryPaneViewModel).GetProperty("DeviceFilter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(history);
            Assert.Equal((north, "N1", "L1D1"), (filter.Network, filter.Node, filter.Device));
            var explorer = Assert.IsType<PanelApplicationCommand>(menu.PanelCommands.Last());
            Assert.True(explorer.CanExecute(null));
            Assert.IsType<TypeLoadException>(Record.Exception(() => explorer.Execute(null)));
        }

        // Job 3. A screen loads into the floor plan as its UI subscription to the selected screen does it: the picture the screen
        // names and its drawing (Screen<id>.draw), found under the live system folder, are the files FloorplanPane.xaml binds
        // to the control's BackgroundSource and DrawingSource.
        [Fact]
        public void AScreensBackgroundPictureAndDrawingGoToTheFloorPlan()
        {
            string Touch(string file)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "x");
                return file;
            }
            var picture = Touch(fs.LiveSystem.Backgrounds.GetFile("lobby.png"));
            var drawing = Touch(fs.LiveSystem.BackgroundObjects.GetFile($"Screen{lobby}.draw"));
            var floorplan = new FloorplanViewModel(cache, fs, null, aggregator, Data(), null, null, null, null, null, null, null, null);
            WithoutUiThread.Call(floorplan, "OnScreenSelectionChanged", lobby);
            Assert.Equal((picture, drawing), (floorplan.Screen.BackgroundFile, floorplan.Screen.BackgroundElementsFile));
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
