/*
 * Runs the Configuration Tool's audio groups, DVC inputs and networks view models through their
 * commands against a new Matrix database under a temporary root, then checks what the database
 * holds. The constructor builds the folders and databases, loads a DataStore, and seeds networks A
 * and B, with a node, a device and a gateway on A. Every dialog goes through one callback:
 * messages are collected, YesNo answers true, ShowProgress runs its work at once, and MigrateNode
 * runs a NodeMigrationViewModel toward network B at the number in nodeNumber. Tests read the
 * results back through Db, the store's MatrixDb.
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
    // The audio groups, DVC inputs and networks windows' view models, made as MenuCommandsViewModel makes them, over
    // NFN networks A (node N001 "Panel" with point L1D1, gateway 10.0.0.1) and B. The dialogs' double records the
    // messages, answers Yes, and runs the node migration window's view model as DialogService.MigrateNode does.
    [Collection("MatrixApplication")]
    public sealed class AudioAndNetworkWindowTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, from a Guid. The Collection attribute puts this
        /// class in xUnit's MatrixApplication collection, so its tests don't run in parallel with
        /// the others there while each one sets MatrixApplication.RootPath.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "AudioAndNetworkWindowTests-" + Guid.NewGuid());
        private readonly DataStore store;
        private readonly EventAggregator events = new EventAggregator();
        /// <summary>
        /// The text of each OpenMessage call, in order; tests count these to see how many refusals
        /// were shown.
        /// </summary>
        private readonly List<string> messages = new List<string>();
        private readonly IDialogService dialogs;
        private DbNetwork a, b;
        private DbNode node;
        /// <summary>
        /// The node number that the MigrateNode callback gives the migration view model; a test
        /// sets it before each MigrateNodeCommand.
        /// </summary>
        private int nodeNumber;

        public AudioAndNetworkWindowTests()
        {
            // Set first, before the file system and its databases are made under root.
            MatrixApplication.RootPath = root;
            var fs = new MatrixFileSystem();
            fs.ConfigurationSystem.CreateSubDirectories();
            MatrixDb.Create(fs.ConfigurationSystem.MatrixDbFile);
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            // Only the live data folder is created here, not the workstation database file.
            Directory.CreateDirectory(Path.GetDirectoryName(fs.LiveData.WorkstationDbFile));
            store = new DataStore(fs);
            // The seeding below goes through store.MatrixDb, so the store is loaded first.
            store.Load();
            // These networks join those the new database already has: the networks test expects
            // "Site" listed before A and B.
            Db.NewNetwork(ref a, "A", DbNetworkType.Nfn);
            Db.NewNetwork(ref b, "B", DbNetworkType.Nfn);
            Db.NewNode(ref node, a.NetworkNum, "N001", "Panel", 0);
            var device = new DbDevice();
            Db.NewDevice(ref device, a.NetworkNum, "N001", "L1D1", "Smoke", 5, 0, "");
            var gateway = new DbGateway();
            Db.NewGateway(ref gateway, a.NetworkNum, "10.0.0.1");
            // As used here, the callback gets the called member's name and arguments, and what it
            // returns is the call's result.
            dialogs = new DataInitializationTests.Double<IDialogService>((name, args) =>
            {
                if (name == nameof(IDialogService.OpenMessage))
                    messages.Add((string)args[0]);
                // The work runs synchronously, with a reporter that returns null to every call, so
                // a command that shows progress has finished when Execute returns.
                if (name == nameof(IDialogService.ShowProgress))
                    ((Action<IProgressReporter>)args[0])(new DataInitializationTests.Double<IProgressReporter>((n, x) => null).Object);
                // Every call but MigrateNode ends here: YesNo gets true, so each confirmation is
                // accepted, and the rest get null.
                if (name != nameof(IDialogService.MigrateNode))
                    return name == nameof(IDialogService.YesNo) ? (object)true : null;
                // The lambda reads the dialogs field when it runs, after the constructor has
                // assigned it. The arguments are taken as the database first and the node second.
                var migration = new NodeMigrationViewModel(dialogs, (DbNode)args[1], (IMatrixDB)args[0]) { NodeNumber = nodeNumber };
                // Picks network B; Single throws unless B is offered exactly once.
                migration.Network.Value = migration.Network.Values.Single(n => n.Value == b.NetworkNum);
                migration.SubmitCommand.Execute(null);
                return migration.GetResult();
            }).Object;
        }

        /// <summary>
        /// The store is disposed before its folder is deleted.
        /// </summary>
        public void Dispose()
        {
            store.Dispose();
            Directory.Delete(root, true);
        }

        private IMatrixDB Db => store.MatrixDb;

        // Two new groups named alike (in another case) are refused until one is renamed; the save writes both with their
        // type, input and node and publishes the change. A second window deletes one and turns the other into a system
        // group: it then plays on the device, with no input.
        [Fact]
        public void AudioGroupsSaveTheirTypeInputAndOutputsAndRefuseADuplicateName()
        {
            var input = new DbDvcInput();
            Db.NewDvcInput(ref input, "Emergency", 1035, 1, 0);
            var changes = 0;
            // Counts publishes. Only the one successful save below may publish, so the refused
            // save must publish nothing.
            events.GetEvent<AudioGroupsChangedEvent>().Subscribe(() => changes++);
            // Each window is a new view model over the same store and event, loaded at once, so
            // the second window sees what the first saved.
            AudioGroupsViewModel Open()
            {
                var window = new AudioGroupsViewModel(store, dialogs, events.GetEvent<AudioGroupsChangedEvent>());
                window.LoadCommand.Execute(null);
                return window;
            }

            var vm = Open();
            // The two names differ only in case, and the save below is refused, so the duplicate
            // check ignores case.
            foreach (var name in new[] { "Lobby", "lobby" })
            {
                vm.AddCommand.Execute(null);
                vm.AudioGroups.Current.Name.Value = name;
                // Single throws unless exactly one input and one output are offered: input 1035
                // and node N001.
                vm.AudioGroups.Current.Input.Value = vm.AudioGroups.Current.Input.Values.Single();
                vm.AudioGroups.Current.Outputs.Single().IsSelected = true;
            }

            // The refusal writes nothing, not even the group whose name was valid.
            Assert.False(vm.SaveCommand.Execute(true));
            Assert.Empty(Db.GetAudioGroupList().ToList());
            vm.AudioGroups.Current.Name.Value = "Stairs";
            Assert.True(vm.SaveCommand.Execute(true));
            var groups = Db.GetAudioGroupList().ToList().OrderBy(g => g.Description).ToList();
            Assert.Equal(new[] { "Lobby:0:1035", "Stairs:0:1035" }, groups.Select(g => $"{g.Description}:{g.Type}:{g.Input}"));
            var point = Assert.Single(Db.GetAudioPointList(groups[0].AudioGroupKey).ToList());
            // The selected output is stored as a Node link keyed by the node key's text.
            Assert.Equal((DbLinkType.Node, node.NodeKey.ToString()), (point.LinkType, point.LinkKey));
            Assert.Equal(1, changes);

            vm = Open();
            vm.AudioGroups.Current = vm.AudioGroups.Single(g => g.Name.Value == "Stairs");
            vm.DeleteCommand.Execute(null);
            var lobby = vm.AudioGroups.Single();
            lobby.Type.Value = vm.Types.Single(t => t.Value == DbAudioGroupTypeEnum.SysGroup);
            // Turning the group into a system group offers a new single output, which must be
            // selected again; it is saved as a Device link, with input 0.
            lobby.Outputs.Single().IsSelected = true;
            Assert.True(vm.SaveCommand.Execute(true));
            var group = Assert.Single(Db.GetAudioGroupList().ToList());
            Assert.Equal(("Lobby", (int)DbAudioGroupTypeEnum.SysGroup, 0), (group.Description, group.Type, group.Input));
            Assert.Equal(DbLinkType.Device, Assert.Single(Db.GetAudioPointList(group.AudioGroupKey).ToList()).LinkType);
        }

        // Outside mass notification the list holds the push-button inputs 1035 and 1037 and the sequences, by priority;
        // input 1100 stays hidden and kept. The push-button inputs and the input an audio group plays from can't be deleted.
        [Fact]
        public void DvcInputsSaveARenameARaisedPriorityAndADeleteButKeepFixedAndInUseInputs()
        {
            // The priorities run 1 to 5 in this order.
            foreach (var (number, priority) in new[] { (1035, 1), (1037, 2), (1, 3), (2, 4), (1100, 5) })
            {
                var input = new DbDvcInput();
                Db.NewDvcInput(ref input, "Input " + number, number, priority, 0);
            }

            var group = new DbAudioGroup();
            // The last argument, 2, is the input the group plays from, so input 2 can't be deleted
            // below.
            Db.NewAudioGroup(ref group, "Lobby", 0, 2);
            var vm = new DvcInputsViewModel(store, dialogs);
            vm.LoadCommand.Execute(null);
            DvcInputViewModel Select(int number) => vm.DvcInputs.Current = vm.DvcInputs.Single(i => i.Input.Value == number);

            // Input 1100 is left out of the view, and the rest are ordered by priority.
            Assert.Equal(new[] { 1035, 1037, 1, 2 }, vm.DvcInputs.View.Cast<DvcInputViewModel>().Select(i => i.Input.Value));
            Assert.True(Select(1035).InputType.IsReadOnly);
            Assert.False(vm.DeleteCommand.CanExecute(null));
            Select(2);
            Assert.False(vm.DeleteCommand.CanExecute(null));
            Select(1);
            vm.DeleteCommand.Execute(null);
            Select(2).Name.Value = "Evacuate";
            // Traced: after input 1 (priority 3) is deleted, input 2 (priority 4) is raised above
            // 1037 (priority 2). The two swap priorities, 2 and 4, and the gap at 3 stays.
            vm.RaisePriorityCommand.Execute(null);

            Assert.True(vm.SaveCommand.Execute(true));
            Assert.Equal(new[] { "2:2:Evacuate", "1035:1:Input 1035", "1037:4:Input 1037", "1100:5:Input 1100" },
                Db.GetDvcInputList().ToList().OrderBy(i => i.Input).Select(i => $"{i.Input}:{i.Priority}:{i.Description}"));
        }

        // A network with a node can't be deleted. A new network saves only once its gateways' addresses are valid and
        // distinct; then the renames, the new gateways and the deleted one are written.
        [Fact]
        public void NetworksSaveNamesAndGatewaysAndRefuseAnInvalidOrRepeatedAddress()
        {
            var vm = new NetworksViewModel(store, dialogs, events);
            vm.LoadCommand.Execute(null);
            var north = vm.Networks.Single(n => n.Id == a.NetworkNum);
            vm.SelectedItem = north;
            // Network A holds node N001, so it can't be deleted.
            Assert.False(vm.DeleteCommand.CanExecute(null));
            north.Description.Value = "North";
            north.Nodes.Single().Description.Value = "Lobby panel";
            vm.SelectedItem = north.Gateways.Single();
            vm.DeleteCommand.Execute(null);
            vm.AddNetworkCommand.Execute(null);
            var south = vm.SelectedNetwork;
            south.Description.Value = "South";
            // "10.0.0" has three parts and is invalid, so the first save is refused.
            foreach (var address in new[] { "10.0.0", "10.0.0.2" })
            {
                vm.SelectedItem = south;
                vm.AddGatewayCommand.Execute(null);
                vm.SelectedGateway.IpAddress.Value = address;
            }

            Assert.False(vm.SaveCommand.Execute(true));
            south.Gateways[0].IpAddress.Value = "10.0.0.2";
            Assert.False(vm.SaveCommand.Execute(true));
            Assert.Equal(2, messages.Count);
            // Neither refused save wrote anything, not even the rename of A.
            Assert.Equal(new[] { "Site", "A", "B" }, Db.GetNetworkList().ToList().Select(n => n.Description));
            south.Gateways[0].IpAddress.Value = "10.0.0.3";
            Assert.True(vm.SaveCommand.Execute(true));

            var networks = Db.GetNetworkList().ToList();
            // The new network is added after B, so networks[3] is South.
            Assert.Equal(new[] { "Site", "North", "B", "South" }, networks.Select(n => n.Description));
            Assert.Empty(Db.GetGatewayList(a.NetworkNum).ToList());
            Assert.Equal(new[] { "10.0.0.2", "10.0.0.3" }, Db.GetGatewayList(networks[3].NetworkNum).ToList().Select(g => g.IPAddress).OrderBy(s => s));
            Assert.Equal("Lobby panel", Db.GetNodeList(a.NetworkNum).ToList().Single().Description);
        }

        // The networks window's node migration: a node number in use on network B is refused and nothing moves; a free one
        // moves the node with its point and a copy of its audio point to B, deletes the emptied node and reloads the tree.
        [Fact]
        public void ANodeMigratesToAnotherNfnNetworkAtAFreeNodeNumberOnly()
        {
            var taken = new DbNode();
            // Takes number 2 on B, so the first migration attempt collides.
            Db.NewNode(ref taken, b.NetworkNum, "N002", "Other", 0);
            var group = new DbAudioGroup();
            Db.NewAudioGroup(ref group, "Lobby", 0, 0);
            var point = new DbAudioPoint();
            Db.NewAudioPoint(ref point, group.AudioGroupKey, DbLinkType.Node, node.NodeKey.ToString(), 0);
            var vm = new NetworksViewModel(store, dialogs, events);
            vm.LoadCommand.Execute(null);
            var networkA = vm.Networks.Single(n => n.Id == a.NetworkNum);
            // Number 2 is refused and the node stays on A. It is selected again, and number 5
            // moves it.
            foreach (var number in new[] { 2, 5 })
            {
                nodeNumber = number;
                vm.SelectedItem = networkA.Nodes.Single();
                vm.MigrateNodeCommand.Execute(null);
            }

            // The single message comes from the refused attempt at number 2.
            Assert.Single(messages);
            Assert.Empty(networkA.Nodes);
            Assert.Equal(new[] { "N002", "N005" }, vm.Networks.Single(n => n.Id == b.NetworkNum).Nodes.Select(n => n.Model.Address));
            var moved = new DbNode();
            Assert.True(Db.GetNode(ref moved, b.NetworkNum, "N005"));
            Assert.Equal("Panel", moved.Description);
            Assert.Equal("L1D1", Db.GetDeviceListByLocation(b.NetworkNum, "N005").ToList().Single().Address);
            Assert.Empty(Db.GetNodeList(a.NetworkNum).ToList());
            // The audio group now has a point keyed by the moved node's new key.
            Assert.Contains(moved.NodeKey.ToString(), Db.GetAudioPointList(group.AudioGroupKey).ToList().Select(p => p.LinkKey));
        }
    }
}
