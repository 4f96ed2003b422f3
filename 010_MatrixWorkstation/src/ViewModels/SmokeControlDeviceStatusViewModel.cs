/*
 * Maintains the smoke-control panel for the selected screen: it gathers the screen's fan, damper
 * and operation devices and builds SmokeDevices rows with each device's open or closed state and
 * the states of its switch points. Load and Close bracket the open panel by adding and removing
 * the event subscriptions and the config-change handler, while the screen-selected subscription
 * made in the constructor stays for the object's life. A click on a device picks the tab and seeds
 * a row. An operation activation instead starts a one-shot timer, and until it expires device
 * events may add rows for assigned fans and dampers; outside that window, events only refresh rows
 * already shown.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Users;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class SmokeControlDeviceStatusViewModel : Prism.Mvvm.BindableBase
    {
        #region Private fields
        private string _floorDetailsVisibility;
        private bool _showSmokeControlDeviceModuleStatus = true;
        private string _deviceTabVisibility;
        private string _operationTabVisibility;
        private bool _IsControlTabActive;
        /// <summary>
        /// True only between an operation activation click and the timer's expiry or the next
        /// click; UpdateSmokeControlDeviceStatus passes it as canAddNewDevice, so events add new
        /// rows only in that window.
        /// </summary>
        private bool IsZoneActivated;
        /// <summary>
        /// Set by Load and cleared by Close; screen changes reload the device list only while it is
        /// true.
        /// </summary>
        private bool IsUIOpened;
        /// <summary>
        /// False while LoadDevices runs; OnWidgetClickEvent ignores clicks until it is true again.
        /// </summary>
        private bool IsLoaded;
        private IEnumerable<Icon> _smokeControlIcons;
        private IEnumerable<IDevice> _smokeControlDevices;
        private WorkstationData WorkstationData { get; }
        /// <summary>
        /// Screen whose icons are read; it starts at 1, and the default 0 makes LoadDevices produce
        /// an empty device list.
        /// </summary>
        private int SelectedScreenId = 1;
        private System.Timers.Timer ScoOperationTimer = new System.Timers.Timer();
        #endregion

        #region Constructor
        public SmokeControlDeviceStatusViewModel(IMatrixDataCache matrixDataCache, IEventAggregator eventAggregator, SmokeControlViewPermission viewPermission,
            WorkstationData workstationData, UserModule user)
        {
            User = user;
            MatrixDataCache = matrixDataCache;
            Permissions = viewPermission;
            EventAggregator = eventAggregator;
            WorkstationData = workstationData;

            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
            ExpandedCommand = new DelegateCommand(Expand);
            CollapsedCommand = new DelegateCommand(Collapse);

            FloorDetailsVisibility = "VisibleWhenSelected";

            SmokeDevices = new ObservableCollection<SmokeDevice>();
            ScoOperationTimer.Elapsed += new ElapsedEventHandler(OnTimeout);
            // 3 * 60000 ms is 180000 ms, three minutes. With AutoReset false the timer fires once
            // per Start, and Elapsed runs on a pool thread where it only clears IsZoneActivated.
            ScoOperationTimer.Interval = 3 * 60000;
            ScoOperationTimer.AutoReset = false;
            // Subscribed once for the object's lifetime, independent of Load and Close, so the
            // selected screen is tracked even while the panel is closed.
            EventAggregator.GetEvent<ScreenSelectedEvent>().Subscribe(async (e) => await RefreshSmokeControlDevices(e.ScreenId));
        }

        #endregion

        #region Public Properties
        public IEnumerable<Icon> SmokeControlIcons
        {
            get { return _smokeControlIcons; }
            set { SetProperty(ref _smokeControlIcons, value); }
        }

        public IEnumerable<IDevice> SmokeControlDevices
        {
            get { return _smokeControlDevices; }
            set { SetProperty(ref _smokeControlDevices, value); }
        }

        #endregion

        #region Private Properties
        private UserModule User { get; }
        private IEventAggregator EventAggregator { get; set; }
        private IMatrixDataCache MatrixDataCache { get; set; }
        #endregion

        #region Public Properties
        public SmokeControlViewPermission Permissions { get; }

        public string FloorDetailsVisibility
        {
            get { return _floorDetailsVisibility; }
            set
            {
                SetProperty(ref _floorDetailsVisibility, value);
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("_floorDetailsVisibility"));
            }//In UI FloorDetails Expander is not working, as a work around we have implmemented like this.
        }

        public bool ShowSmokeControlDeviceModuleStatus
        {
            get { return _showSmokeControlDeviceModuleStatus; }
            set
            {
                SetProperty(ref _showSmokeControlDeviceModuleStatus, value);
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("_showSmokeControlDeviceModuleStatus"));
            }
        }

        public bool IsControlTabActive
        {
            get { return _IsControlTabActive; }
            set { SetProperty(ref _IsControlTabActive, value); }
        }

        public string DeviceTabVisibility
        {
            get { return _deviceTabVisibility; }
            set { SetProperty(ref _deviceTabVisibility, value); }
        }

        public string OperationTabVisibility
        {
            get { return _operationTabVisibility; }
            set { SetProperty(ref _operationTabVisibility, value); }
        }

        public ObservableCollection<SmokeDevice> SmokeDevices { get; set; }

        public ICommand ExpandedCommand { get; }
        public ICommand CollapsedCommand { get; }
        public ICommand LoadCommand { get; }
        public ICommand CloseCommand { get; }

        public SmokeControlWidgetViewModel SmokeControlWidgetViewModel { get; set; }
        #endregion

        #region Private Properties
        /// <summary>
        /// Tokens created by Load and disposed by Close.
        /// </summary>
        private List<IDisposable> Subscriptions { get; set; }
        #endregion

        #region Methods

        private void Load()
        {
            SmokeDevices.Clear();
            IsControlTabActive = false;
            FloorDetailsVisibility = nameof(Visibility.Visible);
            DeviceTabVisibility = nameof(Visibility.Visible);
            OperationTabVisibility = nameof(Visibility.Collapsed);
            IsUIOpened = true;
            // Runs on the caller's thread here, unlike the Task.Run path in
            // RefreshSmokeControlDevices.
            LoadDevices();
            Subscriptions = new List<IDisposable>
            {
                EventAggregator.GetEvent<SmokeControlCommandExecutionEvent>().Subscribe(OnWidgetCommandExecution),
                EventAggregator.GetEvent<EventUpdateEvent>().Subscribe(async e => await UpdateSmokeControlDeviceStatus(e.Event)),
                EventAggregator.GetEvent<IconDoubleClickEvent>().Subscribe(OnIconDoubleClick),
            };

            ShowSmokeControlDeviceModuleStatus = WorkstationData.ShowSmokeControlDeviceModuleStatus;
            // Removing before adding keeps a single handler attached when Load runs more than
            // once.
            WorkstationData.ShowSmokeControlDeviceModuleStatusValueChanged -= On_ConfigData_ShowSmokeControlDeviceModuleStatus_ValueChanged;
            WorkstationData.ShowSmokeControlDeviceModuleStatusValueChanged += On_ConfigData_ShowSmokeControlDeviceModuleStatus_ValueChanged;
        }

        private void OnTimeout(object source, ElapsedEventArgs e)
        {
            IsZoneActivated = false;
        }

        /// <summary>
        /// Rows are cleared even when the panel is closed, so rows from the previous screen never
        /// stay; the device list is reloaded on a pool thread only while the panel is open.
        /// </summary>
        private async Task RefreshSmokeControlDevices(int screenId)
        {
            SmokeDevices.Clear();
            SelectedScreenId = screenId;

            if (IsUIOpened)
            {
                await Task.Run(LoadDevices);
            }
        }

        private void LoadDevices()
        {
            IsLoaded = false;

            // Screen id 0 means no screen, so the list is emptied and the method counts as loaded
            // without reading the cache.
            if (SelectedScreenId == default)
            {
                SmokeControlDevices = Enumerable.Empty<IDevice>();
                IsLoaded = true;
                return;
            }

            // Because && binds tighter than ||, operation icons also need a SmokeControlDevice
            // configuration, while fan and damper icons are kept whenever their device type
            // matches.
            SmokeControlIcons = MatrixDataCache.GetScreen(SelectedScreenId).Icons
                                .Where(x => x.Device?.SmokeControlDevice != null && x.Device.DeviceType.Id == DeviceType.SmokeControl_Operation ||
                                x.Device?.DeviceType.Id == DeviceType.SmokeControl_Fan || x.Device?.DeviceType.Id == DeviceType.SmokeControl_Damper);
            var smokeControlDevices = SmokeControlIcons.Select(x => x.Device);

            // The bound property is set through the dispatcher because this method can run on a
            // pool thread when called from RefreshSmokeControlDevices.
            Application.Current.Dispatcher.Invoke(() => SmokeControlDevices = smokeControlDevices);

            IsLoaded = true;
        }

        /// <summary>
        /// Undoes Load: it empties the rows and the device list, marks the panel closed so screen
        /// changes stop reloading, disposes the event subscriptions and detaches the config
        /// handler.
        /// </summary>
        private void Close()
        {
            SmokeDevices.Clear();
            SmokeControlDevices = Enumerable.Empty<IDevice>();
            IsUIOpened = false;

            Subscriptions?.ForEach(s => s.Dispose());
            WorkstationData.ShowSmokeControlDeviceModuleStatusValueChanged -= On_ConfigData_ShowSmokeControlDeviceModuleStatus_ValueChanged;
        }

        private void On_ConfigData_ShowSmokeControlDeviceModuleStatus_ValueChanged(object sender, EventArgs e)
        {
            ShowSmokeControlDeviceModuleStatus = WorkstationData.ShowSmokeControlDeviceModuleStatus;
        }

        /// <summary>
        /// Maps an incoming device event to rows for the fans and dampers assigned to that event's
        /// device.
        /// </summary>
        private async Task UpdateSmokeControlDeviceStatus(IEvent e)
        {
            if (User.UserLoginService.User.Id == DbUser.DefaultUserID) { return; } //No need to update if the user is logged in as DEFAULTUSER.

            // Smoke-control events, events that are not off-normal, and trouble events pass; only
            // an off-normal, non-smoke-control event with another status is dropped.
            if ((!e.IsSmokeControlEvent() && e.IsOffnormal) && (e.StatusId != Status.Trouble))
            { return; } // Need to check SCS events even the event source is SCO manual command

            // An event with device id 0, or whose device has no assigned smoke-control devices,
            // has nothing to update.
            if (e.Device.DeviceId == default(int) || !e.Device.AssignedSCSIDevices.Any()) { return; }

            // Only assigned fans and dampers on the current screen's device list are touched. For
            // example, an event on a point assigned to a fan and a damper, where only the fan's
            // icon is on this screen, updates the fan alone.
            foreach (var device in e.Device.AssignedSCSIDevices.Where(d => d.DeviceType.Id.In(DeviceType.SmokeControl_Fan, DeviceType.SmokeControl_Damper)))
            {
                if (SmokeControlDevices.Any(d => d.DeviceId == device.DeviceId))
                {
                    AddOrUpdateSmokeDeviceStatus(device, IsZoneActivated);
                }
            }
        }
        private bool IsOpen(IDevice smokeControlDevice, IDevice openControlDevice, IDevice openMonitorDevice)
        {
            return MatrixDataCacheExtensions.IsSmokeControlDeviceOpen(smokeControlDevice, openControlDevice, openMonitorDevice);
        }

        /// <summary>
        /// Ranks the device's events: any smoke-control event gives Active, which outranks an
        /// off-normal trouble event giving Trouble; with neither, or with no events, the result is
        /// Normal. It is used both when detail rows are built and on every refresh.
        /// </summary>
        public string UpdateDeviceState(IDevice device)
        {
            string DeviceStatus = MLStrings.Normal;

            if (device.Events.Any(x => x.IsSmokeControlEvent()))
            { DeviceStatus = MLStrings.Active; }
            else if (device.Events.Any(x => x.StatusId == Status.Trouble && x.IsOffnormal))
            { DeviceStatus = MLStrings.Trouble; }
            return DeviceStatus;
        }

        private void OnWidgetCommandExecution(SmokeControlCommandExecutionEvent e)
        {
            OnWidgetClickEvent(e.SmokeControlDevice, true);
        }

        private void OnIconDoubleClick(IconDoubleClickEvent e)
        {
            // Null when the double-clicked device is not a smoke-control device of the current
            // screen, and then OnWidgetClickEvent does nothing.
            var device = SmokeControlDevices?.Where(x => x.DeviceId == e.DeviceId)?.Select(x => x).FirstOrDefault();

            OnWidgetClickEvent(device, isClickedForActivation: false);
        }

        /// <summary>
        /// Shared by widget commands and icon double-clicks; isClickedForActivation tells an
        /// operation activation from a plain selection.
        /// </summary>
        private void OnWidgetClickEvent(IDevice scsDevice, bool isClickedForActivation)
        {
            if (scsDevice != null && IsLoaded == true)
            {
                // Each click starts over: the activation window closes, the timer halts and
                // existing rows are cleared.
                IsZoneActivated = false;
                SmokeDevices.Clear();
                ScoOperationTimer.Stop();
                IsControlTabActive = scsDevice.DeviceType.Id == DeviceType.SmokeControl_Operation;

                if (IsControlTabActive)
                {
                    DeviceTabVisibility = nameof(Visibility.Collapsed);
                    OperationTabVisibility = nameof(Visibility.Visible);

                    // An activation click leaves floor details at VisibleWhenSelected, while a
                    // double-click on an operation icon shows them outright.
                    if (isClickedForActivation)
                    {
                        FloorDetailsVisibility = "VisibleWhenSelected";
                    }
                    else { FloorDetailsVisibility = nameof(Visibility.Visible); }

                }
                else
                {
                    DeviceTabVisibility = nameof(Visibility.Visible);
                    OperationTabVisibility = nameof(Visibility.Collapsed);
                    FloorDetailsVisibility = nameof(Visibility.Visible);
                }

                // An activation click adds no row itself; it opens the three-minute window in
                // which events may add rows for the fans and dampers they reach. Every other click
                // adds or refreshes the clicked device's row at once.
                if (IsControlTabActive && isClickedForActivation)
                {
                    ScoOperationTimer.Start();
                    IsZoneActivated = true;
                }
                else
                { AddOrUpdateSmokeDeviceStatus(scsDevice, true); }
            }
        }

        private void AddOrUpdateSmokeDeviceStatus(IDevice device, bool canAddNewDevice)
        {
            if (device != null && device.SmokeControlDevice != null)
            {
                // Switch2 points act as the open side and Switch3 points as the close side; a
                // device with none of those four IDs above zero gets no row.
                if (device.SmokeControlDevice.Switch2ControlDeviceID > 0 ||
                    device.SmokeControlDevice.Switch2MonitorDeviceID > 0 ||
                    device.SmokeControlDevice.Switch3ControlDeviceID > 0 ||
                    device.SmokeControlDevice.Switch3MonitorDeviceID > 0)
                {
                    var smokeDevice = SmokeDevices.FirstOrDefault(d => d.DeviceID == device.DeviceId);

                    var openControlDevice = device.SmokeControlDevice.Switch2ControlDevice;
                    var openMonitorDevice = device.SmokeControlDevice.Switch2MonitorDevice;

                    var closeControlDevice = device.SmokeControlDevice.Switch3ControlDevice;
                    var closeMonitorDevice = device.SmokeControlDevice.Switch3MonitorDevice;

                    IDevice switch4ControlDevice = device.SmokeControlDevice.Switch4ControlDevice;
                    IDevice switch4MonitorDevice = device.SmokeControlDevice.Switch4MonitorDevice;

                    // A missing row is created only when canAddNewDevice is set, so otherwise a
                    // device without a row is skipped below. The row's label prefers the address,
                    // and its description is the first screen name of the device's first matching
                    // icon.
                    if (smokeDevice == null && canAddNewDevice)
                    {
                        // add new icon to list
                        smokeDevice = new SmokeDevice
                        {
                            DeviceID = device.DeviceId,
                            DeviceType = device.DeviceType,
                            Description = SmokeControlIcons.Where(x => x.Device?.DeviceId == device.DeviceId).Select(x => x.Screens.FirstOrDefault().Screen.Name).FirstOrDefault(),
                            DeviceLabel = !string.IsNullOrEmpty(device.Address) ? device.Address : device.Description,
                            OpenControlDeviceID = device.SmokeControlDevice.Switch2ControlDeviceID,
                            CloseControlDeviceID = device.SmokeControlDevice.Switch3ControlDeviceID,
                            OpenMonitorDeviceID = device.SmokeControlDevice.Switch2MonitorDeviceID,
                            CloseMonitorDeviceID = device.SmokeControlDevice.Switch3MonitorDeviceID,
                            Switch4MonitorDeviceID = device.SmokeControlDevice.Switch4MonitorDeviceID,
                            Switch4ControlDeviceID = device.SmokeControlDevice.Switch4ControlDeviceID,
                            DeviceDetails = new List<DeviceDetail>()
                        };

                        // Details are appended in a fixed order: open control, open monitor, close
                        // control, close monitor, then the two Switch4 points for operation
                        // devices. Absent points become placeholders, so an operation row holds
                        // six entries and others four; a damper with only Switch2MonitorDeviceID
                        // 15 gets a placeholder, device 15, then two placeholders.
                        AddSwitchDeviceDetails(smokeDevice, device.SmokeControlDevice.Switch2ControlDevice);
                        AddSwitchDeviceDetails(smokeDevice, device.SmokeControlDevice.Switch2MonitorDevice);
                        AddSwitchDeviceDetails(smokeDevice, device.SmokeControlDevice.Switch3ControlDevice);
                        AddSwitchDeviceDetails(smokeDevice, device.SmokeControlDevice.Switch3MonitorDevice);

                        if (device.DeviceType.Id == DeviceType.SmokeControl_Operation)
                        {
                            AddSwitchDeviceDetails(smokeDevice, device.SmokeControlDevice.Switch4ControlDevice);
                            AddSwitchDeviceDetails(smokeDevice, device.SmokeControlDevice.Switch4MonitorDevice);
                        }
                        // The row is added through the dispatcher because event handlers can reach
                        // this method off the UI thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            SmokeDevices.Add(smokeDevice);
                        });
                    }

                    if (smokeDevice != null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Operation devices show no open or closed state.
                            if (device.DeviceType.Id == DeviceType.SmokeControl_Operation)
                            {
                                smokeDevice.DeviceState = string.Empty;
                            }
                            else if (IsOpen(device, openMonitorDevice ?? openControlDevice, closeMonitorDevice ?? closeControlDevice))
                            {
                                // Open reads On for fans and Open for dampers, in green; otherwise
                                // Off or Close, in red.
                                smokeDevice.DeviceState = device.DeviceType.Id == DeviceType.SmokeControl_Fan
                                ? MLStrings.On
                                : MLStrings.Open;
                                smokeDevice.Color = "Green";
                            }
                            else
                            {
                                smokeDevice.DeviceState = device.DeviceType.Id == DeviceType.SmokeControl_Fan
                                ? MLStrings.Off
                                : MLStrings.Close;
                                smokeDevice.Color = "Red";
                            }

                            // Detail states are refreshed by matching device IDs, so new events on
                            // a point show without rebuilding the row.
                            if (openControlDevice != null)
                            { smokeDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == openControlDevice.DeviceId).State = UpdateDeviceState(openControlDevice); }

                            if (closeControlDevice != null)
                            { smokeDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == closeControlDevice.DeviceId).State = UpdateDeviceState(closeControlDevice); }

                            if (openMonitorDevice != null)
                            { smokeDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == openMonitorDevice.DeviceId).State = UpdateDeviceState(openMonitorDevice); }

                            if (closeMonitorDevice != null)
                            { smokeDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == closeMonitorDevice.DeviceId).State = UpdateDeviceState(closeMonitorDevice); }

                            // Switch4 points are refreshed only for operation devices, matching
                            // the detail entries created for them.
                            if (switch4ControlDevice != null && device.DeviceType.Id == DeviceType.SmokeControl_Operation)
                            { smokeDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == switch4ControlDevice.DeviceId).State = UpdateDeviceState(switch4ControlDevice); }
                            if (switch4MonitorDevice != null && device.DeviceType.Id == DeviceType.SmokeControl_Operation)
                            { smokeDevice.DeviceDetails.FirstOrDefault(x => x.DeviceID == switch4MonitorDevice.DeviceId).State = UpdateDeviceState(switch4MonitorDevice); }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Always appends one entry per switch slot so positions stay fixed; a real point's label
        /// prefers its description and falls back to its address.
        /// </summary>
        private void AddSwitchDeviceDetails(SmokeDevice smokeDevice, IDevice switchDevice)
        {
            if (switchDevice != null)
            {
                smokeDevice.DeviceDetails.Add(new DeviceDetail
                {
                    DeviceID = switchDevice.DeviceId,
                    PointLabel = !string.IsNullOrEmpty(switchDevice.Description) ? switchDevice.Description : switchDevice.Address,
                    Type = switchDevice.DeviceType.Description,
                    State = UpdateDeviceState(switchDevice)
                });
            }
            else
            {
                smokeDevice.DeviceDetails.Add(NullableDevice());
            }
        }

        /// <summary>
        /// Placeholder for an absent point, with DeviceID 0 and dashes. The refresh step never
        /// looks it up, because it only matches points that are not null.
        /// </summary>
        private DeviceDetail NullableDevice()
        {
            return new DeviceDetail { DeviceID = 0, PointLabel = "-", Type = "", State = "-" };
        }

        /// <summary>
        /// Expand floor details
        /// </summary>
        private void Expand()
        {
            FloorDetailsVisibility = "VisibleWhenSelected";
        }

        /// <summary>
        /// Collapse floor details
        /// </summary>
        private void Collapse()
        {
            FloorDetailsVisibility = nameof(Visibility.Collapsed);
        }

        #endregion
    }
}
