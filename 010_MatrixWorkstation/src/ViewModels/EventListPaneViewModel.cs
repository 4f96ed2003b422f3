/*
 * Keeps a live list of monitored, off-normal events taken from a filtered event source, and lets
 * the user filter it by armed/disarmed state, print it, and send enable commands to the devices
 * behind it. Load must run before Close: Load hooks the handlers, fills the list from the source's
 * current contents and then attaches the source, and Close reverses those steps and empties the
 * list. After that, single-event updates change rows one at a time and monitoring updates rebuild
 * the whole list. Each row keeps its event and lazily builds the context-menu commands, whose
 * labels and availability depend on key permissions, the user's rights and node control.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Collections;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class EventListPaneViewModel : BindableBase
    {
        public EventListPaneViewModel(IMatrixDataCache matrixDataCache,
                                      IEventAggregator eventAggregator,
                                      EventListReportPrinter eventListReportPrinter,
                                      WorkstationData workstationData,
                                      DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory,
                                      IClientController clientTransport,
                                      CommandLogger commandLogger,
                                      IUserLoginService userLoginService,
                                      KeyPermissions keyPermissions,
                                      IPromptDialog promtDialog,
                                      IEventListEventSource eventListEventSource,
                                      EventListDisplayConfiguration configuration)
        {
            EventAggregator = eventAggregator;
            EventListReportPrinter = eventListReportPrinter;
            WorkstationData = workstationData;
            DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;
            ClientTransport = clientTransport;
            CommandLogger = commandLogger;
            UserLoginService = userLoginService;
            MatrixDataCache = matrixDataCache;
            KeyPermissions = keyPermissions;
            PromptDialog = promtDialog;
            EventListEventSource = eventListEventSource;
            // The can-execute check reads Events.Count, so every path that changes the list ends
            // with RaiseCanExecuteChanged; without it the Print button would keep its old enabled
            // state.
            PrintCommand = new DelegateCommand(Print, () => Events.Count > 0);
            ShowDeviceDetailsCommand = new DelegateCommand<EventListEventViewModel>(ShowDeviceDetails);
            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
            Title = configuration.Title;
            HasArmedDisarmedFilterSummary = configuration.HasArmedDisarmedFilter;
            HasEnableDeviceMenu = configuration.HasEnableDisableMenu;
            ViewPermission = configuration.ViewPermission;
        }

        private EventListReportPrinter EventListReportPrinter { get; }
        private WorkstationData WorkstationData { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private IEventAggregator EventAggregator { get; }
        private IClientController ClientTransport { get; }
        private CommandLogger CommandLogger { get; }
        private IUserLoginService UserLoginService { get; }

        private KeyPermissions KeyPermissions { get; }
        private IPromptDialog PromptDialog { get; }
        private IEventListEventSource EventListEventSource { get; }
        private DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }
        public ViewPermission ViewPermission { get; }

        /// <summary>
        /// This list is shared by the load, update and command handlers, which lock on it while
        /// they read or change it.
        /// </summary>
        public ObservableCollectionExtended<EventListEventViewModel> Events { get; } = new ObservableCollectionExtended<EventListEventViewModel>();

        public ICommand LoadCommand { get; }

        public ICommand CloseCommand { get; }

        public bool HasEnableDeviceMenu { get; }

        public bool HasArmedDisarmedFilterSummary { get; }

        public string Title { get; }
        /// <summary>
        /// Both filters start true, so every row is shown until the user hides a class.
        /// </summary>
        private bool _isArmedVisible = true;

        public bool IsArmedVisible
        {
            get => _isArmedVisible;
            set
            {
                // SetProperty returns true only when the value actually changes, so row visibility
                // is recomputed only on a real toggle.
                if (SetProperty(ref _isArmedVisible, value))
                {
                    UpdateArmedDisarmed();
                }
            }
        }

        private bool _isDisarmedVisible = true;

        public bool IsDisarmedVisible
        {
            get => _isDisarmedVisible;
            set
            {
                if (SetProperty(ref _isDisarmedVisible, value))
                {
                    UpdateArmedDisarmed();
                }
            }
        }

        public DelegateCommand PrintCommand { get; }

        public ICommand ShowDeviceDetailsCommand { get; set; }
        private IDisposable NodeSubscription { get; set; }


        private void Load()
        {
            // The handlers are hooked before the list is filled and Attach runs last, so updates
            // that Attach starts forwarding find the list already built. Node updates only change
            // HasControl on the rows they match.
            NodeSubscription = EventAggregator.GetEvent<NodeUpdateEvent>().Select(e => e.Node).SubscribeUi(OnNodeUpdate);
            EventListEventSource.Updated += OnEventListEventSourceUpdated;
            EventListEventSource.EventUpdated += OnEventUpdate;
            LoadEventList(EventListEventSource);
            EventListEventSource.Attach();
        }

        private void Close()
        {
            // The steps run in the reverse order of Load. The final reload with an empty array
            // clears the rows and also refreshes the Print command, so it becomes disabled.
            EventListEventSource.Detach();
            NodeSubscription?.Dispose();
            EventListEventSource.Updated -= OnEventListEventSourceUpdated;
            EventListEventSource.EventUpdated -= OnEventUpdate;
            LoadEventList(new IEvent[] { });
        }

        /// <summary>
        /// Rebuilds every row from the given events and keeps only those that are both monitored
        /// and off-normal. Enumerating an IEventListEventSource queries the cache through its
        /// filter again, so each reload sees the current events.
        /// </summary>
        private void LoadEventList(IEnumerable<IEvent> events)
        {
            lock (Events)
            {
                Events.BeginUpdate();
                Events.Clear();
                events.Where(e => e.IsMonitored && e.IsOffnormal).ForEach(AddEvent);
            }

            Events.EndUpdate();
            // New rows start with IsVisible set to true, so the armed/disarmed filter has to be
            // applied again after every rebuild.
            UpdateArmedDisarmed();
            PrintCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Takes a snapshot under the lock and sets the flags outside it. A row is shown if it is
        /// armed and armed rows are shown, or disarmed and disarmed rows are shown, or it is
        /// neither. For example, with IsArmedVisible false and IsDisarmedVisible true, an armed row
        /// is hidden, a disarmed row is shown, and a row with any other status stays visible.
        /// </summary>
        private void UpdateArmedDisarmed()
        {
            List<EventListEventViewModel> events;
            lock (Events)
            {
                events = Events.ToList();
            }

            events.ForEach(e => { e.IsVisible = e.IsArmed && IsArmedVisible || e.IsDisarmed && IsDisarmedVisible || (!e.IsArmed && !e.IsDisarmed); });
        }

        /// <summary>
        /// The report holds only the visible rows, in list order, so the printout matches what the
        /// filter currently shows. Each row adds four properties, and an empty description is
        /// replaced by a fallback text.
        /// </summary>
        private void Print()
        {
            var printer = new EventListReportPrinter();

            var report = new EventsReport(Title);
            List<EventListEventViewModel> events;
            lock (Events)
            {
                events = Events.Where(ee => ee.IsVisible).ToList();
            }

            foreach (var evt in events)
            {
                var eventReport = new EventReport();
                report.Events.Add(eventReport);
                eventReport.AddProperty("Point:".Translate(6119), $"{evt.Network} {evt.Address}");
                eventReport.AddProperty("Description:".Translate(6176), string.IsNullOrEmpty(evt.Description) ? "No Description Available".Translate(1277) : evt.Description);
                eventReport.AddProperty("Status".Translate(4670), evt.Status);
                eventReport.AddProperty("Date/Time:".Translate(8450), evt.DateTime.ToString(CultureInfo.CurrentCulture));
            }

            printer.Print(report);
        }

        private void AddEvent(IEvent e)
        {
            Events.Add(CreateEvent(e));
        }

        /// <summary>
        /// Copies display values from the event and its device. Address uses the workstation's
        /// device label format. ScreenIds lists each screen that shows one of the device's icons,
        /// once each, in first-seen order; for example, icons on screens 4, 7 and 4 give [4, 7].
        /// IsArmed and IsDisarmed come from the status id and drive the visibility filter.
        /// </summary>
        private EventListEventViewModel CreateEvent(IEvent e)
        {
            return new EventListEventViewModel(DeviceContextMenuViewModelFactory, this, e.Device, e)
            {
                Key = e.Key,
                Network = e.Network.Name,
                DeviceKey = e.Device.Key,
                Address = e.Device.ToString(WorkstationData.DeviceLabelFormat),
                Status = e.Status,
                DateTime = e.Time,
                Description = e.Device.Description,
                ScreenIds = e.Device.Icons.SelectMany(i => i.Screens).Select(i => i.Screen.Id).Select(s => s).GroupBy(g => g).Select(g => g.Key).ToList(),
                IsArmed = e.StatusId == Status.Armed,
                IsDisarmed = e.StatusId == Status.Disarmed
            };
        }

        /// <summary>
        /// Only HasControl changes on rows whose node matches; all other row data stays the same
        /// until the row is replaced.
        /// </summary>
        private void OnNodeUpdate(INode node)
        {
            Events.Where(e => e.NodeKey == node.Key).ForEach(e => { e.HasControl = node.HasControl; });
        }

        /// <summary>
        /// Handles a single-event change. Events that are not monitored, or that have an internal
        /// status, are ignored. An event belongs in the list when it is not deleted and is
        /// off-normal. A row that exists and still belongs is replaced, a row that no longer
        /// belongs is removed, a new event that belongs is appended, and in the remaining case the
        /// method returns before refreshing anything.
        /// </summary>
        private void OnEventUpdate(object sender, IEvent e)
        {
            if (!e.IsMonitored || e.StatusId.In(Status.InternalStatuses))
            {
                return;
            }

            var isAdd = !e.IsDeleted && e.IsOffnormal;


            lock (Events)
            {
                var existingEvent = Events.FirstOrDefault(ev => ev.Key == e.Key);
                var isUpdate = existingEvent != null;

                if (isAdd && isUpdate)
                {
                    // Replacing the row at its index keeps its position in the list instead of
                    // moving it to the end. The new row starts visible.
                    Events[Events.IndexOf(existingEvent)] = CreateEvent(e);
                }
                else if (isUpdate)
                {
                    Events.Remove(existingEvent);
                }
                else if (isAdd)
                {
                    AddEvent(e);
                }
                else
                {
                    return;
                }
            }

            // Only arm/disarm events can change which rows the armed/disarmed filter hides, so the
            // filter is run again only for those.
            if (e.IsArmDisarm)
            {
                UpdateArmedDisarmed();
            }

            PrintCommand.RaiseCanExecuteChanged();
        }

        private void OnEventListEventSourceUpdated(object sender, EventArgs e)
        {
            // A monitoring change can change which events pass the IsMonitored check, so the whole
            // list is rebuilt instead of patched. The rebuild is deferred to an idle moment on the
            // application's UI dispatcher.
            Application.Current.InvokeUiIdle(() => LoadEventList(EventListEventSource));
        }

        public DisableStatusClassContextMenuCommands CreateDisableContextMenu(EventListEventViewModel e)
        {
            // Passes this pane's enable handlers to a command set for one row. The disable-rights
            // check needs both the key's UL control permission and the logged-in user's CanDisable
            // right, while the general check needs only the key permission. Both are delegates, so
            // they are evaluated each time a menu asks.
            return new DisableStatusClassContextMenuCommands(e.Event, EnableControlledDevices, EnableNodeControlledDevices, EnableDevice, EnableDeviceIfPointNotActive, () => KeyPermissions.CanUlControl && UserLoginService.User.Permissions.CanDisable, () => KeyPermissions.CanUlControl, KeyPermissions.IsUKBrand);
        }

        /// <summary>
        /// After confirmation, sends an enable command for the event of every visible row.
        /// SendEnableCommand skips any device that is missing from the cache or whose node lacks
        /// control.
        /// </summary>
        private void EnableControlledDevices()
        {
            if (!ConfirmEnableCommand())
            {
                return;
            }

            List<EventListEventViewModel> events;

            lock (Events)
            {
                events = Events.Where(ee => ee.IsVisible).ToList();
            }

            events.Select(e => e.Event).ForEach(SendEnableCommand);
        }

        private void EnableDeviceIfPointNotActive(IEvent e)
        {
            if (!ConfirmEnableCommand())
            {
                return;
            }

            SendEnableCommandIfNotActive(e);
        }

        private void EnableNodeControlledDevices(INode node)
        {
            if (!ConfirmEnableCommand())
            {
                return;
            }

            List<EventListEventViewModel> events;
            lock (Events)
            {
                // Uses the same rule as the all-devices variant, limited to visible rows on the
                // chosen node.
                events = Events.Where(ee => ee.IsVisible && ee.NodeKey == node.Key).ToList();
            }

            events.Select(e => e.Event).ForEach(SendEnableCommand);
        }

        private void EnableDevice(IEvent e)
        {
            if (!ConfirmEnableCommand())
            {
                return;
            }

            SendEnableCommand(e);
        }

        /// <summary>
        /// Shows a prompt only when the cache's confirmed-command flags include Enable. It returns
        /// false only when the prompt is shown and declined; otherwise the command proceeds.
        /// </summary>
        private bool ConfirmEnableCommand()
        {
            if (MatrixDataCache.ConfirmedCommands.HasFlag(ConfirmedCommand.Enable) &&
                !PromptDialog.OpenPrompt(
                    "Are you sure you want to execute the %1 command?".Translate("Enable".Translate(), "Enable".Translate()), ""))
            {
                return false;
            }

            return true;
        }

        private void SendEnableCommand(IEvent e)
        {
            // Looks the device up again in the cache by key, so the node-control check uses the
            // current cached device rather than the device held by the event.
            var device = MatrixDataCache.GetDevice(e.Device.Key);
            if (device != null && device.Node.HasControl)
            {
                CommandLogger.Log("Command '%1' sent by user %2".Translate().FormatWith("Enable Device".Translate(), UserLoginService.User.NameFml), device);
                ClientTransport.Enable(device.Node.Network.Address, device.Node.Address, device.Address);
            }
        }

        private void SendEnableCommandIfNotActive(IEvent e)
        {
            var device = MatrixDataCache.GetDevice(e.Device.Key);
            if (device != null && device.Node.HasControl)
            {
                // The flag is 3 if the device has any monitored, off-normal event and 0 otherwise,
                // and it is passed unchanged to the transport.
                var entryFlag = device.Events.FirstOrDefault(ev => ev.IsMonitored && ev.IsOffnormal) != null ? 3 : 0;
                CommandLogger.Log("Command '%1' sent by user %2".Translate().FormatWith("Enable Point If Not Active".Translate(), UserLoginService.User.NameFml), device);
                ClientTransport.EnablePointIfNotActive(device.Node.Network.Address, device.Node.Address, device.Address, entryFlag);
            }
        }

        private void ShowDeviceDetails(EventListEventViewModel e)
        {
            // Publishes a request that carries the row's device and event, with null and false as
            // the first two arguments.
            EventAggregator.Publish(new DeviceInfoRequestedEvent(null, false, device: e.Event.Device, @event: e.Event));
        }
    }

    /// <summary>
    /// Enumeration yields the matching events as they are now. EventUpdated reports a change to one
    /// event, Updated asks for a full reload, and Attach and Detach start and stop their delivery.
    /// </summary>
    internal interface IEventListEventSource : IEnumerable<IEvent>
    {
        event EventHandler<IEvent> EventUpdated;
        event EventHandler Updated;
        void Attach();
        void Detach();
    }

    /// <summary>
    /// The predicate filters both the enumeration and incoming single-event updates. Monitoring
    /// updates are not filtered, and each one raises Updated.
    /// </summary>
    internal sealed class EventListEventSource : IEventListEventSource
    {
        private readonly Predicate<IEvent> _filter;

        public EventListEventSource(IEventAggregator eventAggregator, IMatrixDataCache matrixDataCache, Predicate<IEvent> filter)
        {
            EventAggregator = eventAggregator;
            MatrixDataCache = matrixDataCache;
            _filter = filter;
        }

        private IEventAggregator EventAggregator { get; }
        private IMatrixDataCache MatrixDataCache { get; }

        private IEnumerable<IDisposable> Subscriptions { get; set; }

        public event EventHandler<IEvent> EventUpdated;
        public event EventHandler Updated;
        public void Attach()
        {
            // Event updates that pass the predicate are delivered through SubscribeUi; monitoring
            // updates are subscribed without a filter. The list replaces any earlier value of
            // Subscriptions.
            Subscriptions = new List<IDisposable>
                            {
                                EventAggregator.GetEvent<EventUpdateEvent>().Select(e => e.Event).Where(e => _filter(e)).SubscribeUi(OnEventUpdate),
                                EventAggregator.GetEvent<EventMonitoringUpdateEvent>().Subscribe(OnEventMonitoringUpdate),
                            };
        }

        public void Detach()
        {
            // Subscriptions is null until the first Attach, so the null check lets Detach run
            // safely without one.
            Subscriptions?.ForEach(s => s.Dispose());
        }

        private void OnEventUpdate(IEvent e)
        {
            EventUpdated?.Invoke(this, e);
        }

        private void OnEventMonitoringUpdate(EventMonitoringUpdateEvent obj)
        {
            Updated?.Invoke(this, EventArgs.Empty);
        }

        public IEnumerator<IEvent> GetEnumerator()
        {
            // The cache is queried again on every enumeration, so callers always get the current
            // matching events and never a stored copy.
            return MatrixDataCache.Events.Where(e => _filter(e)).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    internal sealed class EventListDisplayConfiguration
    {
        public EventListDisplayConfiguration(string title, bool hasEnableDisableMenu, bool hasArmedDisarmedFilter, ViewPermission viewPermission)
        {
            Title = title;
            HasEnableDisableMenu = hasEnableDisableMenu;
            HasArmedDisarmedFilter = hasArmedDisarmedFilter;
            ViewPermission = viewPermission;
        }

        public string Title { get; }
        public bool HasEnableDisableMenu { get; }
        public bool HasArmedDisarmedFilter { get; }
        public ViewPermission ViewPermission { get; }
    }

    /// <summary>
    /// Holds one displayed event. NodeKey and HasControl are taken from the device's node at
    /// construction, and the owning pane later updates HasControl when that node changes. The other
    /// display values are set by the pane when it creates the row.
    /// </summary>
    internal sealed class EventListEventViewModel : BindableBase
    {
        private bool _hasControl;

        public EventListEventViewModel(DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory, EventListPaneViewModel owner, IDevice device, IEvent @event)
        {
            DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;
            Device = device;
            Event = @event;
            Owner = owner;
            NodeKey = device.Node.Key;
            HasControl = device.Node.HasControl;
        }

        private DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }
        private IDevice Device { get; }
        internal IEvent Event { get; }
        private EventListPaneViewModel Owner { get; }

        public string Key { get; set; }
        public string NodeKey { get; }
        public string Address { get; set; }

        public ICollection<int> ScreenIds { get; set; } = new List<int>();
        private bool _isVisible = true;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public bool HasControl
        {
            get => _hasControl;
            set => SetProperty(ref _hasControl, value);
        }

        public string Status { get; set; }
        public string Description { get; set; }
        public DateTime DateTime { get; set; }
        public string DeviceKey { get; set; }
        public bool IsArmed { get; set; }
        public bool IsDisarmed { get; set; }

        public string Network { get; set; }

        private IDeviceContextMenuViewModel _context;

        /// <summary>
        /// Each read asks the factory for a new menu model and stores it in _context.
        /// </summary>
        public IDeviceContextMenuViewModel Context =>
            _context = DeviceContextMenuViewModelFactory.Create(Device, Event, null);

        private DisableStatusClassContextMenuCommands _disableContext;
        /// <summary>
        /// Built by the owning pane on first read and then reused for the life of the row.
        /// </summary>
        public DisableStatusClassContextMenuCommands DisableContext => _disableContext ?? (_disableContext = Owner.CreateDisableContextMenu(this));
    }

    /// <summary>
    /// Builds four named commands for one event. A label reads "Not Available" when the general
    /// permission check fails, "Control Required" when the event's node lacks control, and plain
    /// otherwise; the all-devices label has no control variant. The three per-event commands can
    /// run only with disable rights and node control, and the all-devices command needs only
    /// disable rights.
    /// </summary>
    internal sealed class DisableStatusClassContextMenuCommands
    {
        public EnableDeviceDelegateCommand EnableDeviceCommand { get; set; }

        public EnableDeviceDelegateCommand EnableControlledDevicesCommand { get; }

        public EnableDeviceDelegateCommand EnableNodeControlledDevicesCommand { get; }

        public EnableDeviceDelegateCommand EnableIfPointNotAcitveCommand { get; }
        public bool IsUKBrand { get; set; }

        public DisableStatusClassContextMenuCommands(IEvent @event, Action enableControlDevices, Action<INode> enableNodeControlDevices, Action<IEvent> enableDevice,
                                                     Action<IEvent> enableDeviceIfNotActive, Func<bool> canSendDisableCommands, Func<bool> canSendCommands, bool isUKBrand)
        {
            IsUKBrand = isUKBrand;
            EnableControlledDevicesCommand = new EnableDeviceDelegateCommand(() => canSendCommands() ? "Enable All Controlled Devices".Translate() : "%1 (Not Available)".Translate("Enable All Controlled Devices".Translate()),
                                                                             enableControlDevices,
                                                                             canSendDisableCommands);
            EnableDeviceCommand = new EnableDeviceDelegateCommand(() => canSendCommands() ? @event.Node.HasControl ? "Enable Selected".Translate() : "%1 (Control Required)".Translate("Enable Selected".Translate()) : "%1 (Not Available)".Translate("Enable Selected".Translate()),
                                                                  () => enableDevice(@event),
                                                                  () => canSendDisableCommands() && @event.Node.HasControl);
            EnableNodeControlledDevicesCommand = new EnableDeviceDelegateCommand(
                                                                                 () => canSendCommands() ? @event.Node.HasControl ? "Enable Controlled Devices On Selected Node".Translate() : "%1 (Control Required)".Translate("Enable Controlled Devices On Selected Node".Translate()) : "%1 (Not Available)".Translate("Enable Controlled Devices On Selected Node".Translate()),
                                                                                 () => enableNodeControlDevices(@event.Node),
                                                                                 () => canSendDisableCommands() && @event.Node.HasControl);
            EnableIfPointNotAcitveCommand = new EnableDeviceDelegateCommand(
                                                                            () => canSendCommands() ? @event.Node.HasControl ? "Enable Point If Not Active".Translate() : "%1 (Control Required)".Translate("Enable Point If Not Active".Translate()) : "%1 (Not Available)".Translate("Enable Point If Not Active".Translate()),
                                                                            () => enableDeviceIfNotActive(@event),
                                                                            () => canSendDisableCommands() && @event.Node.HasControl);
        }

        /// <summary>
        /// Name and CanExecute call their delegates on every query, so they follow the current
        /// permissions and node control. The command parameter is ignored.
        /// </summary>
        public sealed class EnableDeviceDelegateCommand : INamedCommand
        {
            private readonly Func<string> _getName;
            private readonly Action _execute;
            private readonly Func<bool> _canExecute;
            public event EventHandler CanExecuteChanged;

            public EnableDeviceDelegateCommand(Func<string> getName, Action execute, Func<bool> canExecute)
            {
                _getName = getName;
                _execute = execute;
                _canExecute = canExecute;
            }

            public string Name => _getName();

            public bool CanExecute(object parameter)
            {
                return _canExecute();
            }

            public void Execute(object parameter)
            {
                _execute();
            }

            public System.Threading.Tasks.Task ExecuteAsync(object parameter)
            {
                return null;
            }
        }
    }
}
