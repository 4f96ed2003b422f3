/*
 * Backs the view of a smoke-control operation widget for one device. Assigning WidgetDevice, done
 * last in the constructor, drives the whole setup. The device type picks the widget type, which
 * loads the icon and the texts and LED colours from a cached configuration or from fixed defaults.
 * On/off status, fault state and mode are then read from the device's switch sub-devices and its
 * last command. Callers keep the widget current through the two UpdateWidgetStatus overloads and
 * UpdateWidgetMode. Status and state changes reach the view through the IsWidgetStatusOn and
 * IsWidgetNormal flags.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Views;
using Prism.Mvvm;
using System.Linq;
using System.Windows.Input;

namespace Matrix.Workstation.ViewModels

{
    internal sealed class SmokeControlOperationsWidgetViewModel : BindableBase
    {
        private IDevice _smokeContolDevice;
        private SmokeControlDeviceType _widgetType;
        private bool _canControl;
        private string _widgetIcon;
        // Starts off, as IsWidgetStatusOn does, so a device found on when the widget is made shows on.
        private SmokeControlDeviceStatus _widgetStatus = SmokeControlDeviceStatus.Off_Close;
        private SmokeControlDeviceState _widgetState;
        private SmokeControlOperationMode _widgetMode;
        private bool _isWidgetStatusOn;
        private string _contentOn;
        private string _contentOff;
        private string _contentSwitchOn;
        private string _contentSwitchOff;
        private string _contentAuto;
        private string _contentNormal;
        private string _contentFault;
        private string _onLEDColor;
        private string _offLEDColor;
        private string _normalLEDColor;
        private string _faultLEDColor;
        /// <summary>
        /// Starts true, so the widget shows normal unless SetWidgetState finds trouble when the
        /// device is assigned.
        /// </summary>
        private bool _isWidgetNormal = true;
    
        public SmokeControlOperationsWidgetViewModel(IMatrixFileSystem matrixFileSystem, IMatrixDataCache matrixDataCache, LogClientController logClientController, IEventAggregator eventAggregator, SmokeControlCommander smokeControlCommander, IDevice device)
        {
            this.MatrixFileSystem = matrixFileSystem;
            this.MatrixDataCache = matrixDataCache;
            this.LogClientController = logClientController;
            this.EventAggregator = eventAggregator;
            this.SmokeControlCommander = smokeControlCommander;

            // Must come after the services are stored, because the WidgetDevice setter at once
            // uses MatrixFileSystem and MatrixDataCache to load the icon and configuration. The
            // device must not be null, since that setup reads its DeviceType.
            this.WidgetDevice = device;
        }

        private IMatrixFileSystem MatrixFileSystem { get; set; }
        private IMatrixDataCache MatrixDataCache { get; set; }
        private LogClientController LogClientController { get; set; }
        private IEventAggregator EventAggregator { get; set; }
        private SmokeControlCommander SmokeControlCommander { get; set; }

        public ICommand SmokeControlOperationCommand { get; set; }
        public IDevice WidgetDevice
        {
            get { return _smokeContolDevice; }
            set
            {
                _smokeContolDevice = value;
                // Each assignment reruns the full setup, so replacing the device also refreshes
                // type, status, state and mode. The field is written directly, and no change
                // notification is raised for WidgetDevice itself.
                SetWidgetDevice();
            }
        }
        /// <summary>
        /// Falls back to Address only when Description is null. An empty Description is kept as is.
        /// </summary>
        public string SmokeControlDeviceName => WidgetDevice?.Description ?? WidgetDevice?.Address;

        /// <summary>
        /// Each switch accessor yields null when the widget device or its SmokeControlDevice is
        /// null, and also when that switch is not configured. Callers such as HasTrouble and
        /// HasSmokeControlEvent therefore treat null as having no events.
        /// </summary>
        public IDevice Switch2ControlDevice => WidgetDevice?.SmokeControlDevice?.Switch2ControlDevice;
        public IDevice Switch2MonitorDevice => WidgetDevice?.SmokeControlDevice?.Switch2MonitorDevice;
        public IDevice Switch3ControlDevice => WidgetDevice?.SmokeControlDevice?.Switch3ControlDevice;
        public IDevice Switch3MonitorDevice => WidgetDevice?.SmokeControlDevice?.Switch3MonitorDevice;
        public IDevice Switch4ControlDevice => WidgetDevice?.SmokeControlDevice?.Switch4ControlDevice;
        public IDevice Switch4MonitorDevice => WidgetDevice?.SmokeControlDevice?.Switch4MonitorDevice;

        public SmokeControlDeviceType WidgetType
        {
            get { return _widgetType; }
            set
            {
                _widgetType = value;
                SetWidgetType();
            }
        }
        public string WidgetId => WidgetDevice?.Key;

        public bool CanControl
        {
            get { return _canControl; }
            set
            {
                // Control is only accepted when a switch 2 or switch 3 control device exists. For
                // example, with neither present, setting true leaves the flag false. If the flag
                // was true at that point, it is forced back to false with a notification.
                if (Switch2ControlDevice != null
                    || Switch3ControlDevice != null)
                {
                    SetProperty(ref _canControl, value);
                }
                else
                {
                    if (_canControl)
                    {
                        SetProperty(ref _canControl, false);
                    }
                }
            }
        }

        public string WidgetIcon
        {
            get { return _widgetIcon; }
            set
            {
                SetProperty(ref _widgetIcon, value);
            }
        }

        public SmokeControlDeviceStatus WidgetStatus
        {
            get { return _widgetStatus; }
            set
            {
                // Only a real change updates IsWidgetStatusOn, which is the property the view
                // binds to. No notification is raised for WidgetStatus itself.
                if (_widgetStatus != value)
                {
                    _widgetStatus = value;
                    if (_widgetStatus == SmokeControlDeviceStatus.On_Open)
                    {
                        IsWidgetStatusOn = true;
                    }
                    else
                    {
                        IsWidgetStatusOn = false;
                    }
                }
            }
        }

        public SmokeControlDeviceState WidgetState
        {
            get { return _widgetState; }
            set
            {
                // Stores without a notification and derives IsWidgetNormal, which carries the
                // change to the view.
                _widgetState = value;
                UpdateWidgetState();
            }
        }
        public SmokeControlOperationMode WidgetMode
        {
            get { return _widgetMode; }
            set
            {
                SetProperty(ref _widgetMode, value);
            }
        }


        public bool IsWidgetStatusOn
        {
            get { return _isWidgetStatusOn; }
            set { SetProperty(ref _isWidgetStatusOn, value); }
        }

        public bool IsWidgetNormal
        {
            get { return _isWidgetNormal; }
            set { SetProperty(ref _isWidgetNormal, value); }
        }

        private bool TriggerAnimation { get; set; }

        public string ContentOn { get { return _contentOn; } set { SetProperty(ref _contentOn, value); } }
        public string ContentOff { get { return _contentOff; } set { SetProperty(ref _contentOff, value); } }
        public string ContentSwitchOn { get { return _contentSwitchOn; } set { SetProperty(ref _contentSwitchOn, value); } }
        public string ContentSwitchOff { get { return _contentSwitchOff; } set { SetProperty(ref _contentSwitchOff, value); } }
        public string ContentAuto { get { return _contentAuto; } set { SetProperty(ref _contentAuto, value); } }
        public string ContentNormal { get { return _contentNormal; } set { SetProperty(ref _contentNormal, value); } }
        public string ContentFault { get { return _contentFault; } set { SetProperty(ref _contentFault, value); } }
        public string OnLEDColor { get { return _onLEDColor; } set { SetProperty(ref _onLEDColor, value); } }
        public string OffLEDColor { get { return _offLEDColor; } set { SetProperty(ref _offLEDColor, value); } }
        public string NormalLEDColor { get { return _normalLEDColor; } set { SetProperty(ref _normalLEDColor, value); } }
        public string FaultLEDColor { get { return _faultLEDColor; } set { SetProperty(ref _faultLEDColor, value); } }
        
        private void SetWidgetDevice()
        {
            // Only the operation device type sets WidgetType. For any other type, the WidgetType
            // setter never runs, so the icon and the content and colour strings stay unset.
            if (WidgetDevice.DeviceType.Id == Common.Db.DeviceType.SmokeControl_Operation)
            {
                WidgetType = SmokeControlDeviceType.Operation;
            }
            UpdateWidgetStatus();
            SetWidgetState();
            SetWidgetMode();
        }

        public void UpdateWidgetStatus()
        {
            // Reports On_Open when any of the three monitor devices holds a smoke-control event.
            // Missing monitors count as having none.
            if(HasSmokeControlEvent(Switch2MonitorDevice)
                || HasSmokeControlEvent(Switch3MonitorDevice)
                || HasSmokeControlEvent(Switch4MonitorDevice))
            {
                WidgetStatus = SmokeControlDeviceStatus.On_Open;
            }
            else
            {
                WidgetStatus = SmokeControlDeviceStatus.Off_Close;
            }
        }

        public void UpdateWidgetStatus(IEvent e)
        {
            // A non-off-normal event, such as a return to normal, triggers a full rescan of the
            // monitors, because another monitor may still hold the widget on.
            if (!e.IsOffnormal)
            {
                UpdateWidgetStatus();
                return;
            }
            // For an off-normal event, the status follows the event's device alone. Its key among
            // the three monitor keys gives On_Open, and any other device gives Off_Close. Null
            // monitors contribute null keys.
            if(e.Device.Key.In(Switch2MonitorDevice?.Key, Switch3MonitorDevice?.Key, Switch4MonitorDevice?.Key))
            {
                WidgetStatus = SmokeControlDeviceStatus.On_Open;
            }
            else
            {
                WidgetStatus = SmokeControlDeviceStatus.Off_Close;
            }
        }

        private bool HasSmokeControlEvent(IDevice device)
        {
            if (device == null)
            {
                return false;
            }
            // Unlike HasTrouble, any event that IsSmokeControlEvent accepts counts here, whether
            // or not it is off-normal.
            if (device.Events.Any(e => e.IsSmokeControlEvent()))
            {
                return true;
            }
            return false;
        }


        private void SetWidgetType()
        {
            // Uses only the device's first icon entry, or null when it has none, and leaves the
            // choice of a default file to GetIconFileOrDefault.
            this.WidgetIcon = MatrixFileSystem.GetIconFileOrDefault(WidgetDevice.Icons.FirstOrDefault());
            SetWidgetInfo();
        }

        private void SetWidgetInfo()
        {
            // Takes the first cached configuration whose DeviceType equals the device's type id.
            // When no configuration matches, every text and colour comes from SetWidgetInfoStatic.
            var config = this.MatrixDataCache.SmokeControlWidgetConfigurations.FirstOrDefault(wc => wc.DeviceType == this.WidgetDevice.DeviceType.Id);
            if (config != null)
            {
                ContentOn = config.OnLEDText;
                ContentOff = config.OffLEDText;
                ContentNormal = config.NormalLEDText;
                ContentFault = config.FaultLEDText;
                ContentSwitchOn = config.OnButtonText;
                ContentSwitchOff = config.OffButtonText;
                ContentAuto = config.AutoButtonText;

                // Configured colours pass through ToColor and then ToString, so the view receives
                // strings in the same form as the fixed defaults use.
                OnLEDColor = config.OnLEDColor.ToColor().ToString();
                OffLEDColor = config.OffLEDColor.ToColor().ToString();
                NormalLEDColor = config.NormalLEDColor.ToColor().ToString();
                FaultLEDColor = config.FaultLEDColor.ToColor().ToString();
            }
            else
            {
                SetWidgetInfoStatic();
            }
        }
        private void SetWidgetInfoStatic()
        {
            ContentOn = "ON";
            ContentOff = "OFF";
            ContentSwitchOn = "Switch On";
            ContentSwitchOff = "Switch Off";
            ContentNormal = "NORMAL";
            ContentFault = "FAULT";
            ContentAuto = "Auto";
            OnLEDColor = "#8ED926";
            OffLEDColor = "#F40F12";
            NormalLEDColor = "White";
            FaultLEDColor = "#FFBB0C";
        }

        private void UpdateWidgetState()
        {
            // Only Normal gives true. Fault and every other state value show as not normal.
            IsWidgetNormal = WidgetState == SmokeControlDeviceState.Normal ? true : false;
        }


        private void SetWidgetState()
        {
            // Checks all six control and monitor switch devices. Only the Fault outcome is set
            // here. Without trouble the state is left as it was, so IsWidgetNormal keeps its
            // initial true at construction.
            if (HasTrouble(Switch2ControlDevice)
                || HasTrouble(Switch2MonitorDevice)
                || HasTrouble(Switch3ControlDevice)
                || HasTrouble(Switch3MonitorDevice)
                || HasTrouble(Switch4ControlDevice)
                || HasTrouble(Switch4MonitorDevice))
            {
                WidgetState = SmokeControlDeviceState.Fault;
            }
        }


        private bool HasTrouble(IDevice device)
        {
            if(device != null)
            {
                // A trouble event counts only while it is off-normal, so restored trouble events
                // on the device are ignored.
                if (device.Events.Any(e => IsTroubleEvent(e) && e.IsOffnormal))
                {
                    return true;
                }
            }
            return false;
        }

        private bool IsTroubleEvent(IEvent e)
        {
            return e.StatusId == Status.Trouble;
        }


        public void UpdateWidgetMode(SmokeControlOperationMode smokeControlOperationMode)
        {
            // Only a changed mode is written, so bindings are not notified for a repeated mode.
            if(WidgetMode != smokeControlOperationMode)
                WidgetMode = smokeControlOperationMode;
        }

        private void SetWidgetMode()
        {
            // The last command value is cast straight to the mode enum without a range check, so
            // the device's command numbering must match SmokeControlOperationMode. A device
            // without a command record starts in Auto.
            if(WidgetDevice.DeviceCommand != null)
            {
                WidgetMode = (SmokeControlOperationMode)this.WidgetDevice.DeviceCommand.LastCommand;
            }
            else
            {
                WidgetMode = SmokeControlOperationMode.Auto;
            }
        }

        private void SmokeControlOperation(SmokeControlOperationMode smokeControlOperationMode)
        {

        }


        private void SetWidgetIconStatus()
        {

        }
    }
}
