/*
 * Drives one smoke-control widget (fan, damper or operation) by turning a device's configuration
 * record and its live events into bindable icon, label, LED colour, status, mode and fault values,
 * and by running mode commands. Assigning WidgetDevice starts the whole setup: it picks the widget
 * type, which loads the icon and texts, then derives on/off status, the mode from the device's
 * last command, and the fault and normal flags. The public UpdateWidgetStatus, UpdateWidgetMode
 * and UpdateNormalIndicator methods let later events refresh that state, and the setters chain
 * into icon and indicator refreshes. Switch devices are found through the SmokeControlDevices
 * record, where an ID of 0 means the switch is not configured, and resolved switch devices are
 * cached in fields. An enum-to-bool binding converter sits alongside.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Prism.Mvvm;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    /// Derives from Prism BindableBase, so setters that use SetProperty raise PropertyChanged only
    /// when the value changes; setters that assign their field directly (WidgetDevice,
    /// WidgetStatus, WidgetState) raise no notification for themselves.
    /// </summary>
    internal sealed class SmokeControlWidgetViewModel : BindableBase
    {
        /// <summary>
        /// Backing store of WidgetDevice; assigning through the property triggers SetWidgetDevice,
        /// which recomputes type, icon, status, mode and fault.
        /// </summary>
        private IDevice? _smokeContolDevice;
        private SmokeControlDevices? _smokeControlDevice;
        /// <summary>
        /// Lazy caches for the switch devices resolved from SmokeControlDevice; once filled they
        /// are not re-read, so a later change to the record's navigation devices is not seen by
        /// this widget.
        /// </summary>
        private IDevice? _switch2VerificationDevice;
        private IDevice? _switch3VerificationDevice;
        private IDevice? _switch2ControlDevice;
        private IDevice? _switch3ControlDevice;
        private IDevice? _switch4ControlDevice;
        private IDevice? _switch4MonitorDevice;
        private SmokeControlDeviceType _widgetType;
        private bool _canControl;
        private string? _widgetIcon;
        private SmokeControlDeviceStatus _widgetStatus;
        private SmokeControlDeviceState _widgetState;
        private SmokeControlDeviceMode _widgetMode;
        private bool _isWidgetStatusOn;
        private bool _isWidgetNormal;
        private bool _isWidgetFault;
        private string? _contentOn;
        private string? _contentOff;
        private string? _contentSwitch2;
        private string? _contentSwitch3;
        private string? _contentSwitch4;
        private string? _contentAuto;
        private string? _contentNormal;
        private string? _contentFault;

        private string? _onLEDColor;
        private string? _offLEDColor;
        private string? _normalLEDColor;
        private string? _faultLEDColor;
        private string? _switch2LEDColor;
        private string? _switch3LEDColor;
        private string? _switch4LEDColor;
        private string? _contentSwitch2LED;
        private string? _contentSwitch3LED;
        private string? _contentSwitch4LED;

        private bool _isSwitch2On;
        private bool _isSwitch3On;
        private bool _isSwitch4On;

        private bool _isZoneWidget;
        private string? _zoneColor;
        private int _zonePattern = 99;


        public SmokeControlWidgetViewModel(IMatrixFileSystem fileSystem, 
	        IMatrixDataCache matrixDataCache, 
	        LogClientController logClientController, 
	        IEventAggregator eventAggregator, 
	        IDevice device, 
	        bool canControl, 
	        SmokeControlCommander smokeControlCommander,
	        string? screenId = "")
        {
            // MatrixFileSystem and MatrixDataCache must be assigned before WidgetDevice, because
            // its setter immediately loads the icon through MatrixFileSystem and may look the
            // record up in MatrixDataCache.
            MatrixFileSystem = fileSystem;
            MatrixDataCache = matrixDataCache;
            LogClientController = logClientController;
            EventAggregator = eventAggregator;
            WidgetDevice = device;
            // CanControl is set after WidgetDevice because its setter reads the switch control
            // devices and IsControlEnabled from the resolved record.
            CanControl = canControl;
            SmokeControlCommander = smokeControlCommander;
            ScreenId = screenId;

            // The command parameter is the requested mode; the async lambda awaits
            // SmokeControlOperation, so the command's Execute can return before the operation
            // finishes.
            SmokeControlOperationCommand = new DelegateCommand<SmokeControlDeviceMode>(async (SmokeControlDeviceMode mode) => await SmokeControlOperation(mode));
        }

        private IMatrixFileSystem MatrixFileSystem { get; set; }
        private IMatrixDataCache MatrixDataCache { get; set; }
        private LogClientController LogClientController { get; set; }
        private IEventAggregator EventAggregator { get; set; }
        private SmokeControlCommander SmokeControlCommander { get; set; }
        public ICommand SmokeControlOperationCommand { get; set; }
		public string? ScreenId { get; set; }

		public IDevice? WidgetDevice
        {
            get => _smokeContolDevice;
            set
            {
                _smokeContolDevice = value;
                SetWidgetDevice();
            }
        }

        /// <summary>
        /// Resolved on every read, not cached: the device's own SmokeControlDevice is used when
        /// present, otherwise the first cache entry whose DeviceID equals the widget's DeviceId.
        /// Most members below dereference this with !, so a record must be resolvable once
        /// WidgetDevice is set.
        /// </summary>
        public SmokeControlDevices? SmokeControlDevice
        {
            get
            {
                if (WidgetDevice!.SmokeControlDevice == null)
                {
                    return MatrixDataCache.SmokeControlDevices.FirstOrDefault(d => d.DeviceID == WidgetDevice.DeviceId);
                }
                return WidgetDevice.SmokeControlDevice;
            }
        }

        /// <summary>
        /// Address wins whenever it is non-null, even if empty; Description is used only when
        /// Address is null.
        /// </summary>
        public string? SmokeControlDeviceName => WidgetDevice?.Address ?? WidgetDevice?.Description;

        /// <summary>
        /// An ID of 0 means no Switch2 monitor is configured and yields null; otherwise the
        /// record's monitor device is stored on first read and reused.
        /// </summary>
        public IDevice? Switch2VerificationDevice
        {
            get
            {
                if (SmokeControlDevice!.Switch2MonitorDeviceID == 0)
                {
                    return null;
                }
                _switch2VerificationDevice ??= SmokeControlDevice.Switch2MonitorDevice;
                return _switch2VerificationDevice;
            }
        }

        public IDevice? Switch3VerificationDevice
        {
            get
            {
                if (SmokeControlDevice!.Switch3MonitorDeviceID == 0)
                {
                    return null;
                }
                _switch3VerificationDevice ??= SmokeControlDevice.Switch3MonitorDevice;
                return _switch3VerificationDevice;
            }
        }

        /// <summary>
        /// Same pattern as the verification devices: ID 0 gives null, otherwise the control device
        /// is cached on first read.
        /// </summary>
        public IDevice? Switch2ControlDevice
        {
            get
            {
                if (SmokeControlDevice!.Switch2ControlDeviceID == 0)
                {
                    return null;
                }
                _switch2ControlDevice ??= SmokeControlDevice.Switch2ControlDevice;
                return _switch2ControlDevice;
            }
        }

        public IDevice? Switch3ControlDevice
        {
            get
            {
                if (SmokeControlDevice!.Switch3ControlDeviceID == 0)
                {
                    return null;
                }
                _switch3ControlDevice ??= SmokeControlDevice.Switch3ControlDevice;
                return _switch3ControlDevice;
            }
        }

        /// <summary>
        /// The verification (monitor) device takes precedence; the control device reports status
        /// only when no monitor is configured.
        /// </summary>
        public IDevice? Switch2StatusDevice => Switch2VerificationDevice ?? Switch2ControlDevice;

        public IDevice? Switch3StatusDevice => Switch3VerificationDevice ?? Switch3ControlDevice;

        public IDevice? Switch4ControlDevice
        {
            get
            {
                if (SmokeControlDevice!.Switch4ControlDeviceID == 0)
                {
                    return null;
                }
                _switch4ControlDevice ??= SmokeControlDevice.Switch4ControlDevice;
                return _switch4ControlDevice;
            }
        }

        public IDevice? Switch4VerificationDevice
        {
            get
            {
                if (SmokeControlDevice!.Switch4MonitorDeviceID == 0)
                {
                    return null;
                }
                _switch4MonitorDevice ??= SmokeControlDevice.Switch4MonitorDevice;
                return _switch4MonitorDevice;
            }
        }

        public IDevice? Switch4StatusDevice => Switch4VerificationDevice ?? Switch4ControlDevice;

        /// <summary>
        /// Same precedence as the status devices, by ID: for example monitor ID 0 and control ID 15
        /// gives 15, while monitor ID 22 gives 22 whatever the control ID is.
        /// </summary>
        public int Switch2StatusDeviceId => SmokeControlDevice!.Switch2MonitorDeviceID == 0 ? SmokeControlDevice.Switch2ControlDeviceID : SmokeControlDevice.Switch2MonitorDeviceID;

        public int Switch3StatusDeviceId => SmokeControlDevice!.Switch3MonitorDeviceID == 0 ? SmokeControlDevice.Switch3ControlDeviceID : SmokeControlDevice.Switch3MonitorDeviceID;

        public int Switch4StatusDeviceId => SmokeControlDevice!.Switch4MonitorDeviceID == 0 ? SmokeControlDevice.Switch4ControlDeviceID : SmokeControlDevice.Switch4MonitorDeviceID;

        /// <summary>
        /// Not cached, unlike the switch devices; null when NormalIndictorDeviceID is 0, which
        /// makes UpdateNormalIndicator fall back to the fault flag.
        /// </summary>
        public IDevice? NormalIndicatorDevice
        {
            get
            {
                if (SmokeControlDevice!.NormalIndictorDeviceID == 0)
                {
                    return null;
                }
                return SmokeControlDevice.NormalIndictorDevice;
            }
        }

        /// <summary>
        /// Null when FaultIndictorDeviceID is 0; otherwise a smoke-control event on this device
        /// marks the widget faulted in SetWidgetState.
        /// </summary>
        public IDevice? FaultIndicatorDevice
        {
            get
            {
                if (SmokeControlDevice!.FaultIndictorDeviceID == 0)
                {
                    return null;
                }
                return SmokeControlDevice.FaultIndictorDevice;
            }
        }

        /// <summary>
        /// SetWidgetType runs on every assignment, even with an unchanged value, so the icon and
        /// label texts are reloaded each time.
        /// </summary>
        public SmokeControlDeviceType WidgetType
        {
            get => _widgetType;
            set
            {
                SetProperty(ref _widgetType, value);
                SetWidgetType();
            }
        }

        /// <summary>
        /// Concatenation of the device key and ScreenId; with the default empty ScreenId it is just
        /// the key's text.
        /// </summary>
        public string? WidgetId => WidgetDevice?.Key + ScreenId;

        /// <summary>
        /// The requested value is honoured only when Switch2 or Switch3 has a control device and
        /// IsControlEnabled is true; Switch4 is not checked. Otherwise a true flag is forced to
        /// false and a false flag is left as is, so for example an operation widget whose only
        /// control device is on Switch4 cannot be enabled.
        /// </summary>
        public bool CanControl
        {
            get => _canControl;
            set
            {
                // && binds tighter than ||, so this reads as (no Switch2 and no Switch3 control
                // device) or control disabled.
                if (Switch2ControlDevice == null && Switch3ControlDevice == null || SmokeControlDevice!.IsControlEnabled == false)
                {
                    if (_canControl)
                    {
                        SetProperty(ref _canControl, false);
                        return;
                    }
                }
                else
                {
                    SetProperty(ref _canControl, value);
                }
            }
        }


        public string? WidgetIcon
        {
            get => _widgetIcon;
            set => SetProperty(ref _widgetIcon, value);
        }

        /// <summary>
        /// Only a real change does anything: IsWidgetStatusOn follows On_Open and the icon is
        /// reloaded. No PropertyChanged is raised for WidgetStatus itself, so a binding to it is
        /// not refreshed; IsWidgetStatusOn and WidgetIcon do notify.
        /// </summary>
        public SmokeControlDeviceStatus WidgetStatus
        {
            get => _widgetStatus;
            set
            {
                if (_widgetStatus != value)
                {
                    _widgetStatus = value;

                    IsWidgetStatusOn = _widgetStatus == SmokeControlDeviceStatus.On_Open ? true : false;
                    
                    SetWidgetIconStatus();
                }
            }
        }
        /// <summary>
        /// Stored without notification and without a change check; every assignment refreshes the
        /// normal indicator and the icon through UpdateWidgetState.
        /// </summary>
        public SmokeControlDeviceState WidgetState
        {
            get => _widgetState;
            set
            {
                _widgetState = value;

                UpdateWidgetState();
            }
        }
        /// <summary>
        /// UpdateNormalIndicator runs on every assignment because IsWidgetNormal depends on the
        /// mode being Auto.
        /// </summary>
        public SmokeControlDeviceMode WidgetMode
        {
            get => _widgetMode;
            set
            {
                SetProperty(ref _widgetMode, value);

                UpdateNormalIndicator();
            }
        }

        public bool IsWidgetStatusOn
        {
            get => _isWidgetStatusOn;
            set => SetProperty(ref _isWidgetStatusOn, value);	
        }
        public bool IsWidgetNormal
        {
            get => _isWidgetNormal;
            set => SetProperty(ref _isWidgetNormal, value);
        }
        /// <summary>
        /// The icon is reloaded only when the fault flag actually changes, since the off/closed
        /// icon carries a _Trouble suffix while faulted.
        /// </summary>
        public bool IsWidgetFault
        {
            get => _isWidgetFault;
            set
            {
                if (SetProperty(ref _isWidgetFault, value))
                {
                    UpdateWidgetState();
                }
            }
        }

        private bool TriggerAnimation { get; set; }


        #region Content Strings and Colors

        public string? ContentOn
        {
            get => _contentOn;
            set => SetProperty(ref _contentOn, value);
        }
        public string? ContentOff
        {
            get => _contentOff;
            set => SetProperty(ref _contentOff, value);
        }
        public string? ContentSwitch2
        {
            get => _contentSwitch2;
            set => SetProperty(ref _contentSwitch2, value);
        }
        public string? ContentSwitch3
        {
            get => _contentSwitch3;
            set => SetProperty(ref _contentSwitch3, value);
        }

        public string? ContentSwitch4
        {
            get => _contentSwitch4;
            set => SetProperty(ref _contentSwitch4, value);
        }
        /// <summary>
        /// Computed on each read from Switch4Text; no change notification is raised for it.
        /// </summary>
        public bool IsSwitch4Visible => !string.IsNullOrWhiteSpace(SmokeControlDevice?.Switch4Text);
        public string? ContentAuto
        {
            get => _contentAuto;
            set => SetProperty(ref _contentAuto, value);
        }
        public string? ContentNormal
        {
            get => _contentNormal;
            set => SetProperty(ref _contentNormal, value);
        }
        public string? ContentFault
        {
            get => _contentFault;
            set => SetProperty(ref _contentFault, value);
        }


        public string? OnLEDColor
        {
            get => _onLEDColor;
            set => SetProperty(ref _onLEDColor, value);
        }
        public string? OffLEDColor
        {
            get => _offLEDColor;
            set => SetProperty(ref _offLEDColor, value);
        }
        public string? NormalLEDColor
        {
            get => _normalLEDColor;
            set => SetProperty(ref _normalLEDColor, value);
        }
        public string? FaultLEDColor
        {
            get => _faultLEDColor;
            set => SetProperty(ref _faultLEDColor, value);
        }

        public string? Switch2LEDColor
        {
            get => _switch2LEDColor;
            set => SetProperty(ref _switch2LEDColor, value);
        }
        public string? Switch3LEDColor
        {
            get => _switch3LEDColor;
            set => SetProperty(ref _switch3LEDColor, value);
        }
        public string? Switch4LEDColor
        {
            get => _switch4LEDColor;
            set => SetProperty(ref _switch4LEDColor, value);
        }

        public string? ContentSwitch2LED
        {
            get => _contentSwitch2LED;
            set => SetProperty(ref _contentSwitch2LED, value);
        }
        public string? ContentSwitch3LED
        {
            get => _contentSwitch3LED;
            set => SetProperty(ref _contentSwitch3LED, value);
        }
        public string? ContentSwitch4LED
        {
            get => _contentSwitch4LED;
            set => SetProperty(ref _contentSwitch4LED, value);
        }

        public bool IsSwitch2On
        {
            get => _isSwitch2On;
            set => SetProperty(ref _isSwitch2On, value);
        }
        public bool IsSwitch3On
        {
            get => _isSwitch3On;
            set => SetProperty(ref _isSwitch3On, value);
        }
        public bool IsSwitch4On
        {
            get => _isSwitch4On;
            set => SetProperty(ref _isSwitch4On, value);
        }


        #endregion

        public bool IsZoneWidget
        {
            get => _isZoneWidget;
            set => SetProperty(ref _isZoneWidget, value);
        }

        public string? ZoneColor
        {
            get => _zoneColor;
            set => SetProperty(ref _zoneColor, value);
        }

        public int ZonePattern
        {
            get => _zonePattern;
            set => SetProperty(ref _zonePattern, value);
        }

        /// <summary>
        /// Order matters: the type is set first because status updates branch on it, and the mode
        /// is set before the fault pass because SetWidgetState ends in UpdateNormalIndicator, which
        /// reads WidgetMode. A device type other than the three smoke-control types leaves
        /// WidgetType unchanged and skips the icon and text load.
        /// </summary>
        private void SetWidgetDevice()
        {
            if (WidgetDevice!.DeviceType.Id == DeviceType.SmokeControl_Fan)
            {
                WidgetType = SmokeControlDeviceType.Fan;
            }
            else if (WidgetDevice.DeviceType.Id == DeviceType.SmokeControl_Damper)
            {
                WidgetType = SmokeControlDeviceType.Damper;
            }
            else if (WidgetDevice.DeviceType.Id == DeviceType.SmokeControl_Operation)
            {
                WidgetType = SmokeControlDeviceType.Operation;
            }

            // Resetting to Off_Close before recomputing makes the status reflect only current
            // events; the assignment has effect only if the value differs.
            WidgetStatus = SmokeControlDeviceStatus.Off_Close;
            UpdateWidgetStatus();

            SetWidgetMode();

            SetWidgetState();
        }

        public void UpdateWidgetStatus()
        {
            if (WidgetType == SmokeControlDeviceType.Operation)
            {
                UpdateOperationWidgetStatus();
                return;
            }
            UpdateDeviceWidgetStatus();
        }

        /// <summary>
        /// Entry point for a single event. A return-to-normal event triggers a full recompute from
        /// every status device's current events, since another switch may still be active; an
        /// off-normal event is applied on its own.
        /// </summary>
        public void UpdateWidgetStatus(IEvent e)
        {
            TriggerAnimation = true;
            if (!e.IsOffnormal)
            {
                UpdateWidgetStatus();
                return;
            }

            if (WidgetType == SmokeControlDeviceType.Operation)
            {
                UpdateOperationWidgetStatus(e);
                return;
            }
            UpdateDeviceWidgetStatus(e);
        }

        /// <summary>
        /// Only Switch2 and Switch3 matter for a fan or damper: an off-normal event on the Switch2
        /// status device turns it on/open, one on the Switch3 status device turns it off/closed,
        /// and events on other devices leave the status unchanged.
        /// </summary>
        private void UpdateDeviceWidgetStatus(IEvent e)
        {
            if (Switch2StatusDevice?.Key == e.Device.Key)
            {
                WidgetStatus = SmokeControlDeviceStatus.On_Open;
            }
            else if (Switch3StatusDevice?.Key == e.Device.Key)
            {
                WidgetStatus = SmokeControlDeviceStatus.Off_Close;
            }
        }

        /// <summary>
        /// For an operation widget the event's device key is checked against the three switch
        /// status-device keys; on a match the widget goes On_Open and that switch's LED is lit,
        /// otherwise status becomes Off_Close.
        /// </summary>
        private void UpdateOperationWidgetStatus(IEvent e)
        {
            if (e.Device.Key.In(new[] { Switch2StatusDevice?.Key, Switch3StatusDevice?.Key, Switch4StatusDevice?.Key }))
            {
                WidgetStatus = SmokeControlDeviceStatus.On_Open;
                UpdateOperationWidgetLED(e, true);
                return;
            }

            WidgetStatus = SmokeControlDeviceStatus.Off_Close;
            UpdateOperationWidgetLED(e, false);
        }

        /// <summary>
        /// The first matching switch wins, so if one device is the status device for two switches
        /// only the lower-numbered LED is updated.
        /// </summary>
        private void UpdateOperationWidgetLED(IEvent e, bool isOpen)
        {
            if (Switch2StatusDevice?.Key == e.Device.Key)
            {
                IsSwitch2On = isOpen;
                return;
            }

            if (Switch3StatusDevice?.Key == e.Device.Key)
            {
                IsSwitch3On = isOpen;
                return;
            }

            if (Switch4StatusDevice?.Key == e.Device.Key)
            {
                IsSwitch4On = isOpen;
            }
        }

        /// <summary>
        /// Each LED follows its own status device's current events, independent of the others.
        /// </summary>
        private void UpdateOperationWidgetLED()
        {
            IsSwitch2On = HasSmokeControlEvent(Switch2StatusDevice);
            IsSwitch3On = HasSmokeControlEvent(Switch3StatusDevice);
            IsSwitch4On = HasSmokeControlEvent(Switch4StatusDevice);
        }

        /// <summary>
        /// Switch2 takes priority when both switches report events. With no events at all the
        /// default depends on configuration: a widget with a Switch3 status device but none for
        /// Switch2 reads On_Open, any other combination reads Off_Close.
        /// </summary>
        private void UpdateDeviceWidgetStatus()
        {
            if (Switch2StatusDevice?.Events.Any(e => e.IsSmokeControlEvent()) == true)
            {
                WidgetStatus = SmokeControlDeviceStatus.On_Open;
            }
            else if (Switch3StatusDevice?.Events.Any(e => e.IsSmokeControlEvent()) == true)
            {
                WidgetStatus = SmokeControlDeviceStatus.Off_Close;
            }
            else
            {
                WidgetStatus = Switch2StatusDevice == null && Switch3StatusDevice != null ? SmokeControlDeviceStatus.On_Open : SmokeControlDeviceStatus.Off_Close;
            }
        }

        /// <summary>
        /// The widget is on while any of the three switch status devices has a smoke-control event;
        /// the LEDs are then refreshed one by one.
        /// </summary>
        private void UpdateOperationWidgetStatus()
        {
            if (HasSmokeControlEvent(Switch2StatusDevice) ||
                HasSmokeControlEvent(Switch3StatusDevice) ||
                HasSmokeControlEvent(Switch4StatusDevice))
            {
                WidgetStatus = SmokeControlDeviceStatus.On_Open;
            }
            else
            {
                WidgetStatus = SmokeControlDeviceStatus.Off_Close;
            }

            UpdateOperationWidgetLED();
        }

        /// <summary>
        /// A null device or a null Events list counts as no event.
        /// </summary>
        private bool HasSmokeControlEvent(IDevice? device)
        {
            return device?.Events?.Any(e => e.IsSmokeControlEvent()) == true;
        }

        /// <summary>
        /// Loads the plain .png icon for the type; status-specific icons are applied later by
        /// SetWidgetIconStatus and UpdateWidgetState.
        /// </summary>
        private void SetWidgetType()
        {
            string extension = ".png";
            WidgetIcon = MatrixFileSystem.GetImageResource(GetWidgetIcon() + extension);

            SetWidgetInfo();
        }

        /// <summary>
        /// Builds the base icon name from "SmokeControl_" and the type name, e.g.
        /// SmokeControl_Damper for a damper; for a fan the direction name is handed to AppendIf.
        /// GetFanDirection is evaluated as the argument for every type, so the record must resolve
        /// for dampers and operations too.
        /// </summary>
        private string GetWidgetIcon()
        {
            return "SmokeControl_" + WidgetType.ToString().AppendIf(GetFanDirection(), () => WidgetType == SmokeControlDeviceType.Fan);
        }

        /// <summary>
        /// Casts the stored Direction number to SmokeControlDeviceDirectionEnum; a number with no
        /// defined member gives its digits from ToString, which then ends up in the icon file name.
        /// </summary>
        private string GetFanDirection()
        {
            return ((SmokeControlDeviceDirectionEnum)SmokeControlDevice!.Direction).ToString();
        }

        /// <summary>
        /// Labels and LED colours come from the record: fans and dampers use the Switch2/Switch3
        /// LED texts and colours as their on/off labels, operation widgets get a Switch4 label plus
        /// per-switch LED texts and colours. If the record is null the ?. chains leave every value
        /// null.
        /// </summary>
        private void SetWidgetInfo()
        {
            if (WidgetDevice!.DeviceType.Id != DeviceType.SmokeControl_Operation)
            {
                ContentOn = SmokeControlDevice?.Switch2LEDText;
                ContentOff = SmokeControlDevice?.Switch3LEDText;
                OnLEDColor = SmokeControlDevice?.Switch2LEDColor.ToColor().ToString();
                OffLEDColor = SmokeControlDevice?.Switch3LEDColor.ToColor().ToString();
            }
            else
            {
                ContentSwitch4 = SmokeControlDevice?.Switch4Text;
                ContentSwitch2LED = SmokeControlDevice?.Switch2LEDText;
                ContentSwitch3LED = SmokeControlDevice?.Switch3LEDText;
                ContentSwitch4LED = SmokeControlDevice?.Switch4LEDText;
                Switch2LEDColor = SmokeControlDevice?.Switch2LEDColor.ToColor().ToString();
                Switch3LEDColor = SmokeControlDevice?.Switch3LEDColor.ToColor().ToString();
                Switch4LEDColor = SmokeControlDevice?.Switch4LEDColor.ToColor().ToString();
            }

            ContentAuto = SmokeControlDevice?.Switch1Text;
            ContentSwitch2 = SmokeControlDevice?.Switch2Text;
            ContentSwitch3 = SmokeControlDevice?.Switch3Text;
            ContentNormal = SmokeControlDevice?.NormalLEDText;
            ContentFault = SmokeControlDevice?.FaultLEDText;

            NormalLEDColor = SmokeControlDevice?.NormalLEDColor.ToColor().ToString();
            FaultLEDColor = SmokeControlDevice?.FaultLEDColor.ToColor().ToString();
        }

        private void SetWidgetInfoStatic()
        {
            switch (WidgetType)
            {
                case SmokeControlDeviceType.Fan:
                    ContentOn = "ON";
                    ContentOff = "OFF";
                    ContentSwitch2 = "Switch On";
                    ContentSwitch3 = "Switch Off";
                    break;
                case SmokeControlDeviceType.Damper:
                    ContentOn = "OPEN";
                    ContentOff = "CLOSED";
                    ContentSwitch2 = "Open";
                    ContentSwitch3 = "Close";
                    break;
                case SmokeControlDeviceType.Operation:
                    ContentOn = "ON";
                    ContentOff = "OFF";
                    ContentSwitch2 = "Switch On";
                    ContentSwitch3 = "Switch Off";
                    break;
            }
            ContentNormal = "NORMAL";
            ContentFault = "FAULT";
            ContentAuto = "Auto";

            OnLEDColor = "#8ED926";
            OffLEDColor = "#F40F12";
            NormalLEDColor = "White";
            FaultLEDColor = "#FFBB0C";               
        }

        /// <summary>
        /// Icon choice: On_Open uses the _On variant, a .gif for fans and a .png otherwise, and
        /// ignores the fault flag; any other status uses the base .png with _Trouble added while
        /// faulted, e.g. a closed, faulted damper gets SmokeControl_Damper_Trouble.png.
        /// </summary>
        private void UpdateWidgetState()
        {
            UpdateNormalIndicator();
            string extension = ".png";
            if (WidgetStatus == SmokeControlDeviceStatus.On_Open)
            {
                extension = WidgetType == SmokeControlDeviceType.Fan ? "_On.gif" : "_On.png";
                WidgetIcon = MatrixFileSystem.GetImageResource(GetWidgetIcon() + extension);
                return;
            }
            WidgetIcon = MatrixFileSystem.GetImageResource(GetWidgetIcon().AppendIf("_Trouble", () => IsWidgetFault) + extension);
        }

        /// <summary>
        /// Fault means an off-normal Trouble event on any switch control or verification device or
        /// on the widget device itself, or a smoke-control event on the fault indicator.
        /// UpdateNormalIndicator is called here explicitly because the IsWidgetFault setter only
        /// refreshes when the flag changes.
        /// </summary>
        private void SetWidgetState()
        {
            if (HasTrouble(Switch2ControlDevice) || 
                HasTrouble(Switch2VerificationDevice) || 
                HasTrouble(Switch3ControlDevice) || 
                HasTrouble(Switch3VerificationDevice) || 
                HasTrouble(Switch4ControlDevice) || 
                HasTrouble(Switch4VerificationDevice) ||
                HasTrouble(WidgetDevice) ||
                HasSmokeControlEvent(FaultIndicatorDevice))
            {
                IsWidgetFault = true;
            }
            else
            {
                IsWidgetFault = false;
            }
            UpdateNormalIndicator();
        }

        /// <summary>
        /// Normal requires Auto mode; then a configured normal-indicator device decides through its
        /// smoke-control events, otherwise the widget is normal when not faulted. For example Auto,
        /// no indicator device and a fault gives false; any other mode gives false regardless.
        /// </summary>
        public void UpdateNormalIndicator()
        {
            IsWidgetNormal = WidgetMode == SmokeControlDeviceMode.Auto &&
                            (NormalIndicatorDevice != null ? HasSmokeControlEvent(NormalIndicatorDevice) : !IsWidgetFault);
        }

        /// <summary>
        /// Trouble events that have returned to normal are ignored; a null device is never in
        /// trouble.
        /// </summary>
        private bool HasTrouble(IDevice? device)
        {
            if (device?.Events.Any(e => IsTroubleEvent(e) && e.IsOffnormal) == true)
            {
                return true;
            }

            return false;
        }

        private bool IsTroubleEvent(IEvent e)
        {
            return e.StatusId == Status.Trouble;
        }

        /// <summary>
        /// Skips unchanged modes, since the WidgetMode setter always recomputes the normal
        /// indicator.
        /// </summary>
        public void UpdateWidgetMode(SmokeControlDeviceMode smokeControlDeviceMode)
        {
            if (WidgetMode != smokeControlDeviceMode)
            {
                WidgetMode = smokeControlDeviceMode;
            }
        }
        /// <summary>
        /// The device's last command number is cast straight to the mode enum without checking that
        /// it is a defined member; with no command record the mode defaults to Auto.
        /// </summary>
        private void SetWidgetMode()
        {
            if (WidgetDevice!.DeviceCommand != null)
            {
                WidgetMode = (SmokeControlDeviceMode)WidgetDevice.DeviceCommand.LastCommand;
            }
            else
            {
                WidgetMode = SmokeControlDeviceMode.Auto;
            }
        }

		/// <summary>
		/// Asks the commander for the command matching the device and requested mode; when none is
		/// returned nothing is executed, but the click event is still published. If ExecuteAsync
		/// throws, the publish is skipped.
		/// </summary>
		private async Task SmokeControlOperation(SmokeControlDeviceMode smokeControlDeviceMode)
        {
            var command = SmokeControlCommander.GetCommand(WidgetDevice!, smokeControlDeviceMode);
            if (command != null)
            {
                await command.ExecuteAsync();
            }
            EventAggregator.Publish(new WidgetClickEvent(WidgetDevice!.DeviceId, WidgetDevice!.DeviceType.Id, true));
        }

        /// <summary>
        /// Same icon rules as UpdateWidgetState but without the normal-indicator refresh; a status
        /// other than On_Open or Off_Close leaves the icon untouched.
        /// </summary>
        private void SetWidgetIconStatus()
        {
            if (WidgetStatus == SmokeControlDeviceStatus.On_Open)
            {
                string extension = WidgetType == SmokeControlDeviceType.Fan ? "_On.gif" : "_On.png";
                WidgetIcon = MatrixFileSystem.GetImageResource(GetWidgetIcon() + extension);
                return;
            }

            if (WidgetStatus == SmokeControlDeviceStatus.Off_Close)
            {
                string extension = ".png";
                WidgetIcon = MatrixFileSystem.GetImageResource(GetWidgetIcon().AppendIf("_Trouble", () => IsWidgetFault) + extension);
                return;
            }
        }
    }

    /// <summary>
    /// Binding converter between an enum value and a bool, keyed by the enum member name passed as
    /// the converter parameter.
    /// </summary>
    public class EnumToBooleanConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Compares the value's text with the parameter, ignoring case, e.g. value Auto with
        /// parameter "auto" yields true; a null value or parameter yields false.
        /// </summary>
        public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null) {
                return false;
			}
            
			string checkValue = value.ToString();
            string targetValue = parameter.ToString();
            return checkValue.Equals(targetValue,
                     StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Only true maps back: Enum.Parse turns the parameter name into a member of the target
        /// type and throws if no member has that name. False, or a null value or parameter, returns
        /// null; a non-bool value fails the cast.
        /// </summary>
        public object ConvertBack(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || parameter == null) {
                return null;
            }
            bool useValue = (bool)value;
            string targetValue = parameter.ToString();
            if (useValue)
            {
                return Enum.Parse(targetType, targetValue);
            }
            else
            {
                return null;
            }
        }
    }

    public class SmokeControlWidgetModel
    {
        private string WidgetId { get; set; }
        private SmokeControlDeviceType WidgetType { get; set; }
        private SmokeControlDeviceStatus WidgetStatus { get; set; }
        private bool CanControl { get; set; }
        private SmokeControlDeviceState WidgetState { get; set; }
        private SmokeControlDeviceMode WidgetMode { get; set; }
        private IDevice? WidgetDevice { get; set; }
	}
}
