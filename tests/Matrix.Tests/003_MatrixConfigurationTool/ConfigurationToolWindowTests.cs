/*
 * Runs the configuration tool's main view model, with no window, over a system written to a fresh
 * temporary folder. The constructor creates the databases, fills in the network, screens and
 * building through IMatrixDB, and answers every IDialogService call through a double keyed by the
 * member's name. The answers for adding a screen, importing background points and editing a
 * smoke-control icon build those editors, fill them in and save them. That lets a command on the
 * main view model run end to end. The tests then check the trees and the database, and Dispose
 * releases the store and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.ViewModels;
using Prism.Events;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The main window's view model and its trees over a system of Home > Floor 1 > Room, node 001 with
    // points L1D1, L1D2 and fan L1D3, and building Tower (floor F1, column Fans); the dialogs are played as a user would
    // through their view models, answer Yes and give Floor 1 where a screen is asked for.
    [Collection("MatrixApplication")]
    public sealed class ConfigurationToolWindowTests : IDisposable
    {
        /// <summary>
        /// Each test runs on a new instance in xUnit, so the new GUID gives every test its own
        /// folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "ConfigurationToolWindowTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly DataStore store;
        private readonly ConfigurationToolWindowViewModel vm;
        /// <summary>
        /// Collects the addresses that the missing-points dialog was given, in order, for the
        /// drawing test to compare.
        /// </summary>
        private readonly List<string> missing = new List<string>();
        private readonly IDialogService dialogs;
        private readonly int floor1;
        private readonly int room;
        /// <summary>
        /// The background that the AddScreen answer gives the new screen; a test sets it before
        /// adding.
        /// </summary>
        private string background;
        /// <summary>
        /// The file that the GetBackgroundFile answer returns; it stays null unless a test sets it.
        /// </summary>
        private IFile picked;

        public ConfigurationToolWindowTests()
        {
            // RootPath is static and is set before MatrixFileSystem is made, so all the paths
            // below fall under root. The MatrixApplication collection keeps its classes, which set
            // it too, from running in parallel.
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            fs.ConfigurationSystem.CreateSubDirectories();
            // Both databases, and the folder for the workstation database, must exist before the
            // store loads.
            MatrixDb.Create(fs.ConfigurationSystem.MatrixDbFile);
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            Directory.CreateDirectory(Path.GetDirectoryName(fs.LiveData.WorkstationDbFile));
            store = new DataStore(fs);
            store.Load();
            var net = new DbNetwork();
            // Each New call fills in the record passed by ref, including the key it was given, so
            // net.NetworkNum is read only after NewNetwork. The device record is reused for all
            // three points.
            Db.NewNetwork(ref net, "NFN", DbNetworkType.Nfn);
            var node = new DbNode();
            Db.NewNode(ref node, net.NetworkNum, "001", "Panel", 9);
            var device = new DbDevice();
            Db.NewDevice(ref device, net.NetworkNum, "001", "L1D1", "Smoke", 5, 0, "");
            Db.NewDevice(ref device, net.NetworkNum, "001", "L1D2", "Smoke", 5, 0, "");
            Db.NewDevice(ref device, net.NetworkNum, "001", "L1D3", "Fan 1", DeviceType.SmokeControl_Fan, 0, "");
            // Floor 1 goes under the home screen and Room under Floor 1, which gives the subtree
            // the delete test removes.
            floor1 = NewScreen(DbScreen.HomeScreenId, "Floor 1");
            room = NewScreen(floor1, "Room");
            var building = new DbBuildingDetails();
            Db.BuildingDetailsNew(ref building, 1, 0, "Tower");
            var floor = new DbFloorMapping();
            Db.FloorMappingNew(ref floor, (uint)building.ID, 1, "F1");
            var column = new DbBuildingSchematicsLayout();
            Db.BuildingSchematicsLayoutNew(ref column, building.ID, 1, "Fans", 3);

            var locator = new SystemFileLocator(fs);
            // Each IDialogService call comes here with the member's name and its arguments, and
            // the returned value is the call's result. Members not listed give null. The dialogs
            // field is read only when an answer runs, after the assignment below has set it, so
            // the editors receive this same double.
            dialogs = new DataInitializationTests.Double<IDialogService>((name, args) =>
            {
                switch (name)
                {
                    case nameof(IDialogService.YesNo):
                        // Every yes/no question is answered Yes.
                        return true;
                    case nameof(IDialogService.GetScreen):
                        // Every request to choose a screen is answered with Floor 1.
                        Db.GetScreen(out DbScreen chosen, floor1);
                        return chosen;
                    case nameof(IDialogService.AddScreen):
                        // The editor is built from the call's arguments 3 to 5 as given, then
                        // named Floor 2, given the test's background and saved. Its Result goes
                        // back to the caller.
                        var screen = new ScreenViewModel(null, store, dialogs, locator, KeyEnumBrand.Default, (int)args[3], (int)args[4], (string)args[5]);
                        screen.Name.Value = "Floor 2";
                        screen.Background.Value = background;
                        screen.Save();
                        return screen.Result;
                    case nameof(IDialogService.ImportBackgroundDevices):
                        // The import runs as a user would: load, show the missing devices, then
                        // save with true. Its Result goes back to the caller.
                        var import = new BackgroundIconsViewModel(store.MatrixDb, store.MstStatDb, dialogs, (IEnumerable<BackgroundPoint>)args[1], (DbScreen)args[2]);
                        import.LoadCommand.Execute(null);
                        import.ShowMissingDevicesCommand.Execute(null);
                        import.SaveCommand.Execute(true);
                        return import.Result;
                    case nameof(IDialogService.ShowMissingExtractedPoints):
                        // The missing addresses are recorded here instead of being shown.
                        missing.AddRange(((IEnumerable<BackgroundPoint>)args[0]).Select(p => p.PointAddress));
                        return null;
                    case nameof(IDialogService.ShowProgress):
                        ((Action<IProgressReporter>)args[0])(new DataInitializationTests.Double<IProgressReporter>((n, x) => null).Object);
                        return null;
                    case nameof(IDialogService.GetBackgroundFile):
                        return picked;
                    case nameof(IDialogService.EditSmokeControlIcon):
                        // The arguments are passed on as given. The editor then takes the device
                        // whose name ends in Fan 1, the only building, and fan.png as the icon.
                        // The answer is the new icon's Id if it was saved, otherwise null.
                        var icon = new SmokeControlIconWindowViewModel(store, dialogs, locator, (int)args[2], (int)args[3], (bool)args[4], dialogs, (DbIcon?)args[5]);
                        icon.Device.Value = icon.Device.Values.Single(d => d.Name.EndsWith("Fan 1"));
                        icon.Building.Value = icon.Building.Values.Single();
                        icon.Icon.Value = "fan.png";
                        icon.SaveCommand.Execute(true);
                        return icon.IsSaved ? icon.Id : (int?)null;
                    default:
                        return null;
                }
            }).Object;
            var events = new EventAggregator();
            vm = new ConfigurationToolWindowViewModel(store, fs, null, dialogs, events, locator, new SystemSavingService(store, fs, dialogs, events), null);
            // LoadCommand builds the trees from the rows written above. A test that writes more
            // rows later runs it again.
            vm.LoadCommand.Execute(null);
        }

        public void Dispose()
        {
            // The store is disposed before the whole root, databases included, is deleted.
            store.Dispose();
            Directory.Delete(root, true);
        }

        private IMatrixDB Db => store.MatrixDb;

        /// <summary>
        /// The home screen is the first root of the screen tree, and Floor 1 is its only child.
        /// </summary>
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
            // The navigation key makes the icon a link to that screen; the delete test uses 0 for
            // a plain label. The icon is put on screenKey at fixed values, and its key is returned
            // so the test can look it up later.
            Db.NewIcon(ref icon, "", caption, 0, navigationScreenKey, 0, 0, 0, 0);
            var iconScreen = new DbIconScreen();
            Db.NewIconScreen(ref iconScreen, icon.IconKey, screenKey, 20, 20, 5, 5);
            return icon.IconKey;
        }

        private bool IconExists(int iconKey)
        {
            var icon = new DbIcon();
            // GetIcon reports whether an icon with this key still exists.
            return Db.GetIcon(ref icon, iconKey);
        }

        // A screen added with a drawing whose texts name L1D1, 001.L1D2 and the unknown L1D9.
        [Fact]
        public void DevicesNamedOnABackgroundDrawingArePlacedOnTheNewScreenAndTheUnknownReportedMissing()
        {
            // The drawing is saved inside the system's Backgrounds folder, where the AddScreen
            // answer finds it. Lobby names no device, so it is neither placed nor reported
            // missing.
            background = fs.ConfigurationSystem.Backgrounds.GetFilePath("plan.draw");
            using (var draw = new global::Honeywell.Ldc.Ui.Draw())
            {
                draw.Create(IntPtr.Zero, 0, 0, 1, 1);
                draw.CreateTextElement("L1D1", 30, 40, 20, 10, 0, 8, "Arial", 0);
                draw.CreateTextElement("001.L1D2", 60, 40, 20, 10, 0, 8, "Arial", 0);
                draw.CreateTextElement("L1D9", 90, 40, 20, 10, 0, 8, "Arial", 0);
                draw.CreateTextElement("Lobby", 0, 0, 50, 10, 0, 8, "Arial", 0);
                draw.Save(background);
            }

            // This runs the AddScreen answer, which saves Floor 2 with the drawing; the import and
            // missing-points answers then place and report the points.
            vm.AddScreenCommand.Execute(null);

            var floor = Home.Screens.Single(s => s.Name == "Floor 2");
            // Sorting by Left puts L1D1, at x 30, before L1D2, at x 60. The text 001.L1D2 matches
            // through its node prefix, but the device address it resolves to has none.
            var icons = floor.Icons.OfType<FloorplanDeviceIconViewModel>().OrderBy(i => i.Left).ToList();
            Assert.Equal(new[] { "L1D1", "L1D2" }, icons.Select(i => i.Device.Address));
            // The icon takes the position of its text on the drawing, 30 and 40.
            Assert.Equal((30d, 40d), (icons[0].Left, icons[0].Top));
            Assert.Equal(new[] { "L1D9" }, missing);
        }

        [Fact]
        public void ABackgroundPickedOutsideTheSystemIsCopiedIntoIt()
        {
            var outside = Path.Combine(root, "outside.png");
            File.WriteAllText(outside, "plan");
            // The file lies outside the Backgrounds folder, which is what makes the command copy
            // it in.
            picked = new UnregisteredFile(outside, fs.ConfigurationSystem.Backgrounds);

            vm.AddBackgroundCommand.Execute(null);

            var copy = fs.ConfigurationSystem.Backgrounds.GetFilePath("outside.png");
            Assert.Equal("plan", File.ReadAllText(copy));
            // Full paths are compared, so differences between relative and absolute forms do not
            // matter.
            Assert.Equal(Path.GetFullPath(copy), Path.GetFullPath(Home.BackgroundImage));
            Db.GetScreen(out DbScreen home, DbScreen.HomeScreenId);
            // The home screen's row keeps only the file name, not the path.
            Assert.Equal("outside.png", home.BackgroundImage);
        }

        [Fact]
        public void TheToolbarsSmokeControlIconIsLinkedToTheChosenDeviceAndPlacedOnTheSchematics()
        {
            // The smoke-control answer links the new icon to Fan 1 and places it on Tower's only
            // floor.
            vm.AddSmokeControlDeviceCommand.Execute(null);

            var icon = Assert.Single(Home.Icons);
            var fan = Db.GetDeviceList().ToList().Single(d => d.Address == "L1D3");
            Assert.Equal(fan.DeviceKey, Assert.Single(Db.GetDeviceIconListByIcon(icon.Id).ToList()).DeviceKey);
            var placement = Assert.Single(Db.SmokeControlDeviceGetList());
            // The placement row must name the fan and floor F1, the only floor mapping.
            Assert.Equal((fan.DeviceKey, Db.FloorMappingGetList().Single().ID), (placement.DeviceID, placement.FloorID));
        }

        // The source's network comes in under a new number, so the macro's device must be mapped.
        [Fact]
        public void AMergedMacroKeepsItsOptionsConfirmationAndGroupAndAMergedUserItsPermissions()
        {
            // The source system is a second system in its own folder under root, merged into the
            // test's system.
            var source = new SystemDirectory(Path.Combine(root, "Source"));
            source.CreateSubDirectories();
            MatrixDb.Create(source.MatrixDbFile);
            using (var db = new MatrixDb(source.MatrixDbFile))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", 14);
                var gateway = new DbGateway();
                db.NewGateway(ref gateway, network.NetworkNum, "10.0.0.2");
                var node = new DbNode();
                db.NewNode(ref node, network.NetworkNum, "N1", "Panel", 5);
                var device = new DbDevice();
                db.NewDevice(ref device, network.NetworkNum, "N1", "L1M1", "Relay", 1, 0, "");
                var macro = new DbMacro();
                db.NewMacro(ref macro, "Shutdown");
                macro.RequireConfirmation = true;
                macro.MultiFunctionAction = DbMacroMultiFunctionActionEnum.DisableOnly;
                macro.MacroGroup = "HVAC";
                db.WriteMacro(ref macro);
                var option = new DbMacroOption();
                db.NewMacroOption(ref option, macro.MacroKey, network.NetworkNum, "N1", "L1M1", 3);
                var user = new DbUser();
                db.NewUser(ref user, "Ann", 1, "hash", 0, 0);
                user.SecurityOptions = 0x15;
                db.WriteUser(ref user);
            }
            var progress = new DataInitializationTests.Double<IProgressReporter>((n, x) => null).Object;
            // Run returns true when the merge succeeds. The progress reporter ignores all reports.
            Assert.True(new DatabaseMerger().Run(new SystemDirectoryMerger(source, new SystemFileLocator(fs)), progress));

            using (var db = new MatrixDb(fs.ConfigurationSystem.MatrixDbFile))
            {
                var merged = db.GetMacroList().ToList().Single(m => m.Description == "Shutdown");
                Assert.Equal((true, DbMacroMultiFunctionActionEnum.DisableOnly, "HVAC"), (merged.RequireConfirmation, merged.MultiFunctionAction, merged.MacroGroup));
                var north = db.GetNetworkList().ToList().Single(n => n.Description == "North");
                var option = Assert.Single(db.GetMacroOptionList(merged.MacroKey).ToList());
                // The option must now point at the network number that North was given in the
                // target, with the node, point and action unchanged.
                Assert.Equal((north.NetworkNum, "N1", "L1M1", 3), (option.NetworkNum, option.NodeAddress, option.PointAddress, option.MacroAction));
                Assert.Equal(0x15, db.GetUserList().ToList().Single(u => u.FirstName == "Ann").SecurityOptions);
            }
        }

        // The tree's menu deletes Floor 1 with Room, their labels and Home's link to Floor 1;
        // the home screen is not offered for deletion.
        [Fact]
        public void AScreenDeletedFromTheTreesMenuTakesItsSubtreeIconsAndTheLinksToIt()
        {
            var label = Place(room, "Exit", 0);
            var link = Place(DbScreen.HomeScreenId, "To Floor 1", floor1);
            // The trees are loaded again so they include the two icons just written.
            vm.LoadCommand.Execute(null);
            // The home screen itself cannot be deleted.
            Assert.False(vm.DeleteScreenCommand.CanExecute(Home));

            vm.DeleteScreenCommand.Execute(Home.Screens.Single());

            Assert.Empty(Home.Screens);
            Assert.Empty(Home.Icons);
            // Room goes too, as part of Floor 1's subtree.
            Assert.False(Db.GetScreen(out DbScreen _, floor1) || Db.GetScreen(out DbScreen _, room));
            // The label on Room and the link to Floor 1 on Home are both removed from the
            // database.
            Assert.False(IconExists(label) || IconExists(link));
            // Loading again checks that the link is gone from the database as well as from the
            // view model.
            vm.LoadCommand.Execute(null);
            Assert.Empty(Home.Icons);
        }

        // A point as the system tree shows it, dropped on the selected screen, is placed there
        // and then hidden while placed points are not shown.
        [Fact]
        public void APointOfTheSystemTreeIsPlacedOnTheSelectedScreen()
        {
            var point = vm.SystemTree.VisibleNetworks.SelectMany(n => n.VisibleNodes).SelectMany(n => n.VisibleDevices).Single(d => d.Address == "L1D1");

            // The point's serialized form goes in userData, as a drag from the system tree carries
            // it. The Rect places the icon at 10, 5.
            vm.IconCreatedCommand.Execute(new IconCreationParameters("", new Rect(10, 5, 20, 20), "", userData: point.Serialize()), false);

            // The placed icon holds the same tree item, not a copy, so IsPlaced can be read
            // straight off it.
            Assert.Same(point, Assert.IsType<FloorplanDeviceIconViewModel>(Assert.Single(Home.Icons)).Device);
            Assert.True(point.IsPlaced);
            vm.SystemTree.IsPlacedVisible = false;
            // Hiding placed points reaches a point only when UpdateDeviceIsVisible is called for
            // it.
            vm.SystemTree.UpdateDeviceIsVisible(point);
            Assert.False(point.IsVisible);
        }

        // Choosing Tower shows its schematic in place of the plan; no building chosen (as configuring it
        // leaves it) or choosing the screen again brings the plan back.
        [Fact]
        public void ChoosingABuildingShowsItsSchematicAndChoosingAScreenThePlan()
        {
            var schematics = vm.SmokeControlSchematics;

            schematics.SelectedBuilding = Assert.Single(schematics.Buildings);
            // Choosing a building collapses the floor plan and shows the building's schematic,
            // whose only floor is F1.
            Assert.Equal(("Collapsed", "Visible"), (vm.FloorPlanVisibility, schematics.BuildingSchematic.BuildingVisibility));
            Assert.Equal("F1", Assert.Single(schematics.BuildingSchematic.FloorCollection).Description);
            // Clearing the building brings the floor plan back.
            schematics.SelectedBuilding = null;
            Assert.Equal("Visible", vm.FloorPlanVisibility);

            schematics.SelectedBuilding = schematics.Buildings.Single();
            // Choosing a screen while a building is still chosen also brings the plan back and
            // collapses the schematic.
            vm.ScreenTree.SelectedScreen = Home;
            Assert.Equal(("Visible", "Collapsed"), (vm.FloorPlanVisibility, schematics.BuildingSchematic.BuildingVisibility));
        }

        // A label linked to Floor 1 and to a document keeps both when it is opened again.
        [Fact]
        public void AnInformationLabelKeepsItsScreenAndDocumentLinks()
        {
            var locator = new SystemFileLocator(fs);
            // A null icon makes a new label on the home screen.
            var label = new InformationLabelViewModel(null, DbScreen.HomeScreenId, Db, dialogs, locator);
            // This goes through the GetScreen answer, so the label links to Floor 1.
            label.SetLinkedScreenCommand.Execute(null);
            label.Icon.Value = fs.ConfigurationSystem.Labels.GetFilePath("Caution.png");
            label.Document.Value = fs.ConfigurationSystem.Documents.GetFilePath("plan.pdf");
            // The document is written inside the system's Documents folder before saving.
            File.WriteAllText(label.Document.Value, "plan");
            Assert.True(label.Save());

            var icon = new DbIcon();
            Db.GetIcon(ref icon, label.Id);
            var reopened = new InformationLabelViewModel(icon, DbScreen.HomeScreenId, Db, dialogs, locator);

            // Only the document's file name is compared, together with the linked screen key that
            // the reopened label reads back.
            Assert.Equal((floor1, "plan.pdf"), (reopened.LinkedScreen?.Value, reopened.Document.FileName));
        }
    }
}
