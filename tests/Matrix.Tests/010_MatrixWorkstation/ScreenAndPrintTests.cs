using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Ui.ViewModels;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.AdviseEvents;
using Matrix.Workstation.ViewModels;
using Xunit;
using static Matrix.Tests.Workstation.WithoutUiThread;

namespace Matrix.Tests.Workstation
{
    // Floor plans and printing below the navigation pane and the printers' WPF and WinForms print paths (which can't load under
    // Mono): the screen tree and its view model as ScreenModule wires them, F3, auto-navigation, and the choice of alarms that
    // automatic printing prints. Screens: Home > Building > Floor, Home > Annex (Floor and Annex link an image). Devices on
    // network 1, node N1: D1 on Floor (auto-navigation -3), D2 on Annex (to Building), D3 without an icon. The printing
    // profile leaves out status 7.
    [Collection("MatrixApplication")]
    public sealed class ScreenAndPrintTests : IDisposable
    {
        private const int Excluded = 7;
        private readonly string root = Path.Combine(Path.GetTempPath(), "ScreenAndPrintTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly Aggregator aggregator = new Aggregator();
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly StatusClass fire = new StatusClass(new DbStatusClass { StatusClassNum = 1, Description = "fire", Color = 0x0000FF });
        private readonly StatusClass trouble = new StatusClass(new DbStatusClass { StatusClassNum = 2, Description = "trouble", Color = 0x00FFFF });
        private readonly ConcurrentQueue<string> looked = new ConcurrentQueue<string>();
        private readonly List<string> advised = new List<string>();
        private readonly int building, floor, annex, profile;
        private uint sequence;

        public ScreenAndPrintTests()
        {
            fs = Installation.Create(root);
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), new KeyPermissions(new HardwareKey()));
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new MatrixDb(file))
            {
                int Screen(int parent, string name, string image)
                {
                    var screen = new DbScreen();
                    db.NewScreen(ref screen, parent, 0, name, "", "");
                    var link = new DbScreenLink();
                    if (image != null)
                        db.NewScreenLink(ref link, screen.ScreenKey, image);
                    return screen.ScreenKey;
                }
                building = Screen(DbScreen.HomeScreenId, "Building", null);
                floor = Screen(building, "Floor", "floor.png");
                annex = Screen(DbScreen.HomeScreenId, "Annex", "annex.png");
                var node = new DbNode();
                db.NewNode(ref node, 1, "N1", "Panel", 9);
                foreach (var (point, navigation, screen) in new[] { ("D1", -3, floor), ("D2", building, annex), ("D3", -1, 0) })
                {
                    var device = new DbDevice();
                    db.NewDevice(ref device, 1, "N1", point, point, 5, navigation, "");
                    if (screen == 0)
                        continue;
                    var icon = new DbIcon();
                    db.NewIcon(ref icon, "smoke.bmp", point, 0, 0, 0, 0, 0, 0);
                    var placed = new DbIconScreen();
                    db.NewIconScreen(ref placed, icon.IconKey, screen, 10, 10, 5, 5);
                    var deviceIcon = new DbDeviceIcon();
                    db.NewDeviceIcon(ref deviceIcon, icon.IconKey, 1, "N1", point);
                }
                var printing = new DbMonitoringProfile();
                db.NewMonitoringProfile(ref printing, "Printing");
                profile = printing.MonitoringProfileKey;
                var assignment = new DbMonitoringProfileAssignment();
                db.NewMonitoringProfileStatusAssignment(ref assignment, profile, Excluded);
                cache.Load(db);
                cache.LoadMonitoringProfile(db);
            }
        }

        public void Dispose()
        {
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 5000));

        private Device Point(string point) => (Device)cache.GetDevice(Device.GetKey(1, "N1", point));

        private Event Alarm(string point, uint priority, StatusClass statusClass = null, int status = 1, Action<Event> set = null)
        {
            var e = new Event(Point(point), status) { IsOffnormal = true, Priority = priority, SequenceNumber = ++sequence, StatusClass = statusClass ?? fire };
            set?.Invoke(e);
            return e;
        }

        private void Publish(params Event[] events) => events.ToList().ForEach(e => aggregator.Publish(new EventUpdateEvent(e)));

        // The tree as ScreenModule builds it; its constructor loads the screens, follows event updates and stops at SubscribeUi.
        private ScreenTree Tree() => Create<ScreenTree>(cache, aggregator, data);

        private ScreenTreeViewModel Navigation(ScreenTree tree)
        {
            var navigation = new ScreenTreeViewModel(tree, aggregator, null);
            navigation.LoadCommand.Execute(null);
            return navigation;
        }

        private static IEnumerable<ScreenViewModel> All(IEnumerable<ScreenViewModel> screens) => screens.SelectMany(s => new[] { s }.Concat(All(s.SubScreens)));

        private static string Outline(ScreenViewModel s) => s.Name + (s.SubScreens.Any() ? "(" + string.Join(" ", s.SubScreens.Select(Outline)) + ")" : "");

        // Each screen with the status class whose colour it shows, "-" for none (the colour's type is PresentationCore's, which
        // the tests can't name: it is read by reflection).
        private string Colours(ScreenTreeViewModel navigation) => string.Join(" ", All(navigation.RootScreens).Select(s =>
        {
            var colour = typeof(ScreenViewModel).GetProperty("Color").GetValue(s);
            int Part(string name) => (byte)colour.GetType().GetProperty(name).GetValue(colour);
            var win32 = Part("R") | Part("G") << 8 | Part("B") << 16;
            return s.Name + ":" + (Part("A") == 0 ? "-" : new[] { fire, trouble }.SingleOrDefault(c => c.Color == win32)?.Name ?? "?");
        }));

        // The navigation tree holds the cache's screens under Home, and loading selects Home. An alarm colours the screen of
        // its device's icon and every screen above it by its status class; its deletion clears them.
        [Fact]
        public void TheNavigationTreeHoldsTheScreensAndColoursThoseOfAnAlarm()
        {
            var navigation = Navigation(Tree());
            Assert.Equal("Home(Building(Floor) Annex)", Outline(navigation.RootScreens.Single()));
            Assert.Equal("Home", navigation.SelectedScreen.Name);

            var alarm = Alarm("D1", 5);
            Publish(alarm);
            Assert.Equal("Home:fire Building:fire Floor:fire Annex:-", Colours(navigation));
            alarm.IsDeleted = true;
            Publish(alarm);
            Assert.Equal("Home:- Building:- Floor:- Annex:-", Colours(navigation));
        }

        // A screen shows its highest-priority event; a background or normal event leaves the tree alone. A monitoring refresh
        // rebuilds every screen from the events it brings, background events too when they are shown on navigation icons.
        [Fact]
        public void EachScreenShowsItsTopEventAndARefreshRebuildsThem()
        {
            var tree = Tree();
            var navigation = Navigation(tree);
            var alarm = Alarm("D1", 5);
            Publish(alarm, Alarm("D2", 2, trouble), Alarm("D2", 1, status: 2, set: e => e.IsBackground = true), Alarm("D2", 1, status: 3, set: e => e.IsOffnormal = false));
            Assert.Equal("Home:trouble Building:fire Floor:fire Annex:trouble", Colours(navigation));

            Call(tree, "OnEventMonitoringUpdate", new EventMonitoringUpdateEvent(null, new IEvent[] { alarm }));
            Assert.Equal("Home:fire Building:fire Floor:fire Annex:-", Colours(navigation));

            data.ShowBackgroundEventsOnNavigationIcon = true;
            Call(tree, "OnEventMonitoringUpdate", new EventMonitoringUpdateEvent(null, new IEvent[] { Alarm("D2", 2, trouble, set: e => e.IsBackground = true) }));
            Assert.Equal("Home:trouble Building:- Floor:- Annex:trouble", Colours(navigation));
        }

        // F3 (HomeScreenCommand, as ScreenModule binds it) selects Home and publishes it; the ancestry of the selected
        // screen is shown; Back and Forward step through the visited screens, Up goes to the parent (dropping what lay ahead),
        // and a selection published elsewhere is followed.
        [Fact]
        public void F3SelectsHomeAndTheHistoryStepsThroughTheVisitedScreens()
        {
            var navigation = Navigation(Tree());
            var published = new List<int>();
            aggregator.GetEvent<ScreenSelectedEvent>().Subscribe(e => published.Add(e.ScreenId));
            var f3 = new KeyCommand(Key.F3, new HomeScreenCommand(navigation));
            string Step(Action action)
            {
                action();
                return navigation.SelectedScreen.Name;
            }

            Assert.Equal("Floor", Step(() => navigation.SelectScreenCommand.Execute(floor)));
            Assert.Equal(new[] { "Home", "Building", "Floor" }, navigation.CurrentScreenAncestry.Select(s => s.Name));
            Assert.Equal(new[] { "Home", "Floor", "Building", "Building", "Floor", "Annex" }, new[]
            {
                Step(() => f3.Command.Execute(null)), Step(() => navigation.PreviousScreenNavigateCommand.Execute(null)),
                Step(() => navigation.ParentScreenNavigateCommand.Execute(null)), Step(() => navigation.NextScreenNavigateCommand.Execute(null)),
                Step(() => navigation.PreviousScreenNavigateCommand.Execute(null)), Step(() => aggregator.Publish(new ScreenSelectedEvent(annex)))
            });
            Assert.Equal(new[] { floor, DbScreen.HomeScreenId }, published.Take(2));
        }

        // A new unacknowledged alarm at the top moves the navigation after a pause by its device's setting: -3 to the
        // screen of its first icon, a screen id to that screen, -2 focuses the device; a burst moves once, to the last. Each
        // alarm that must not move it is published after a good one, whose move it would cancel: acknowledged, normal, deleted,
        // outside the main list, on a device without a screen (D3: -3, -2, -1), or auto-navigation off.
        [Fact]
        public void ANewAlarmNavigatesByItsDevicesSetting()
        {
            data.AutoNavigate = true;
            var navigation = Navigation(Tree());
            new AutoNavigationService(aggregator, data, navigation);
            var selected = new ConcurrentQueue<int>();
            var focused = new ConcurrentQueue<IDevice>();
            aggregator.GetEvent<ScreenSelectedEvent>().Subscribe(e => selected.Enqueue(e.ScreenId));
            aggregator.GetEvent<DeviceFocusChangedEvent>().Subscribe(e => focused.Enqueue(e.Device));
            void Top(Event e) => aggregator.Publish(new HighestPriorityEventUpdateEvent(e, true));

            Top(Alarm("D2", 1));
            Top(Alarm("D1", 1));
            foreach (var set in new Action<Event>[] { e => e.IsClientAcknowledged = true, e => e.IsOffnormal = false, e => e.IsDeleted = true, e => e.IsBackground = true })
                Top(Alarm("D2", 1, set: set));
            foreach (var setting in new[] { -3, -2, -1 })
            {
                Point("D3").AutoNavigation = setting;
                Top(Alarm("D3", 1));
            }
            data.AutoNavigate = false;
            Top(Alarm("D2", 1));
            data.AutoNavigate = true;
            WaitFor(() => selected.Any());
            Assert.Equal(new[] { floor }, selected);

            Point("D2").AutoNavigation = -2;
            Top(Alarm("D2", 1));
            WaitFor(() => focused.Count == 1);
            Assert.Same(Point("D2"), focused.Single());
        }

        // Automatic printing as FloorplanModule starts it, over a file system that records the files looked up for printing
        // (none exists, so nothing reaches the WPF print path, which can't load under Mono).
        private AutomaticPrintingService Printing()
        {
            var files = new DataInitializationTests.Double<IMatrixFileSystem>((n, a) =>
            {
                if (n == nameof(IMatrixFileSystem.FileExists))
                {
                    looked.Enqueue((string)a[0]);
                    return false;
                }
                return n == "get_LiveSystem" ? fs.LiveSystem : null;
            }).Object;
            var advise = new DataInitializationTests.Double<IAdviseEventReporter>((n, a) => { advised.Add(((AdviseEvent)a[0]).Description); return null; }).Object;
            return new AutomaticPrintingService(aggregator, cache, files, data, advise, new ScreenLinkPrinter());
        }

        // With linked-image printing on, an alarm that the printing profile includes prints the image linked to its
        // device's screen, looked up on a print thread (a missing file prints nothing). Without a printer (none under Mono) the
        // service warns when it starts.
        [Fact]
        public void AnAlarmPrintsTheImageLinkedToItsScreen()
        {
            data.AutomaticPrintingPrintLinkedImage = true;
            data.AutomaticPrintingMonitoringProfile = profile;
            using (Printing())
            {
                Publish(Alarm("D2", 1));
                WaitFor(() => looked.Count == 1);
            }

            Assert.Equal(new[] { fs.LiveSystem.Images.GetFile("annex.png") }, looked);
            Assert.Equal(new[] { "Automatic Printing requires a printer" }, advised);
        }

        // Only a new alarm prints: not acknowledged (here or at the node), existing, test-monitored, background, advise, normal or
        // deleted; of a status the profile includes (no profile: none), not internal, on a device with an icon. The alarm on D1
        // comes last, and alone looks its image up.
        [Fact]
        public void OnlyANewAlarmThatTheProfileIncludesIsPrinted()
        {
            data.AutomaticPrintingPrintLinkedImage = true;
            data.AutomaticPrintingMonitoringProfile = profile;
            using (Printing())
            {
                foreach (var set in new Action<Event>[] { e => e.IsClientAcknowledged = true, e => e.IsNodeAcknowledged = true, e => e.IsExistingEvent = true,
                    e => e.IsTestMonitored = true, e => e.IsBackground = true, e => e.IsAdvise = true, e => e.IsOffnormal = false, e => e.IsDeleted = true })
                    Publish(Alarm("D2", 1, set: set));
                Publish(Alarm("D2", 1, status: Excluded), Alarm("D2", 1, status: Status.ResetToHistory), Alarm("D3", 1));
                data.AutomaticPrintingMonitoringProfile = 0;
                Publish(Alarm("D2", 1));
                data.AutomaticPrintingMonitoringProfile = profile;
                Publish(Alarm("D1", 1));
                WaitFor(() => looked.Count > 0);
                Thread.Sleep(200);
            }

            Assert.Equal(new[] { fs.LiveSystem.Images.GetFile("floor.png") }, looked);
        }

    }
}
