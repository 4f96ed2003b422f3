using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.ViewModels;
using Prism.Events;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The main window's view model over a system of Home, node 001 with points L1D1, L1D2 and fan L1D3, and
    // building Tower (floor F1, column Fans); the dialogs are played as a user would through their view models.
    [Collection("MatrixApplication")]
    public sealed class BackgroundImportAndMergeTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "BackgroundImportAndMergeTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly DataStore store;
        private readonly ConfigurationToolWindowViewModel vm;
        private readonly List<string> missing = new List<string>();
        private readonly IDialogService dialogs;
        private string background;
        private IFile picked;

        public BackgroundImportAndMergeTests()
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
            Db.NewDevice(ref device, net.NetworkNum, "001", "L1D2", "Smoke", 5, 0, "");
            Db.NewDevice(ref device, net.NetworkNum, "001", "L1D3", "Fan 1", DeviceType.SmokeControl_Fan, 0, "");
            var building = new DbBuildingDetails();
            Db.BuildingDetailsNew(ref building, 1, 0, "Tower");
            var floor = new DbFloorMapping();
            Db.FloorMappingNew(ref floor, (uint)building.ID, 1, "F1");
            var column = new DbBuildingSchematicsLayout();
            Db.BuildingSchematicsLayoutNew(ref column, building.ID, 1, "Fans", 3);

            var locator = new SystemFileLocator(fs);
            dialogs = new DataInitializationTests.Double<IDialogService>((name, args) =>
            {
                switch (name)
                {
                    case nameof(IDialogService.AddScreen):
                        var screen = new ScreenViewModel(null, store, dialogs, locator, KeyEnumBrand.Default, (int)args[3], (int)args[4], (string)args[5]);
                        screen.Name.Value = "Floor 2";
                        screen.Background.Value = background;
                        screen.Save();
                        return screen.Result;
                    case nameof(IDialogService.ImportBackgroundDevices):
                        var import = new BackgroundIconsViewModel(store.MatrixDb, store.MstStatDb, dialogs, (IEnumerable<BackgroundPoint>)args[1], (DbScreen)args[2]);
                        import.LoadCommand.Execute(null);
                        import.ShowMissingDevicesCommand.Execute(null);
                        import.SaveCommand.Execute(true);
                        return import.Result;
                    case nameof(IDialogService.ShowMissingExtractedPoints):
                        missing.AddRange(((IEnumerable<BackgroundPoint>)args[0]).Select(p => p.PointAddress));
                        return null;
                    case nameof(IDialogService.ShowProgress):
                        ((Action<IProgressReporter>)args[0])(new DataInitializationTests.Double<IProgressReporter>((n, x) => null).Object);
                        return null;
                    case nameof(IDialogService.GetBackgroundFile):
                        return picked;
                    case nameof(IDialogService.EditSmokeControlIcon):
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
            vm.LoadCommand.Execute(null);
        }

        public void Dispose()
        {
            store.Dispose();
            Directory.Delete(root, true);
        }

        private IMatrixDB Db => store.MatrixDb;

        private FloorplanScreenViewModel Home => vm.ScreenTree.Screens[0];

        // Job 1: a screen added with a drawing whose texts name L1D1, 001.L1D2 and the unknown L1D9.
        [Fact]
        public void DevicesNamedOnABackgroundDrawingArePlacedOnTheNewScreenAndTheUnknownReportedMissing()
        {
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

            vm.AddScreenCommand.Execute(null);

            var floor = Home.Screens.Single(s => s.Name == "Floor 2");
            var icons = floor.Icons.OfType<FloorplanDeviceIconViewModel>().OrderBy(i => i.Left).ToList();
            Assert.Equal(new[] { "L1D1", "L1D2" }, icons.Select(i => i.Device.Address));
            Assert.Equal((30d, 40d), (icons[0].Left, icons[0].Top));
            Assert.Equal(new[] { "L1D9" }, missing);
        }

        // Job 2
        [Fact]
        public void ABackgroundPickedOutsideTheSystemIsCopiedIntoIt()
        {
            var outside = Path.Combine(root, "outside.png");
            File.WriteAllText(outside, "plan");
            picked = new UnregisteredFile(outside, fs.ConfigurationSystem.Backgrounds);

            vm.AddBackgroundCommand.Execute(null);

            var copy = fs.ConfigurationSystem.Backgrounds.GetFilePath("outside.png");
            Assert.Equal("plan", File.ReadAllText(copy));
            Assert.Equal(Path.GetFullPath(copy), Path.GetFullPath(Home.BackgroundImage));
            Db.GetScreen(out DbScreen home, DbScreen.HomeScreenId);
            Assert.Equal("outside.png", home.BackgroundImage);
        }

        // Job 3
        [Fact]
        public void TheToolbarsSmokeControlIconIsLinkedToTheChosenDeviceAndPlacedOnTheSchematics()
        {
            vm.AddSmokeControlDeviceCommand.Execute(null);

            var icon = Assert.Single(Home.Icons);
            var fan = Db.GetDeviceList().ToList().Single(d => d.Address == "L1D3");
            Assert.Equal(fan.DeviceKey, Assert.Single(Db.GetDeviceIconListByIcon(icon.Id).ToList()).DeviceKey);
            var placement = Assert.Single(Db.SmokeControlDeviceGetList());
            Assert.Equal((fan.DeviceKey, Db.FloorMappingGetList().Single().ID), (placement.DeviceID, placement.FloorID));
        }

        // Job 4: the source's network comes in under a new number, so the macro's device must be mapped.
        [Fact]
        public void AMergedMacroKeepsItsOptionsConfirmationAndGroupAndAMergedUserItsPermissions()
        {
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
            Assert.True(new DatabaseMerger().Run(new SystemDirectoryMerger(source, new SystemFileLocator(fs)), progress));

            using (var db = new MatrixDb(fs.ConfigurationSystem.MatrixDbFile))
            {
                var merged = db.GetMacroList().ToList().Single(m => m.Description == "Shutdown");
                Assert.Equal((true, DbMacroMultiFunctionActionEnum.DisableOnly, "HVAC"), (merged.RequireConfirmation, merged.MultiFunctionAction, merged.MacroGroup));
                var north = db.GetNetworkList().ToList().Single(n => n.Description == "North");
                var option = Assert.Single(db.GetMacroOptionList(merged.MacroKey).ToList());
                Assert.Equal((north.NetworkNum, "N1", "L1M1", 3), (option.NetworkNum, option.NodeAddress, option.PointAddress, option.MacroAction));
                Assert.Equal(0x15, db.GetUserList().ToList().Single(u => u.FirstName == "Ann").SecurityOptions);
            }
        }
    }
}
