/*
 * Builds a whole configuration system under a temporary root and drives the smoke-control
 * schematics of ConfigurationToolWindowViewModel over it. The system holds an NFN network and
 * node, a fan device with an icon, a building with four floors and two layout columns, and a
 * placement of the fan. A double of IDialogService records the arguments of every
 * ConfigureBuildingSchematics call, so the test can check which building was opened. The second
 * test calls BuildingSchematic's static helpers directly to see how changed floor counts add
 * floors and queue stored ones for deletion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.ViewModels;
using Prism.Events;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // Smoke control over a system with building Tower: floors B1 (-1), F1, F2 and Roof (9999), layout columns
    // Staircase (type 1) and Fans (type 3), and fan L1D1 placed on F1 under Fans.
    [Collection("MatrixApplication")]
    public sealed class SmokeControlTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each instance, deleted in Dispose.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "SmokeControlTests-" + Guid.NewGuid());
        private readonly DataStore store;
        private readonly ConfigurationToolWindowViewModel vm;
        /// <summary>
        /// Argument arrays of the ConfigureBuildingSchematics calls, filled by the dialog double.
        /// </summary>
        private readonly List<object[]> configured = new List<object[]>();
        /// <summary>
        /// Kept as a field because the Configure assertion compares its ID with the argument passed
        /// to the dialog.
        /// </summary>
        private DbBuildingDetails building;

        public SmokeControlTests()
        {
            // Set first, so the file system built next finds its paths under this root.
            MatrixApplication.RootPath = root;
            var fs = new MatrixFileSystem();
            // The subdirectories, the Applications folder and the folder of the workstation
            // database are created before the databases are created and DataStore loads them.
            fs.ConfigurationSystem.CreateSubDirectories();
            MatrixDb.Create(fs.ConfigurationSystem.MatrixDbFile);
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            Directory.CreateDirectory(Path.GetDirectoryName(fs.LiveData.WorkstationDbFile));
            store = new DataStore(fs);
            store.Load();
            var db = store.MatrixDb;
            var net = new DbNetwork();
            db.NewNetwork(ref net, "NFN", DbNetworkType.Nfn);
            var node = new DbNode();
            db.NewNode(ref node, net.NetworkNum, "001", "Panel", 9);
            var device = new DbDevice();
            db.NewDevice(ref device, net.NetworkNum, "001", "L1D1", "Fan 1", DeviceType.SmokeControl_Fan, 0, "");
            var icon = new DbIcon();
            db.NewIcon(ref icon, "fan.png", "Fan 1", 0, 0, 0, 0, 0, 0);
            var deviceIcon = new DbDeviceIcon();
            db.NewDeviceIcon(ref deviceIcon, icon.IconKey, net.NetworkNum, "001", "L1D1");
            db.BuildingDetailsNew(ref building, 2, 1, "Tower");
            var floor = new DbFloorMapping();
            // Floors are stored out of level order, and the schematic shows them sorted top down.
            // Level -1 goes through an unchecked cast to uint, so it is stored as 4294967295 and
            // the cast does not throw.
            foreach (var (level, name) in new[] { (-1, "B1"), (2, "F2"), (9999, "Roof"), (1, "F1") })
                db.FloorMappingNew(ref floor, (uint)building.ID, unchecked((uint)level), name);
            var column = new DbBuildingSchematicsLayout();
            db.BuildingSchematicsLayoutNew(ref column, building.ID, 1, "Staircase", 1);
            db.BuildingSchematicsLayoutNew(ref column, building.ID, 2, "Fans", 3);
            var placed = new DbSmokeControlDevice();
            // floor and column still hold the last records written, F1 and Fans, so the fan is
            // placed on F1 under Fans.
            db.SmokeControlDeviceNew(ref placed, device.DeviceKey, floor.ID, column.ID);
            // Only ConfigureBuildingSchematics calls are recorded, and every call on the double
            // returns null.
            var dialogs = new DataInitializationTests.Double<IDialogService>((name, args) =>
            {
                if (name == nameof(IDialogService.ConfigureBuildingSchematics))
                    configured.Add(args);
                return null;
            }).Object;
            var events = new EventAggregator();
            // The hardware key and the gateway importer are passed as null.
            vm = new ConfigurationToolWindowViewModel(store, fs, null, dialogs, events, new SystemFileLocator(fs), new SystemSavingService(store, fs, dialogs, events), null);
        }

        public void Dispose()
        {
            // The store is disposed before the root holding its database files is deleted.
            store.Dispose();
            Directory.Delete(root, true);
        }

        // The window's load selects Home, which loads the buildings; choosing Tower draws its schematic top down
        // with the fan in its area; Delete removes the fan from both; Configure opens the building's configuration
        // and collapses the schematic.
        [Fact]
        public void TheSchematicsControlShowsABuildingsFloorsAndDevicesDeletesADeviceAndOpensTheConfiguration()
        {
            vm.LoadCommand.Execute(null);
            var control = vm.SmokeControlSchematics;
            control.SelectedBuilding = Assert.Single(control.Buildings);
            var schematic = control.BuildingSchematic;
            var floors = schematic.FloorCollection;
            // Floors come out top down: Roof at 9999, F2, F1, then B1 at -1.
            Assert.Equal(new[] { "Roof", "F2", "F1", "B1" }, floors.Select(f => f.Description));
            // F2, the highest floor below Roof, is flagged IsLast, and B1 at the bottom is flagged
            // IsFirst.
            Assert.Equal((true, true), (floors[1].IsLast, floors[3].IsFirst));
            Assert.Equal(2, schematic.ColumnDefinitions.Count);
            // Roof's staircase area has an empty stair image, while F1's has one.
            Assert.Equal(("", false), (floors[0].FloorAreas[0].StairImage, floors[2].FloorAreas[0].StairImage == ""));
            // Floor index 2 is F1, and area index 1 is the second column, Fans.
            var fans = floors[2].FloorAreas[1];
            var fan = Assert.Single(fans.Widgets);
            Assert.Equal("L1D1", fan.Address);

            // Delete removes the fan from the area, its placement record and the device record
            // itself.
            schematic.DeleteCommand.Execute(fan);
            Assert.Empty(fans.Widgets);
            Assert.Empty(store.MatrixDb.SmokeControlDeviceGetList());
            Assert.Empty(store.MatrixDb.GetDeviceList());

            control.ConfigureCommand.Execute(null);
            // Index 2 of the recorded dialog arguments carries the building's ID.
            Assert.Equal(building.ID, Assert.Single(configured)[2]);
            // Configuring also clears the selected building.
            Assert.Equal((null, "Collapsed"), (control.SelectedBuilding, schematic.BuildingVisibility));
        }

        // The rule beneath the building schematics window's counts (its view model reads Application.Current.MainWindow,
        // which Mono lacks): stored floors are read with a rooftop, then lowered counts queue stored floors for deletion
        // and a raised count adds an unsaved floor.
        [Fact]
        public void ABuildingsFloorsFollowItsCounts()
        {
            // The stored building is read straight from the database, without the window view
            // model.
            var tower = BuildingSchematic.CreateListFrom(store.MatrixDb.BuildingDetailsGetList()).Single();
            var deleted = new List<Floor>();
            // LoadFloors receives the building, the store, null and the list that collects floors
            // to delete; its result becomes the building's Floors before the counts are changed.
            tower.Floors = new ObservableCollection<Floor>(BuildingSchematic.LoadFloors(tower, store, null, deleted));
            // All four stored floors are read, and Roof counts as one rooftop.
            Assert.Equal((4, 1), (tower.Floors.Count, tower.RoofTopCount));

            tower.FloorCount = 3;
            tower.BasementCount = 0;
            tower.RoofTopCount = 0;
            var floors = BuildingSchematic.LoadFloors(tower, store, null, deleted);
            // Unsaved floors have ID 0 and are marked with /0 here. With three floors, no basement
            // and no rooftop, F2 and F1 are kept, a new Floor-3 is added on top, and Roof and B1
            // are queued in deleted.
            Assert.Equal(new[] { "Floor-3/0", "F2", "F1" }, floors.Select(f => f.ID == 0 ? f.FloorLabel + "/0" : f.FloorLabel));
            Assert.Equal(new[] { "Roof", "B1" }, deleted.Select(f => f.FloorLabel));
        }
    }
}
