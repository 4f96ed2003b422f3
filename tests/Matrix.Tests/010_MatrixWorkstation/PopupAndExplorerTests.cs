using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Common.Ui.Views;
using Matrix.Tests.ConfigurationTool;
using Matrix.Workstation;
using Matrix.Workstation.Client;
using Matrix.Workstation.Commands;
using Matrix.Workstation.History;
using Matrix.Workstation.History.ViewModels;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;
using Xunit;
using AppType = Matrix.Common.Interop.LdcSharedKernel.AppType;
using Seam = Matrix.Common.Client;

namespace Matrix.Tests.Workstation
{
    // The feature panes below the WPF windows and panes (which can't load under Mono): walk test, linked media, the device
    // popup and context menu, the security log; the system and NFN explorer lists and event audio. The system: network 1 (Site)
    // and 2 (North, an NFN gateway network at 10.0.0.5) with node N001 and its device L1D1, which links a picture and a message
    // for the fire status class; the screen Lobby with the background picture lobby.png. The device menu and floor plan
    // are followed here too.
    [Collection("MatrixApplication")]
    public sealed class PopupAndExplorerTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "PopupAndExplorerTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly Aggregator aggregator = new Aggregator();
        private readonly Login login = new Login();
        private readonly KeyPermissions permissions = new KeyPermissions(new HardwareKey());
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly Device device;
        private readonly int lobby;
        private readonly StatusClass fire = new StatusClass(new DbStatusClass { StatusClassNum = 1, Description = "Fire", Color = 255, SoundFile = "fire.wav" });
        private ClientTransport transport;

