/*
 * Drives the test monitoring pane: a tree of the networks and nodes that the monitoring profile
 * includes, and a set of event tabs made of one fixed "Common" tab plus one tab per node opened
 * from the context menu. Load subscribes to profile, tab-close and new-node notifications, builds
 * the tree, and opens or reloads the Common tab. Each later update rebuilds the tree, closes node
 * tabs whose node left it and clears events for removed nodes, comparing against the
 * TestMonitoringPreviousNodes snapshot. Names from GetNodeTabName are the key that links tree
 * nodes to tabs. Close shuts every tab and detaches the subscriptions.
 */
using Matrix.Common;
using Matrix.Common.Ui.Views;
using Matrix.Workstation.Client;
using Matrix.Workstation.Users;
using Matrix.Workstation.Views;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Reactive.Linq;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class TestMonitoringPaneViewModel : BindableBase
    {
        private TestMonitoringMenuItemsModel _testMonitoringMenuItem;
        private bool _isTestMonitoringActive;
        private bool _isContextMenuVisible;
        private IClientController ClientController { get; set; }
        private IUserLoginService UserLoginService { get; set; }
        private TestMonitoringService MonitoringService { get; set; }
        /// <summary>
        /// Read through Data on every access, so it always follows the current DataModule.
        /// </summary>
        private WorkstationData WorkstationData => Data.WorkstationData;
        private MatrixDataGridTextColumnInfo[] Columns { get; set; }

        /// <summary>
        /// Only stores dependencies and creates empty collections and commands; Subscriptions stays
        /// null until Load runs, and Close tolerates that through its null-conditional call.
        /// </summary>
        public TestMonitoringPaneViewModel(TestMonitoringService monitoringService, DataModule data, IEventAggregator eventAggregator, ViewPermission viewPermission, IDialogService dialogService, DeviceContextMenuViewModelFactory contextMenuFactory, TestMonitoringTimeoutService timeoutService, IUserLoginService userLoginService, IClientController clientController)
        {
            MonitoringService = monitoringService;
            Data = data;
            DialogService = dialogService;
            ViewPermission = viewPermission;
            EventAggregator = eventAggregator;
            ContextMenuFactory = contextMenuFactory;
            TimeOutService = timeoutService;
            UserLoginService = userLoginService;
            ClientController = clientController;
            TestMonitoringNetworks = new ObservableCollection<TestMonitoringNetworksModel>();
            ColumnDefinitions = new ObservableCollection<MatrixDataGridColumnInfo>();
            TestMonitoringTabItems = new ObservableCollection<TestMonitoringEventsPane>();
            TestMonitoringNodesTabCollection = new List<TestMonitoringNodesModel>();
            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
            NodeSelectionChangeCommand = new DelegateCommand<object>(OnNodeSelectionChange);
            ChangeContextMenuCommand = new DelegateCommand<TestMonitoringNodesModel>(SetContextMenuItems);
        }

        public ViewPermission ViewPermission { get; }

        public ObservableCollection<TestMonitoringEventModel> Events { get; set; }

        public DelegateCommand LoadCommand { get; }

        public DelegateCommand CloseCommand { get; }

        public ObservableCollection<MatrixDataGridColumnInfo> ColumnDefinitions { get; }

        /// <summary>
        /// Counted on each read, e.g. 5 events with 2 hidden gives 3; the property raises no change
        /// notification of its own.
        /// </summary>
        public int VisibleEventCount => Events.Count(e => e.IsVisible);

        public IEventAggregator EventAggregator { get; }

        public List<IDisposable> Subscriptions { get; set; }

        private DataModule Data { get; set; }

        private IDialogService DialogService { get; }

        public ObservableCollection<TestMonitoringNetworksModel> TestMonitoringNetworks { get; }

        private MonitoringProfile TestMonitoringProfileModel { get; set; }

        public ICommand ChangeContextMenuCommand { get; }

        public TestMonitoringMenuItemsModel TestMonitoringMenuItem
        {
            get { return _testMonitoringMenuItem; }
            set { SetProperty(ref _testMonitoringMenuItem, value); }
        }

        public ObservableCollection<TestMonitoringEventsPane> TestMonitoringTabItems { get; }

        /// <summary>
        /// Nodes that currently have their own tab, in opening order; the same list instance is
        /// published with every TestMonitoringNodeTabCollectionChangeEvent.
        /// </summary>
        public List<TestMonitoringNodesModel> TestMonitoringNodesTabCollection { get; }

        public ICommand NodeSelectionChangeCommand { get; }

        private DeviceContextMenuViewModelFactory ContextMenuFactory { get; }

        private TestMonitoringTimeoutService TimeOutService { get; }

        /// <summary>
        /// Snapshot of the tree's nodes after a rebuild; ClearRemovedNodeEvents compares the next
        /// rebuild against it to find the nodes that dropped out.
        /// </summary>
        public IEnumerable<TestMonitoringNodesModel> TestMonitoringPreviousNodes { get; set; }

        public bool IsTestMonitoringActive
        {
            get { return _isTestMonitoringActive; }
            set { SetProperty(ref _isTestMonitoringActive, value); }
        }

        public string TestMonitoringInActiveMessage => MLStrings.TestMonitoringConfigurationNotExistMessage;

        /// <summary>
        /// Read by the "monitor in new tab" command's CanExecute, so it controls whether that menu
        /// item can run.
        /// </summary>
        public bool IsContextMenuVisible
        {
            get { return _isContextMenuVisible; }
            set { SetProperty(ref _isContextMenuVisible, value); }
        }

        /// <summary>
        /// Runs on LoadCommand; the profile event and the node-tab-close event are kept in
        /// Subscriptions and disposed in Close, the NewNodeUpdateEvent handler is detached in Close,
        /// but the handlers attached to the session timeout and TestMonitoringTimeoutChanged are
        /// never detached here.
        /// </summary>
        private void Load()
        {
            Subscriptions = new List<IDisposable>
            {
                EventAggregator.GetEvent<TestMonitoringProfileUpdateEvent>().Subscribe(e =>
                {
                    OnTestMonitoringProileUpdate(e);
                }),
                EventAggregator.GetEvent<TestMonitoringNodeTabCloseEvent>().Subscribe(e =>
                {
                    OnNodeTabClosing(e);
                })
            };

            // Removing before adding keeps a single handler when Load runs more than once;
            // removing a handler that is not attached does nothing.
            Data.MatrixDbWriter.NewNodeUpdateEvent -= OnNewNodeUpdate;
            Data.MatrixDbWriter.NewNodeUpdateEvent += OnNewNodeUpdate;

            try
            {
               LoadTestMonitoringProfileDetail();
               // The first snapshot gives later profile updates a baseline to compare against.
               TestMonitoringPreviousNodes = TestMonitoringNetworks.SelectMany(n => n.Nodes).ToList();
               // Keys are the network address, a bar, then the node address, e.g. network 3 with
               // node "1.2" gives "3|1.2".
               MonitoringService.ClearRemovedNodesEvents(TestMonitoringNetworks.SelectMany(n => n.Nodes).Select(n => $"{n.NetworkAddress}|{n.Address}").ToList());
               LoadCommonTab();
            }
            catch (Exception)
            {
               throw;
            }
            
            // With a TimeOut of 0 or less the menu stays available; otherwise it is available only
            // while EndTime has not passed, e.g. an EndTime of 10:00 checked at 09:59 gives true.
            IsContextMenuVisible = Data.WorkstationData.TestMonitoringConfigContactDetails.TimeOut > 0 ? Data.WorkstationData.TestMonitoringConfigContactDetails.EndTime >= DateTime.Now : true;
            TimeOutService.TestMonitoringSessionTimeOutEvent += () =>
            {
                IsContextMenuVisible = false;
            };
            Data.WorkstationData.TestMonitoringTimeoutChanged += (o, e) =>
            {
                IsContextMenuVisible = true;
            };
        }

        /// <summary>
        /// Any new node written to the database is handled like a profile update with no event
        /// argument.
        /// </summary>
        private void OnNewNodeUpdate(object sender, object e)
        {
            OnTestMonitoringProileUpdate(null);
        }

        /// <summary>
        /// The tree must be rebuilt first, because both closing tabs and clearing events read the
        /// new TestMonitoringNetworks.
        /// </summary>
        private void OnTestMonitoringProileUpdate(TestMonitoringProfileUpdateEvent e)
        {
            try
            {
                LoadTestMonitoringProfileDetail();
                CloseNodeTabsRemovedFromConfiguration();
                ClearRemovedNodeEvents();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A previous node counts as removed only if no current node has both the same address and
        /// the same network address; e.g. with previous nodes (1,"A") and (2,"A") and a current
        /// tree of only (1,"A"), Clear runs for network 2, node "A". The Common tab reloads
        /// whenever the snapshot held any node, even if nothing was removed, and the snapshot is
        /// then refreshed.
        /// </summary>
        private void ClearRemovedNodeEvents()
        {
           if(TestMonitoringPreviousNodes != null && TestMonitoringPreviousNodes.Count() > 0)
           {
              TestMonitoringPreviousNodes.Where(pn => !TestMonitoringNetworks.SelectMany(n => n.Nodes).Any(n => n.Address == pn.Address && n.NetworkAddress == pn.NetworkAddress)).ForEach(n =>
              {
                 MonitoringService.Clear(n.NetworkAddress, n.Address);
              });

              LoadCommonTab();
           }
           TestMonitoringPreviousNodes = TestMonitoringNetworks.SelectMany(n => n.Nodes).ToList();            
        }

        /// <summary>
        /// True when any cached network has at least one node that the profile includes.
        /// </summary>
        private bool IsTestMonitoringExists()
        {
            var profile = Data.MatrixDataCache.TestMonitoringProfile;
            return Data.MatrixDataCache.Networks.Any(network => network.Nodes.Any(node => profile.IsIncluded(network.Address, node.Address)));
        }

        /// <summary>
        /// Rebuilds the tree from scratch: one model per cached network, then nodes the profile
        /// excludes are dropped, then networks left empty, and every remaining network is expanded.
        /// All models are new, so earlier node selection and expansion do not carry over.
        /// </summary>
        private void LoadTestMonitoringNodes()
        {
            TestMonitoringProfileModel = Data.MatrixDataCache.TestMonitoringProfile;

            TestMonitoringNetworks.Clear();
            Data.MatrixDataCache.Networks.ToList().Select(network => new TestMonitoringNetworksModel(network)).ForEach(TestMonitoringNetworks.Add);

            foreach (var networkModel in TestMonitoringNetworks)
            {
                var count = networkModel.Nodes.Count;
                var nodesToRemove = new List<TestMonitoringNodesModel>();
                // Excluded nodes are gathered first and removed afterwards, since removing inside
                // the indexed loop would shift the indices still to be read.
                for (var i = 0; i < count; i++)
                {
                    if (!TestMonitoringProfileModel.IsIncluded(networkModel.Address, networkModel.Nodes[i].Address))
                    {
                        nodesToRemove.Add(networkModel.Nodes[i]);
                    }
                }
                foreach (var node in nodesToRemove)
                {
                    networkModel.Nodes.Remove(node);
                }
            }


            // ToList copies the matches so TestMonitoringNetworks is not changed while Where
            // enumerates it.
            foreach (var networkModel in TestMonitoringNetworks.Where(network => network.Nodes.Count == 0).ToList())
            {
                TestMonitoringNetworks.Remove(networkModel);
            }

            TestMonitoringNetworks.ForEach(network => network.IsExpanded = true);
        }

        private void LoadTestMonitoringProfileDetail()
        {
            IsTestMonitoringActive = Data.MatrixDataCache.IsTestMonitoringActive;
            LoadTestMonitoringNodes();
        }

        /// <summary>
        /// Replaces the single menu item for the given node; its CanExecute reads
        /// IsContextMenuVisible when queried, so the item follows the timeout state.
        /// </summary>
        private void SetContextMenuItems(TestMonitoringNodesModel node)
        {
            var monitoringMenu = new TestMonitoringMenuItemsModel(MLStrings.MonitorInNewTab, new DelegateCommand(() => { CreateNodeTab(node); }, () => { return IsContextMenuVisible; }));
            TestMonitoringMenuItem = monitoringMenu;
        }

        /// <summary>
        /// A node gets at most one tab: an existing tab with the same name is only selected;
        /// otherwise a node pane is added and selected, the node is recorded, and the updated node
        /// list is published.
        /// </summary>
        private void CreateNodeTab(TestMonitoringNodesModel node)
        {
            try
            {
                var tabName = GetNodeTabName(node);
                if (!TestMonitoringTabItems.Any(t => t.Name == tabName))
                {
                    var monitoringTab = new TestMonitoringEventsPane(new TestMonitoringEventsPaneViewModel(MonitoringService, EventAggregator, Data, node, ContextMenuFactory, TimeOutService, UserLoginService, DialogService, ClientController))
                    {
                        Header = node.Name,
                        Name = tabName,
                        IsSelected = true
                    };
                    TestMonitoringTabItems.Add(monitoringTab);
                    TestMonitoringNodesTabCollection.Add(node);
                    EventAggregator.Publish(new TestMonitoringNodeTabCollectionChangeEvent(TestMonitoringNodesTabCollection));
                }
                else
                {
                    var tab = TestMonitoringTabItems.Where(t => t.Name == tabName).FirstOrDefault();
                    tab.IsSelected = true;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private string GetNodeTabName(TestMonitoringNodesModel node)
        {
            // Dots and spaces are stripped from the node name and the network address is appended,
            // e.g. node "10.0.1" on network 4 gives "Tab_1001_4"; the suffix keeps equal node
            // names on different networks apart.
            return $"Tab_{node.Name.Replace(".", "").Replace(" ", "")}_{node.NetworkAddress}";
        }

        /// <summary>
        /// Acts only when a tab with the node's name exists, so a repeated or unknown close event
        /// changes nothing.
        /// </summary>
        private void OnNodeTabClosing(TestMonitoringNodeTabCloseEvent e)
        {
            var node = e.ClosingNodeTab;
            var tabName = GetNodeTabName(node);
            var tab = TestMonitoringTabItems.Where(t => t.Name == tabName).FirstOrDefault();
            if (tab != null)
            {
                TestMonitoringTabItems.Remove(tab);
                TestMonitoringNodesTabCollection.Remove(node);
                EventAggregator.Publish(new TestMonitoringNodeTabCollectionChangeEvent(TestMonitoringNodesTabCollection));
            }
        }

        /// <summary>
        /// The Common tab uses the pane constructor without a node and cannot be closed by the
        /// user; when it already exists, its view model's LoadCommand runs instead of a second tab
        /// being added.
        /// </summary>
        private void LoadCommonTab()
        {
            if (TestMonitoringTabItems.Any(t => t.Name == "Common"))
            {
                (TestMonitoringTabItems.Where(t => t.Name == "Common").FirstOrDefault().DataContext as TestMonitoringEventsPaneViewModel)
                    .LoadCommand.Execute(null);
            }
            else
            {
                var monitoringTab = new TestMonitoringEventsPane(new TestMonitoringEventsPaneViewModel(MonitoringService, EventAggregator, Data, ContextMenuFactory, TimeOutService, UserLoginService, DialogService, ClientController))
                {
                    Header = MLStrings.CommonTabHeader,
                    Name = "Common",
                    AllowClosing = false,
                    IsSelected = true
                };
                TestMonitoringTabItems.Add(monitoringTab);
            }
        }

        private void CloseNodeTabsRemovedFromConfiguration()
        {
            var TabsToClose = new List<TestMonitoringEventsPane>();
            // A node tab is kept only while some node in the rebuilt tree produces its name;
            // Common is never a candidate.
            foreach (var tabItem in TestMonitoringTabItems.Where(tab => tab.Name != "Common"))
            {
                if (!TestMonitoringNetworks.Any(network => network.Nodes.Any(node => GetNodeTabName(node) == tabItem.Name)))
                {
                    TabsToClose.Add(tabItem);
                }
            }

            // Tabs are collected before any CloseCommand runs, so closing happens after the
            // enumeration has finished, and each tab is closed through its own view model.
            TabsToClose.ForEach(tab => (tab.DataContext as TestMonitoringEventsPaneViewModel).CloseCommand.Execute(null));
        }

        /// <summary>
        /// Selecting a node switches to its tab if one is open, otherwise to the Common tab; any
        /// other selected object, such as a network model, is ignored.
        /// </summary>
        private void OnNodeSelectionChange(object obj)
        {
            if (obj is TestMonitoringNodesModel)
            {
                var s = (TestMonitoringNodesModel)obj;
                var tabName = GetNodeTabName(s);
                var tab = TestMonitoringTabItems.Where(t => t.Name == tabName).FirstOrDefault();
                if (tab != null)
                {
                    tab.IsSelected = true;
                    return;
                }

                tab = TestMonitoringTabItems.Where(t => t.Name == "Common").FirstOrDefault();
                tab.IsSelected = true;
            }

        }

        /// <summary>
        /// Every tab, Common included, is closed through its view model from a copied list, so
        /// closing cannot change the collection being enumerated; then the subscriptions are
        /// disposed and the node update handler is detached.
        /// </summary>
        private void Close()
        {
            TestMonitoringTabItems?.ToList().ForEach(tab => (tab.DataContext as TestMonitoringEventsPaneViewModel).CloseCommand.Execute(null));
            Subscriptions?.ForEach(s => s.Dispose());
            Data.MatrixDbWriter.NewNodeUpdateEvent -= OnNewNodeUpdate;
        }
    }
}
