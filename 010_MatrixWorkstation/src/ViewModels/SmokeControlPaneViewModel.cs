/*
 * Runs the smoke control schematic pane. The user picks a building, and the pane builds that
 * building's floors, floor areas and device widgets from the data cache, then keeps the widgets in
 * step with live device events and command executions. Load subscribes to event updates and
 * command execution events, fills the building list and hooks the control-state and
 * workstation-setting notifications. Selecting a building runs SetBuilding, which cancels any
 * earlier load, builds floors on a worker thread, hands each finished floor to the UI dispatcher,
 * then fills the device-id lookup maps and opens the processRunTimeEvents gate. Events that arrive
 * while IsLoadingBuilding is set wait in two locked queues and are replayed after the gate opens.
 * Whether widgets accept commands depends on the control state, the view permission,
 * per-device-type workstation settings and an optional key-switch device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using Prism.Mvvm;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop;
using Matrix.Common.Ui.Views;
using Matrix.Workstation.Client;
using Matrix.Workstation.Views;
using Matrix.Workstation.Users;


namespace Matrix.Workstation.ViewModels
{
    internal sealed class SmokeControlPaneViewModel : BindableBase
    {
        /// <summary>
        /// Gate for live event processing. It is reset when a building load starts, when a load is
        /// cancelled and on Close, and it is set only after PopulateAllMaps has built the lookup
        /// maps. Handlers test it with a zero timeout, so an unset gate drops an event instead of
        /// blocking. It also stays unset after building 0 is chosen.
        /// </summary>
        private ManualResetEvent processRunTimeEvents;

        /// <summary>
        /// Holds every widget view model of the loaded building. It is filled floor by floor on the
        /// UI thread during a load, and both the lookup maps and the mode updates search it.
        /// </summary>
        public List<SmokeControlWidgetViewModel> CurrentBuildingWidgets { get; set; } = new List<SmokeControlWidgetViewModel>();
        /// <summary>
        /// Lookup maps from a device id to the widgets that reference it, rebuilt by
        /// PopulateAllMaps after each load. This one and the next use the fault and normal
        /// indicator ids; the switch maps use the switch 2 to 4 status ids. Widgets that share an
        /// id share one list: two widgets with fault indicator 42 both sit under key 42.
        /// </summary>
        public Dictionary<int, List<SmokeControlWidgetViewModel>> faultIndicatorConfiguredWidgetMap { get; set; } = new Dictionary<int, List<SmokeControlWidgetViewModel>>();
        public Dictionary<int, List<SmokeControlWidgetViewModel>> normalIndicatorConfiguredWidgetMap { get; set; } = new Dictionary<int, List<SmokeControlWidgetViewModel>>();
        public Dictionary<int, List<SmokeControlWidgetViewModel>> switch2VerificationConfiguredWidgetMap { get; set; } = new Dictionary<int, List<SmokeControlWidgetViewModel>>();
        public Dictionary<int, List<SmokeControlWidgetViewModel>> switch3VerificationConfiguredWidgetMap { get; set; } = new Dictionary<int, List<SmokeControlWidgetViewModel>>();
        public Dictionary<int, List<SmokeControlWidgetViewModel>> switch4VerificationConfiguredWidgetMap { get; set; } = new Dictionary<int, List<SmokeControlWidgetViewModel>>();


        #region Private Variables

        /// <summary>
        /// Caches the Where query for devices with a positive smoke control floor id, not a
        /// materialised list, so each enumeration reads MatrixDataCache.Devices again. Close nulls
        /// it.
        /// </summary>
        private IEnumerable<IDevice> _smokeControlDevices;
        /// <summary>
        /// Filled on first use of StairImageResource: the plain staircase image when
        /// Brand.Properties.Brand is 0, the other staircase image otherwise.
        /// </summary>
        private string _stairImageResource;
        private string _requestControlButtonContent;
        private string _schematicPath;
        private ScaleTransform _scaleTransform;
        private bool _toolBarEnabled;
        private bool _showSmokeControlNavigationPan;
        private bool _ShowSmokeControlDeviceModuleStatusPan;
        private bool _showSmokeControlNavigationBtn;
        private bool _showSmokeControlDeviceModuleStatusBt;
        private bool _showSmokeControlDeviceModuleStatus;
        private bool _isWidgetCountVisible;
        private bool _isToolBarVisible;
        private bool _isLoadingBuilding;
        /// <summary>
        /// Status events received while a building is loading. They are enqueued and dequeued under
        /// eventsQueueLockingObj and drained by ProcessPendingEventsFromQueueAsync after the new
        /// maps exist.
        /// </summary>
        private readonly Queue<IEvent> pendingEventsQueue = new Queue<IEvent>();
        /// <summary>
        /// Command execution events received during a load, guarded by
        /// smokeCtrlCmdExecutionEventsQueueLockingObj. SetBuilding replays them before the status
        /// queue.
        /// </summary>
        private readonly Queue<SmokeControlCommandExecutionEvent> pendingSmokeCtrlCmdExecutionEventsQueue = new Queue<SmokeControlCommandExecutionEvent>();
        private readonly object eventsQueueLockingObj = new object();
        private readonly object smokeCtrlCmdExecutionEventsQueueLockingObj = new object();

        #endregion Private Variables

        #region Constructor

        /// <summary>
        /// Stores the injected services and creates the commands and collections. Nothing is loaded
        /// here, so the pane stays empty until LoadCommand runs Load.
        /// </summary>
        public SmokeControlPaneViewModel(DataModule data, IMatrixDataCache matrixDataCache, WorkstationData workstationData, IMatrixFileSystem matrixFileSystem, IEventAggregator eventAggregator,
                                                    LogClientController logClientController, SmokeControlViewPermission viewPermission,
                                                    SmokeControlControlCommand controlCommand, SmokeControlControlState controlState,
                                                    IDialogService dialogService, ClientModule client,SmokeControlCommander smokeControlCommander , ModularView modularView, UserModule user)
        {
            User = user;
            MatrixDataCache = matrixDataCache;
            MatrixFileSystem = matrixFileSystem;
            ViewPermission = viewPermission;
            EventAggregator = eventAggregator;
            LogClientController = logClientController;
            ControlCommand = controlCommand;
            ControlState = controlState;
            DialogService = dialogService;
            SmokeControlCommander= smokeControlCommander;
            WorkstationData = workstationData;
            Data = data;
            ModularView = modularView;

            // Commands
            LoadCommand = new DelegateCommand(async () => await Load());
            CloseCommand = new DelegateCommand(Close);
            // The request/release button is enabled only when a control request is needed, the
            // user may control and the node has control. OnControlUpdate asks the button to
            // evaluate this again.
            RequestControlCommand = new DelegateCommand<string>(UpdateRequestControl, s => ControlState.IsControlRequestRequired && ViewPermission.CanControl && ControlCommand.HasNodeControl);
            BuildingSelectionChangeCommand = new DelegateCommand<object>(async (obj) => await OnBuildingSelectionChanged(obj));
            DeviceSelectionChangeCommand = new DelegateCommand<object>(DeviceSelectionChange);
            ZoomInCommand = new DelegateCommand(ZoomIn);
            ZoomOutCommand = new DelegateCommand(ZoomOut);
            ZoomFullCommand = new DelegateCommand(ZoomFull);
            PreviousCommand = new DelegateCommand(Previous);
            NextCommand = new DelegateCommand(Next);
            ShowHideSmokeOperationPaneCommand = new DelegateCommand<bool>(ShowHideSmokeControlOperationPane);

            // Collections
            FloorCollection = new ObservableCollection<Floor>();
            // The operation states pane gets its own view model built from the same cache,
            // aggregator, permission, settings and user. The list below holds that single entry.
            SmokeControlOperationStaesViewModel = new SmokeControlOperationStatesViewModel(matrixDataCache, eventAggregator, viewPermission, workstationData , user);
            SmokeControlOperationStates = new List<SmokeControlOperationStates>();
            SmokeControlOperationStates.Add(new SmokeControlOperationStates(SmokeControlOperationStaesViewModel));
            SmokeControlSchematics = new ObservableCollection<SmokeControlBuildingSchematicModel>();
            ColumnDefinitions = new ObservableCollection<MatrixDataGridColumnInfo>();
            Client = client;

            //Show or Hide Smoke Control Navigation Panel and Device Module Status Panel

            ShowOrHideSmokeControlNavigationPanelCommand = new DelegateCommand(ShowOrHideSmokeControlNavigationPanel);
            ShowOrHideSmokeControlDeviceModuleStatusPanelCommand = new DelegateCommand(ShowOrHideSmokeControlDeviceModuleStatusPanel);
            // Created unset, so no live event is processed until a building has finished loading.
            processRunTimeEvents = new ManualResetEvent(initialState: false);
        }

        #endregion Constructor

        #region Services & Privates

        private IMatrixDataCache MatrixDataCache { get; set; }
        private IMatrixFileSystem MatrixFileSystem { get; set; }
        private WorkstationData WorkstationData { get; }
        public SmokeControlViewPermission ViewPermission { get; }
        private IEventAggregator EventAggregator { get; set; }
        private LogClientController LogClientController { get; set; }
        private SmokeControlControlCommand ControlCommand { get; set; }
        private SmokeControlControlState ControlState { get; set; }
        private IDialogService DialogService { get; set; }
        private SmokeControlCommander SmokeControlCommander { get; set; }
        private ModularView ModularView { get; set; }
        private ClientModule Client { get; }
        private UserModule User { get; }

        /// <summary>
        /// Aggregator subscriptions made by Load and disposed by Close.
        /// </summary>
        private List<IDisposable> Subscriptions { get; set; }

        private SmokeControlOperationStatesViewModel SmokeControlOperationStaesViewModel { get; set; }

        #endregion Services & Privates

        #region BindableProperty & Commands

        public ICommand LoadCommand { get; set; }
        public ICommand CloseCommand { get; set; }
        public DelegateCommand<string> RequestControlCommand { get; set; }
        public List<SmokeControlOperationStates> SmokeControlOperationStates { get; set; }
        public ICommand BuildingSelectionChangeCommand { get; set; }
        public ICommand DeviceSelectionChangeCommand { get; set; }
        public ICommand ZoomInCommand { get; set; }
        public ICommand ZoomOutCommand { get; set; }
        public ICommand ZoomFullCommand { get; set; }
        public ICommand PreviousCommand { get; set; }
        public ICommand NextCommand { get; set; }
        public MatrixDataGridTemplateColumnInfo[] Columns { get; set; }
        public ICommand ShowHideSmokeOperationPaneCommand { get; set; }

        // Public Collections
        public ObservableCollection<MatrixDataGridColumnInfo> ColumnDefinitions { get; }

        // Private Properties
        private DataModule Data { get; }

        // Public Collections
        public ObservableCollection<Floor> FloorCollection { get; set; }

        // Contains Building Schematics that will be used to set the Schematic Image
        public ObservableCollection<SmokeControlBuildingSchematicModel> SmokeControlSchematics { get; set; }

        public ICommand ShowOrHideSmokeControlNavigationPanelCommand { get; set; }
        public ICommand ShowOrHideSmokeControlDeviceModuleStatusPanelCommand { get; set; }

        //Keyswitch Functionality fields
        private string KeyControlDeviceKey { get; set; }
        /// <summary>
        /// Key-switch state written by GetKeyControlStatus. KeyConfigDeviceID is 0 when no key
        /// device is found, which turns off the key-event check in UpdateSmokeControlDeviceStatus.
        /// </summary>
        private bool IsKeyControlActive { get; set; }
        private int KeyConfigDeviceID { get; set; }
        // End of Keyswitch functionality fields

        #endregion BindableProperty & Commands

        #region Properties

        // Id that matches the selected building in the building tree
        public int BuildingId { get; set; }

        /// <summary>
        /// Floors of the selected building, or null when the cache has no floor mappings. The query
        /// is built on every access, so it follows the current BuildingId.
        /// </summary>
        public IEnumerable<FloorMapping> CurrentBuildingFloors => MatrixDataCache.FloorMappings?.Where(map => map.BuildingId == BuildingId);

        /// <summary>
        /// Layout columns of the selected building in column order. They are queried again on every
        /// access, which LoadSmokeControlDevicesOnFloor does once per floor.
        /// </summary>
        public IEnumerable<SmokeControlBuildingSchematicsLayout> CurrentBuildingSchematicsLayout => MatrixDataCache.SmokeControlBuildingSchematicsLayouts.Where(s => s.BuildingId == BuildingId).OrderBy(s => s.ColumnNumber);

        // Array of Smoke Control device types

        public int[] VisibleSmokeControlDeviceTypes =>
            new[] { DeviceType.SmokeControl_Fan, DeviceType.SmokeControl_Damper, DeviceType.SmokeControl_Operation };

        // All Smoke Control Devices
        public IEnumerable<IDevice> SmokeControlDevices =>
            _smokeControlDevices ?? (_smokeControlDevices = MatrixDataCache.Devices.Where(d => d.SmokeControlDevice?.FloorID > 0));

        // Resource path to Stairs Image
        public string StairImageResource =>
            _stairImageResource ?? (_stairImageResource = (Brand.Properties.Brand == 0 ?MatrixFileSystem.GetImageResource("Staircase.png") : MatrixFileSystem.GetImageResource("StaircaseHoneywellBrand.png")));

        // Resource for the Request Control Button
        public string RequestControlButtonContent
        {
            get => _requestControlButtonContent;
            set => SetProperty(ref _requestControlButtonContent, value);
        }

        public string SchematicPath
        {
            get => _schematicPath;
            set => SetProperty(ref _schematicPath, value);
        }

        // Zoom Level on Widgets when using Zoom In and Out Button
        public ScaleTransform ScaleTransform
        {
            get => _scaleTransform;
            set => SetProperty(ref _scaleTransform, value);
        }

        public bool ToolBarEnabled
        {
            get => _toolBarEnabled;
            set => SetProperty(ref _toolBarEnabled, value);
        }

        public bool ShowSmokeControlNavigationPan
        {
            get => _showSmokeControlNavigationPan;
            set => SetProperty(ref _showSmokeControlNavigationPan, value);
        }

        public bool ShowSmokeControlDeviceModuleStatusPan
        {
            get => _ShowSmokeControlDeviceModuleStatusPan;
            set => SetProperty(ref _ShowSmokeControlDeviceModuleStatusPan, value);
        }

        public bool ShowSmokeControlNavigationBtn
        {
            get => _showSmokeControlNavigationBtn;
            set => SetProperty(ref _showSmokeControlNavigationBtn, value);
        }

        public bool ShowSmokeControlDeviceModuleStatusBtn
        {
            get => _showSmokeControlDeviceModuleStatusBt;
            set => SetProperty(ref _showSmokeControlDeviceModuleStatusBt, value);
        }

        // "Show/Hide SmokeControl DeviceModule Status Bar" checkBox in View Settings.
        public bool ShowSmokeControlDeviceModuleStatus
        {
            get => _showSmokeControlDeviceModuleStatus;
            set
            {
                SetProperty(ref _showSmokeControlDeviceModuleStatus, value);
                // The button follows the setting. Turning the setting off also hides the pane,
                // while turning it on leaves the pane as it was.
                ShowSmokeControlDeviceModuleStatusBtn = value;
                if (!value == true)
                    ShowSmokeControlDeviceModuleStatusPan = value;
            }
        }

        public bool IsWidgetCountVisible
        {
            get => _isWidgetCountVisible;
            set => SetProperty(ref _isWidgetCountVisible, value);
        }

        public bool IsToolBarVisible
        {
            get => _isToolBarVisible;
            set => SetProperty(ref _isToolBarVisible, value);
        }

        public bool IsLoadingBuilding
        {
            get => _isLoadingBuilding;
            set => SetProperty(ref _isLoadingBuilding, value);
        }

        /// <summary>
        /// Static, so one token source is shared by all instances. SetBuilding creates it just
        /// before a load and nulls it afterwards, so a non-null value means a load may still be
        /// running.
        /// </summary>
        public static CancellationTokenSource CancellationTokenSource { get; set; }
        /// <summary>
        /// Worker task that builds the floors of the building being loaded.
        /// </summary>
        private Task BuildingTask { get; set; }

        #endregion Properties

        #region Methods

        // Load Smoke Control Devices and create Floors and FloorAreas.
        private async Task Load()
        {
            // Both side panes start hidden with their toggle buttons shown; the toggle methods
            // flip button and pane together from this state.
            ShowSmokeControlNavigationPan = false;
            ShowSmokeControlDeviceModuleStatusPan = false;
            ShowSmokeControlNavigationBtn = true;
            ShowSmokeControlDeviceModuleStatusBtn= true;

            // Ready to Accept Events
            Subscriptions = new List<IDisposable>
            {
                // Reacts to Event Updates that match Configured Widgets.
                EventAggregator.GetEvent<EventUpdateEvent>().Subscribe(async e => await UpdateSmokeControlDeviceStatus(e.Event)),

                // Updates the widget, if mode is changed from the client and the new mode is smoke control, and if widget corresponds to the device that executed the command
                EventAggregator.GetEvent<SmokeControlCommandExecutionEvent>().Subscribe(UpdateSmokeControlDeviceMode)
            };

            // Sets the request button's enabled state before the building list is filled.
            OnControlUpdate();

            await LoadBuildings();

            // Set control for buttons.
            ControlState.HasControlChanged -= OnControlStateChanged;
            // The removal just above keeps a single handler even if Load runs again. Each control
            // change recomputes the caption and widget control through SetControl.
            ControlState.HasControlChanged += OnControlStateChanged;

            ControlState.IsControlRequestRequiredChanged += (o, e) => OnControlUpdate();

            ControlCommand.HasNodeControlChanged += (o, e) => OnControlUpdate();

            // Zoom starts at scale 1; ZoomIn and ZoomOut step from here, and ZoomFull returns
            // here.
            ScaleTransform = new ScaleTransform(1, 1);
            ToolBarEnabled = true;
            // used to Update/Set the ToolBar and WidgetCount Visibility when settings are changed.
            WorkstationDataChange();
        }

        /// <summary>
        /// Copies three display settings into bindable properties, then attaches the setting-change
        /// handlers. Each handler is removed before it is added, so repeated calls leave one
        /// subscription each; Close removes them.
        /// </summary>
        private void WorkstationDataChange()
        {
            //Set Visibility for toolbar
            IsToolBarVisible = WorkstationData.ShowToolbarOnSchematic;
            IsWidgetCountVisible = WorkstationData.ShowSmokeControlDeviceCountOnSchemetic;
            ShowSmokeControlDeviceModuleStatus = WorkstationData.ShowSmokeControlDeviceModuleStatus;
            WorkstationData.ShowToolbarOnSchematicValueChanged -= OnToolBarVisibilityChange;
            WorkstationData.ShowToolbarOnSchematicValueChanged += OnToolBarVisibilityChange;
            WorkstationData.ShowSmokeControlDeviceCountOnSchemeticValueChanged -= OnSmokeControlDeviceCountVisibilityChange;
            WorkstationData.ShowSmokeControlDeviceCountOnSchemeticValueChanged += OnSmokeControlDeviceCountVisibilityChange;
            WorkstationData.CanEnableControlButtonOnFanValueChanged -= OnFanControlChange;
            WorkstationData.CanEnableControlButtonOnFanValueChanged += OnFanControlChange;
            WorkstationData.CanEnableControlButtonOnDamperValueChanged -= OnDamperControlChange;
            WorkstationData.CanEnableControlButtonOnDamperValueChanged += OnDamperControlChange;

            //KeyControl Support
            WorkstationData.SmokeControlKeyConfigurationChanged -= OnWorkstationDataSmokeControlKeyConfigurationChanged;
            WorkstationData.SmokeControlKeyConfigurationChanged += OnWorkstationDataSmokeControlKeyConfigurationChanged;
            WorkstationData.ShowSmokeControlDeviceModuleStatusValueChanged -= On_ConfigData_ShowSmokeControlDeviceModuleStatus_ValueChanged;
            WorkstationData.ShowSmokeControlDeviceModuleStatusValueChanged += On_ConfigData_ShowSmokeControlDeviceModuleStatus_ValueChanged;
        }

        /// <summary>
        /// Builds the single schematic entry that holds all smoke control buildings sorted by
        /// description. Previous, Next and SetBuilding all reach the buildings through
        /// SmokeControlSchematics.FirstOrDefault().
        /// </summary>
        private async Task LoadBuildings()
        {
            // Clear Building List
            SmokeControlSchematics.Clear();

            // Get Smoke Control Buildings
            var smokeControlBuildings = new List<SmokeControlBuildingModel>();

            MatrixDataCache.SmokeControlBuildings.OrderBy(x => x.Description).ForEach(b =>
            {
                smokeControlBuildings.Add(new SmokeControlBuildingModel(b.Id, b.Description));
            });

            var schematic = new SmokeControlBuildingSchematicModel {SmokeControlBuildings = new ObservableCollection<SmokeControlBuildingModel>(smokeControlBuildings)};
            SmokeControlSchematics.Add(schematic);
        }

        //Set Current Building - A manual toggle to load a different building if there are many Buildings via config
        private async Task SetBuilding(int buildingId)
        {
            // Selection has no effect while the default user account is the logged-in user.
            if ((User.UserLoginService.User.Id != DbUser.DefaultUserID))
            {
                if (CancellationTokenSource != null)
                {
                    // Cancels the running load and polls its flag every 200 ms, up to 100 times,
                    // so this waits at most about 20 seconds for the worker to finish its own
                    // cleanup.
                    CancellationTokenSource.Cancel();
                    for (var i = 0; i < 100; i++)
                    {
                        if (!IsLoadingBuilding)
                            break;
                        await Task.Delay(200);
                    }
                }
                // If the earlier load is still flagged after the wait, the request is dropped and
                // the current building stays.
                if (!IsLoadingBuilding)
                {
                    // The gate is closed and the queues and maps are cleared before BuildingId
                    // changes, so events of the old building are neither processed nor replayed
                    // against the new one.
                    processRunTimeEvents.Reset();
                    ClearAllQueues();
                    ClearAllMaps();
                    BuildingId = buildingId;
                    // From here until the flag is lowered at the end, incoming status and command
                    // events are queued instead of applied.
                    IsLoadingBuilding = true;
                    CurrentBuildingWidgets?.Clear();
                    FloorCollection?.Clear();
                    // The path shows only the schematics title until a building name is appended,
                    // and it stays that way for building 0.
                    SchematicPath = MLStrings.SmokeControlSchematics;
                    if (BuildingId > 0)
                    {
                        // Grid columns are rebuilt from the building's layout before any floor
                        // rows are added.
                        CreateBuildingSchematicsLayout();
                        // Looks the name up in the building list. If the id is missing, the name
                        // is null and the path ends with a bare slash.
                        var buildingName = SmokeControlSchematics?.FirstOrDefault()?.SmokeControlBuildings?.FirstOrDefault(y => y.Id == buildingId)?.Name;
                        SchematicPath = MLStrings.SmokeControlSchematics + "/" + buildingName;
                        CancellationTokenSource = new CancellationTokenSource();
                        var cancellationToken = CancellationTokenSource.Token;
                        // Floors are built on a worker thread. The method watches the token and
                        // stops by itself; the catch covers a token that is already cancelled
                        // before the task starts.
                        BuildingTask = Task.Run(() => { CreateFloorsAndLoadSmokeControlDevices(cancellationToken); }, cancellationToken);
                        try
                        {
                            await BuildingTask;
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        // Cleared so that a later SetBuilding does not try to cancel a finished
                        // load.
                        CancellationTokenSource = null;

                        // Control can only be applied once the widgets exist.
                        SetControl();

                        // Maps are built from the complete widget list, and only then is the gate
                        // opened, because ProcessEvent reads them.
                        PopulateAllMaps();
                        processRunTimeEvents.Set();
                        // Queued command-execution events are replayed before queued status events
                        // so widget modes are set first. Live events are still queued while
                        // IsLoadingBuilding is set.
                        await ProcessPendingEventsFromSmokeCtrlCmdExecutionEventsQueueAsync();
                        await ProcessPendingEventsFromQueueAsync();
                    }
                    else
                        ClearPendingEventsFromSmokeCtrlCmdExecutionQueue();

                    // Published for every accepted selection, including building 0.
                    EventAggregator.Publish(new BuildingSelectedEvent(buildingId));
                    IsLoadingBuilding = false;
                }
            }
        }
        /// <summary>
        /// Groups CurrentBuildingWidgets by each configured device id into new dictionaries,
        /// replacing the ones ClearAllMaps emptied. Widgets whose id is 0 share key 0. Events with
        /// device id 0 are dropped before ProcessEvent, so that group is never looked up from an
        /// event.
        /// </summary>
        private void PopulateAllMaps()
        {
            faultIndicatorConfiguredWidgetMap = CurrentBuildingWidgets?.GroupBy(x => x.SmokeControlDevice.FaultIndictorDeviceID).ToDictionary(x => x.Key, x => x.ToList());
            normalIndicatorConfiguredWidgetMap = CurrentBuildingWidgets?.GroupBy(x => x.SmokeControlDevice.NormalIndictorDeviceID).ToDictionary(x => x.Key, x => x.ToList());
            switch2VerificationConfiguredWidgetMap = CurrentBuildingWidgets?.GroupBy(x => x.Switch2StatusDeviceId).ToDictionary(x => x.Key, x => x.ToList());
            switch3VerificationConfiguredWidgetMap = CurrentBuildingWidgets?.GroupBy(x => x.Switch3StatusDeviceId).ToDictionary(x => x.Key, x => x.ToList());
            switch4VerificationConfiguredWidgetMap = CurrentBuildingWidgets?.GroupBy(x => x.Switch4StatusDeviceId).ToDictionary(x => x.Key, x => x.ToList());
        }

        /// <summary>
        /// Used when building 0 is chosen: command executions queued during that load have no
        /// widgets to act on. The status queue is left as it is here.
        /// </summary>
        private void ClearPendingEventsFromSmokeCtrlCmdExecutionQueue()
        {
            lock (smokeCtrlCmdExecutionEventsQueueLockingObj)
            {
                pendingSmokeCtrlCmdExecutionEventsQueue.Clear();
            }
        }

        /// <summary>
        /// Each queue is cleared under its own lock, the same lock the enqueuing handlers take.
        /// </summary>
        private void ClearAllQueues()
        {
            lock (eventsQueueLockingObj)
            {
                pendingEventsQueue.Clear();
            }

            lock (smokeCtrlCmdExecutionEventsQueueLockingObj)
            {
                pendingSmokeCtrlCmdExecutionEventsQueue.Clear();
            }
        }

        /// <summary>
        /// Empties the maps in place; PopulateAllMaps later replaces them with new dictionaries.
        /// </summary>
        private void ClearAllMaps()
        {
            faultIndicatorConfiguredWidgetMap.Clear();
            normalIndicatorConfiguredWidgetMap.Clear();
            switch2VerificationConfiguredWidgetMap.Clear();
            switch3VerificationConfiguredWidgetMap.Clear();
            switch4VerificationConfiguredWidgetMap.Clear();
        }

        /// <summary>
        /// Recomputes the button caption and widget control together. Control is granted only when
        /// control is held, permission allows it and the key switch is active; otherwise every
        /// widget is disabled. Both caption strings must match the one UpdateRequestControl
        /// compares against.
        /// </summary>
        private void SetControl()
        {
            // Buttons and Lock Control
            RequestControlButtonContent = "Request Control";
            IsKeyControlActive = GetKeyControlStatus();
            // Example: HasControl and CanControl are true, but a configured key device has no
            // smoke control events. The caption stays "Request Control" and every widget gets
            // CanControl false.
            if (ControlState.HasControl && ViewPermission.CanControl && IsKeyControlActive)
            {
                RequestControlButtonContent = "Release Control";
                UpdateControl(true);
            }
            else
            {
                UpdateControl(false);
            }

        }
        //Create FloorList and Smoke Control Device List that will be assigned to FloorArea using Virtualization.
        private void CreateFloorsAndLoadSmokeControlDevices(CancellationToken token)
        {
            // Pause in milliseconds between floors on the worker thread.
            var sleepDuration = 10;

            // Get All Floors for Smoke Control Bulding
            var floors = CurrentBuildingFloors?.OrderByDescending(x => x.FloorLevel).ToList();
            // Floors come highest level first, so the top floor is the first row. With no floors
            // the building stays empty, but SetBuilding still runs its later steps.
            if (floors != null && floors.Any())
            {
                // Get the Smoke Control Devices that relates to all the floors of the building (only).
                var floorIdVsDevicesMap = SmokeControlDevices.Where(d => d.SmokeControlDevice.FloorID.In(floors.Select(f => f.Id).ToArray()))
                        .GroupBy(x => x.SmokeControlDevice.FloorID).ToDictionary(x => x.Key, x => x.ToList());

                // Device lists are grouped by floor id once, before the loop, so each floor only
                // looks up its own list.
                foreach (var item in floors)
                {
                    // Cancellation is checked before and after each floor is built. The worker
                    // ends by breaking out of the loop, not by throwing.
                    if (token.IsCancellationRequested)
                        break;
                    var floor = new Floor
                    {
                        FloorId = item.Id,
                        FloorNmuber = item.FloorLevel,
                        Description = item.Description,
                        BuildingId = item.BuildingId
                    };


                     // Areas and widget view models are built on the worker thread; only the
                     // finished floor is handed to the UI thread.
                     LoadSmokeControlDevicesOnFloor(floor, floorIdVsDevicesMap);
                     if (token.IsCancellationRequested)
                     {
                         // A cancelled load removes everything it added and closes the gate, all
                         // on the UI thread, so the next SetBuilding starts from empty
                         // collections.
                         Application.Current.Dispatcher.Invoke(() => {
                             processRunTimeEvents.Reset();
                             ClearAllQueues();
                             ClearAllMaps();
                             FloorCollection.Clear();
                             CurrentBuildingWidgets?.Clear();
                         });
                         break;
                     }

                     if (!token.IsCancellationRequested)
                     {
                           // Invoke blocks the worker until the UI thread has finished with this
                           // floor, so floors appear one at a time in order. There, each area with
                           // view models gets one SmokeControlWidget, built on its first view
                           // model. By the ordering in LoadSmokeControlDevicesOnFloor, that is the
                           // device with the highest type id, with ties broken by description.
                           Application.Current.Dispatcher.Invoke(() =>
                           {
                                    // Create the widget of each floor area that holds devices.
                                    floor.FloorAreas.Where(f => f.WidgetsViewModel != null && f.WidgetsViewModel.Count > 0)
                                        .ForEach(f => f.Widgets.Add(new SmokeControlWidget(f.WidgetsViewModel?.First())));

                                    FloorCollection.Add(floor);


                                    // Only floors with devices add to CurrentBuildingWidgets, and
                                    // only from areas whose DeviceCount is positive.
                                    if (floor.DeviceCount > 0)
                                    {
                                        CurrentBuildingWidgets.AddRange(floor.FloorAreas.Where(a => a.DeviceCount > 0).SelectMany(a => a.WidgetsViewModel));
                                    } 
                                    
                        });
                    }
                    // Create Delay. 
                    System.Threading.Thread.Sleep(sleepDuration);
                }
            }


        }

        //Load Smoke Control Devices on Building Floors. 
        //The Smoke Control Devices Related to each floor will determine the FloorAreas of the Floor.
        private void LoadSmokeControlDevicesOnFloor(Floor floor, Dictionary<int, List<IDevice>> floorIdVsDevicesMap)
        {
            // Every floor gets one area per layout column, even with no devices, so its rows line
            // up with the grid columns.
            floor.FloorAreas = new ObservableCollection<FloorArea>();

            // Create the Relationship between the Floor and the FloorArea (4) Columns, that contains the Smoke Control Devices.
            foreach (var columnLayout in CurrentBuildingSchematicsLayout)
            {
                var image = string.Empty;

                // Set the Resource Image for stairs on the FloorArea that corresponds to stairs.
                if ((FloorAreaTypes)columnLayout.ColumnType == FloorAreaTypes.Stairs && floor.FloorNmuber != 9999)
                    image = StairImageResource;

                // FloorAreaId is the layout column id, which devices point to through their
                // FloorAreaID.
                floor.FloorAreas.Add(new FloorArea
                {
                    FloorAreaId = columnLayout.Id,
                    FloorAreaType = (FloorAreaTypes)columnLayout.ColumnType,
                    FloorAreaOrder = columnLayout.ColumnNumber,
                    StairImage = image,
                    ParentFloor = floor
                });
            }

            // Get Smoke Control Devices related to the Floor
            var devices = floorIdVsDevicesMap.ContainsKey(floor.FloorId) ? floorIdVsDevicesMap[floor.FloorId] : null;

            // On floors without devices, the areas' Widgets and WidgetsViewModel are never created
            // here, and DeviceCount is not set.
            if (devices != null && devices.Any())
            {
                // Assign the Device Count for each floor.
                floor.DeviceCount = devices.Count();

                // Create Smoke Control Widget (and their View Model) Collection that will be assigned to the FloorArea assigned to the Floor.
                foreach (var floorArea in floor.FloorAreas.OrderBy(f => f.FloorAreaOrder))
                {
                    // Order by FloorAreaOrder and Description
                    var orderedDevices = (from d in devices
                                          where d.SmokeControlDevice?.FloorAreaID == floorArea.FloorAreaId
                                          orderby d.DeviceType.Id descending, d.Description
                                          select d);

                    // The query is deferred and runs again for both Any and the foreach. A device
                    // belongs to an area only through its FloorAreaID.
                    if (orderedDevices?.Any() == true)
                    {
                        floorArea.Widgets = new ObservableCollection<SmokeControlWidget>();
                        floorArea.WidgetsViewModel = new ObservableCollection<SmokeControlWidgetViewModel>();

                        foreach (var device in orderedDevices)
                        {
                            // Each device gets its own widget view model that shares this pane's
                            // services and commander.
                            floorArea.WidgetsViewModel.Add(new SmokeControlWidgetViewModel(
                                MatrixFileSystem, MatrixDataCache, LogClientController, EventAggregator, device, false, this.SmokeControlCommander,""));
                        }

                        // 'Has Floor Area Issues' - determining whether one of the devices triggered off normal event or not
                        if (floorArea.WidgetsViewModel.Any(m => m.IsWidgetFault))
                            floorArea.IsHavingTrouble = true;
                    }
                }
            }
        }

        // Loads the Building Schematics Layout to create the Grid Columns for the Building Layout
        private void CreateBuildingSchematicsLayout()
        {
            // Rebuilt from scratch for each building, with one grid column per layout column in
            // column order.
            ColumnDefinitions.Clear();

            foreach (var item in CurrentBuildingSchematicsLayout)
            {
                MatrixDataGridTemplateBoundColumnInfo columnDefinition = new MatrixDataGridTemplateBoundColumnInfo();

                // Label columns size to their content within 84 to 120. Every other column takes
                // an equal share of the remaining width, each at least 390 wide.
                if ((FloorAreaTypes)item.ColumnType == FloorAreaTypes.Label) //Label
                {
                    columnDefinition.Width = DataGridLength.Auto;
                    columnDefinition.MaxWidth = 120;
                    columnDefinition.MinWidth = 84;
                }
                else
                {
                    columnDefinition.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                    columnDefinition.MinWidth = 390;
                }

                // Sets the CellTemplateName for the MatrixDataGridColumnInfo
                columnDefinition.CellTemplateName = "FloorArea";

                // Set the CellTempateName type depending on the item type from the SmokeControlBuildingSchematicsLayout
                // Columns (1 = Stairs, 5 = Label, 6 = Shaft).
                switch ((FloorAreaTypes)item.ColumnType)
                {
                    case FloorAreaTypes.Stairs:
                        columnDefinition.CellTemplateName = "FloorAreaStairs";
                        break;
                    case FloorAreaTypes.Shaft:
                        columnDefinition.CellTemplateName = "FloorAreaShaft";
                        break;
                    case FloorAreaTypes.Label:
                        columnDefinition.CellTemplateName = "FloorAreaLabel";
                        break;
                    default:
                        break;
                }

                // Templates Binding Path
                switch (item.ColumnNumber)
                {
                    // Column numbers 1 to 5 map to the floor's FirstArea through FifthArea; any
                    // other number leaves TemplateBindingPath unset.
                    case 1:
                        columnDefinition.TemplateBindingPath = "FirstArea";
                        break;

                    case 2:
                        columnDefinition.TemplateBindingPath = "SecondArea";
                        break;

                    case 3:
                        columnDefinition.TemplateBindingPath = "ThirdArea";
                        break;

                    case 4:
                        columnDefinition.TemplateBindingPath = "FourthArea";
                        break;

                    case 5:
                        columnDefinition.TemplateBindingPath = "FifthArea";
                        break;
                }

                ColumnDefinitions.Add(columnDefinition);
            }
        }

        private void UpdateControl(Floor floor, bool canControl)
        {
            // Granting control is refused while the key switch is inactive; removing control
            // always applies to every widget view model on the floor.
            if (canControl && !GetKeyControlStatus())
                return;
            floor.FloorAreas?.ForEach(a => a.WidgetsViewModel?.ForEach(w => { w.CanControl = canControl; }));
        }

        // Updates the widgets for all device types based on config setting selected.
        private void UpdateControl(bool canControl)
        {
            // Granting goes per device type through the workstation settings; removing clears
            // every widget on every floor.
            if (canControl)
            {
                UpdateWorkstationDataControl();
            }
            else
            {
                FloorCollection.ForEach(floor =>
                {
                    UpdateControl(floor, canControl);
                });
            }
        }

        //Update Control only to the given device (e.g Operation (can be executed on all), Fan , Damper)
        private void UpdateControl(Floor floor, bool canControl, int deviceType)
        {
            // Only widgets whose device type id equals deviceType change; all others keep their
            // current CanControl.
            floor.FloorAreas?.ForEach(a => a.WidgetsViewModel?.Where(w=> w.WidgetDevice.DeviceType.Id == deviceType).ForEach(w => { w.CanControl = canControl; }));
        }

        private void UpdateControl(bool canControl, int deviceType)
        {
            // Same key-switch rule as the per-floor overload, applied once for all floors.
            if (canControl && !GetKeyControlStatus())
                return;
            FloorCollection.ForEach(floor =>
            {
                UpdateControl(floor, canControl,deviceType);
            });

        }


        //Updates widgets based on events
        private async Task UpdateSmokeControlDeviceStatus(IEvent e)
        {
            // Events without a device or with device id 0 are ignored.
            if (e.Device == null || e.Device.DeviceId == 0) return;
            //Check if Key Switch control status changed
            if (KeyConfigDeviceID > 0 && e.Device?.DeviceId == KeyConfigDeviceID)
                UpdateKeyControl();

            //Check if Building is in Loading State, Hold the incoming events and process after loading Building is Complete
            if (IsLoadingBuilding)
            {
                // The key-switch check above runs even during a load; only the widget update waits
                // in the queue.
                lock (eventsQueueLockingObj)
                {
                    pendingEventsQueue.Enqueue(e);
                }

                return;
            }

            //Only process whem LoadBuilding is not under progress.
            if (!processRunTimeEvents.WaitOne(timeout: TimeSpan.Zero))
                return;

            // The non-blocking gate check above drops events while the gate is closed. An empty
            // floor list means there are no widgets to update.
            if (FloorCollection == null || FloorCollection.Count == 0)
                return;

            // Map lookups run on the thread pool; UpdateWidgets posts the widget changes to the UI
            // thread.
            var widgetsToUpdate = await Task.Run(() => ProcessEvent(e));

            if (widgetsToUpdate == null || widgetsToUpdate.Count() == 0)
                return;

            UpdateWidgets(e, widgetsToUpdate);

        }

        /// <summary>
        /// Posts one action at ContextIdle priority, which the dispatcher runs after input and
        /// rendering work, and returns without waiting. Widgets are updated in list order.
        /// </summary>
        private static void UpdateWidgets(IEvent e, IEnumerable<SmokeControlWidgetViewModel> widgetsToUpdate)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                foreach (var widget in widgetsToUpdate)
                {
                   widget.UpdateWidgetStatus(e);
                }
            }));
           
        }

        /// <summary>
        /// Drains the status queue one event at a time with the same steps as a live event. If the
        /// gate closes part way through, because of a new load or Close, it stops.
        /// </summary>
        private async Task ProcessPendingEventsFromQueueAsync()
        {
            while (pendingEventsQueue.Count > 0)
            {
                //Only process whem LoadBuilding is not under progress.
                if (!processRunTimeEvents.WaitOne(timeout: TimeSpan.Zero))
                    return;

                IEvent evt = null;
                lock (eventsQueueLockingObj)
                {
                    evt = pendingEventsQueue.Dequeue();
                }

                var widgetsToUpdate = await Task.Run(() => ProcessEvent(evt));

                if (widgetsToUpdate == null || widgetsToUpdate.Count() == 0)
                    continue;

                UpdateWidgets(evt, widgetsToUpdate);
            }
        }

        /// <summary>
        /// Drains queued command executions and checks the gate before each one. Each event goes to
        /// CheckWidgetModes.
        /// </summary>
        private async Task ProcessPendingEventsFromSmokeCtrlCmdExecutionEventsQueueAsync()
        {
            while (pendingSmokeCtrlCmdExecutionEventsQueue.Count > 0)
            {
                //Only process whem LoadBuilding is not under progress.
                if (!processRunTimeEvents.WaitOne(timeout: TimeSpan.Zero))
                    return;

                SmokeControlCommandExecutionEvent execEvt = null;
                lock (smokeCtrlCmdExecutionEventsQueueLockingObj)
                {
                    execEvt = pendingSmokeCtrlCmdExecutionEventsQueue.Dequeue();
                }

                CheckWidgetModes(execEvt);
            }
        }

        /// <summary>
        /// Finds the first widget for the executing device and posts the mode change to the UI
        /// thread. With no match, the posted action does nothing.
        /// </summary>
        private void CheckWidgetModes(SmokeControlCommandExecutionEvent evt)
        {
            var widgetsToUpdate = CurrentBuildingWidgets?.FirstOrDefault(w => w.WidgetDevice.DeviceId == evt.SmokeControlDevice.DeviceId);

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
            {
                widgetsToUpdate?.UpdateWidgetMode(evt.SmokeControlCommand);
            }));
        }
        /// <summary>
        /// Runs on the thread pool. Trouble and normal-indicator handling runs for every event.
        /// Switch status widgets are collected only when the event is a smoke control event or is
        /// not off-normal. A widget whose switch 2 and switch 3 status ids both equal the event's
        /// device id is added twice, so it is updated twice.
        /// </summary>
        private IEnumerable<SmokeControlWidgetViewModel> ProcessEvent(IEvent e)
        {
            CheckForTrouble(e);
            CheckForNormal(e);

            if (!e.IsSmokeControlEvent() && e.IsOffnormal)
                return null;

            var widgetsToUpdate = new List<SmokeControlWidgetViewModel>();

            if (switch2VerificationConfiguredWidgetMap.ContainsKey(e.Device.DeviceId))
                widgetsToUpdate.AddRange(switch2VerificationConfiguredWidgetMap[e.Device.DeviceId]);

            if (switch3VerificationConfiguredWidgetMap.ContainsKey(e.Device.DeviceId))
                widgetsToUpdate.AddRange(switch3VerificationConfiguredWidgetMap[e.Device.DeviceId]);

            if (switch4VerificationConfiguredWidgetMap.ContainsKey(e.Device.DeviceId))
                widgetsToUpdate.AddRange(switch4VerificationConfiguredWidgetMap[e.Device.DeviceId]);

            return widgetsToUpdate;
        }

        /// <summary>
        /// During a load, the command is queued for the replay. Otherwise the first widget of that
        /// device gets the new mode, and unlike the replay path, UpdateWidgetMode is called
        /// directly on the calling thread.
        /// </summary>
        private void UpdateSmokeControlDeviceMode(SmokeControlCommandExecutionEvent e)
        {
            if (IsLoadingBuilding)
            {
                lock (smokeCtrlCmdExecutionEventsQueueLockingObj)
                {
                    pendingSmokeCtrlCmdExecutionEventsQueue.Enqueue(e);
                }
                return;
            }

            var selectedWidget = CurrentBuildingWidgets?.FirstOrDefault(w => w.WidgetDevice.DeviceId == e.SmokeControlDevice.DeviceId);

            if (selectedWidget == null) return;

            selectedWidget.UpdateWidgetMode(e.SmokeControlCommand);
        }

        // Trouble Event Processing
        private void CheckForTrouble(IEvent @event)
        {
            // Trouble Event
            if (@event.StatusId == Status.Trouble)
            {
                // For trouble events, the affected widgets are those whose switch 2, 3 or 4
                // monitor or control id equals the event's device id.
                IEnumerable<SmokeControlWidgetViewModel> widgets = null;
                if (@event.Device.DeviceId != 0)
                    widgets = CurrentBuildingWidgets?.Where(w => @event.Device.DeviceId.In(new[] { w.SmokeControlDevice.Switch2MonitorDeviceID, w.WidgetDevice.SmokeControlDevice.Switch3MonitorDeviceID, w.WidgetDevice.SmokeControlDevice.Switch2ControlDeviceID,
                        w.SmokeControlDevice.Switch3ControlDeviceID , w.SmokeControlDevice.Switch4ControlDeviceID , w.SmokeControlDevice.Switch4MonitorDeviceID}));

                // The query is lazy: Count runs it on the calling thread, and the foreach in the
                // posted action runs it again on the UI thread.
                if (widgets != null && widgets.Count() > 0)
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                    {
                        foreach (var widget in widgets)
                        {
                            // The widget is in fault while the trouble is off-normal and not
                            // deleted. Every area of the widget's floor is then recomputed.
                            widget.IsWidgetFault = @event.IsOffnormal && !@event.IsDeleted;
                            // Set Floor Color
                            var floor = FloorCollection.FirstOrDefault(f => f.FloorId == widget.SmokeControlDevice.FloorID);
                            SetFloorColorForTroubleEvent(floor);
                        }
                    }));
            }
            else
            {
                //Off Event
                //Find all Configured Widgets. 
                var triggeringDeviceID = @event?.Device != null ? @event.Device.DeviceId : 0;
                // Non-trouble events reach widgets through their fault indicator device. The
                // widget shows a fault while that device reports a smoke control event.
                var widgets = faultIndicatorConfiguredWidgetMap.ContainsKey(triggeringDeviceID) ? faultIndicatorConfiguredWidgetMap[triggeringDeviceID] : null;
                if (widgets != null && widgets.Count() > 0)
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                    {
                        foreach (var widget in widgets)
                        {
                            widget.IsWidgetFault = @event.IsSmokeControlEvent();
                            // Set Floor Color
                            var floor = FloorCollection.FirstOrDefault(f => f.FloorId == widget.SmokeControlDevice.FloorID);
                            SetFloorColorForTroubleEvent(floor);
                        }
                    }));
            }
        }

        // Sets Trouble Event 'Floor Color'
        private void SetFloorColorForTroubleEvent(Floor floor)
        {
            // Trouble Event, Widget is in Fault 
            foreach (var area in floor.FloorAreas)
            {
                // Each area is recomputed from all its widgets. Example: an area has faulted
                // widgets A and B; A clears but B remains, so the area stays in trouble.
                if (area.DeviceCount > 0 && area.WidgetsViewModel.Any(w => w.IsWidgetFault))
                {
                    area.IsHavingTrouble = true;
                }
                else
                {
                    area.IsHavingTrouble = false;
                }
            }

        }

        //Normal Indicator Event Processing
        private void CheckForNormal(IEvent e)
        {
            // Widgets whose normal indicator is the event's device refresh that indicator on the
            // UI thread; other events leave them untouched.
            var deviceID = e?.Device != null ? e.Device.DeviceId : 0;
            var widgets = normalIndicatorConfiguredWidgetMap.ContainsKey(deviceID) ? normalIndicatorConfiguredWidgetMap[deviceID] : null;
            if (widgets != null && widgets.Count() > 0)
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                {
                    widgets.ForEach(w => w.UpdateNormalIndicator());
                }));
        }

        // Updates Schematic and building Selection
        private async Task OnBuildingSelectionChanged(object obj)
        {
            // Anything other than a SmokeControlBuildingModel counts as building 0, and
            // SetBuilding then clears the schematic.
            var buildingId = 0;
            if (obj is SmokeControlBuildingModel)
            {
                var building = (SmokeControlBuildingModel)obj;
                buildingId = building.Id;
            }

            // Selecting the building that is already loaded does not reload it.
            if (BuildingId != buildingId)
            {
                await SetBuilding(buildingId);
            }

            // The toolbar is enabled only for a positive building id, even when SetBuilding
            // declined the change.
            ToolBarEnabled = buildingId > 0;
        }

        // User selects widget to navigate to associated screen on current selected building
        private void DeviceSelectionChange(object e)
        {
            // Ignored while loading. e must be a SmokeControlWidget whose DataContext is a widget
            // view model, otherwise the casts throw.
            if (e != null && !IsLoadingBuilding)
            {
                // Get Widget
                var deviceSelected = ((SmokeControlWidgetViewModel)((SmokeControlWidget)e).DataContext).WidgetDevice;

                // Publish Widget Click Event
                EventAggregator.Publish(new WidgetClickEvent(deviceSelected.DeviceId, deviceSelected.DeviceType.Id, false));

                // Publish The Parent Screen Selected Event
                var icon = MatrixDataCache.Icons.FirstOrDefault(x => x.Device != null && x.Device.DeviceId == deviceSelected.DeviceId);
                // Only a device placed on an icon leads to a screen: the first screen of the first
                // matching icon is selected.
                if (icon != null)
                {
                    var screen = icon.Screens.FirstOrDefault();
                    EventAggregator.Publish(new ScreenSelectedEvent(screen.Screen.Id));
                }
            }
        }

        /// <summary>
        /// Content other than exactly "Request Control", such as "Release Control", releases
        /// control. When a request is not allowed, the lockout message is shown with
        /// ControlState.WorkstationLabel appended.
        /// </summary>
        public void UpdateRequestControl(string content)
        {
            // Request Control
            if (content.Equals("Request Control"))
            {
                // Can Request Control
                if (ControlState.CanRequestControl)
                {
                    // Raise Request Building Control Command
                    ControlCommand.EnableControl();
                }
                else
                {
                    // Notify that Control is Locked
                    DialogService?.OpenMessage(MLStrings.SmokeControlLockoutMessage + " " + ControlState.WorkstationLabel, "");
                }
            }

            // Release Control
            else
            {
                // Raise Release Control Command
                ControlCommand.DisableControl();
            }
        }

        // Updates Button Command State
        private void OnControlStateChanged(object sender, EventArgs args)
        {
            SetControl();
        }

        // Updates Command State
        private void OnControlUpdate()
        {
            // Re-evaluates the request button's enabled condition set up in the constructor.
            RequestControlCommand.RaiseCanExecuteChanged();
        }

        private void OnToolBarVisibilityChange(object sender, EventArgs args)
        {
            IsToolBarVisible = WorkstationData.ShowToolbarOnSchematic;
        }

        private void OnSmokeControlDeviceCountVisibilityChange(object sender, EventArgs args)
        {
            IsWidgetCountVisible = WorkstationData.ShowSmokeControlDeviceCountOnSchemetic;
        }

        private void OnFanControlChange(object sender, EventArgs args)
        {
            // A fan or damper setting change reruns SetControl, so the new setting changes widgets
            // only while control is held.
            SetControl();
        }

        private void OnDamperControlChange(object sender, EventArgs args)
        {
            SetControl();
        }
        /// <summary>
        /// Example: control is held, the fan setting is false and the damper setting is true. Fans
        /// get CanControl false, dampers get true, and operation widgets always get true. Only the
        /// granting calls are skipped while the key switch is inactive.
        /// </summary>
        private void UpdateWorkstationDataControl()
        {
            UpdateControl(WorkstationData.CanEnableControlButtonOnFan, DeviceType.SmokeControl_Fan);

            UpdateControl(WorkstationData.CanEnableControlButtonOnDamper, DeviceType.SmokeControl_Damper);

            UpdateControl(true, DeviceType.SmokeControl_Operation);
        }
        private void On_ConfigData_ShowSmokeControlDeviceModuleStatus_ValueChanged(object sender, EventArgs e)
        {
            ShowSmokeControlDeviceModuleStatus = WorkstationData.ShowSmokeControlDeviceModuleStatus;
        }

        //To Show or Hide SmokeControl Navigation Panel
        private void ShowOrHideSmokeControlNavigationPanel()
        {
            // Button and pane flip together. Because Load starts them opposite, the button shows
            // exactly while the pane is hidden.
            ShowSmokeControlNavigationBtn = !ShowSmokeControlNavigationBtn;
            ShowSmokeControlNavigationPan = !ShowSmokeControlNavigationPan;
        }

        //To Show and Hide SmokeControl DeviceModule Status Panel
        private void ShowOrHideSmokeControlDeviceModuleStatusPanel()
        {
            ShowSmokeControlDeviceModuleStatusBtn = !ShowSmokeControlDeviceModuleStatusBtn;
            ShowSmokeControlDeviceModuleStatusPan = !ShowSmokeControlDeviceModuleStatusPan;
        }

        //KeySwitch Support to Disable Control
        private void OnWorkstationDataSmokeControlKeyConfigurationChanged(object sender, EventArgs e)
        {
            UpdateKeyControl();
        }
        /// <summary>
        /// Uses only the first key configuration. Key control counts as active when there is no
        /// configuration or no matching device; otherwise it is active only while the key device
        /// has at least one smoke control event. The device id is also recorded so key events can
        /// be recognised.
        /// </summary>
        private bool GetKeyControlStatus()
        {
            var keyConfig = WorkstationData.SmokeControlKeyConfigurations.FirstOrDefault();
            KeyControlDeviceKey = keyConfig != null ? Device.GetKey(keyConfig.Network, keyConfig.Node, keyConfig.Module) : null;
            var keyControlDevice = KeyControlDeviceKey != null ? MatrixDataCache.GetDevice(KeyControlDeviceKey) : null;
            IsKeyControlActive = keyControlDevice != null ? keyControlDevice.Events.Any(x => x.IsSmokeControlEvent()) : true;
            KeyConfigDeviceID = keyControlDevice != null ? keyControlDevice.DeviceId : 0;
            return IsKeyControlActive;
        }
        private void UpdateKeyControl()
        {
            SetControl();
        }

        private void ShowHideSmokeControlOperationPane(bool isVisible)
        {
            
        }

        /// <summary>
        /// Disposes the aggregator subscriptions, cancels any running load and closes the gate
        /// before clearing, so late events are dropped.
        /// </summary>
        private void Close()
        {
            Subscriptions?.ForEach(s => s.Dispose());
            CancellationTokenSource?.Cancel();
            processRunTimeEvents.Reset();
            ClearAllQueues();
            ClearAllMaps();
            CurrentBuildingWidgets?.Clear();
            FloorCollection?.Clear();
            SmokeControlSchematics?.Clear();
            // The device query is rebuilt from the data cache on its next use.
            _smokeControlDevices = null;
            ModularView.Close("SmokeOperations");
            if (ControlState != null)
            {
                ControlState.HasControlChanged -= OnControlStateChanged;
            }
            if (WorkstationData != null)
            {
                WorkstationData.ShowToolbarOnSchematicValueChanged -= OnToolBarVisibilityChange;
                WorkstationData.ShowSmokeControlDeviceCountOnSchemeticValueChanged -= OnSmokeControlDeviceCountVisibilityChange;
                WorkstationData.CanEnableControlButtonOnFanValueChanged -= OnFanControlChange;
                WorkstationData.CanEnableControlButtonOnDamperValueChanged -= OnDamperControlChange;

                //KeySwitch Support
                WorkstationData.SmokeControlKeyConfigurationChanged -= OnWorkstationDataSmokeControlKeyConfigurationChanged;
                WorkstationData.ShowSmokeControlDeviceModuleStatusValueChanged -= On_ConfigData_ShowSmokeControlDeviceModuleStatus_ValueChanged;
            }
        }

        //Zoom IN and OUT Controls 
        private void ZoomIn()
        {
            var x = ScaleTransform.ScaleX;
            // Grows by 0.1 while the scale is at most 1.6. In floating point, the sixth step from
            // 1.0 lands slightly above 1.6, so zooming stops there.
            if (x <= 1.6)
            {
                x = x + 0.1;
                ScaleTransform = new ScaleTransform(x, x);
            }
        }

        private void ZoomOut()
        {
            var x = ScaleTransform.ScaleX;
            // Shrinks by 0.1 while the scale is above 0.6. In floating point, the fourth step from
            // 1.0 lands slightly above 0.6, so a fifth step reaches about 0.5.
            if (x > 0.6)
            {
                x = x - 0.1;
                ScaleTransform = new ScaleTransform(x, x);
            }
        }

        private void ZoomFull()
        {
            ScaleTransform = new ScaleTransform(1, 1);
        }

        //Navigation Control
        private void Previous()
        {
            // Walks the reversed list to the selected building and takes the one after it. When
            // nothing is selected or the first building is selected, SkipWhile or Skip leaves
            // nothing, and the selection stays.
            var selectItem = SmokeControlSchematics.FirstOrDefault()?.SmokeControlBuildings.FirstOrDefault(y => y.IsSelected);
            var building = SmokeControlSchematics.FirstOrDefault().SmokeControlBuildings
                .Reverse().SkipWhile(y => y != selectItem).Skip(1).FirstOrDefault();
            if (building != null)
                building.IsSelected = true;
        }

        private void Next()
        {
            var selectItem = SmokeControlSchematics.FirstOrDefault()?.SmokeControlBuildings.FirstOrDefault(y => y.IsSelected);
            // With no selection or with the last building selected, no building follows, and
            // nothing changes.
            var building = SmokeControlSchematics.FirstOrDefault().SmokeControlBuildings.SkipWhile(y => y != selectItem).Skip(1).FirstOrDefault();
            if (building != null)
                building.IsSelected = true;
        }

        #endregion Methods
    }
}
