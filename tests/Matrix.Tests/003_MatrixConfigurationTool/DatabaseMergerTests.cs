/*
 * Checks that DatabaseMerger folds a second system directory into the configuration system under
 * MatrixApplication.RootPath. Each test instance gets its own temporary root, set in the
 * constructor and deleted in Dispose. The shared "MatrixApplication" collection keeps xUnit from
 * running these tests alongside others that set the same static root. The single test fills both
 * systems' databases and folders, then runs the merge through a SystemDirectoryMerger and a
 * SystemFileLocator. It then reads the destination back to see that keys were renumbered, that
 * links followed them, and that same-named files were either reused or kept side by side.
 */
using System;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.ConfigurationTool;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The open system is the configuration system under MatrixApplication's static root.
    [Collection("MatrixApplication")]
    public sealed class DatabaseMergerTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format (32 hex digits, no hyphens) makes the folder unique for each test
        /// instance, so runs never share files.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "DatabaseMergerTests-" + Guid.NewGuid().ToString("N"));

        public DatabaseMergerTests()
        {
            Directory.CreateDirectory(root);
            // This is set before any MatrixFileSystem is built, because the destination is taken
            // from MatrixFileSystem.ConfigurationSystem under this root.
            MatrixApplication.RootPath = root;
        }

        public void Dispose()
        {
            // The recursive delete removes both systems and every file the test wrote.
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Makes the sub-folders and a new database file. The folders must exist before Write puts
        /// files in them, and the database before a MatrixDb opens it.
        /// </summary>
        private static ISystemDirectory NewSystem(ISystemDirectory system)
        {
            system.CreateSubDirectories();
            MatrixDb.Create(system.MatrixDbFile);
            return system;
        }

        /// <summary>
        /// Writes text to the named file in one of a system's folders, replacing any file of that
        /// name.
        /// </summary>
        private static void Write(FileSystemDirectory directory, string name, string content) => File.WriteAllText(directory.GetFilePath(name), content);

        [Fact]
        public void AnotherSystemIsMergedWithNewKeysItsLinksAndItsFiles()
        {
            var fileSystem = new MatrixFileSystem();
            // The destination is the configuration system under the temporary root. The source is
            // a separate "Source" folder inside that root.
            var destination = NewSystem(fileSystem.ConfigurationSystem);
            var source = NewSystem(new SystemDirectory(Path.Combine(root, "Source")));
            // The same four record objects are passed by ref to both databases. After the source
            // block they hold the source's keys, which the asserts compare against the
            // destination's new keys.
            var screen = new DbScreen();
            var chemical = new DbChemical();
            var network = new DbNetwork();
            var gateway = new DbGateway();
            using (var db = new MatrixDb(destination.MatrixDbFile))
            {
                // The destination is seeded with its own screen, chemical, network and gateway, so
                // the merged source records cannot keep their keys.
                db.NewScreen(ref screen, DbScreen.HomeScreenId, 0, "Existing", "", "");
                db.NewChemical(ref chemical, "Water", 0, 0, 0, "", "", false, false, false, false, false, false, false, false, false, false);
                db.NewNetwork(ref network, "South", 14);
                db.NewGateway(ref gateway, network.NetworkNum, "10.0.0.1");
            }
            Write(destination.Backgrounds, "floor1.png", "plan");
            Write(destination.DeviceIcons, "smoke.png", "their smoke");

            using (var db = new MatrixDb(source.MatrixDbFile))
            {
                // The source holds a chain of links by its own keys. The device auto-navigates to
                // this screen, the icon refers to the chemical, and the icon has a device link, a
                // screen placement and an image link.
                db.NewScreen(ref screen, DbScreen.HomeScreenId, 0, "Floor 1", "floor1.png", "");
                db.NewChemical(ref chemical, "Acid", 3, 0, 2, "acid.pdf", "", false, false, false, false, false, false, false, false, false, false);
                db.NewNetwork(ref network, "North", 14);
                db.NewGateway(ref gateway, network.NetworkNum, "10.0.0.2");
                var node = new DbNode();
                db.NewNode(ref node, network.NetworkNum, "N1", "Panel", 5);
                var device = new DbDevice();
                db.NewDevice(ref device, network.NetworkNum, "N1", "1", "Lobby detector", 1, screen.ScreenKey, "");
                var icon = new DbIcon();
                db.NewIcon(ref icon, "smoke.png", "Lobby", chemical.ChemicalKey, 0, 0, 0, 0, 0);
                var deviceIcon = new DbDeviceIcon();
                db.NewDeviceIcon(ref deviceIcon, icon.IconKey, network.NetworkNum, "N1", "1");
                var iconScreen = new DbIconScreen();
                db.NewIconScreen(ref iconScreen, icon.IconKey, screen.ScreenKey, 10, 10, 5, 5);
                var link = new DbIconLink();
                db.NewIconLink(ref link, icon.IconKey, "photo.jpg", (int)DbIconLinkTypeEnum.Image);
            }
            // This background matches the destination's floor1.png in name and content. The device
            // icon smoke.png matches in name only.
            Write(source.Backgrounds, "floor1.png", "plan");
            // The drawing file is named after the source screen's key, so the merge must rename it
            // to the screen's new key.
            Write(source.BackgroundObjects, $"screen{screen.ScreenKey}.draw", "drawing");
            Write(source.DeviceIcons, "smoke.png", "our smoke");
            Write(source.Documents, "acid.pdf", "sheet");
            Write(source.Images, "photo.jpg", "photo");
            var progress = new Progress();

            // Run returns true when the merge succeeds.
            Assert.True(new DatabaseMerger().Run(new SystemDirectoryMerger(source, new SystemFileLocator(fileSystem)), progress));

            // The last status reported names the final step, 16 of 16.
            Assert.StartsWith("Step 16 of 16.", progress.Status);
            using (var db = new MatrixDb(destination.MatrixDbFile))
            {
                // The source's home screen comes in under the open one's home, with its child beneath it.
                var home = db.GetScreenList(DbScreen.HomeScreenId).ToList().Single(s => s.Description == "Home");
                // There is exactly one child under the merged home, and its key differs from the
                // source screen's key.
                var floor = Assert.Single(db.GetScreenList(home.ScreenKey).ToList());
                Assert.NotEqual(screen.ScreenKey, floor.ScreenKey);
                Assert.Equal(("Floor 1", "floor1.png"), (floor.Description, floor.BackgroundImage));

                var acid = db.GetChemicalList().ToList().Single(c => c.Name == "Acid");
                Assert.NotEqual(chemical.ChemicalKey, acid.ChemicalKey);
                Assert.Equal("acid.pdf", acid.File);

                var north = db.GetNetworkList().ToList().Single(n => n.Description == "North");
                // North gets a new network number. Its gateway and its device come along under
                // that number.
                Assert.NotEqual(network.NetworkNum, north.NetworkNum);
                Assert.Equal("10.0.0.2", Assert.Single(db.GetGatewayList(north.NetworkNum).ToList()).IPAddress);
                var device = new DbDevice();
                Assert.True(db.GetDevice(ref device, north.NetworkNum, "N1", "1"));
                // The device's AutoNavigate now points at the renumbered floor screen rather than
                // the source's key.
                Assert.Equal(floor.ScreenKey, device.AutoNavigate);

                // The destination's only icon comes from the source. Its path became smoke(1).png
                // because a smoke.png with different content was already there, and its chemical
                // is the renumbered Acid.
                var icon = Assert.Single(db.GetIconList().ToList());
                Assert.Equal(("smoke(1).png", acid.ChemicalKey), (icon.IconPath, icon.ChemicalKey));
                // The icon's device link, screen placement and image link were all carried over
                // with the new keys.
                Assert.Equal(device.DeviceKey, Assert.Single(db.GetDeviceIconListByIcon(icon.IconKey).ToList()).DeviceKey);
                Assert.Equal(floor.ScreenKey, Assert.Single(db.GetIconScreenListByIcon(icon.IconKey).ToList()).ScreenKey);
                Assert.Equal("photo.jpg", Assert.Single(db.GetIconLinkList(icon.IconKey).ToList()).FileName);

                // A file of the same name is reused when it is the same and kept beside the other when not.
                Assert.Equal(new[] { "floor1.png" }, destination.Backgrounds.GetFiles(false).Select(Path.GetFileName));
                // The background object now carries the new screen key in its name.
                Assert.Equal("drawing", File.ReadAllText(destination.BackgroundObjects.GetFilePath($"screen{floor.ScreenKey}.draw")));
                Assert.Equal("their smoke", File.ReadAllText(destination.DeviceIcons.GetFilePath("smoke.png")));
                Assert.Equal("our smoke", File.ReadAllText(destination.DeviceIcons.GetFilePath("smoke(1).png")));
                // The document and image had no clash and came over under their own names.
                Assert.True(destination.Documents.Contains("acid.pdf") && destination.Images.Contains("photo.jpg"));
            }
        }

        /// <summary>
        /// Keeps only the latest status text; percentages are ignored.
        /// </summary>
        private sealed class Progress : IProgressReporter
        {
            public string Status { get; private set; }

            public void SetProgress(int percent)
            {
            }

            public void SetStatus(string status) => Status = status;
        }
    }
}
