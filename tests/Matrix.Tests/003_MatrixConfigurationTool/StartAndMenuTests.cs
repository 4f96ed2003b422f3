/*
 * Exercises the configuration tool's startup modules and its menu commands against a temporary
 * root. One IDialogService double serves every test: it records each call's name in calls, runs
 * ShowProgress work at once with a silent reporter, and answers AskForSaveChanges with saveAnswer,
 * OpenLogin with 5 and any method starting with Get with answer. Tests set those fields before
 * running commands, then assert on calls or on events published through the shared
 * EventAggregator.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Ui;
using Matrix.ConfigurationTool;
using Matrix.ConfigurationTool.Modularization.Menu;
using Matrix.ConfigurationTool.ViewModels;
using Prism.Events;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // The start's module chain and the menu's commands, on systems under MatrixApplication's static root;
    // a test double of IDialogService answers in place of the windows.
    [Collection("MatrixApplication")]
    public sealed class StartAndMenuTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each instance, deleted in Dispose.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "StartAndMenuTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fileSystem;
        private readonly EventAggregator events = new EventAggregator();
        private readonly List<string> calls = new List<string>();
        private readonly IDialogService dialogs;
        /// <summary>
        /// Null until a test sets it; AskForSaveChanges returns it, and the tests treat null as a
        /// cancelled prompt.
        /// </summary>
        private bool? saveAnswer;
        /// <summary>
        /// Returned by every dialog method whose name starts with Get, such as GetSystem.
        /// </summary>
        private string answer;

        public StartAndMenuTests()
        {
            Directory.CreateDirectory(root);
            MatrixApplication.RootPath = root;
            // Created after RootPath is set, so its paths fall under this root.
            fileSystem = new MatrixFileSystem();
            dialogs = new DataInitializationTests.Double<IDialogService>((name, args) =>
            {
                calls.Add(name);
                if (name == nameof(IDialogService.ShowProgress))
                    ((Action<IProgressReporter>)args[0])(new DataInitializationTests.Double<IProgressReporter>((n, a) => null).Object);
                return name == nameof(IDialogService.AskForSaveChanges) ? saveAnswer : name == nameof(IDialogService.OpenLogin) ? 5 : name.StartsWith("Get") ? answer : null;
            }).Object;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Commands run with a null parameter.
        /// </summary>
        private static void Execute(ICommand command) => command.Execute(null);

        // The modules in App.ApplicationStartup's order, up to the view model that ConfigurationToolCoreModule gives its window.
        // DataLoader takes the test host's first argument as a system to import; without one, GetSystem answers another system.
        [Fact]
        public void TheModulesLoadAndTheMenuExitsTheWindowUnlessTheSavePromptIsCancelled()
        {
            // GetSystem is answered with a path to another system under the root.
            answer = Path.Combine(root, "Other", "Matrix.mdb");
            // Each module is built with the modules it depends on, and they are initialized in the
            // same order, starting with DataModule.
            var data = new DataModule();
            var modularization = new ModularizationModule(data);
            var users = new UsersModule(data, modularization);
            var client = new ClientModule(data);
            var initialization = new DataInitializationModule(data, modularization, users);
            data.Initialize();
            // ModularizationModule.Initialize makes the WPF DialogService: its services are set in its place.
            void Set(string name, object value) => typeof(ModularizationModule).GetProperty(name).SetValue(modularization, value);
            Set(nameof(modularization.DialogService), dialogs);
            Set(nameof(modularization.EventAggregator), events);
            Set(nameof(modularization.ViewModelLocator), new ViewModelLocator());
            users.Initialize();
            client.Initialize();
            initialization.Initialize();
            new MenuModule(data, modularization, initialization).Initialize();
            var window = new ConfigurationToolWindowViewModel(data.DataStore, data.MatrixFileSystem, data.HardwareKey, dialogs, events, data.SystemFileLocator, initialization.SystemSavingService, client.GatewayImporter);
            var menu = modularization.ViewModelLocator.Get<MenuCommandsViewModel>();
            var exits = 0;
            // Counts how many times the window's Exit event is raised.
            window.Exit += (s, e) => exits++;

            // saveAnswer is still null, so this Exit is cancelled at the save prompt; the next
            // one, answered false, exits without saving.
            Execute(menu.ExitCommand);
            saveAnswer = false;
            Execute(menu.ExitCommand);
            client.Dispose();
            data.Dispose();

            // Only the second Exit raised the event.
            Assert.Equal(1, exits);
            // A login dialog was requested during the module chain.
            Assert.Contains(nameof(IDialogService.OpenLogin), calls);
        }

        [Fact]
        public void OpenChoosesASystemUnlessTheSavePromptIsCancelled()
        {
            var open = new OpenCommand(fileSystem, dialogs, events, new SystemFileLocator(fileSystem), null, null, null, null);

            // With saveAnswer null, the first Open stops at the save prompt; with true, the second
            // goes on to GetSystem.
            Execute(open);
            saveAnswer = true;
            Execute(open);

            // The double records calls in order, so this also shows that no other dialog was used.
            Assert.Equal(new[] { "AskForSaveChanges", "AskForSaveChanges", "GetSystem" }, calls);
        }

        [Fact]
        public void SaveRequestsTheLiveSystemsSaveAndHidesMeanwhile()
        {
            var locator = new SystemFileLocator(fileSystem);
            locator.Reset(true, true);
            bool? live = null;
            // The subscriber captures the event's payload; live stays null if nothing is
            // published.
            events.GetEvent<DataSaveRequestedEvent>().Subscribe(value => live = value);
            var save = new SaveCommand(events, locator);

            Execute(save);

            Assert.True(live);
            Assert.False(save.IsVisible);
        }

        // The source lacks its screens table, so the merge fails after its chemical was written.
        [Fact]
        public void AFailedMergeRestoresTheDatabaseAndStillReportsTheDataReady()
        {
            var system = fileSystem.ConfigurationSystem;
            system.CreateSubDirectories();
            // The configuration system's database is the merge target, and the database under
            // Source, returned by GetSystem, is the merge source.
            MatrixDb.Create(system.MatrixDbFile);
            answer = Path.Combine(root, "Source", "Matrix.mdb");
            Directory.CreateDirectory(Path.GetDirectoryName(answer));
            MatrixDb.Create(answer);
            var chemical = new DbChemical();
            using (var db = new MatrixDb(answer))
                db.NewChemical(ref chemical, "Acid", 3, 0, 2, "", "", false, false, false, false, false, false, false, false, false, false);
            using (var db = new DaoDatabase(answer))
                db.Execute("DROP TABLE [BaseScreen]");
            var ready = 0;
            events.GetEvent<DataReadyEvent>().Subscribe(() => ready++);
            // Every call on the store double returns a new MatrixDb on the configuration system's
            // database file.
            var store = new DataInitializationTests.Double<IDataStore>((n, a) => new MatrixDb(system.MatrixDbFile)).Object;

            Execute(new MergeCommand(fileSystem, dialogs, events, new SystemFileLocator(fileSystem), store, null));

            Assert.Equal(1, ready);
            // The last dialog shown is a message, which reports the failed merge.
            Assert.Equal(nameof(IDialogService.OpenMessage), calls[calls.Count - 1]);
            // No MatrixBak.mdb backup is left in the configuration system folder after the
            // restore.
            Assert.False(File.Exists(system.Directory.CombinePaths("MatrixBak.mdb")));
            using (var db = new MatrixDb(system.MatrixDbFile))
            using (var chemicals = db.GetChemicalList())
                Assert.Empty(chemicals);
        }
    }
}
