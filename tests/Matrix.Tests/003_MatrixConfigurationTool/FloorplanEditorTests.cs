/*
 * Drives the floor-plan side of ConfigurationToolWindowViewModel through the commands the plan
 * control and screen tree bind to. These cover placing, moving, deleting, copying, cutting and
 * pasting icons, moving screens in the tree, filtering the system tree and resizing. The
 * constructor builds a full DataStore on a fresh temporary root and seeds one network, node and
 * two devices plus Floor 1. It wires in a dialog double whose AddScreen stores a real screen. Each
 * test runs LoadCommand before using the trees, then checks the view models and the rows in
 * Matrix.mdb. FloorplanSave events are collected to see which drawing files were saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.ViewModels;
using Prism.Events;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The floor-plan editor's view model over a system of Home, Floor 1 and node 001 with points
    // L1D1 and L1D2; the plan control (WPF) is replaced by calls of the commands it binds.
    [Collection("MatrixApplication")]
    public sealed class FloorplanEditorTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "FloorplanEditorTests-" + Guid.NewGuid());
        private readonly DataStore store;
        private readonly ConfigurationToolWindowViewModel vm;
        /// <summary>
        /// The file name of each floor plan the view model raises FloorplanSave for.
        /// </summary>
        private readonly List<string> saved = new List<string>();

        public FloorplanEditorTests()
        {
            // The root is set first, so every folder below resolves inside the temporary root.
            MatrixApplication.RootPath = root;
            var fs = new MatrixFileSystem();
            fs.ConfigurationSystem.CreateSubDirectories();
            MatrixDb.Create(fs.ConfigurationSystem.MatrixDbFile);
            // The applications folder, its status database and the folder for the workstation
            // database are all made before DataStore is built and loaded.
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            Directory.CreateDirectory(Path.GetDirectoryName(fs.LiveData.WorkstationDbFile));
            store = new DataStore(fs);
            // Seeding goes through store.MatrixDb, so it comes after Load.
            store.Load();
            var net = new DbNetwork();
            Db.NewNetwork(ref net, "NFN", DbNetworkType.Nfn);
            var node = new DbNode();
            Db.NewNode(ref node, net.NetworkNum, "001", "Panel", 9);
            foreach (var address in new[] { "L1D1", "L1D2" })
            {
                var device = new DbDevice();
                Db.NewDevice(ref device, net.NetworkNum, "001", address, "Smoke", 5, 0, "");
            }

            // Floor 1 starts as Home's only child, which tests rely on when they call Single() on
            // Home.Screens.
            NewScreen(DbScreen.HomeScreenId, "Floor 1");
            // The AddScreen dialog saves "Added" under the parent it is given.
            var dialogs = new DataInitializationTests.Double<IDialogService>((name, args) => name != nameof(IDialogService.AddScreen) ? null
                : new ScreenPropertiesEditorResult(NewScreen((int)args[3], "Added"), "Added", "", null, false)).Object;
            // The window and the saving service share one event aggregator and one dialog double.
            var events = new EventAggregator();
            vm = new ConfigurationToolWindowViewModel(store, fs, null, dialogs, events, new SystemFileLocator(fs), new SystemSavingService(store, fs, dialogs, events), null);
            // Records just the file name, so tests can compare names without the root.
            vm.FloorplanSave += (s, path) => saved.Add(Path.GetFileName(path));
        }

        public void Dispose()
        {
            // The store is disposed before its folder is deleted.
            store.Dispose();
            Directory.Delete(root, true);
        }

        private IMatrixDB Db => store.MatrixDb;

        /// <summary>
        /// Home is the first root of the screen tree.
        /// </summary>
        private FloorplanScreenViewModel Home => vm.ScreenTree.Screens[0];

        /// <summary>
        /// Finds a point in the system tree by address, and throws unless exactly one matches.
        /// </summary>
        private FloorplanDeviceViewModel Point(string address) => vm.SystemTree.Devices.Single(d => d.Address == address);

        /// <summary>
        /// Stores a screen and returns its key, so calls can nest to build a chain of screens.
        /// </summary>
        private int NewScreen(int parent, string name)
        {
            var screen = new DbScreen();
            Db.NewScreen(ref screen, parent, 0, name, "", "");
            return screen.ScreenKey;
        }

        // Drags an item onto the selected screen's plan, as the plan control hands it on.
        private void Drop(IStringSerializable item, double left) => vm.IconCreatedCommand.Execute(new IconCreationParameters("", new Rect(left, 5, 20, 20), "", userData: item.Serialize()), false);

        /// <summary>
        /// Returns the icon's placement row on the screen, or null when the icon is not on it.
        /// </summary>
        private DbIconScreen? Placement(FloorplanIconViewModel icon, FloorplanScreenViewModel screen)
        {
            var iconScreen = new DbIconScreen();
            return Db.GetIconScreen(ref iconScreen, icon.Id, screen.Id) ? iconScreen : null;
        }

        [Fact]
        public void APointIsPlacedOnAnAddedScreenMovedAndDeleted()
        {
            vm.LoadCommand.Execute(null);
            vm.AddScreenCommand.Execute(null);
            var added = Home.Screens.Single(s => s.Name == "Added");
            // Navigating selects the added screen. By then exactly one drawing, screen1.draw, has
            // been saved.
            vm.NavigateCommand.Execute(added.Id);
            Assert.Same(added, vm.ScreenTree.SelectedScreen);
            Assert.Equal(new[] { "screen1.draw" }, saved);

            // Dropping at left 10 places the point on the selected screen with its left edge at
            // 10.
            Drop(Point("L1D1"), 10);
            var icon = Assert.Single(added.Icons);
            Assert.Equal(10, Placement(icon, added)?.Left);
            // The move writes the new rectangle to the placement row.
            vm.IconMovedCommand.Execute(new IconMoveParameters(icon, new Rect(50, 60, 30, 30)));
            var moved = Placement(icon, added).Value;
            Assert.Equal((50d, 60d, 30d), (moved.Left, moved.Top, moved.Width));

            // Deleting removes the placement and the screen's icon and marks the point as
            // unplaced.
            vm.IconDeletedCommand.Execute(icon);
            Assert.Null(Placement(icon, added));
            Assert.Empty(added.Icons);
            Assert.False(Point("L1D1").IsPlaced);
            // The point keeps its icon, to be placed again.
            var dbIcon = new DbIcon();
            Assert.True(Db.GetIcon(ref dbIcon, icon.Id));
        }

        [Fact]
        public void CopiedIconsArePastedAsNewLabelsAndThePointOnceWhileCutOnesMove()
        {
            var label = new DbIcon();
            // A label with no image path, placed on Home at 20,20, to copy alongside the point.
            Db.NewIcon(ref label, "", "Exit", 0, 0, 0, 0, 0, 0);
            var iconScreen = new DbIconScreen();
            Db.NewIconScreen(ref iconScreen, label.IconKey, DbScreen.HomeScreenId, 20, 20, 5, 5);
            vm.LoadCommand.Execute(null);
            Drop(Point("L1D1"), 40);
            var floor = Home.Screens.Single();
            // items holds the label first and the point's icon second.
            var items = Home.Icons.ToList();

            vm.IconsCopiedCommand.Execute(items);
            floor.IsSelected = true;
            // Pasted twice onto Floor 1. Each paste makes a new copy of the label, while the
            // point's own icon lands on Floor 1 only once. Floor 1 ends with two new labels and
            // the point.
            vm.IconsPastedCommand.Execute(items);
            vm.IconsPastedCommand.Execute(items);
            // After the second paste the selection holds just the new label, whose left edge is 15
            // where the original's is 20.
            var pasted = vm.SelectedIcons.Cast<FloorplanIconViewModel>().Single();
            Assert.Equal(3, floor.Icons.Count);
            Assert.Equal(2, floor.Icons.Count(i => i.Caption == "Exit" && i.Id != label.IconKey));
            Assert.Equal(15, Placement(pasted, floor)?.Left);
            Assert.Equal(items[1].Id, floor.Icons.OfType<FloorplanDeviceIconViewModel>().Single().Id);

            // Cutting marks both icons as cut before the paste.
            vm.IconsCutCommand.Execute(items);
            Assert.True(items.All(i => i.IsCut));
            vm.IconsPastedCommand.Execute(items);
            // The label moves; the point is already on Floor 1, so it stays on Home.
            Assert.Equal(floor, vm.SelectedIcons.Cast<FloorplanIconViewModel>().Single().Screen);
            Assert.Equal(new[] { items[1] }, Home.Icons);
            Assert.Null(Placement(items[0], Home));
            Assert.NotNull(Placement(items[0], floor));
        }

        [Fact]
        public void AScreenIsDroppedOntoOrUnderAnotherWithinTheTreeAndItsDepth()
        {
            // Builds Home > X > Y > Z and Home > A > B.
            NewScreen(NewScreen(NewScreen(DbScreen.HomeScreenId, "X"), "Y"), "Z");
            NewScreen(NewScreen(DbScreen.HomeScreenId, "A"), "B");
            vm.LoadCommand.Execute(null);
            var s = vm.ScreenTree.AllScreens.ToDictionary(x => x.Name);
            // Asks whether A may be dropped onto the named screen.
            bool CanDrop(string target) => vm.ScreenTree.CanDropCommand.Execute(new DropEventArgs(s["A"], s[target], DropType.Onto), false);

            // A may not be dropped onto its own child B.
            Assert.False(CanDrop("B"));
            Assert.False(CanDrop("Home")); // its own parent
            // A and B take two levels: Z is level 4, and the tree has five.
            Assert.False(CanDrop("Z"));
            Assert.True(CanDrop("Y"));

            // Moves Floor 1, not A, relative to the target.
            void Drop(string target, DropType type) => vm.ScreenTree.DropCommand.Execute(new DropEventArgs(s["Floor 1"], s[target], type));
            string[] Children(string parent) => Db.GetScreenList(s[parent].Id).Select(x => x.Description).ToArray();

            Drop("Y", DropType.Onto);
            // Dropped onto Y, Floor 1 becomes Y's last child, after Z.
            Assert.Equal(new[] { "Z", "Floor 1" }, Children("Y"));
            // Under an expanded screen is its first child; under a collapsed one, the next sibling.
            s["A"].IsExpanded = true;
            Drop("A", DropType.Under);
            Assert.Equal(new[] { "Floor 1", "B" }, Children("A"));
            // B is collapsed, so dropping under B puts Floor 1 after B. The database order and the
            // tree's children agree.
            Drop("B", DropType.Under);
            Assert.Equal(new[] { "B", "Floor 1" }, Children("A"));
            Assert.Equal(new[] { s["B"], s["Floor 1"] }, s["A"].Screens);
        }

        [Fact]
        public void HidingPlacedPointsFiltersTheSystemTreeUntilThePointIsDeleted()
        {
            vm.LoadCommand.Execute(null);
            Drop(Point("L1D1"), 10);
            // The filtered view is awaited for up to five seconds, until node 001 shows only one
            // device.
            vm.SystemTree.IsPlacedVisible = false;
            var node = Point("L1D2").Node;
            Assert.True(SpinWait.SpinUntil(() => node.VisibleDevices.Count == 1, 5000));
            Assert.Equal("L1D2", node.VisibleDevices.Single().Address);

            // Deleting the only icon on Home unplaces L1D1, which makes it visible again.
            vm.IconDeletedCommand.Execute(Home.Icons.Single());
            Assert.True(Point("L1D1").IsVisible);
        }

        [Fact]
        public void TheResizeWindowStartsAtTheSelectedIconsWidthAndSetsTheLastWidthGiven()
        {
            var widths = new List<double>();
            vm.FloorplanSetSelectedIconWidth += (s, w) => widths.Add(w);
            vm.LoadCommand.Execute(null);
            Drop(Point("L1D1"), 10);
            // Selecting the dropped icon gives the resize window its starting width.
            vm.IconSelectedCommand.Execute(Home.Icons.ToList());

            vm.ResizeCommand.Execute(null);
            // The window opens visible, showing the icon's 20-wide rectangle.
            Assert.Equal((20, true), (vm.ResizeWindow.Value, vm.ResizeWindow.IsVisible));
            vm.ResizeWindow.Value = 30;
            vm.ResizeWindow.Value = 40;
            Assert.True(SpinWait.SpinUntil(() => widths.Count > 0, 5000));
            // Two quick changes must yield a single width event with the last value, 40. The extra
            // wait lets any later event arrive before the check.
            Thread.Sleep(600);
            Assert.Equal(new[] { 40d }, widths);
        }
    }
}
