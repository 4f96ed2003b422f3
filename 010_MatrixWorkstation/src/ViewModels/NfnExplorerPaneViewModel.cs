/*
 * Drives a tree-shaped network explorer pane. Tree items are loaded from NfnPropertiesService and
 * built into view models in Objects and their Children. An id-keyed map, with a device-key index,
 * lets later replies, pushed tree updates and aggregator events find nodes that already exist.
 * Load subscribes to the service and the aggregator and requests the root, and Close undoes all of
 * that and clears the tree. Service results are observed on the dispatcher at ApplicationIdle, so
 * tree changes run on the UI thread. Selecting an object fetches its property page and context
 * commands; commands are confirmed, logged, then executed.
 */
namespace Matrix.Workstation.ViewModels
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Matrix.Common;
    using Matrix.Common.Db;
    using Matrix.Workstation.AdviseEvents;
    using Matrix.Workstation.History;
    using Matrix.Workstation.Users;
    using Prism.Mvvm;
    using Unity;

    /// <summary>
    /// View model for the explorer pane; it owns the visible tree, the current selection, its
    /// properties and the context command set, and also acts as the owner passed into each created
    /// object view model.
    /// </summary>
    internal sealed class NfnExplorerPaneViewModel : BindableBase
    {
        private NfnObjectBaseViewModel _currentObject;
        private NfnCommandSetViewModel _contextCommands;
        private bool _isViewingWalkTest;
        private NfnNodeWalkTestConfigViewModel _walkTestConfiguration;

        /// <summary>
        /// Only stores dependencies and builds commands; no service call or subscription happens
        /// until LoadCommand runs.
        /// </summary>
        public NfnExplorerPaneViewModel(
            NfnPropertiesService service,
            IDialogService dialogService,
            IUserLoginService userLoginService,
            IAdviseEventReporter adviseEventReporter,
            IEventAggregator eventAggregator,
            IMatrixDataCache matrixDataCache,
            CommandLogger commandLogger,
            NfnExplorerViewPermission viewPermission,
            KeyPermissions keyPermissions)
        {
            this.Service = service;
            this.DialogService = dialogService;
            this.UserLoginService = userLoginService;
            this.AdviseEventReporter = adviseEventReporter;
            this.EventAggregator = eventAggregator;
            this.MatrixDataCache = matrixDataCache;
            this.CommandLogger = commandLogger;
            this.ViewPermission = viewPermission;
            this.KeyPermissions = keyPermissions;

            this.LoadCommand = new DelegateCommand(this.Load);
            this.CloseCommand = new DelegateCommand(this.Close);
            // This command passes publish true, so a selection made here raises
            // DeviceFocusChangedEvent; selections driven by SelectDevice and device lookups pass
            // false so they are not broadcast back out.
            this.ChangeCurrentObjectCommand = new DelegateCommand<NfnObjectBaseViewModel>(
                ti => this.ChangeCurrentObject(ti, true));
            // Selects the object first, because ProcessCommandCollection only applies commands
            // whose tree id matches CurrentObject.
            this.ChangeContextObjectCommand = new DelegateCommand<NfnObjectBaseViewModel>(this.ChangeContextObject);
            this.EditPropertyCommand = new DelegateCommand<NfnPropertyViewModel>(
                property => this.EditProperty(property));
        }

        public ICommand LoadCommand { get; }

        public ICommand CloseCommand { get; }

        public ICommand ChangeCurrentObjectCommand { get; }

        public ICommand ChangeContextObjectCommand { get; }

        public ICommand EditPropertyCommand { get; }

        public NfnExplorerViewPermission ViewPermission { get; }

        public NfnCommandSetViewModel ContextCommands
        {
            get => this._contextCommands;
            private set => this.SetProperty(ref this._contextCommands, value);
        }

        public NfnObjectBaseViewModel CurrentObject
        {
            get => this._currentObject;
            private set => this.SetProperty(ref this._currentObject, value);
        }

        public bool IsViewingWalkTest
        {
            get => this._isViewingWalkTest;
            set => this.SetProperty(ref this._isViewingWalkTest, value);
        }

        public NfnNodeWalkTestConfigViewModel WalkTestConfiguration
        {
            get => this._walkTestConfiguration;
            set => this.SetProperty(ref this._walkTestConfiguration, value);
        }

        /// <summary>
        /// Root-level items only, created from tree items flagged IsRoot; deeper items live in
        /// their parent's Children collection.
        /// </summary>
        public ObservableCollection<NfnObjectBaseViewModel> Objects { get; } =
            new ObservableCollection<NfnObjectBaseViewModel>();

        private IDialogService DialogService { get; }

        private NfnPropertiesService Service { get; }

        private IUserLoginService UserLoginService { get; }

        private IAdviseEventReporter AdviseEventReporter { get; }

        private IEventAggregator EventAggregator { get; }

        private IMatrixDataCache MatrixDataCache { get;  }

        private KeyPermissions KeyPermissions { get; }

        private CommandLogger CommandLogger { get; }

        /// <summary>
        /// Indexes every data object with a non-null Data.Id at any depth; AddObject and
        /// RemoveObject keep it in step with Objects and the Children collections.
        /// </summary>
        private NfnDataObjectViewModelSet ObjectMap { get; } = new NfnDataObjectViewModelSet();

        /// <summary>
        /// Pending device-location request; a newer SelectDevice disposes it so only the latest
        /// lookup's result is handled.
        /// </summary>
        private IDisposable DeviceSearch { get; set; }

        /// <summary>
        /// Device requested before Load ran; Load replays it once and then clears it.
        /// </summary>
        private IDevice StartupDevice { get; set; }

        /// <summary>
        /// ProcessTreeItems and ChangeCurrentObject return early while false, so service replies
        /// that land after Close do not rebuild the cleared tree.
        /// </summary>
        private bool IsLoaded { get; set; }

        /// <summary>
        /// Aggregator subscriptions created in Load and disposed in Close.
        /// </summary>
        private IEnumerable<IDisposable> Subscriptions { get; set; }

        /// <summary>
        /// Requests children for this object's SubTreeId and attributes the reply to its Data.Id;
        /// on error the object is still marked IsSubTreeLoaded through
        /// ProcessTreeItemsRequestFailed.
        /// </summary>
        internal void GetSubTreeItems(NfnDataObjectViewModel nfnObject)
        {
            this.Service.GetSubTreeItems(nfnObject.Data.SubTreeId)
                .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                .Subscribe(
                    treeItems => this.ProcessTreeItems(nfnObject.Data.Id, true, treeItems),
                    ex => this.ProcessTreeItemsRequestFailed(nfnObject.Data.Id));
        }

        /// <summary>
        /// Deferred to UI idle; before Load the device is only remembered, otherwise an already
        /// built device node is selected directly, or else the service is asked where the device
        /// sits in the tree.
        /// </summary>
        public void SelectDevice(IDevice device, bool exactMatch)
        {
            Application.Current.InvokeUiIdle(() =>
            {
                if (!this.IsLoaded)
                {
                    this.StartupDevice = device;
                    return;
                }

                // Uses the device-key index, which covers only device objects already built into
                // the tree.
                NfnDeviceObjectViewModel nfnDevice = this.ObjectMap.GetValueOrDefaultByDeviceKey(device.Key);

                if (nfnDevice != null)
                {
                    this.ChangeCurrentObject(nfnDevice, false);
                    return;
                }

                // Replacing the search drops any earlier lookup, so a slower older result cannot
                // override the latest selection.
                this.DeviceSearch?.Dispose();
                this.DeviceSearch = this.Service.GetDeviceLocation(device, true)
                    .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                    .Subscribe(this.ProcessDeviceLocation);
            });
        }

        /// <summary>
        /// Sets IsLoaded before anything else so that replies and the replayed startup selection
        /// pass the IsLoaded checks.
        /// </summary>
        private void Load()
        {
            this.IsLoaded = true;

            // Pushed tree changes are merged with isResponse false, which keeps existing unchanged
            // items.
            this.Service.TreeUpdatedAsync += this.OnServiceOnTreeUpdatedAsync;

            this.Service.GetRoot()
                .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                .Subscribe(treeItems => this.ProcessTreeItems(null, true, treeItems),
                    ex => this.ProcessTreeItemsRequestFailed(null));

            // SelectDevice queues its work through InvokeUiIdle; by the time it runs IsLoaded is
            // true, so the device is looked up rather than stored again.
            if (this.StartupDevice != null)
            {
                this.SelectDevice(this.StartupDevice, false);
                this.StartupDevice = null;
            }

            // Device and event updates are routed by device key, and node updates by node key, to
            // view models already in the map.
            this.Subscriptions = new List<IDisposable>
            {
                this.EventAggregator.GetEvent<DeviceInfoRequestedEvent>()
                    .SubscribeUi(this.OnDeviceInfoRequested),
                this.EventAggregator.GetEvent<DeviceUpdateEvent>()
                    .SubscribeUi(this.OnDeviceUpdate),
                this.EventAggregator.GetEvent<EventUpdateEvent>()
                    .Select(e => e.Event)
                    .SubscribeUi(this.OnEventUpdate),
                this.EventAggregator.GetEvent<NodeUpdateEvent>()
                    .Select(e => e.Node)
                    .SubscribeUi(this.OnNodeUpdate)
            };
        }

        /// <summary>
        /// Reverses Load; calling UpdateIsViewingWalkTest with no argument clears the walk-test
        /// flag and disposes the current configuration before the rest of the state is reset.
        /// </summary>
        private void Close()
        {
            this.UpdateIsViewingWalkTest();
            this.IsLoaded = false;
            this.DeviceSearch?.Dispose();
            this.Service.TreeUpdatedAsync -= this.OnServiceOnTreeUpdatedAsync;
            this.CurrentObject = null;
            this.ObjectMap.Clear();
            this.Objects.Clear();
            this.WalkTestConfiguration = null;
            this.ContextCommands = null;
            this.Subscriptions?.ForEach(s => s.Dispose());
            this.StartupDevice = null;
        }

        /// <summary>
        /// If obj is not a data object only the selection step applies and ContextCommands is left
        /// as it was.
        /// </summary>
        private void ChangeContextObject(NfnObjectBaseViewModel obj)
        {
            this.ChangeCurrentObject(obj, true);

            NfnTreeItem treeItem = (obj as NfnDataObjectViewModel)?.Data;

            if (treeItem != null)
            {
                // Commands are fetched only when the item has a command set and the user has
                // control permission; otherwise an empty collection is processed at once, so
                // Refresh and Walk Test entries can still be built.
                if (treeItem.CommandSetId != null && this.KeyPermissions.CanUlControl)
                {
                    this.Service.GetCommands(treeItem.CommandSetId)
                        .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                        .Subscribe(
                            commands => this.ProcessCommandCollection(treeItem.Id, commands));
                }
                else
                {
                    this.ProcessCommandCollection(
                        treeItem.Id,
                        new NfnCommandCollection(Enumerable.Empty<NfnCommand>()));
                }
            }
        }

        /// <summary>
        /// Acts only on the current data object: it discards loaded children, marks the subtree
        /// unloaded and requests properties and children again.
        /// </summary>
        private void RefreshObject(NfnObjectBaseViewModel objectBase)
        {
            if (this.CurrentObject != objectBase || !(objectBase is NfnDataObjectViewModel dataObject))
            {
                return;
            }

            if (dataObject.IsSubTreeLoaded)
            {
                if (dataObject.Children.Count > 0)
                {
                    // RemoveObject takes each child out of its parent's Children, which shrinks
                    // this collection, so the loop keeps removing index 0 until it is empty.
                    dataObject.Children.BeginUpdate();

                    while (dataObject.Children.Count > 0)
                    {
                        this.RemoveObject(dataObject.Children[0]);
                    }

                    dataObject.Children.EndUpdate();
                }

                // Reset so the refreshed reply, which names this object as requester, marks it
                // loaded again before children are attached.
                dataObject.IsSubTreeLoaded = false;
            }

            if (dataObject.Data.PropertyPageId != null)
            {
                this.Service.GetProperties(dataObject.Data.PropertyPageId)
                    .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                    .Subscribe(propertyPage => this.ProcessPropertyPage(dataObject, propertyPage));
            }

            if (dataObject.Data.SubTreeId != null)
            {
                this.Service.GetSubTreeItems(dataObject.Data.SubTreeId)
                    .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                    .Subscribe(treeItems => this.ProcessTreeItems(dataObject.Data.Id, true, treeItems));
            }
        }

        /// <summary>
        /// A non-data argument (including null) deselects the current object but leaves
        /// CurrentObject set; choosing the object already current does nothing.
        /// </summary>
        private void ChangeCurrentObject(NfnObjectBaseViewModel objectBase, bool publish)
        {
            if (!this.IsLoaded)
            {
                return;
            }

            if (!(objectBase is NfnDataObjectViewModel dataObject))
            {
                if (this.CurrentObject != null)
                {
                    this.CurrentObject.IsSelected = false;
                }
                return;
            }

            if (this.CurrentObject == dataObject)
            {
                return;
            }

            this.CurrentObject = dataObject;
            this.CurrentObject.IsSelected = true;

            // Expands every ancestor up the Parent chain so a selection reached by device search
            // is visible in the tree.
            for (NfnObjectBaseViewModel obj = dataObject.Parent; obj != null; obj = obj.Parent)
            {
                obj.IsExpanded = true;
            }

            if (dataObject.Data.PropertyPageId != null)
            {
                this.Service.GetProperties(dataObject.Data.PropertyPageId)
                    .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                    .Subscribe(propertyPage => this.ProcessPropertyPage(dataObject, propertyPage));
            }

            // Any selection change leaves walk-test view and disposes the previous walk-test
            // configuration.
            this.UpdateIsViewingWalkTest();

            // Publishes focus only for device objects with a key that the data cache can resolve
            // to a device.
            if (publish && dataObject is NfnDeviceObjectViewModel nfnDevice && nfnDevice.DeviceKey != null)
            {
                IDevice device = this.MatrixDataCache.GetDevice(nfnDevice.DeviceKey);

                if (device != null)
                {
                    this.EventAggregator.Publish(new DeviceFocusChangedEvent(device));
                }
            }
        }

        /// <summary>
        /// The prompt is prefilled with EditableValue and limited to MaxLength; null means the user
        /// cancelled, while an empty string is still saved.
        /// </summary>
        private void EditProperty(NfnPropertyViewModel property)
        {
            string input = this.DialogService.OpenTextInputPrompt(
                property.NfnObject.Name,
                property.Name,
                string.Empty,
                property.EditableValue,
                property.MaxLength,
                true);

            if (input == null)
            {
                return;
            }

            this.Service.SaveProperty(property.UpdateId, input)
                .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                .Subscribe(result => this.ProcessPropertyUpdate(property.NfnObject, result));
        }

        /// <summary>
        /// Disposes any existing configuration on every call, then builds a new one when obj is
        /// given; IsViewingWalkTest reflects whether obj was supplied.
        /// </summary>
        private void UpdateIsViewingWalkTest(NfnDataObjectViewModel obj = null)
        {
            this.IsViewingWalkTest = obj != null;
            this.WalkTestConfiguration?.Dispose();

            if (obj != null)
            {
                this.WalkTestConfiguration = new NfnNodeWalkTestConfigViewModel(
                    obj.Data,
                    this.Service,
                    this.DialogService,
                    this.AdviseEventReporter);
            }
        }

        /// <summary>
        /// Target of the Walk Test context-menu entry built in ProcessCommandCollection.
        /// </summary>
        private void WalkTest(NfnDataObjectViewModel obj)
        {
            this.UpdateIsViewingWalkTest(obj);
        }

        /// <summary>
        /// A command with confirmation text runs only if the user accepts the prompt; logging
        /// happens before execution, so a command is recorded even if its result later reports
        /// failure.
        /// </summary>
        private void ObjectCommand(NfnDataObjectViewModel obj, NfnCommand command)
        {
            if (!string.IsNullOrEmpty(command.ConfirmationText))
            {
                bool confirmed = this.DialogService.OpenPrompt(
                    command.ConfirmationText,
                    Translator.Translate("Network Explorer"));

                if (!confirmed)
                {
                    return;
                }
            }

            this.LogCommand(obj, command);

            this.Service.ExecuteCommand(command.DeviceId, command.Id)
                .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                .Subscribe(result => this.ProcessCommandResult(obj.Data, result));
        }

        /// <summary>
        /// Logs against the most specific known target: a cached device for device objects,
        /// otherwise a cached node for node objects, otherwise a hand-built HistoryRecord.
        /// </summary>
        private void LogCommand(NfnDataObjectViewModel obj, NfnCommand command)
        {
            string logCommand = Translator.Translate(
                "Command '%1' sent by user %2",
                command.Text,
                this.UserLoginService.User.NameFml);
            string deviceAddress = null;

            if (obj is NfnDeviceObjectViewModel nfnDevice)
            {
                deviceAddress = nfnDevice.Address;

                IDevice dev = this.MatrixDataCache.GetDevice(nfnDevice.DeviceKey);

                if (dev != null)
                {
                    this.CommandLogger.Log(logCommand, dev);
                    return;
                }
            }

            // Node key is derived from the tree item's network and node address; the same lookup
            // feeds both the node branch and the fallback record.
            string nodeAddress = NfnNodeObjectViewModel.GetNodeAddress(obj.Data.NfnObject.Node);
            INode node = this.MatrixDataCache.GetNode(Node.GetKey(obj.Data.NfnObject.Network, nodeAddress));

            if (node != null && obj is NfnNodeObjectViewModel)
            {
                this.CommandLogger.Log(logCommand, node);
                return;
            }

            // Fallback path: for example, a device object whose device is not cached reaches here
            // with deviceAddress set and node possibly found, and is labelled as device type
            // unavailable rather than control panel.
            INetwork network = this.MatrixDataCache.GetNetwork(obj.Data.NfnObject.Network);

            this.CommandLogger.Log(
                new HistoryRecord(
                    DateTime.Now,
                    DateTime.Now,
                    DateTime.UtcNow,
                    " ",
                    Translator.Translate("Normal"),
                    " ",
                    logCommand,
                    false,
                    Translator.Translate("N/A"),
                    " ",
                    obj.Data.NfnObject.Network,
                    network?.Name.DefaultIfEmpty(" ") ?? " ",
                    nodeAddress,
                    node?.Description,
                    node?.NodeType?.Name ?? "Node Not Defined",
                    deviceAddress.DefaultIfEmpty(Translator.Translate("N/A")),
                    deviceAddress != null ? string.Empty : Translator.Translate("N/A"),
                    " ",
                    obj is NfnNodeObjectViewModel
                        ? Translator.Translate("Control Panel")
                        : Translator.Translate("Device Type Unavailable"),
                    string.Empty,
                    0),
                node);
        }

        /// <summary>
        /// Registers the object in the map when it has an id, then places it in owningCollection.
        /// For unsorted items it inserts before the first sibling whose Name compares greater
        /// ordinally: with siblings "Alpha" and "Delta", "Charlie" goes to index 1. Ordinal order
        /// puts "Zeta" before "alpha".
        /// </summary>
        private void AddObject(ObservableCollection<NfnObjectBaseViewModel> owningCollection, NfnDataObjectViewModel obj)
        {
            if (obj.Data.Id != null)
            {
                this.ObjectMap.Add(obj.Data.Id, obj);
            }
            // Items the service marks as sorted are appended in arrival order, trusting the order
            // of the reply.
            if (!obj.Data.IsSorted)
            {
                for (int i = 0; i < owningCollection.Count; i++)
                {
                    if (string.Compare(owningCollection[i].Name, obj.Name, StringComparison.Ordinal) > 0)
                    {
                        owningCollection.Insert(i, obj);
                        return;
                    }
                }

                owningCollection.Add(obj);
            }
            else
            {
                owningCollection.Add(obj);
            }
        }

        /// <summary>
        /// Removes from the map, then from the parent's Children or from Objects for roots, then
        /// recursively removes loaded descendants so their map entries go too.
        /// </summary>
        private void RemoveObject(NfnObjectBaseViewModel item)
        {
            NfnDataObjectViewModel dataObject = item as NfnDataObjectViewModel;

            if (dataObject?.Data.Id != null)
            {
                this.ObjectMap.RemoveById(dataObject.Data.Id);
            }

            ObservableCollection<NfnObjectBaseViewModel> owningCollection =
                item.Parent?.Children ?? this.Objects;

            owningCollection.Remove(item);

            if (dataObject != null && dataObject.IsSubTreeLoaded && item.Children.Count > 0)
            {
                item.Children.BeginUpdate();

                while (item.Children.Count > 0)
                {
                    this.RemoveObject(item.Children[0]);
                }

                item.Children.EndUpdate();
            }
        }

        /// <summary>
        /// Merges tree items into the view. requestingTreeItem is the object whose subtree was
        /// asked for (null for root, pushes and device lookups). isResponse is true for replies and
        /// false for pushed updates. New items attach only under a parent whose subtree is loaded;
        /// others are ignored until that parent loads.
        /// </summary>
        private void ProcessTreeItems(string requestingTreeItem, bool isResponse, IReadOnlyCollection<NfnTreeItem> treeItems)
        {
            if (!this.IsLoaded)
            {
                return;
            }

            NfnDataObjectViewModel requester = this.ObjectMap.GetValueOrDefaultById(requestingTreeItem);

            if (requester != null)
            {
                requester.IsSubTreeLoaded = true;
            }

            foreach (NfnTreeItem tr in treeItems)
            {
                NfnDataObjectViewModel obj = this.ObjectMap.GetValueOrDefaultById(tr.Id);
                NfnDataObjectViewModel parent = this.ObjectMap.GetValueOrDefaultById(tr.ParentId);

                // A reply containing a child marks its parent loaded, so a chain such as root,
                // node, device is built in one pass, provided each parent comes before its
                // children in treeItems.
                if (parent != null && isResponse)
                {
                    parent.IsSubTreeLoaded = true;
                }

                if (obj != null)
                {
                    // In a reply every existing item is rebuilt; in a push only items whose online
                    // state changed are rebuilt, the rest are skipped.
                    if (isResponse || tr.IsOnline != obj.IsOnline)
                    {
                        // The new instance is built from tr, so anything held on the old view
                        // model is not carried over.
                        this.RemoveObject(obj);
                    }
                    else
                    {
                        continue;
                    }
                }

                // Root items are added to Objects without needing a parent in the map.
                if (tr.IsRoot)
                {
                    this.AddObject(
                        this.Objects,
                        new NfnNetworkObjectViewModel(this.MatrixDataCache.GetNetwork(tr.NfnObject.Network), tr, null, this));
                }
                else if (parent != null && parent.IsSubTreeLoaded)
                {
                    NfnDataObjectViewModel newObject;

                    if (tr.NfnObject.IsNode)
                    {
                        newObject = new NfnNodeObjectViewModel(
                            this.MatrixDataCache.GetNode(NfnNodeObjectViewModel.GetNodeKey(tr.NfnObject)),
                            tr,
                            parent,
                            this);
                    }
                    else
                    {
                        // A null address means the item is neither a node nor a device, so a plain
                        // data object is created.
                        string deviceAddress = NfnDeviceObjectViewModel.GetDeviceAddress(tr, parent);

                        if (deviceAddress != null)
                        {
                            newObject = new NfnDeviceObjectViewModel(
                                this.MatrixDataCache.GetDevice(
                                    Device.GetKey(
                                        tr.NfnObject.Network,
                                        NfnNodeObjectViewModel.GetNodeAddress(tr.NfnObject.Node),
                                        deviceAddress)),
                                deviceAddress,
                                tr,
                                parent,
                                this);
                        }
                        else
                        {
                            newObject = new NfnDataObjectViewModel(parent, tr, this);
                        }
                    }

                    this.AddObject(parent.Children, newObject);
                }
            }
        }

        private void ProcessPropertyPage(
            NfnDataObjectViewModel nfnObject,
            NfnPropertyPage propertyPage)
        {
            // The NfnDataObjectViewModel is gone
            NfnDataObjectViewModel nfnObj = this.ObjectMap.GetValueOrDefaultById(nfnObject.Data.Id);

            if (nfnObj == null)
            {
                return;
            }

            // EndUpdate sits in finally so the collection update is closed even if building a
            // property view model throws; editability follows the user's control permission.
            try
            {
                nfnObj.Properties.BeginUpdate();
                nfnObj.Properties.Clear();

                nfnObj.Properties.AddRange(
                    propertyPage.Select(
                        property => new NfnPropertyViewModel(
                            property,
                            nfnObject,
                            this.KeyPermissions.CanUlControl)));
            }
            finally
            {
                nfnObj.Properties.EndUpdate();
            }
        }

        /// <summary>
        /// On success the page is reloaded only if the object is still current and has a property
        /// page; a failure shows a message instead.
        /// </summary>
        private void ProcessPropertyUpdate(NfnDataObjectViewModel nfnObject, NfnPropertyUpdateResult propertyUpdateResult)
        {
            if (propertyUpdateResult.IsSuccess)
            {
                if (nfnObject.Data.Id == (this.CurrentObject as NfnDataObjectViewModel)?.Data.Id &&
                    nfnObject.Data.PropertyPageId != null)
                {
                    this.Service.GetProperties(nfnObject.Data.PropertyPageId)
                        .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                        .Subscribe(propertyPage => this.ProcessPropertyPage(nfnObject, propertyPage));
                }
            }
            else
            {
                this.DialogService.OpenMessage(Translator.Translate("Property save failed"), Translator.Translate("Network Explorer"));
            }
        }

        /// <summary>
        /// Marks the subtree loaded even on failure; ids not in the map, such as the null root
        /// request, are ignored.
        /// </summary>
        private void ProcessTreeItemsRequestFailed(string treeItemId)
        {
            NfnDataObjectViewModel nfnStub = this.ObjectMap.GetValueOrDefaultById(treeItemId);

            if (nfnStub != null)
            {
                nfnStub.IsSubTreeLoaded = true;
            }
        }

        /// <summary>
        /// Success reloads properties only when the item still exists, is current and has a page;
        /// other result types do nothing.
        /// </summary>
        private void ProcessCommandResult(NfnTreeItem treeItem, NfnCommandResult result)
        {
            switch (result.ResultType)
            {
                case NfnCommandResultType.Success:

                    NfnDataObjectViewModel nfnObject = this.ObjectMap.GetValueOrDefaultById(treeItem.Id);

                    if (nfnObject != null &&
                        treeItem.Id == (this.CurrentObject as NfnDataObjectViewModel)?.Data.Id &&
                        treeItem.PropertyPageId != null)
                    {
                        this.Service.GetProperties(treeItem.PropertyPageId)
                            .ObserveOnDispatcher(DispatcherPriority.ApplicationIdle)
                            .Subscribe(propertyPage => this.ProcessPropertyPage(nfnObject, propertyPage));
                    }

                    break;

                case NfnCommandResultType.Failure:
                case NfnCommandResultType.Error:

                    string message = result.Message;

                    // With no server message, Failure gets "not accepted" text and Error gets
                    // "could not be delivered" text.
                    if (string.IsNullOrEmpty(result.Message))
                    {
                        message = result.ResultType == NfnCommandResultType.Failure
                            ? Translator.Translate("Command not accepted by panel")
                            : Translator.Translate("Command could not be delivered");
                    }

                    // Don't notify users if the panel is offline
                    if (message != Translator.Translate("Command could not be delivered"))
                    {
                        this.DialogService.OpenMessage(message, Translator.Translate("Network Explorer"));
                    }

                    break;
            }
        }

        /// <summary>
        /// Ignored when the selection moved on since commands were requested. Walk Test needs
        /// control permission, a walk-test-capable item and system configuration rights. Refresh
        /// needs loadable children or a property page, and object commands need control permission.
        /// </summary>
        private void ProcessCommandCollection(string treeItemId, NfnCommandCollection commands)
        {
            if (this.CurrentObject is NfnDataObjectViewModel dataObject && dataObject.Data.Id == treeItemId)
            {
                NfnCommandViewModel walkTest = null;
                NfnCommandViewModel refresh = null;
                List<NfnCommandViewModel> objectCommands = new List<NfnCommandViewModel>();

                if (this.KeyPermissions.CanUlControl &&
                    dataObject.Data.WalkTestConfiguration.HasWalkTest &&
                    this.UserLoginService.User.Permissions.CanConfigureSystem)
                {
                    DelegateCommand walkTestCommand = new DelegateCommand(() => this.WalkTest(dataObject));

                    walkTest = new NfnCommandViewModel(
                        Translator.Translate("Walk Test"),
                        walkTestCommand);
                }

                if (dataObject.CanLoadChildren || dataObject.Data.PropertyPageId != null)
                {
                    DelegateCommand refreshCommand = new DelegateCommand(() => this.RefreshObject(dataObject));

                    refresh = new NfnCommandViewModel(
                        Translator.Translate("Refresh"),
                        refreshCommand);
                }

                if (this.KeyPermissions.CanUlControl)
                {
                    foreach (NfnCommand command in commands)
                    {
                        // Each closure captures its own command, since foreach variables are per
                        // iteration in C#.
                        DelegateCommand objectCommand = new DelegateCommand(() => this.ObjectCommand(dataObject, command));

                        objectCommands.Add(new NfnCommandViewModel(command.Text, objectCommand));
                    }
                }

                this.ContextCommands = new NfnCommandSetViewModel(refresh, walkTest, objectCommands);
            }
        }

        /// <summary>
        /// Shows the device only if the returned items contain the target TreeItemId, or an item
        /// owning the FailedSubTreeId; otherwise the lookup result is discarded.
        /// </summary>
        private void ProcessDeviceLocation(DeviceLocation location)
        {
            // If one of the provided TreeItems reports the TreeItemId or FailedSubTreeId then display the device
            bool show = (location.TreeItemId != null && location.TreeItems.Any(ti => ti.Id == location.TreeItemId)) ||
                (location.FailedSubTreeId != null && location.TreeItems.Any(ti => ti.SubTreeId == location.FailedSubTreeId));

            if (!show)
            {
                return;
            }

            // Only unknown items are merged, because with isResponse true ProcessTreeItems would
            // rebuild existing ones and drop their loaded descendants.
            List<NfnTreeItem> newTreeItems = location.TreeItems.Where(ti => !this.ObjectMap.ContainsId(ti.Id)).ToList();

            this.ProcessTreeItems(null, true, newTreeItems);

            NfnDataObjectViewModel newCurrentObject = this.ObjectMap.GetValueOrDefaultById(location.TreeItemId);

            // When the target item itself was not built, the object owning the failed subtree is
            // selected instead.
            if (newCurrentObject == null && location.FailedSubTreeId != null)
            {
                newCurrentObject = this.ObjectMap.FirstOrDefault(
                    o => o.Data.SubTreeId == location.FailedSubTreeId);
            }

            if (newCurrentObject != null)
            {
                this.ChangeCurrentObject(newCurrentObject, false);
            }
        }

        private void OnEventUpdate(IEvent e)
        {
            // No-op when the event's device has no view model in the tree.
            this.ObjectMap.GetValueOrDefaultByDeviceKey(e.Device.Key)?.UpdateDevice(e.Device);
        }

        private void OnDeviceUpdate(DeviceUpdateEvent e)
        {
            this.ObjectMap.GetValueOrDefaultByDeviceKey(e.Device.Key)?.UpdateDevice(e.Device);
        }

        private void OnNodeUpdate(INode node)
        {
            // No node index exists, so this scans every mapped object for a matching node key.
            NfnNodeObjectViewModel nfnNode = this.ObjectMap.OfType<NfnNodeObjectViewModel>()
                .FirstOrDefault(n => n.NodeKey == node.Key);

            nfnNode?.UpdateNode(node);
        }

        private void OnDeviceInfoRequested(DeviceInfoRequestedEvent args)
        {
            // Events without a device are ignored.
            if (args.Device != null)
            {
                this.SelectDevice(args.Device, true);
            }
        }

        private void OnServiceOnTreeUpdatedAsync(object sender, IReadOnlyCollection<NfnTreeItem> treeItems)
        {
            // Defers the merge to UI idle; isResponse false keeps items whose online state is
            // unchanged.
            Application.Current.InvokeUiIdle(() => this.ProcessTreeItems(null, false, treeItems));
        }

        /// <summary>
        /// Two ordinal-keyed dictionaries: tree id to data object, and device key to device object;
        /// the device index is updated only through Add, RemoveById and Clear.
        /// </summary>
        private sealed class NfnDataObjectViewModelSet : IEnumerable<NfnDataObjectViewModel>
        {
            private ConcurrentDictionary<string, NfnDataObjectViewModel> ObjectMap { get; } =
                new ConcurrentDictionary<string, NfnDataObjectViewModel>(StringComparer.Ordinal);

            private ConcurrentDictionary<string, NfnDeviceObjectViewModel> Devices { get; } =
                new ConcurrentDictionary<string, NfnDeviceObjectViewModel>(StringComparer.Ordinal);

            public NfnDataObjectViewModel GetValueOrDefaultById(string id)
            {
                return this.ObjectMap.GetValueOrDefault(id);
            }

            public NfnDeviceObjectViewModel GetValueOrDefaultByDeviceKey(string key)
            {
                return this.Devices.GetValueOrDefault(key);
            }

            /// <summary>
            /// A duplicate id leaves both dictionaries unchanged, so the first registered object
            /// stays indexed.
            /// </summary>
            public void Add(string id, NfnDataObjectViewModel item)
            {
                if (this.ObjectMap.TryAdd(id, item))
                {
                    if (item is NfnDeviceObjectViewModel nfnDevice)
                    {
                        this.Devices.TryAdd(nfnDevice.DeviceKey, nfnDevice);
                    }
                }
            }

            /// <summary>
            /// Removing by id also drops the matching device-key entry when the removed object is a
            /// device.
            /// </summary>
            public void RemoveById(string id)
            {
                if (this.ObjectMap.TryRemove(id, out NfnDataObjectViewModel removed))
                {
                    if (removed is NfnDeviceObjectViewModel nfnDevice)
                    {
                        this.Devices.TryRemove(nfnDevice.DeviceKey, out _);
                    }
                }
            }

            public bool ContainsId(string id)
            {
                return this.ObjectMap.ContainsKey(id);
            }

            public void Clear()
            {
                this.ObjectMap.Clear();
                this.Devices.Clear();
            }

            /// <summary>
            /// ConcurrentDictionary.Values returns a point-in-time copy, so adds or removals during
            /// enumeration do not affect it.
            /// </summary>
            public IEnumerator<NfnDataObjectViewModel> GetEnumerator()
            {
                return this.ObjectMap.Values.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
        }
    }
}
