using System;
using System.IO;
using System.Linq;
using System.Windows;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.ViewModels;
using Prism.Events;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The main window's trees over a system of Home > Floor 1 > Room, node 001 with point L1D1 and a
    // building Tower; the dialogs answer Yes and give Floor 1 where a screen is asked for.
    [Collection("MatrixApplication")]
    public sealed class ScreenTreeAndSchematicsTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ScreenTreeAndSchematicsTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly DataStore store;
        private readonly IDialogService dialogs;
        private readonly ConfigurationToolWindowViewModel vm;
        private readonly int floor1;
        private readonly int room;

        public ScreenTreeAndSchematicsTests()
        {
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            fs.ConfigurationSystem.CreateSubDirectories();
            MatrixDb.Create(fs.ConfigurationSystem.MatrixDbFile);
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            Directory.CreateDirectory(Path.GetDirectoryName(fs.LiveData.WorkstationDbFile));
            store = new DataStore(fs);
            store.Load();
            var net = new DbNetwork();
            Db.NewNetwork(ref net, "NFN", DbNetworkType.Nfn);
            var node = new DbNode();
            Db.NewNode(ref node, net.NetworkNum, "001", "Panel", 9);
            var device = new DbDevice();
            Db.NewDevice(ref device, net.NetworkNum, "001", "L1D1", "Smoke", 5, 0, "");
            floor1 = NewScreen(DbScreen.HomeScreenId, "Floor 1");
            room = NewScreen(floor1, "Room");
            var building = new DbBuildingDetails();
            Db.BuildingDetailsNew(ref building, 1, 0, "Tower");
            var floor = new DbFloorMapping();
            Db.FloorMappingNew(ref floor, (uint)building.ID, 1, "F1");
            dialogs = new DataInitializationTests.Double<IDialogService>((name, args) =>
            {
                Db.GetScreen(out DbScreen screen, floor1);
                return name == nameof(IDialogService.YesNo) ? true : name == nameof(IDialogService.GetScreen) ? (object)screen : null;
            }).Object;
            var events = new EventAggregator();
            vm = new ConfigurationToolWindowViewModel(store, fs, null, dialogs, events, new SystemFileLocator(fs), new SystemSavingService(store, fs, dialogs, events), null);
            vm.LoadCommand.Execute(null);
        }

        public void Dispose()
        {
            store.Dispose();
            Directory.Delete(root, true);
        }

        private IMatrixDB Db => store.MatrixDb;

        private FloorplanScreenViewModel Home => vm.ScreenTree.Screens[0];

        private int NewScreen(int parent, string name)
        {
            var screen = new DbScreen();
            Db.NewScreen(ref screen, parent, 0, name, "", "");
            return screen.ScreenKey;
        }

        private int Place(int screenKey, string caption, int navigationScreenKey)
        {
            var icon = new DbIcon();
            Db.NewIcon(ref icon, "", caption, 0, navigationScreenKey, 0, 0, 0, 0);
            var iconScreen = new DbIconScreen();
            Db.NewIconScreen(ref iconScreen, icon.IconKey, screenKey, 20, 20, 5, 5);
            return icon.IconKey;
        }

        private bool IconExists(int iconKey)
        {
            var icon = new DbIcon();
            return Db.GetIcon(ref icon, iconKey);
        }

        // Job 2: the tree's menu deletes Floor 1 with Room, their labels and Home's link to Floor 1;
        // the home screen is not offered for deletion.
        [Fact]
        public void AScreenDeletedFromTheTreesMenuTakesItsSubtreeIconsAndTheLinksToIt()
        {
            var label = Place(room, "Exit", 0);
            var link = Place(DbScreen.HomeScreenId, "To Floor 1", floor1);
            vm.LoadCommand.Execute(null);
            Assert.False(vm.DeleteScreenCommand.CanExecute(Home));

            vm.DeleteScreenCommand.Execute(Home.Screens.Single());

            Assert.Empty(Home.Screens);
            Assert.Empty(Home.Icons);
            Assert.False(Db.GetScreen(out DbScreen _, floor1) || Db.GetScreen(out DbScreen _, room));
            Assert.False(IconExists(label) || IconExists(link));
            vm.LoadCommand.Execute(null);
            Assert.Empty(Home.Icons);
        }

        // Job 3: a point as the system tree shows it, dropped on the selected screen, is placed there
        // and then hidden while placed points are not shown.
        [Fact]
        public void APointOfTheSystemTreeIsPlacedOnTheSelectedScreen()
        {
            var point = vm.SystemTree.VisibleNetworks.SelectMany(n => n.VisibleNodes).SelectMany(n => n.VisibleDevices).Single();

            vm.IconCreatedCommand.Execute(new IconCreationParameters("", new Rect(10, 5, 20, 20), "", userData: point.Serialize()), false);

            Assert.Same(point, Assert.IsType<FloorplanDeviceIconViewModel>(Assert.Single(Home.Icons)).Device);
            Assert.True(point.IsPlaced);
            vm.SystemTree.IsPlacedVisible = false;
            vm.SystemTree.UpdateDeviceIsVisible(point);
            Assert.False(point.IsVisible);
        }

        // Job 4: choosing Tower shows its schematic in place of the plan; choosing the screen again
        // brings the plan back.
        [Fact]
        public void ChoosingABuildingShowsItsSchematicAndChoosingAScreenThePlan()
        {
            var schematics = vm.SmokeControlSchematics;

            schematics.SelectedBuilding = Assert.Single(schematics.Buildings);
            Assert.Equal(("Collapsed", "Visible"), (vm.FloorPlanVisibility, schematics.BuildingSchematic.BuildingVisibility));
            Assert.Equal("F1", Assert.Single(schematics.BuildingSchematic.FloorCollection).Description);

            vm.ScreenTree.SelectedScreen = Home;
            Assert.Equal(("Visible", "Collapsed"), (vm.FloorPlanVisibility, schematics.BuildingSchematic.BuildingVisibility));
        }

        // Job 5: a label linked to Floor 1 and to a document keeps both when it is opened again.
        [Fact]
        public void AnInformationLabelKeepsItsScreenAndDocumentLinks()
        {
            var locator = new SystemFileLocator(fs);
            var label = new InformationLabelViewModel(null, DbScreen.HomeScreenId, Db, dialogs, locator);
            label.SetLinkedScreenCommand.Execute(null);
            label.Icon.Value = fs.ConfigurationSystem.Labels.GetFilePath("Caution.png");
            label.Document.Value = fs.ConfigurationSystem.Documents.GetFilePath("plan.pdf");
            File.WriteAllText(label.Document.Value, "plan");
            Assert.True(label.Save());

            var icon = new DbIcon();
            Db.GetIcon(ref icon, label.Id);
            var reopened = new InformationLabelViewModel(icon, DbScreen.HomeScreenId, Db, dialogs, locator);

            Assert.Equal((floor1, "plan.pdf"), (reopened.LinkedScreen?.Value, reopened.Document.FileName));
        }
    }
}