        public PopupAndExplorerTests()
        {
            fs = Installation.Create(root);
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), new WorkstationDB(fs.LiveData.WorkstationDbFile), permissions);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            var file = Path.Combine(root, "Matrix.mdb");
            MatrixDb.Create(file);
            using (var db = new MatrixDb(file))
            {
                var north = new DbNetwork();
                db.NewNetwork(ref north, "North", (int)AppType.NfnGateway);
                var gateway = new DbGateway();
                db.NewGateway(ref gateway, 2, "10.0.0.5");
                var node = new DbNode();
                db.NewNode(ref node, 2, "N001", "Panel", 9);
                var point = new DbDevice();
                db.NewDevice(ref point, 2, "N001", "L1D1", "Lobby smoke", 5, 0, "");
                var link = new DbDeviceLink();
                db.NewDeviceLink(ref link, 2, "N001", "L1D1", 1, DbIconLinkTypeEnum.Image, "lobby.png", false);
                db.NewDeviceLink(ref link, 2, "N001", "L1D1", 1, DbIconLinkTypeEnum.AudibleMessage, "evacuate.wav", true);
                var screen = new DbScreen();
                db.NewScreen(ref screen, DbScreen.HomeScreenId, 0, "Lobby", "lobby.png", "");
                lobby = screen.ScreenKey;
                var icon = new DbIcon();
                db.NewIcon(ref icon, "", "L1D1", 0, 0, 0, 0, 0, 0);
                var deviceIcon = new DbDeviceIcon();
                db.NewDeviceIcon(ref deviceIcon, icon.IconKey, 2, "N001", "L1D1");
                var placed = new DbIconScreen();
                db.NewIconScreen(ref placed, icon.IconKey, lobby, 10, 10, 5, 5);
                cache.Load(db);
            }
            device = (Device)cache.GetDevice(Device.GetKey(2, "N001", "L1D1"));
            login.Set(SecurityOptionsEnum.Monitor);
        }

        public void Dispose()
        {
            transport?.Dispose();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private static void WaitFor(Func<bool> condition) => Assert.True(SpinWait.SpinUntil(condition, 5000));

        private Event FireEvent(int status = 1, Action<Event> set = null)
        {
            var e = new Event(device, status) { Status = "Fire Alarm " + status, IsOffnormal = true, StatusClass = fire, OffnormalStatusClass = fire, Time = new DateTime(2024, 5, 1, 10, status, 0) };
            set?.Invoke(e);
            return e;
        }

        private static string Touch(string file)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "x");
            return file;
        }

        private ClientTransport Transport() =>
            transport = new ClientTransport(cache, aggregator, new SystemConfiguration(permissions, fs.LiveSystem.MatrixDataFile), permissions, data, login);

        private static IDialogService Dialog(Func<string, object[], object> answer) => new DataInitializationTests.Double<IDialogService>(answer).Object;

        // Walk test. WalkTestService keeps the offnormal, reliable, monitored walk-test events that EventUpdateEvent brings;
        // the pane lists them from Load (its saved layout puts Node first) and then as they come. A filter built from a row's
        // column (by or excluding the selection) hides the rows that fail it until the filters are cleared; clearing the events (after the prompt) empties the
        // service; Close saves the layout.
        [Fact]
        public void WalkTestEventsFillThePaneAndItsFiltersHideRows()
        {
            data.WalkTestColumnOrders = new[] { 1, 0, 2, 3, 4, 5, 6 };
            data.WalkTestColumnWidths = new[] { 1500, 1500, 1500, 1500, 0, 1500, 1500 };
            using (var service = new WalkTestService(aggregator))
            {
                var pane = new WalkTestEventsPaneViewModel(service, Dialog((n, a) => true), null, data, null);
                aggregator.Publish(new EventUpdateEvent(FireEvent(1, e => e.IsWalkTest = true)));
                aggregator.Publish(new EventUpdateEvent(FireEvent(2)));
                aggregator.Publish(new EventUpdateEvent(FireEvent(3, e => { e.IsWalkTest = true; e.IsReliable = false; })));
                pane.LoadCommand.Execute(null);
                aggregator.Publish(new EventUpdateEvent(FireEvent(4, e => e.IsWalkTest = true)));
                Assert.Equal(new[] { "Fire Alarm 1", "Fire Alarm 4" }, pane.Events.Select(e => e.Status));
                Assert.Equal(new[] { "Node", "Time" }, pane.ColumnDefinitions.Take(2).Select(c => ((MatrixDataGridTextColumnInfo)c).BindingPath));

                pane.ChangeContextEventCommand.Execute(pane.Events[0]);
                pane.ContextPropertyChangedCommand.Execute((MatrixDataGridTextColumnInfo)pane.ColumnDefinitions.Single(c => ((MatrixDataGridTextColumnInfo)c).BindingPath == "Status"));
                Assert.Equal(3, pane.EventCommands.FilterCommands.Count);
                Assert.NotNull(pane.EventCommands.ShowAllColumnsCommand);
                pane.EventCommands.FilterCommands.First().Execute(null);
                Assert.Equal(new[] { true, false }, pane.Events.Select(e => e.IsVisible));
                pane.ClearFiltersCommand.Execute(null);
                pane.EventCommands.FilterCommands.ElementAt(1).Execute(null);
                Assert.Equal(new[] { false, true }, pane.Events.Select(e => e.IsVisible));
                Assert.Equal(1, pane.VisibleEventCount);

                pane.ClearEventsCommand.Execute(null);
                Assert.Empty(service.GetEvents());
                Assert.Empty(pane.Events);
                pane.CloseCommand.Execute(null);
                Assert.Equal(new[] { 1, 0, 2, 3, 4, 5, 6 }, data.WalkTestColumnOrders);
                Assert.Equal(0, data.WalkTestColumnWidths.ElementAt(4));
            }
        }

        // The service keeps 4000 events: the 4001st drops the oldest, and the pane (on a new workstation's layout) drops its row,
        // found by sequence number.
        [Fact]
        public void TheWalkTestKeepsTheNewest4000Events()
        {
            using (var service = new WalkTestService(aggregator))
            {
                var pane = new WalkTestEventsPaneViewModel(service, null, null, data, null);
                pane.LoadCommand.Execute(null);
                for (uint i = 1; i <= 4001; i++)
                    aggregator.Publish(new EventUpdateEvent(FireEvent(1, e => { e.IsWalkTest = true; e.SequenceNumber = i; })));
                Assert.Equal(4000, service.GetEvents().Count());
                Assert.Equal(new uint[] { 2, 4001 }, new[] { pane.Events.First().Id, pane.Events.Last().Id });
            }
        }

        // Linked media. The device's links for the fire status class become menu commands as the context menu's factory
        // builds them (the factory is a cycle file): a command names and enables itself by its file and the user's right to view.
        // While a page is attempted, a message or a video does not play (the null player and view would throw), and a pane of an
        // NFN audio system link asks to close.
        [Fact]
        public void LinkedMediaFollowsItsFileThePermissionAndPaging()
        {
            var audio = new NfnAudioSystem(cache, new SystemConfiguration(permissions, fs.LiveSystem.MatrixDataFile), aggregator, permissions);
            LinkedMediaCommand Command(DbIconLinkTypeEnum type, bool canView) =>
                new LinkedMediaCommand(canView, fs, null, null, device.FileLinks.Single(f => f.LinkType == type), null, audio);

            var picture = Command(DbIconLinkTypeEnum.Image, true);
            Assert.Equal("View Picture (File Not Found)", picture.Name);
            Assert.False(picture.CanExecute(null));
            Touch(fs.LiveSystem.Images.GetFile("lobby.png"));
            Assert.True(picture.CanExecute(null));
            Assert.Equal("View Picture", Command(DbIconLinkTypeEnum.Image, true).Name);
            Assert.False(Command(DbIconLinkTypeEnum.Image, false).CanExecute(null));

            var exits = 0;
            var pane = new LinkedMediaPaneViewModel(DbIconLinkTypeEnum.NfnAudioSystem, "", "", audio, null);
            pane.Exit += (s, e) => exits++;
            pane.LoadCommand.Execute(null);
            audio.IsAttemptingPage = true;
            Command(DbIconLinkTypeEnum.AudibleMessage, true).Execute(null);
            pane.CloseCommand.Execute(null);
            audio.IsAttemptingPage = true;
            Assert.Equal(1, exits);
        }

        // Device popup. The popup of L1D1 lists its monitored events, selects the one asked for, and steps round them;
        // an update moves the event to the end, a delete drops it and the selection falls back to the first.
        [Fact]
        public void ThePopupListsTheMonitoredEventsOfTheDeviceAndFollowsTheirUpdates()
        {
            device.EventList.AddRange(new IEvent[] { FireEvent(1), FireEvent(2), FireEvent(3, e => e.IsMonitored = false), FireEvent(4) });
            // Its normal colour is a PresentationCore type, which the test can't name: the constructor is called by reflection.
            var create = typeof(DevicePopupWindowViewModel).GetConstructors().Single();
            var popup = (DevicePopupWindowViewModel)create.Invoke(new[] { device, device.Events.ElementAt(1), new Rect(0, 0, 10, 10), data, Activator.CreateInstance(create.GetParameters()[4].ParameterType), null });
            string[] Keys() => popup.Events.Select(e => e.Key.Split('|').Last()).ToArray();

            Assert.Equal(new[] { "1", "2", "4" }, Keys());
            Assert.Equal(2, popup.SelectedEventIndex);
            popup.NextEventCommand.Execute(null);
            popup.NextEventCommand.Execute(null);
            Assert.Equal(1, popup.SelectedEventIndex);
            popup.PreviousEventCommand.Execute(null);
            Assert.Equal(3, popup.SelectedEventIndex);

            popup.UpdateEvent(FireEvent(1));
            Assert.Equal(new[] { "2", "4", "1" }, Keys());
            Assert.Equal(2, popup.SelectedEventIndex);
            popup.UpdateEvent(FireEvent(4, e => e.IsDeleted = true));
            Assert.Equal(new[] { "2", "1" }, Keys());
            Assert.Equal(1, popup.SelectedEventIndex);
        }

        // Context menu. Its user responses (the workstation's preset ones and Custom..., as the factory adds them) need
        // local control and write a history record of the device; a blank custom response writes none.
        [Fact]
        public void TheContextMenusUserResponsesGoToTheDevicesHistory()
        {
            var file = Path.Combine(root, "History.mdb");
            HistoryDB.Create(file);
            var history = new HistoryDB(file);
            var writer = new HistoryWriter(history);
            writer.Initialize();
            var printer = new Printer();
            var logger = new SystemLogger(writer, printer, new ClientPrintLoggerConfiguration(cache, data));
            var answers = new Queue<string>(new[] { "Door propped", " " });
            var dialog = Dialog((n, a) => answers.Dequeue());
            data.OperatorResponses = new[] { "Checked" };
            DeviceContextMenuViewModel Menu()
            {
                var menu = new DeviceContextMenuViewModel();
                menu.UserResponseCommands.AddRange(data.OperatorResponses.Select(r => new UserResponseCommand(r, device, login.User.Permissions.HasLocalControl, logger)));
                menu.UserResponseCommands.Add(new UserResponseCustomCommand("Custom...", dialog, device, login.User.Permissions.HasLocalControl, logger));
                return menu;
            }

            login.Set(SecurityOptionsEnum.Monitor);
            Assert.All(Menu().UserResponseCommands, c => Assert.False(c.CanExecute(null)));
            login.Set(SecurityOptionsEnum.HasLocalControl);
            var menu = Menu();
            Assert.All(menu.UserResponseCommands, c => Assert.True(c.CanExecute(null)));
            menu.UserResponseCommands.ForEach(c => c.Execute(null));
            menu.UserResponseCommands.Last().Execute(null);

            using (writer)
            {
                var records = history.GetHistoryRecords(null, history.GetSortedSequenceNumbers(null, HistoryDB.HistoryTable.SeqNum, true), new EmptyCancelled()).ToList();
                Assert.Equal(new[] { "Checked", "Door propped" }, records.Select(r => r.EventDescription));
                Assert.Equal(2, printer.Printed.Count);
                Assert.All(records, r => Assert.Equal(new object[] { 2, "N001", "L1D1" }, new object[] { r.NetworkNumber, r.NodeAddress, r.DeviceAddress }));
            }
        }

        // The menu of an event row and of the device's icon on the floor plan (their Context, from the factory
        // with the parts EventListModule gives it) offers L1D1's plug-in commands (node type 9's NFN.cfg) beside its linked
        // media: Activate needs the control licence, which the test's key lacks; the NFN explorer item is an application.
        // Panes open through the dock, whose WPF types Mono lacks: the device history hands the history pane's view model
        // (before its Load, which needs no other part for this) L1D1 as its filter, then stops at the dock, and the explorer
        // item, enabled, goes to the dock.
        [Fact]
        public void TheDeviceMenuOffersItsCommandsTheDevicesHistoryAndTheNfnExplorer()
        {
            using (var mst = new DaoDatabase(fs.Applications.MstStatDbFile))
                mst.ExecuteNonQuery("INSERT INTO [NodeType] ([Id], [Name], [AppName]) VALUES (9, 'Panel', 'NFN')");
            Directory.CreateDirectory(fs.Applications.PlugInFileDirectory);
            File.WriteAllLines(Path.Combine(fs.Applications.PlugInFileDirectory, "NFN.cfg"),
                new[] { "ApplicationName=NFNEX", "[1]", "Name=Activate", "CommandId=7", "[2]", "Name=NFN Explorer", "Application=1" });
            var dock = new ModularView(new ContentPaneCatalog());
            var history = (HistoryPaneViewModel)FormatterServices.GetUninitializedObject(typeof(HistoryPaneViewModel));
            var audio = new NfnAudioSystem(cache, new SystemConfiguration(permissions, fs.LiveSystem.MatrixDataFile), aggregator, permissions);
            var factory = new DeviceContextMenuViewModelFactory(data, login, cache, fs, new DeviceCommandAccessor(new CommandFileLocator(fs, mstStat), new CommandPermissions(cache, login, permissions)),
                audio, permissions, null, null, dock, null, null, new DeviceHistoryRequest(dock, new Lazy<HistoryPaneViewModel>(() => history)), null,
                new Lazy<NfnExplorerPaneViewModel>(() => new NfnExplorerPaneViewModel(null, null, login, null, aggregator, cache, null, null, permissions)), null, null);
            var pane = new NewEventsPaneViewModel(EventListTests.MainList(aggregator, data), factory, aggregator, data, cache, null);
            pane.LoadCommand.Execute(null);
            aggregator.Publish(new EventUpdateEvent(FireEvent()));
            var menu = pane.Single().Context;
            var floorplan = new FloorplanViewModel(cache, fs, null, aggregator, data, null, null, factory, null, null, null, null, null);
            WithoutUiThread.Call(floorplan, "OnScreenSelectionChanged", lobby);
            floorplan.IconContextCommand.Execute(floorplan.Screen.Icons.Single());

            Assert.Equal(new[] { "Activate (Not Available)", "NFN Explorer" }, menu.PanelCommands.Select(c => c.Name));
            Assert.Equal(menu.PanelCommands.Select(c => c.Name), floorplan.Context.PanelCommands.Select(c => c.Name));
            Assert.IsType<TypeLoadException>(Record.Exception(() => menu.DeviceHistoryCommand.Execute(null)));
            var filter = (DeviceAddress)typeof(HistoryPaneViewModel).GetProperty("DeviceFilter", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(history);
            Assert.Equal((2, "N001", "L1D1"), (filter.Network, filter.Node, filter.Device));
            var explorer = Assert.IsType<PanelApplicationCommand>(menu.PanelCommands.Last());
            Assert.True(explorer.CanExecute(null));
            Assert.IsType<TypeLoadException>(Record.Exception(() => explorer.Execute(null)));
        }

        // Security log. The Configuration Tool's log (SecurityLogDB writes it) delivered with the system is read into the
        // pane's rows by a user with the security-log right; a user without it, or a system without the file, gets no rows.
        [Fact]
        public void TheSecurityLogPaneReadsTheSystemsLog()
        {
            var pane = new SecurityLogViewModel(new SecurityLogPermission(login), fs);
            login.Set(SecurityOptionsEnum.PermRWSecurityLog);
            pane.LoadCommand.Execute(null);
            Assert.Null(pane.SecurityLogsCollection);

            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "AppData"));
            try
            {
                SecurityLogDB.currentlyLoggedInUser = "Ann";
                SecurityLogDB.writeSecurityLog("Profile North changed", "Control Profiles");
                SecurityLogDB.writeSecurityLog("Profile Site added", "Control Profiles");
                Directory.CreateDirectory(fs.LiveData.ConfigurationSystem.Directory);
                File.Copy(MatrixFileSystem.SecurityLogDbPath, fs.LiveData.ConfigurationSystem.SecurityLogDbFile);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            }
            login.Set(SecurityOptionsEnum.Monitor);
            pane.LoadCommand.Execute(null);
            Assert.Null(pane.SecurityLogsCollection);
            login.Set(SecurityOptionsEnum.PermRWSecurityLog);
            pane.LoadCommand.Execute(null);
            Assert.Equal(new[] { "Ann Control Profiles Profile North changed", "Ann Control Profiles Profile Site added" },
                pane.SecurityLogsCollection.Select(l => $"{l.User} {l.Category} {l.Description}"));
            Assert.True(DateTime.TryParse(pane.SecurityLogsCollection[0].TimeStamp, out _));
        }

        // System explorer (its pane's Load). Networks above 1 by name, each with its gateway and node
        // lists, then the clients; a gateway, when selected, shows its address and the connections that the client has to it
        // (same network and address), read anew at each selection.
        [Fact]
        public void TheSystemExplorerListsTheNetworksGatewaysAndTheirConnections()
        {
            var client = Seam.FromHandle(Transport().GetHandle());
            var pane = new SystemExplorerPaneViewModel(cache, transport, mstStat, data, aggregator, null, new SystemExplorerViewPermission(login));
            pane.LoadCommand.Execute(null);
            Assert.IsType<SystemExplorerClientListViewModel>(pane.SystemExplorerObjects.Last());
            var north = (SystemExplorerNetworkViewModel)pane.SystemExplorerObjects.First().Children.Single();
            var node = (SystemExplorerNodeViewModel)north.Children.Last().Children.Single();
            node.IsSelected = true;
            Assert.Equal("Lobby smoke", node.Devices.Single().Description);
            var gateway = (SystemExplorerGatewayViewModel)north.Children.First().Children.Single();
            north.IsSelected = true;
            Assert.Equal(new[] { "North", "North" }, north.Properties.Select(p => p.Value).Take(1).Concat(new[] { north.Name }));

            gateway.IsSelected = true;
            Assert.Equal(new[] { "North", "10.0.0.5" }, gateway.Properties.Take(2).Select(p => p.Value));
            Assert.Equal(3, gateway.Properties.Count);
            ClientStructConn Connection(int net, byte host) => new ClientStructConn
            {
                Net = net, Addr = new AppAddr { IP = new byte[] { 10, 0, 0, host }, AppType = net == 2 ? (int)AppType.NfnGateway : 0 }, State = ClientEnumConnState.StateConnected,
                Diag = new ClientStructConnDiag { ConnectCount = 4 }
            };
            client.Deliver(Connection(2, 5));
            client.Deliver(Connection(2, 6));
            client.Deliver(Connection(1, 5));
            WaitFor(() => transport.GetGatewayConnections().Count() == 3);
            gateway.IsSelected = false;
            gateway.IsSelected = true;
            Assert.Equal(new[] { "Connected", "4" }, gateway.Properties.Skip(3).Take(2).Select(p => p.Value));
            Assert.Equal(7, gateway.Properties.Count);
        }

        // NFN explorer, below its dispatcher layer: the pane's requests go out through the WPF dispatcher (which Mono
        // lacks), so the test asks the service as the pane does, answers through the NFN properties stand-in, and hands the
        // pane each answer as the dispatcher would. The root network item takes the cache's name and waits for its sub-tree;
        // the answer puts the node (named with the cache's description) and the other items in name order, and the children
        // of items in the same answer under them (the node's device keyed as the cache's). An unasked update replaces an item
        // only when its online state changes, and drops items under a parent not loaded.
        [Fact]
        public void TheNfnExplorerBuildsItsTreeFromThePanelsReplies()
        {
            var client = Seam.FromHandle(Transport().GetHandle());
            using (var service = new NfnPropertiesService(transport, cache, aggregator, login))
            {
                var pane = new NfnExplorerPaneViewModel(service, null, login, null, aggregator, cache, null, new NfnExplorerViewPermission(login), permissions);
                typeof(NfnExplorerPaneViewModel).GetProperty("IsLoaded", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(pane, true);
                var process = typeof(NfnExplorerPaneViewModel).GetMethod("ProcessTreeItems", BindingFlags.NonPublic | BindingFlags.Instance);
                void Answer(string requester, IObservable<IReadOnlyCollection<NfnTreeItem>> request, params NfnTreeItem[] reply)
                {
                    var answer = request.FirstAsync().ToTask();
                    NfnProperties.Of(transport.GetHandle()).Reply(reply);
                    Assert.True(answer.Wait(5000));
                    process.Invoke(pane, new object[] { requester, true, answer.Result });
                }
                void Update(params NfnTreeItem[] items) => process.Invoke(pane, new object[] { null, false, items });
                NfnTreeItem Item(string id, string parent, int node = 0, int dsNum = 0, bool online = true) =>
                    new NfnTreeItem(id, id, "sub-" + id) { ParentId = parent, IsRoot = parent == null, IsOnline = online, HasSubTree = dsNum == 0, NfnObject = new NfnTreeItemNfnObject { Network = 2, Node = node, IsNode = node > 0 && dsNum == 0, DsNum = dsNum } };

                Answer(null, service.GetRoot(), Item("net", null));
                var network = pane.Objects.Single();
                Assert.Equal("North", network.Name);
                Assert.IsType<NfnLoadingObjectViewModel>(network.Children.Single());

                Answer("net", service.GetSubTreeItems("sub-net"), Item("Zone 9", "net"), Item("node", "net", node: 1), Item("Loop 1", "net"), Item("point", "node", node: 1, dsNum: 1001), Item("lost", "Loop 1"));
                Assert.Equal(new[] { "Nfn.GetRoot", "Nfn.GetSubTreeItems sub-net" }, client.Sent.Where(c => c.Name.StartsWith("Nfn.Get")).Select(c => string.Join(" ", new[] { c.Name }.Concat(c.Arguments))));
                Assert.Equal(new[] { "Loop 1", "N001 - Panel", "Zone 9" }, network.Children.Select(c => c.Name));
                var point = Assert.IsType<NfnDeviceObjectViewModel>(network.Children[1].Children.Single());
                Assert.Equal(("point - Lobby smoke", device.Key), (point.Name, point.DeviceKey));
                Assert.Equal("lost", network.Children[0].Children.Single().Name);

                var zone = network.Children[2];
                Update(Item("Zone 9", "net"), Item("late", "Zone 9"));
                Assert.Same(zone, network.Children[2]);
                Assert.IsType<NfnLoadingObjectViewModel>(zone.Children.Single());
                Update(Item("Zone 9", "net", online: false));
                Assert.False(network.Children.Single(c => c.Name == "Zone 9").IsOnline);
            }
        }

        // Event audio. The highest priority event's status-class sound, when its file is there, plays on the speaker
        // (stand-in) and again each time it ends; an acknowledged event stops it.
        [Fact]
        public void TheHighestPriorityEventsSoundRepeatsUntilItIsAcknowledged()
        {
            using (var client = new NfnAudioClientService(new NfnAudioClient(), permissions))
            {
                var player = new NfnAudioClientAudioPlayer(client);
                var played = new ConcurrentQueue<string>();
                player.DonePlaying += (s, f) => played.Enqueue(f);
                using (EventAudioPlayer.Run(player, aggregator, fs))
                {
                    aggregator.Publish(new HighestPriorityEventUpdateEvent(FireEvent(), true));
                    Thread.Sleep(1500);
                    Assert.Empty(played);
                    var sound = Touch(fs.LiveSystem.Audio.GetFile("fire.wav"));
                    aggregator.Publish(new HighestPriorityEventUpdateEvent(FireEvent(2), true));
                    WaitFor(() => played.Count >= 2);
                    Assert.All(played, f => Assert.Equal(sound, f));

                    aggregator.Publish(new HighestPriorityEventUpdateEvent(FireEvent(2, e => e.IsClientAcknowledged = true), true));
                    Thread.Sleep(1500);
                    var count = played.Count;
                    Thread.Sleep(2000);
                    Assert.Equal(count, played.Count);
                }
            }
        }

        // The player no longer reports playing when DonePlaying is raised, so a handler that chains the next file (as the
        // paging preview does after the stopped sound) leaves it playing that one: the stand-in ends it at once.
        [Fact]
        public void TheNextFilePlayedFromDonePlayingKeepsThePlayerPlaying()
        {
            using (var client = new NfnAudioClientService(new NfnAudioClient(), permissions))
            {
                var player = new NfnAudioClientAudioPlayer(client);
                var sound = Touch(fs.LiveSystem.Audio.GetFile("fire.wav"));
                var states = new ConcurrentQueue<string>();
                player.DonePlaying += (s, f) =>
                {
                    var ended = !player.IsPlaying;
                    states.Enqueue($"{ended} {states.IsEmpty && player.Play(sound) && player.IsPlaying}");
                };
                player.Play(sound);
                WaitFor(() => states.Count >= 2);
                Assert.Equal(new[] { "True True", "True False" }, states);
            }
        }

        // A screen loads into the floor plan as its UI subscription to the selected screen does it: the picture
        // the screen names and its drawing (Screen<id>.draw), found under the live system folder, are the files
        // FloorplanPane.xaml binds to the control's BackgroundSource and DrawingSource.
        [Fact]
        public void AScreensBackgroundPictureAndDrawingGoToTheFloorPlan()
        {
            var picture = Touch(fs.LiveSystem.Backgrounds.GetFile("lobby.png"));
            var drawing = Touch(fs.LiveSystem.BackgroundObjects.GetFile($"Screen{lobby}.draw"));
            var floorplan = new FloorplanViewModel(cache, fs, null, aggregator, data, null, null, null, null, null, null, null, null);
            WithoutUiThread.Call(floorplan, "OnScreenSelectionChanged", lobby);
            Assert.Equal((picture, drawing), (floorplan.Screen.BackgroundFile, floorplan.Screen.BackgroundElementsFile));
        }

        private sealed class Printer : IPrinterLogger
        {
            public List<string> Printed { get; } = new List<string>();

            public bool IsRunning { get; set; }

            public void Print(string text) => Printed.Add(text);
        }
    }
}
