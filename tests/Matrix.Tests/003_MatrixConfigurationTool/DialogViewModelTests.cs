/*
 * Runs the configuration tool's dialog view models without windows. Each test builds a view model
 * over a fresh Matrix database in a temporary root, drives its commands, and reads the saved rows
 * back. The Dialog double records what view models hand on to follow-on dialogs, answers file
 * prompts with a set path, says yes to every question and runs progress actions at once. Store
 * gives a view model only the database and fills the rest of IDataStore with nulls and no-ops. The
 * constructor sets the static root before creating the database, and Dispose closes the connection
 * before deleting the folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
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
    // The view models DialogService opens, run with a test double of IDialogService in place of the
    // windows; each saves into the configuration system's Matrix.mdb under MatrixApplication's root.
    [Collection("MatrixApplication")]
    public sealed class DialogViewModelTests : IDisposable
    {
        /// <summary>
        /// A GUID makes the root unique for each test instance, so every test starts from a new
        /// database.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "DialogViewModelTests-" + Guid.NewGuid());
        /// <summary>
        /// This one connection is open for the whole test and shared by every view model the test
        /// builds.
        /// </summary>
        private readonly MatrixDb db;
        /// <summary>
        /// A single double per test, so asserts can read what the view models passed to it.
        /// </summary>
        private readonly Dialog dialog = new Dialog();
        private readonly SystemFileLocator locator;
        /// <summary>
        /// AddNode fills this with the network it creates, and tests read NetworkNum from it
        /// afterwards.
        /// </summary>
        private DbNetwork net;

        public DialogViewModelTests()
        {
            Directory.CreateDirectory(root);
            // The root must be set before MatrixFileSystem is built, so that ConfigurationSystem
            // resolves under it.
            MatrixApplication.RootPath = root;
            var system = new MatrixFileSystem().ConfigurationSystem;
            system.CreateSubDirectories();
            MatrixDb.Create(system.MatrixDbFile);
            db = new MatrixDb(system.MatrixDbFile);
            // The locator gets its own MatrixFileSystem over the same root, for the view models
            // that look up system files.
            locator = new SystemFileLocator(new MatrixFileSystem());
        }

        public void Dispose()
        {
            db.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Builds a new MatrixFileSystem on each use, resolved against the root set in the
        /// constructor. Tests use it to put files in the folders the view models read.
        /// </summary>
        private static ISystemDirectory ConfigurationSystem => new MatrixFileSystem().ConfigurationSystem;

        // An NFN network with node 001 and one device on it.
        private DbNode AddNode(string address, int type = 5)
        {
            // Each call creates a new network; no test calls AddNode more than once.
            db.NewNetwork(ref net, "NFN", DbNetworkType.Nfn);
            var node = new DbNode();
            db.NewNode(ref node, net.NetworkNum, "001", "Panel", 9);
            var device = new DbDevice();
            // The address and device type are the only things tests vary. The device is attached
            // to screen 0.
            db.NewDevice(ref device, net.NetworkNum, "001", address, "Smoke", type, 0, "");
            return node;
        }

        [Fact]
        public void NodeMigrationHandsTheDevicesItCannotTranslateToTheUnmigratedDevicesDialog()
        {
            // The address "???" cannot be translated by the migration.
            var node = AddNode("???");
            var vm = new NodeMigrationViewModel(dialog, node, db) { NodeNumber = 2 };
            // Submitting with node number 2 hands the one untranslated device to
            // EditUnmigratedDevices, and the double records that list.
            vm.SubmitCommand.Execute(null);
            Assert.Equal("???", Assert.Single(Assert.Single(dialog.Unmigrated)).Address);
            // The migration still produces a result after handing the device off.
            Assert.NotNull(vm.GetResult());
        }

        [Fact]
        public void AMacroIsSavedWithItsOptionAndReadBack()
        {
            AddNode("L1D1");
            // Plugin offers one device action, Activate, with command id 3. The loaded option's
            // action value is checked against that id.
            var macros = new MacroDatabase(db, new Plugin());
            var macro = new MacroViewModel(macros, dialog, "M1");
            macro.AddOptionCommand.Execute(null);
            var option = Assert.Single(macro.MacroOptions);
            // Picks the first action, which is the plugin's only one.
            option.Action.Value = option.Action.Values.First();
            macro.Save();
            // A second view model is loaded from the stored macro. This shows that the option's
            // device and action went through the database rather than staying in the first view
            // model.
            var loaded = new MacroViewModel(macros, dialog, Assert.Single(macros.GetMacros()));
            Assert.Equal("L1D1", Assert.Single(loaded.MacroOptions).Device.Value.PointAddress);
            Assert.Equal(3, loaded.MacroOptions[0].Action.Value.Value);
        }

        [Fact]
        public void AScreenIsSavedWithItsProperties()
        {
            // Store supplies only the database, so this test touches nothing else in IDataStore.
            var screen = new ScreenViewModel(null, new Store(db), dialog, locator, KeyEnumBrand.Default, DbScreen.HomeScreenId, 0, "Home", true);
            screen.Name.Value = "Floor 1";
            screen.AddPropertyCommand.Execute(null);
            screen.Properties[0].Name = "Area";
            screen.Properties[0].Value = "North";
            // Saving goes through the properties window's SaveCommand, after which screen.Result
            // carries the stored screen's id.
            new ScreenPropertiesWindowViewModel(screen).SaveCommand.Execute(true);
            var saved = new DbScreen();
            Assert.True(db.GetScreen(ref saved, screen.Result.Id));
            Assert.Equal("Floor 1", saved.Description);
            // The one added property is stored as a screen property row under the saved screen's
            // key.
            Assert.Equal("North", db.GetScreenPropertyList(saved.ScreenKey).Single().PropertyValue);
        }

        [Fact]
        public void AnInformationLabelIsSavedOnItsScreen()
        {
            // A file named Caution.png is written to the Labels folder before the label view model
            // is built.
            File.WriteAllText(ConfigurationSystem.Labels.GetFilePath("Caution.png"), "x");
            var label = new InformationLabelViewModel(null, DbScreen.HomeScreenId, db, dialog, locator);
            label.Caption.Value = "Gas";
            var window = new InformationLabelWindowViewModel(label);
            window.SaveCommand.Execute(true);
            var icon = new DbIcon();
            // Saving stores an icon whose id the window's result reports, with the typed caption.
            Assert.True(db.GetIcon(ref icon, window.Result.IconId));
            Assert.Equal("Gas", icon.Caption);
            // The result lists the screens the label sits on, and these include the home screen it
            // was made for.
            Assert.Contains(DbScreen.HomeScreenId, window.Result.Screens);
        }

        [Fact]
        public void ANavigationElementIsSavedLeadingToItsScreen()
        {
            // A file named Button2.png is written to the Buttons folder before the navigation view
            // model is built.
            File.WriteAllText(ConfigurationSystem.Buttons.GetFilePath("Button2.png"), "x");
            var screen = new DbScreen();
            db.NewScreen(ref screen, DbScreen.HomeScreenId, 0, "Floor 1", "", "");
            var nav = new NavigationElementViewModel(NavigationElementDisplay.Icon, db, dialog, locator);
            // The screen picker's first group holds exactly one screen, Floor 1. Choosing it fills
            // the caption with that screen's name.
            nav.Screen.Value = nav.Screen.Values.First().Screens.Single();
            Assert.Equal("Floor 1", nav.Caption.Value);
            // Save returns true and sets Id to the stored icon, whose ScreenKey leads to the
            // chosen screen.
            Assert.True(nav.Save());
            var icon = new DbIcon();
            Assert.True(db.GetIcon(ref icon, nav.Id));
            Assert.Equal(screen.ScreenKey, icon.ScreenKey);
        }

        [Fact]
        public void ASmokeControlZoneIsSavedLinkedToItsOperation()
        {
            // This device type makes the device an operation. It is then placed as a smoke-control
            // device so the link view model can offer it.
            AddNode("OP1", DeviceType.SmokeControl_Operation);
            var dev = new DbDevice();
            db.GetDevice(ref dev, net.NetworkNum, "001", "OP1");
            var placed = new DbSmokeControlDevice();
            db.SmokeControlDeviceNew(ref placed, dev.DeviceKey, 0, 0);
            // Of the numbers passed, the first one, 5, comes back as the saved zone's ScreenID
            // after AddCommand.
            var link = new SmokeControlZoneLinkToOperationViewModel(db, 5, 7, 1, 2, dialog);
            link.AddCommand.Execute(null);
            Assert.Equal("Smoke", Assert.Single(link.LinkedOperations).DeviceDescription);
            Assert.Equal(5, Assert.Single(db.SmokeControlZoneGetList().ToList()).ScreenID);
        }

        [Fact]
        public void BackgroundPointsWithADeviceAreImportedAsIconsAndTheOthersListedMissing()
        {
            // Only node 001 with L1D1 exists in the database.
            AddNode("L1D1");
            var mstPath = Path.Combine(root, "MstStat.mdb");
            // A status database is created at its own path because the view model takes one.
            MstStatDB.Create(mstPath);
            using (var mst = new MstStatDB(mstPath))
            {
                var screen = new DbScreen();
                db.GetScreen(ref screen, DbScreen.HomeScreenId);
                // This point matches device 001/L1D1. The second point, 009/X, names no device, so
                // it counts as missing.
                var found = new BackgroundPoint(new global::Honeywell.Ldc.Ui.ExtractMatch { X = 1, Y = 2, Height = 3 }, "001", "L1D1");
                var vm = new BackgroundIconsViewModel(db, mst, dialog, new[] { found, new BackgroundPoint(new global::Honeywell.Ldc.Ui.ExtractMatch(), "009", "X") }, screen);
                vm.LoadCommand.Execute(null);
                Assert.True(vm.HasMissingDevices);
                // Save(true) returns true and adds a device icon for the matched device only.
                Assert.True(vm.Save(true));
                Assert.Single(db.GetDeviceIconListByDevice(net.NetworkNum, "001", "L1D1").ToList());
            }
        }

        [Fact]
        public void TheMissingBackgroundDevicesAreExportedAsCsv()
        {
            // The double answers the CSV path prompt with this file.
            dialog.Path = Path.Combine(root, "missing.csv");
            var point = new BackgroundPoint(new global::Honeywell.Ldc.Ui.ExtractMatch(), "009", "L1D9");
            new BackgroundDevicesExportViewModel(dialog, new[] { point }, "Home").ExportCommand.Execute(null);
            // One point yields three lines in the file, and one of them contains the node and
            // address separated by a comma.
            Assert.Equal(3, File.ReadAllLines(dialog.Path).Length);
            Assert.Contains("009,L1D9", File.ReadAllText(dialog.Path));
        }

        [Fact]
        public void TheChosenSystemFileIsImportedAndBecomesTheOriginSystem()
        {
            // A separate system with its own new database; the file prompt picks this one.
            var source = new SystemDirectory(Path.Combine(root, "Source"));
            source.CreateSubDirectories();
            MatrixDb.Create(source.MatrixDbFile);
            dialog.Path = source.MatrixDbFile;
            var fileSystem = new MatrixFileSystem();
            var vm = new SystemSelectWindowViewModel(fileSystem, dialog, new LocalSystemImporter(fileSystem), new RemoteSystemImporter(fileSystem));
            var closed = false;
            // Exit marks the window as closed after the import.
            vm.Exit += (s, e) => closed = true;
            vm.FileCommand.Execute(null);
            // The chosen database file becomes OriginSystem, and the window asks to close.
            Assert.Equal((source.MatrixDbFile, true), (vm.OriginSystem, closed));
            // OpenMessage was never called during the import.
            Assert.Empty(dialog.Messages);
        }

        /// <summary>
        /// Only MatrixDb and SystemDescription hold values. Every other member returns null, false
        /// or 0, or does nothing.
        /// </summary>
        private sealed class Store : IDataStore
        {
            public Store(IMatrixDB db) { MatrixDb = db; }
            public IMstStatDB MstStatDb => null;
            public IMatrixDB MatrixDb { get; }
            public IPluginFileReader PluginFile => null;
            public MatrixData MatrixData => null;
            public ConfigurationData ConfigurationData => null;
            public WorkstationInfo WorkstationInfo => null;
            public bool IsTestMonitoringActive => false;
            public string SystemDescription { get; set; }
            public void Load() { }
            public void SaveMatrixData() { }
            public void ReadMatrixData() { }
            public void SaveConfigToolData() { }
            public void SetLastUpdate() { }
            public int GetCurrentlyLoggedInUserId() => 0;
            public void Dispose() { }
        }

        /// <summary>
        /// Returns the same single Activate action, command id 3, for every node and device.
        /// </summary>
        private sealed class Plugin : IPluginFileReader
        {
            public IEnumerable<PluginMenuItem> GetDeviceActions(int n, int d) => new[] { new PluginMenuItem(new Dictionary<string, string> { { "Name", "Activate" }, { "CommandId", "3" } }) };
        }

        // Records what the view models hand on, answers the file pickers with Path and runs progress at once.
        private sealed class Dialog : IDialogService, IProgressReporter
        {
            /// <summary>
            /// Returned by both path prompts, LocateDatabase and GetCsvFilePath.
            /// </summary>
            public string Path;
            /// <summary>
            /// Every text passed to OpenMessage, in call order.
            /// </summary>
            public List<string> Messages = new List<string>();
            /// <summary>
            /// Each device list handed to EditUnmigratedDevices, one entry per call.
            /// </summary>
            public List<IEnumerable<DbDevice>> Unmigrated = new List<IEnumerable<DbDevice>>();
            public SystemFileLocator FileLocator => null;
            public IFileDialog2 FileDialog => null;
            public string LocateDatabase(IMatrixFileSystem fileSystem) => Path;
            /// <summary>
            /// The editor and picker dialogs here return null or do nothing. Only the calls the
            /// tests inspect are recorded.
            /// </summary>
            public string GetSystem(IMatrixFileSystem f, LocalSystemImporter l, RemoteSystemImporter r) => null;
            public int? OpenLogin(IMatrixDB m) => null;
            public bool? AskForSaveChanges(IEventAggregator e, bool s) => null;
            public NodeMigration MigrateNode(IMatrixDB m, DbNode n) => null;
            public void EditUnmigratedDevices(IMatrixDB m, IEnumerable<DbDevice> d) => Unmigrated.Add(d);
            public ScreenPropertiesEditorResult AddScreen(IDataStore d, IHardwareKey h, SystemFileLocator f, int p, int b, string n, bool m) => null;
            public ScreenPropertiesEditorResult EditScreen(IDataStore d, IHardwareKey h, SystemFileLocator f, int p, int b, string n, DbScreen c) => null;
            public InformationLabelEditorResult EditInformationLabel(IMatrixDB m, IMatrixFileSystem fs, SystemFileLocator f, DbIcon? i, int s) => null;
            public DeviceIconEditResult EditDevice(IDataStore d, IMatrixFileSystem fs, SystemFileLocator f, DeviceEditMode e, DbDevice? dev) => null;
            /// <summary>
            /// The macro option properties dialog always reports that it was confirmed.
            /// </summary>
            public bool ShowMacroOptionProperties(MacroOptionViewModel m) => true;
            public int? EditMacroButton(IDataStore d, IMatrixFileSystem fs, SystemFileLocator f, DbIcon? i) => null;
            public int? EditAudioButton(IDataStore d, IMatrixFileSystem fs, SystemFileLocator f, DbIcon? i) => null;
            public int? EditLinkToOperation(IDataStore d, int s, int o, int c, int p) => null;
            public DbScreen? GetScreen(IMatrixDB m) => null;
            public BackgroundDeviceImportResult ImportBackgroundDevices(IDataStore d, IEnumerable<BackgroundPoint> p, DbScreen s) => null;
            public void ShowMissingExtractedPoints(IEnumerable<BackgroundPoint> m, string s) { }
            public int? EditSmokeControlIcon(IDataStore d, SystemFileLocator f, int b, int dev, bool n = false, DbIcon? i = null) => null;
            public int? EditNavigationElement(IDataStore d, IMatrixFileSystem fs, SystemFileLocator f, DbIcon? i, NavigationElementDisplay? disp) => null;
            public void ConfigureBuildingSchematics(IDataStore d, IDialogService ds, int b, IMatrixFileSystem fs) { }
            public int? GetColor(Color? c) => null;
            public string GetCsvFilePath() => Path;
            public IFile GetImageFile(string f = null) => null;
            public IFile GetBackgroundFile(string f) => null;
            public string GetMatrixDatabase() => null;
            public string GetPanelDatabase() => null;
            public string OpenTextInputPrompt(string t, string p, string h, string d, int m, bool a = false) => null;
            /// <summary>
            /// Every yes/no, ok/cancel and three-way question is answered with true.
            /// </summary>
            public bool? YesNoCancel(string m, string c, bool? d = false) => true;
            public bool YesNo(string m, string c = "", bool d = false) => true;
            public bool OkCancel(string m, string c = "", bool d = false) => true;
            public void OpenMessage(string m, string c = "") => Messages.Add(m);
            /// <summary>
            /// Runs the action at once on the calling thread, with this object as its reporter;
            /// progress and status calls are then ignored.
            /// </summary>
            public void ShowProgress(Action<IProgressReporter> a, string t, bool s = false) => a(this);
            public void SetProgress(int p) { }
            public void SetStatus(string s) { }
        }
    }
}
