/*
 * Tests the Workstation's data start on a throwaway installation. xUnit builds a fresh instance
 * for each test: the constructor points MatrixApplication.RootPath at a new temp folder and
 * creates the application databases there, and Dispose deletes that folder. The tests drive the
 * pieces the start uses (key permissions, the settings file, the system database Creator and
 * Upgrader, WorkstationDataInitializer and MatrixDataCache). They then read the results back
 * through raw DaoDatabase counts or the typed database classes. RootPath is static and shared,
 * which is why the class sits in the MatrixApplication collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Data.Initialization;
using Matrix.Common.Db;
using Matrix.Workstation;
using Xunit;

namespace Matrix.Tests.Workstation
{
    // DataModule's start below the modules, step by step, and the live model loaded from a system.
    [Collection("MatrixApplication")]
    public sealed class WorkstationDataTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name gives each test instance its own root, so two instances never
        /// write into the same folder.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "WorkstationDataTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        /// <summary>
        /// Stays open for the whole test and is handed to each MatrixDataCache built here.
        /// </summary>
        private readonly MstStatDB mstStat;

        // The installed catalog and template Workstation.mdb; no live data yet.
        public WorkstationDataTests()
        {
            // Set before the MatrixFileSystem is made, in the same order as Installation.Create,
            // because the paths read from fs are under this root.
            MatrixApplication.RootPath = root;
            fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            // Only application files exist after this. The live system and live data are made by
            // each test as it needs them.
            WorkstationDB.Create(fs.Applications.WorkstationDbTemplateFile);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
        }

        public void Dispose()
        {
            // Disposed ahead of the recursive delete of the root that holds its file.
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Opens and disposes a connection for each query, so no handle stays open between a test's
        /// writes and its counts. ExecuteScalar returns an object, hence the conversion.
        /// </summary>
        private static int Count(string file, string sql)
        {
            using (var db = new DaoDatabase(file))
                return Convert.ToInt32(db.ExecuteScalar(sql));
        }

        private int TestProfileKey()
        {
            // Single throws if the system holds no profile of that description, or more than one.
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
                return db.GetMonitoringProfileList().Single(p => p.Description == "TestMonitoringProfile").MonitoringProfileKey;
        }

        // The steps of DataModule.Initialize in its order, on a PC with no key and no data yet.
        [Fact]
        public void AFreshWorkstationStartsThroughKeySettingsVersionUpgradesAndCache()
        {
            // With no key, the permissions are invalid and deny NetLogic, and the system
            // configuration read through them keeps NetLogic off as well.
            var permissions = new KeyPermissions(new HardwareKey());
            Assert.False(permissions.IsValid);
            Assert.False(permissions.CanUseNetLogic);
            Assert.False(new SystemConfiguration(permissions, fs.LiveSystem.MatrixDataFile).AllowNetLogic);
            var workstationDb = new WorkstationDB(fs.LiveData.WorkstationDbFile);
            var data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), workstationDb, permissions);
            var matrixData = new MatrixDataFile(fs.LiveSystem.MatrixDataFile).Read();
            // The live system database is not there yet, which is the case where GetProcedure
            // hands back a Creator.
            Assert.False(fs.FileExists(fs.LiveSystem.MatrixDbFile));

            var procedure = Initializer.GetProcedure(new Configuration(fs.LiveData.LiveSystem).UseRandomSystemDescription().IncludeAdminPasswordPrompt());
            Assert.IsType<Creator>(procedure);
            Assert.True(procedure.Execute());
            // The database the Creator made passes the version check.
            Assert.True(MatrixDBVersion.Verify(fs.LiveSystem.MatrixDbFile));
            var cache = new MatrixDataCache(mstStat, matrixData);
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                // The archiver runs on the database before the cache loads from it, in the start's
                // order.
                new FileArchiver(fs).Run(db);
                cache.Load(db);
            }
            // Runs only once the system database exists. The monitoring profile is loaded into the
            // cache afterwards, on its own connection, so that it can be found under
            // data.TestMonitoringProfileId.
            WorkstationDataInitializer.Run(fs);
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
                cache.LoadMonitoringProfile(db);

            // Network 1, named "Site", is the one the created system already holds.
            Assert.Equal("Site", cache.GetNetwork(1).Name);
            Assert.NotNull(cache.GetMonitoringProfile(data.TestMonitoringProfileId));
            Assert.Equal(data.TestMonitoringProfileId, workstationDb.GetTestMonitoringContactDetails().Id);
            var config = new WsConfigFile(fs.LiveData.WsConfigFile).Read();
            // After the initializer, the settings file is at version 2 and NetLogic is off.
            Assert.Equal(2, config.Version);
            Assert.False(config.IsNetLogicEnabled);
            // The seeded printer prints the Fire format, its fields in order and the point alias last.
            var printer = workstationDb.GetPrinter();
            // The seeded printer starts disabled.
            Assert.True(printer.Disabled);
            Assert.Equal(new[] { 5, 1, 2, 4, 6, 7, 12, 3 }, workstationDb.GetOutputFormat(printer.OutputFormatName).Fields.Select(f => f.FieldType));
            // The smoke-control tables that the upgrades add.
            Assert.Empty(workstationDb.GetSmokeControlLockOutDevices());
            // On a fresh workstation these tables exist and are empty.
            Assert.Empty(workstationDb.GetSmokeControlKeyConfiguration());
        }

        // The upgrades run at every start: a second run adds no rows, and follows the test profile
        // when the system now holds it under another key.
        [Fact]
        public void ASecondStartAddsNothingAndFollowsTheTestProfilesKey()
        {
            new Creator(new Configuration(fs.LiveSystem)).Execute();
            WorkstationDataInitializer.Run(fs);
            var tables = new[] { "Output", "OutputDetail", "AvailableFields", "Printer", "WorkstationParameter", "TestMonitoringContactDetails" };
            // ToList takes the counts now, before the second run. A deferred query would be
            // evaluated after that run and could only ever compare equal.
            var before = tables.Select(t => Count(fs.LiveData.WorkstationDbFile, $"SELECT COUNT(*) FROM [{t}]")).ToList();

            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                // Single holds because the created system has exactly one profile at this point. A
                // new profile with the test description then takes a fresh key, and the old one is
                // deleted.
                var old = db.GetMonitoringProfileList().Single();
                var profile = new DbMonitoringProfile();
                db.NewMonitoringProfile(ref profile, "TestMonitoringProfile");
                db.DeleteMonitoringProfile(ref old);
            }
            WorkstationDataInitializer.Run(fs);

            // Same row counts in every table, so the second run added nothing.
            Assert.Equal(before, tables.Select(t => Count(fs.LiveData.WorkstationDbFile, $"SELECT COUNT(*) FROM [{t}]")));
            // Still one profile: the run found the replacement instead of creating another.
            Assert.Equal(1, Count(fs.LiveSystem.MatrixDbFile, "SELECT COUNT(*) FROM [MonitoringProfiles]"));
            // The parameter now holds the replacement's key, as a string.
            Assert.Equal(TestProfileKey().ToString(), new WorkstationDB(fs.LiveData.WorkstationDbFile).GetParameter("TestMonitoringProfile").Value);
        }

        // An older workstation: rows on numeric output keys and placeholder profile 1, the e-mail
        // site name, settings at version 0 and a NetLogic condition.
        [Fact]
        public void AnOlderWorkstationsDataAndSettingsAreCarriedOver()
        {
            new Creator(new Configuration(fs.LiveSystem)).Execute();
            var defaultProfile = new DbMonitoringProfile();
            using (var db = new MatrixDb(fs.LiveSystem.MatrixDbFile))
            {
                db.NewMonitoringProfile(ref defaultProfile, "Night");
                // The variable is reused, so it ends holding the key of "Default", not "Night".
                db.NewMonitoringProfile(ref defaultProfile, "Default");
            }
            Directory.CreateDirectory(fs.LiveData.Workstation.Directory);
            // A live Workstation database that exists before the initializer runs, as it would on
            // an older workstation.
            WorkstationDB.Create(fs.LiveData.WorkstationDbFile);
            using (var db = new DaoDatabase(fs.LiveData.WorkstationDbFile))
            {
                // Output key 3 is numeric, and the e-mail row below points at it and at profile 1.
                db.ExecuteNonQuery("INSERT INTO [Output] ([OutputKey], [Description]) VALUES (3, 'Short')");
                db.ExecuteNonQuery("INSERT INTO [Email] ([OutputKey], [Name], [EmailAddress], [Disabled], [AllDay], [MonitoringProfile]) VALUES (3, 'Ops', 'ops@site', 0, 1, 1)");
                // This site name is expected to come out as the e-mail server's subject line.
                db.ExecuteNonQuery("INSERT INTO [EmailSource] ([SmtpServer], [ReturnAddress], [SiteName]) VALUES ('smtp', 'ws@site', 'Site A')");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(fs.LiveData.FormulasDbFile));
            // A formulas database with one condition. After the run, the settings have NetLogic
            // enabled.
            using (var db = new DaoDatabase(fs.LiveData.FormulasDbFile, null, false, true))
                db.ExecuteNonQuery("CREATE TABLE [Conditions] ([ConditionName] TEXT); INSERT INTO [Conditions] VALUES ('C1')");
            // Version is left unset. Both lists have nine entries, and the widths run from 10 to
            // 18.
            new WsConfigFile(fs.LiveData.WsConfigFile).Write(new WsConfig
            {
                NewEventsColumnOrders = new List<int> { 0, 1, 2, 4, 5, 6, 7, 3, 8 },
                NewEventsColumnWidths = Enumerable.Range(10, 9).ToList()
            });

            WorkstationDataInitializer.Run(fs);

            var workstationDb = new WorkstationDB(fs.LiveData.WorkstationDbFile);
            var email = workstationDb.GetEmails().Single();
            Assert.Equal("Short", email.OutputFormatName);
            // The placeholder profile 1 ends on the key of "Default".
            Assert.Equal(defaultProfile.MonitoringProfileKey, email.MonitoringProfileKey);
            Assert.Equal("Site A", workstationDb.GetEmailServerConfig().SubjectLine);
            var config = new WsConfigFile(fs.LiveData.WsConfigFile).Read();
            Assert.True(config.IsNetLogicEnabled);
            // The nine orders become eight, running from 0 to 7.
            Assert.Equal(Enumerable.Range(0, 8), config.NewEventsColumnOrders);
            // The width 17 at position 7 is gone. The others keep their order, so 18 moves to the
            // end.
            Assert.Equal(new[] { 10, 11, 12, 13, 14, 15, 16, 18 }, config.NewEventsColumnWidths);
        }

        // The start stops on a system database that is not current; the upgrader brings an older
        // one up and leaves a current one alone.
        [Fact]
        public void OnlyACurrentSystemDatabasePassesAndAnOlderOneIsUpgraded()
        {
            var file = fs.LiveSystem.MatrixDbFile;
            var upgrader = new Upgrader(new Configuration(fs.LiveSystem));
            new Creator(new Configuration(fs.LiveSystem)).Execute();
            // On a database that is already current, the upgrader does nothing and reports false.
            Assert.False(upgrader.Execute());
            using (var db = new DaoDatabase(file))
                db.ExecuteNonQuery("UPDATE [Version] SET [VersionNo] = '4.6'");
            Assert.False(MatrixDBVersion.Verify(file));

            // The upgrader brings the database back to the current version and reports true.
            Assert.True(upgrader.Execute());
            Assert.True(MatrixDBVersion.Verify(file));
            File.WriteAllText(file, "not a database");
            // After the file is overwritten with text, Verify with this flag returns false. If it
            // threw, the test would fail.
            Assert.False(MatrixDBVersion.Verify(file, true));
        }

        // A network with a gateway, a node, devices, and screens with
        // an icon placed on one of them.
        [Fact]
        public void TheCacheLoadsNetworksNodesDevicesAndScreens()
        {
            using (var mst = new DaoDatabase(fs.Applications.MstStatDbFile))
                mst.ExecuteNonQuery("INSERT INTO [DeviceType] ([Id], [Description]) VALUES (5, 'Smoke')");
            // A separate system database under the root, apart from the live system, loaded into a
            // cache with empty MatrixData.
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            var cache = new MatrixDataCache(mstStat, new MatrixData());
            using (var db = new MatrixDb(file))
            {
                var network = new DbNetwork();
                db.NewNetwork(ref network, "North", 14);
                var gateway = new DbGateway();
                db.NewGateway(ref gateway, network.NetworkNum, "10.0.0.5");
                var node = new DbNode();
                db.NewNode(ref node, network.NetworkNum, "N1", "Panel", 9);
                var device = new DbDevice();
                db.NewDevice(ref device, network.NetworkNum, "N1", "L1D1", "Lobby smoke", 5, 0, "");
                db.NewDevice(ref device, network.NetworkNum, "N1", "L1D2", "Odd", 77, 0, "");
                var screen = new DbScreen();
                // The screen is made as a child of the home screen.
                db.NewScreen(ref screen, DbScreen.HomeScreenId, 0, "Floor 1", "", "");
                var icon = new DbIcon();
                db.NewIcon(ref icon, "", "Smoke", 0, 0, 0, 0, 0, 0);
                var deviceIcon = new DbDeviceIcon();
                db.NewDeviceIcon(ref deviceIcon, icon.IconKey, network.NetworkNum, "N1", "L1D1");
                var iconScreen = new DbIconScreen();
                // This places the icon linked to L1D1 on the new screen.
                db.NewIconScreen(ref iconScreen, icon.IconKey, screen.ScreenKey, 10, 10, 1, 2);

                cache.Load(db);

                var north = cache.GetNetwork(network.NetworkNum);
                // "Site" comes first: the created database holds it before "North" is added.
                Assert.Equal(new[] { "Site", "North" }, cache.Networks.Select(n => n.Name));
                Assert.Equal("10.0.0.5", north.Gateways.Single().IpAddress);
                var panel = north.Nodes.Single();
                // Node keys combine the network number and the node name, and the cache returns
                // the same instance it lists under the network.
                Assert.Same(panel, cache.GetNode(Node.GetKey(network.NetworkNum, "N1")));
                Assert.Equal(new[] { "Lobby smoke", "Odd" }, panel.Devices.Select(d => d.Description));
                var smoke = cache.GetDevice(Device.GetKey(network.NetworkNum, "N1", "L1D1"));
                Assert.Equal("Smoke", smoke.DeviceType.Description);
                // The unknown type 77 still yields a DeviceType carrying that Id.
                Assert.Equal(77, cache.GetDevice(Device.GetKey(network.NetworkNum, "N1", "L1D2")).DeviceType.Id);
                var floor = cache.GetScreen(screen.ScreenKey);
                Assert.Same(cache.GetScreen(DbScreen.HomeScreenId), floor.Parent);
                Assert.Same(smoke, floor.Icons.Single().Device);
                // The screen's icon and the device's icon are one object, linked from both sides.
                Assert.Same(floor.Icons.Single(), smoke.Icons.Single());
            }
        }
    }
}
