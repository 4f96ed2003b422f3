using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.IncidentMonitorDataMigration;
using Xunit;

namespace Matrix.Tests.IncidentMonitorDataMigration
{
    // The new system goes to MatrixApplication's static root (LiveData), so these tests share one folder in turn.
    // Import sets the WPF wait cursor and the annotations take a WPF colour: Mono has no WPF and
    // loads the PresentationCore stand-in (stubs/PresentationCore) that the build copies beside the tests.
    [Collection("MatrixApplication")]
    public sealed class IncidentMonitorDataMigratorTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "IncidentMonitorMigrationTests-" + Guid.NewGuid());

        public IncidentMonitorDataMigratorTests()
        {
            Directory.CreateDirectory(root);
            MatrixApplication.RootPath = root;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        private string LiveData => Path.Combine(root, "LiveData");

        // As the view model's Import command runs it.
        private static ImportResult Import(string directory) => new IncidentMonitorDataMigrator(new MatrixFileSystem()).Import(directory);

        [Fact]
        public void ACampusIsMigratedIntoANewSystemNamedAfterIt()
        {
            var legacy = LegacyDataFolder.Create(Path.Combine(root, "Legacy", "North"));

            var result = Import(legacy);

            var system = Path.Combine(LiveData, "System-North Campus");
            Assert.True(result.IsSuccess, result.ErrorMessage);
            Assert.Contains(system, result.ErrorMessage);
            Assert.Equal(new[] { system }, Directory.GetDirectories(LiveData));

            var data = new MatrixDataFile(Path.Combine(system, SystemDirectory.MatrixDataFileName)).Read();
            Assert.Equal("North Campus", data.SystemDescription);
            Assert.Equal("10.0.0.9", data.SntpIP);
            Assert.Equal(SystemModeEnum.Lab, data.SystemMode);

            var directory = new SystemDirectory(system);
            Assert.True(directory.Backgrounds.Contains("screen1.bmp"));
            Assert.True(directory.Backgrounds.Contains("screen2.bmp"));
            Assert.True(directory.DeviceIcons.Contains("smoke.bmp"));

            using (var db = new MatrixDb(directory.MatrixDbFile))
            {
                var home = new DbScreen();
                Assert.True(db.GetScreen(ref home, DbScreen.HomeScreenId));
                Assert.Equal("North Campus", home.Description);
                Assert.Equal("screen1.bmp", home.BackgroundImage);

                // The NFN networks are added after the site network; the CCTV one and its gateway are left out.
                var networks = Rows(directory.MatrixDbFile, "SELECT [NetworkKey], [Description] FROM [Network]").ToDictionary(r => (string)r[1], r => (int)r[0]);
                Assert.Equal(new[] { "North Network", "South Network" }, networks.Keys.Skip(1));
                var south = networks["South Network"];
                var gateway = new DbGateway();
                Assert.True(db.GetGateway(ref gateway, south, "10.0.0.2"));
                Assert.Single(Rows(directory.MatrixDbFile, "SELECT * FROM [BaseGateway]"));

                // "123456 7 2": node N123, point 7 on the legacy network 2.
                var device = new DbDevice();
                Assert.True(db.GetDevice(ref device, south, "N123", "7"));
                Assert.Equal("Lobby detector", device.Description);
                Assert.Equal((int)DeviceClass.Smoke, device.DeviceType);
                var defaultIcon = new DbDefaultDeviceIcon();
                Assert.True(db.GetDefaultDeviceIcon(ref defaultIcon, (int)DeviceClass.Smoke));
                Assert.Equal("smoke.bmp", defaultIcon.IconPath);

                // The building under the campus, its floors under the building.
                var screens = Rows(directory.MatrixDbFile, "SELECT [ScreenKey], [ParentKey], [Description], [BackgroundImage] FROM [BaseScreen]").ToList();
                var building = screens.Single(r => (string)r[2] == "Main Hall");
                Assert.Equal(DbScreen.HomeScreenId, building[1]);
                var ground = screens.Single(r => (string)r[2] == "G-Ground");
                Assert.Equal(building[0], ground[1]);
                Assert.Equal("screen2.bmp", ground[3]);
                Assert.Equal(building[0], screens.Single(r => (string)r[2] == "1-Upper")[1]);

                // The annotation drawn first is kept when the floor plan is written again with its icons.
                Assert.Contains("text=Exit", File.ReadAllText(directory.BackgroundObjects.GetFilePath($"screen{ground[0]}.draw")));

                // Building, detector, the stairs on both floors and the HAZMAT area are placed;
                // the annotation is drawn, not placed.
                Assert.Equal(5, Rows(directory.MatrixDbFile, "SELECT * FROM [IconScreen]").Count());

                var chemical = db.GetChemicalList().Single(c => c.Name == "Acetone");
                Assert.Single(Rows(directory.MatrixDbFile, "SELECT * FROM [Icon] WHERE [ChemicalKey] = " + chemical.ChemicalKey));
                Assert.Equal(1, chemical.HealthHazard);
                Assert.Equal(3, chemical.Flammability);
                Assert.True(chemical.IsOxidizer);
                Assert.True(chemical.AvoidWater);
                Assert.False(chemical.IsCorrosive);
                Assert.True(chemical.IsCombustionToxic);
            }
        }

        private static IEnumerable<object[]> Rows(string file, string sql)
        {
            using (var db = new DaoDatabase(file))
            using (var rs = db.GetRecordset(sql))
                return rs.Select(r => Enumerable.Range(0, r.FieldCount).Select(i => r[i]).ToArray()).ToList();
        }

        // A shutoff whose use is 0 is imported without that use, a second legacy chemical of a name already migrated
        // joins the first, an annotation with no screen is drawn on the campus screen (screen 1) and one with no font
        // size is drawn too.
        [Fact]
        public void AShutoffUseOfZeroARepeatedChemicalNameAndAnnotationsWithNoScreenOrSizeDoNotStopTheImport()
        {
            var legacy = LegacyDataFolder.Create(Path.Combine(root, "Legacy", "North"));
            using (var db = new DaoDatabase(Path.Combine(legacy, "data", "North", "fit.mdb")))
            {
                db.Execute("INSERT INTO [Object] VALUES ('G1', 2, NULL, 'Gas', 'Gas valve', 800, 800, 300, 300, 'GasShutoff', '3', 'Shutoff.BuildingID|Main Hall|Shutoff.Uses|0')");
                db.Execute("INSERT INTO [Hazardous Chemical] VALUES ('C2', 'Acetone', '2', '3', '0', '', 0, NULL, NULL)");
                db.Execute("INSERT INTO [Object] VALUES ('A2', NULL, NULL, 'Welcome', '10', 10, 10, 200, 60, 'Annotation', '3', 'Annotation.FontName|Arial'), "
                    + "('A3', 2, NULL, 'Assembly point', '', 10, 10, 200, 60, 'Annotation', '3', 'Annotation.FontName|Arial')");
            }

            var result = Import(legacy);

            Assert.True(result.IsSuccess, result.ErrorMessage);
            var directory = new SystemDirectory(Path.Combine(LiveData, "System-North Campus"));
            using (var db = new MatrixDb(directory.MatrixDbFile))
                Assert.Single(db.GetChemicalList().Where(c => c.Name == "Acetone"));
            Assert.Contains("text=Welcome", File.ReadAllText(directory.BackgroundObjects.GetFilePath($"screen{DbScreen.HomeScreenId}.draw")));
        }

        [Fact]
        public void AFolderWithoutFloorplansIsRefusedBeforeAnySystemIsMade()
        {
            var legacy = LegacyDataFolder.Create(Path.Combine(root, "Legacy", "North"));
            Directory.Delete(Path.Combine(legacy, "Floorplans"), true);

            Assert.False(new IncidentMonitorDataDirectory(legacy).Verify());
            var result = Import(legacy);

            Assert.False(result.IsSuccess);
            Assert.Equal("Invalid data source.", result.ErrorMessage);
            Assert.False(Directory.Exists(LiveData) && Directory.EnumerateFileSystemEntries(LiveData).Any());
        }

        [Fact]
        public void AFolderWithoutItsDatabaseIsRefusedBeforeAnySystemIsMade()
        {
            var legacy = LegacyDataFolder.Create(Path.Combine(root, "Legacy", "North"));
            File.Delete(Path.Combine(legacy, "data", "North", "fit.mdb"));

            Assert.False(new IncidentMonitorDataDirectory(legacy).Verify());
            var result = Import(legacy);

            Assert.False(result.IsSuccess);
            Assert.Equal("Invalid data source.", result.ErrorMessage);
            Assert.False(Directory.Exists(LiveData) && Directory.EnumerateFileSystemEntries(LiveData).Any());
        }
    }
}
