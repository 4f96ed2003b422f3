/*
 * Tests for the data windows' view models over a freshly created configuration system whose store
 * is loaded in the constructor. A dialog double records the text of every message shown and
 * answers YesNo with true. Each test seeds rows through Db where needed, drives Load, Add, Copy
 * and Save commands, and uses SaveCommand's boolean result to tell a refused save from one that
 * went through. The rows are then read back through the store's database. AddNode builds the
 * network and panel that the two profile tests edit, keeping the network in net for later lookups.
 */
using System;
using System.Collections.Generic;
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
    // The data windows' view models, made as MenuCommandsViewModel makes them, over the configuration
    // system under MatrixApplication's root: Load, edit, Save, then the records are read back.
    [Collection("MatrixApplication")]
    public sealed class DataWindowTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "DataWindowTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fileSystem;
        private readonly DataStore store;
        private readonly List<string> messages = new List<string>();
        private readonly IDialogService dialogs;
        /// <summary>
        /// Filled by AddNode through the ref call; its NetworkNum is assigned there.
        /// </summary>
        private DbNetwork net;

        public DataWindowTests()
        {
            MatrixApplication.RootPath = root;
            fileSystem = new MatrixFileSystem();
            fileSystem.ConfigurationSystem.CreateSubDirectories();
            MatrixDb.Create(fileSystem.ConfigurationSystem.MatrixDbFile);
            new MatrixDataFile(fileSystem.ConfigurationSystem.MatrixDataFile).Write(new MatrixData());
            Directory.CreateDirectory(fileSystem.Applications.Directory);
            MstStatDB.Create(fileSystem.Applications.MstStatDbFile);
            Directory.CreateDirectory(Path.GetDirectoryName(fileSystem.LiveData.WorkstationDbFile));
            store = new DataStore(fileSystem);
            store.Load();
            // The messages shown are recorded; a deletion is confirmed.
            dialogs = new DataInitializationTests.Double<IDialogService>((name, args) =>
            {
                if (name == nameof(IDialogService.OpenMessage))
                    messages.Add((string)args[0]);
                // The cast makes both branches of the conditional object, so true can be returned;
                // every other dialog gets null.
                return name == nameof(IDialogService.YesNo) ? (object)true : null;
            }).Object;
        }

        public void Dispose()
        {
            store.Dispose();
            Directory.Delete(root, true);
        }

        /// <summary>
        /// Reads the store's own database each time, so rows added here are the ones the view
        /// models load.
        /// </summary>
        private IMatrixDB Db => store.MatrixDb;

        // An NFN network with panel 001.
        private void AddNode()
        {
            Db.NewNetwork(ref net, "NFN", DbNetworkType.Nfn);
            var node = new DbNode();
            Db.NewNode(ref node, net.NetworkNum, "001", "Panel", 9);
        }

        [Fact]
        public void ChemicalsAreSavedWithTheirReactivityAndADuplicateNameIsRefused()
        {
            var vm = new ChemicalsViewModel(dialogs, store, new SystemFileLocator(fileSystem));
            // Load comes first so the list exists before Add puts a new chemical into it and makes
            // it current.
            vm.LoadCommand.Execute(null);
            vm.AddCommand.Execute(null);
            var acid = vm.Chemicals.Current;
            acid.Name.Value = "Acid";
            // The last reactivity offered, which the read-back expects to be MayDetonate.
            acid.Reactivity.Value = ChemicalsViewModel.Reactivities.Last().Value;
            acid.IsCorrosive.Value = true;
            vm.AddCommand.Execute(null);
            vm.Chemicals.Current.Name.Value = "Acid";

            // A save with two chemicals of one name fails as a whole: the next line shows neither
            // was written.
            Assert.False(vm.SaveCommand.Execute(true));
            Assert.Empty(Db.GetChemicalList().ToList());
            vm.Chemicals.Current.Name.Value = "Lye";
            // Renaming the second chemical alone lets the same save through.
            Assert.True(vm.SaveCommand.Execute(true));

            var saved = Db.GetChemicalList().ToList();
            Assert.Equal(new[] { "Acid", "Lye" }, saved.Select(c => c.Name));
            Assert.Equal(((int)DbChemicalReactivityEnum.MayDetonate, true), (saved[0].Reactivity, saved[0].IsCorrosive));
            // Exactly one message was shown across both saves.
            Assert.Single(messages);
        }

        // A sign's address is its identity: a changed address replaces the stored row.
        [Fact]
        public void SignsAreSavedAndASharedAddressIsRefused()
        {
            // Registers type 12 as a sign in the catalog, the type the stored appliance is given
            // below.
            using (var mst = new DaoDatabase(fileSystem.Applications.MstStatDbFile))
                mst.Execute("INSERT INTO [AppType] ([Id], [Name], [AppClass]) VALUES (12, 'Sign', 0)");
            var old = new DbOutputAppliance();
            Db.NewOutputAppliance(ref old, "Hall", "10.0.0.1", 12);
            var vm = new SignsViewModel(dialogs, store);
            vm.LoadCommand.Execute(null);
            // Hall moves to .2 before Lobby is given the same address, so the pair conflicts.
            vm.Signs.Current.IpAddress.Value = "10.0.0.2";
            vm.AddCommand.Execute(null);
            vm.Signs.Current.Name.Value = "Lobby";
            vm.Signs.Current.IpAddress.Value = "10.0.0.2";

            Assert.False(vm.SaveCommand.Execute(true));
            vm.Signs.Current.IpAddress.Value = "10.0.0.3";
            Assert.True(vm.SaveCommand.Execute(true));

            // Hall keeps its name and type under its new address, and Lobby is stored with its
            // own.
            Assert.Equal(new[] { ("Hall", "10.0.0.2", 12), ("Lobby", "10.0.0.3", 12) },
                Db.GetOutputApplianceList().Select(s => (s.Description, s.IPAddress, s.AType)).OrderBy(s => s.Description));
        }

        // A copy takes the macro's settings under a new name, and a name used twice is refused; closing the window tells the others.
        [Fact]
        public void MacrosAreSavedWithTheirCopyAndAnEmptyNameIsRefused()
        {
            // A private aggregator, so only this view model's notifications are counted.
            var events = new EventAggregator();
            var changed = 0;
            events.GetEvent<MacrosChangedEvent>().Subscribe(() => changed++);
            var vm = new MacrosViewModel(store, dialogs, store.PluginFile, events.GetEvent<MacrosChangedEvent>());
            vm.LoadCommand.Execute(null);
            vm.AddCommand.Execute(null);
            var macro = vm.Macros.Current;
            macro.RequireConfirmation.Value = true;
            // A name of whitespace alone counts as empty and is refused.
            macro.Name.Value = " ";

            Assert.False(vm.SaveCommand.Execute(true));
            macro.Name.Value = "Evacuate";
            // The copy becomes current; the read-back shows it stored as "New" with the original's
            // confirmation setting.
            vm.CopyCommand.Execute(null);
            Assert.True(vm.SaveCommand.Execute(true));
            // A second macro of the same name is refused.
            var name = vm.Macros.Current.Name.Value;
            vm.Macros.Current.Name.Value = "Evacuate";
            Assert.False(vm.SaveCommand.Execute(true));
            vm.Macros.Current.Name.Value = name;
            vm.UnloadCommand.Execute(null);

            var saved = Db.GetMacroList().ToList();
            Assert.Equal(new[] { "Evacuate", "New" }, saved.Select(m => m.Description).OrderBy(d => d));
            Assert.All(saved, m => Assert.True(m.RequireConfirmation));
            // One notification in all, although a save went through before the window was closed.
            Assert.Equal(1, changed);
        }

        [Fact]
        public void AControlProfileIsSavedWithItsNodes()
        {
            AddNode();
            var profile = new DbControlProfile();
            Db.NewControlProfile(ref profile, "Ops");
            var vm = new ControlProfilesViewModel(dialogs, store);
            vm.LoadCommand.Execute(null);
            // The profile made above is the only one loaded.
            var edited = Assert.Single(vm.ControlProfiles);
            edited.Name.Value = "Operators";
            // Putting the network into the profile brings in its panel, which is stored as a
            // profile node.
            edited.Networks.Single().IsInProfile = true;

            Assert.True(vm.SaveCommand.Execute(true));

            var node = new DbControlProfileNode();
            Assert.True(Db.GetControlProfile(ref profile, profile.ControlProfileKey));
            Assert.Equal("Operators", profile.Description);
            Assert.True(Db.GetControlProfileNode(ref node, profile.ControlProfileKey, net.NetworkNum, "001"));
        }

        // A monitoring profile stores what it leaves out.
        [Fact]
        public void AMonitoringProfileIsSavedWithTheNodeItLeavesOut()
        {
            AddNode();
            var profile = new DbMonitoringProfile();
            Db.NewMonitoringProfile(ref profile, "Night");
            var vm = new MonitoringProfilesViewModel(dialogs, store);
            vm.LoadCommand.Execute(null);
            var edited = Assert.Single(vm.MonitoringProfiles);
            edited.Name.Value = "Nights";
            // Leaving the only panel out of the profile is what gets stored.
            edited.Networks.Single().Nodes.Single().IsInProfile = false;

            Assert.True(vm.SaveCommand.Execute(true));

            Assert.True(Db.GetMonitoringProfile(ref profile, profile.MonitoringProfileKey));
            Assert.Equal("Nights", profile.Description);
            // The single assignment row names panel 001, the node left out.
            Assert.Equal("001", Assert.Single(Db.GetMonitoringProfileAssignmentList(profile.MonitoringProfileKey).ToList()).NodeAddress);
        }
    }
}
