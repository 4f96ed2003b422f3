/*
 * Operator commands that drive smoke-control devices by switching their paired control outputs. A
 * single-device command checks the device, the user's permissions, the shared control state and
 * the workstation's key and device-type settings in CanExecute. Executing it deactivates one
 * output and activates the other through LogClientController on a thread-pool thread. It then
 * publishes a SmokeControlCommandExecutionEvent on the UI dispatcher and saves the command through
 * MatrixDataUpdate. Bulk commands hold a list of devices and run a fresh single-device command for
 * each device that passes its own CanExecute. A command's name is the user's permission suffix
 * followed by button text.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Matrix.Workstation
{
    abstract class SmokeControlNamedCommand : NamedCommand
    {
        /// <summary>
        /// Both output devices come from the device's smoke-control configuration. Either may be
        /// null, and the activate and deactivate helpers skip a null output.
        /// </summary>
        public IDevice Switch2ControlDevice
        {
            get { return Device.SmokeControlDevice.Switch2ControlDevice; }
        }

        public IDevice Switch3ControlDevice
        {
            get { return Device.SmokeControlDevice.Switch3ControlDevice; }
        }

        /// <summary>
        /// Gives the first widget configuration whose DeviceType equals this device's type id, or
        /// null when none matches.
        /// </summary>
        public SmokeControlWidgetConfiguration Configuration
        {
            get
            {
                return
                    MatrixDataCache.SmokeControlWidgetConfigurations.FirstOrDefault(
                        wc => wc.DeviceType == Device.DeviceType.Id);
            }
        }

        /// <summary>
        /// Holds the suffix built by SetPermissionText. For example, a user without point control
        /// gets " ( " + AccessDenied + " )", and a manual-on command then appends Switch2Text to
        /// make its name.
        /// </summary>
        protected string PermissionText { get; set; }

        public SmokeControlNamedCommand(DataModule dataModule, LogClientController logClientController, IDevice device, 
            IEventAggregator eventAggregator, IUserLoginService userLoginService, SmokeControlControlState smokeControlControlState, string name = "")
            : base(name)
        {
            DataModule = dataModule;
            MatrixDataCache = DataModule.MatrixDataCache;
            LogClientController = logClientController;
            Device = device;
            EventAggregator = eventAggregator;

            UserLoginService = userLoginService;
            ControlState = smokeControlControlState;

            // SetPermissionText reads UserLoginService, so it must run after that property is
            // assigned. The name is fixed here and does not follow later permission changes.
            SetPermissionText();

            Name = PermissionText;
        }

        protected DataModule DataModule { get; }

        protected IMatrixDataCache MatrixDataCache { get; }

        protected LogClientController LogClientController { get; }

        protected IDevice Device { get; }

        protected IEventAggregator EventAggregator { get; }

        protected IUserLoginService UserLoginService { get; }

        protected SmokeControlControlState ControlState { get; set; }

        /// <summary>
        /// All six conditions must hold. Unlike the name, the permission checks read the current
        /// user each time this is called.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return Device.SmokeControlDevice.IsControlEnabled &&
                   UserLoginService.User.Permissions.HasPointControl &&
                   UserLoginService.User.Permissions.HasLocalControl &&
                   ControlState.HasControl &&
                   WorkstationDataCanControl &&
                   HasControlDeviceConfigured;
        }

        /// <summary>
        /// The hardware-key check comes first. After it, fans and dampers each follow their own
        /// workstation flag, operation devices always pass, and any other device type is refused.
        /// </summary>
        protected bool WorkstationDataCanControl
        {
            get
            {
                if (!KeyControlStatus)
                {
                    return false;
                }
                if (Device.DeviceType.Id == DeviceType.SmokeControl_Fan)
                {
                    return DataModule.WorkstationData.CanEnableControlButtonOnFan;
                }

                if (Device.DeviceType.Id == DeviceType.SmokeControl_Damper)
                {
                    return DataModule.WorkstationData.CanEnableControlButtonOnDamper;
                }

                if (Device.DeviceType.Id == DeviceType.SmokeControl_Operation)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Control is allowed when no key is configured, or when the configured key's device cannot
        /// be found. Otherwise it is allowed only while that device has at least one smoke-control
        /// event. Only the first key configuration is consulted.
        /// </summary>
        protected bool KeyControlStatus
        {
            get
            {
                var smokeControlKeyConfiguration = DataModule.WorkstationData.SmokeControlKeyConfigurations.FirstOrDefault();
                if (smokeControlKeyConfiguration == null)
                {
                    return true;
                }
                var key = Matrix.Workstation.Device.GetKey(smokeControlKeyConfiguration.Network, smokeControlKeyConfiguration.Node,
                    smokeControlKeyConfiguration.Module);
                var keyDevice = key != null ? MatrixDataCache.GetDevice(key) : null;
                if (keyDevice == null)
                {
                    return true;
                }
                return keyDevice.Events.Any(x => x.IsSmokeControlEvent());
            }
        }

        /// <summary>
        /// A command needs at least one output to switch, so at least one of the two outputs must
        /// be configured.
        /// </summary>
        protected bool HasControlDeviceConfigured
        {
            get { return Switch2ControlDevice != null || Switch3ControlDevice != null; }
        }

        public override async Task ExecuteAsync(object parameter)
        {
            await base.ExecuteAsync(parameter);
        }

        /// <summary>
        /// Invoke blocks until the event has been published on the WPF application dispatcher. The
        /// save then runs on the calling thread.
        /// </summary>
        protected void OnSmokeControlCommandExecution(SmokeControlDeviceMode smokeControlDeviceMode)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() => EventAggregator.Publish(new SmokeControlCommandExecutionEvent(Device, smokeControlDeviceMode)));
            SaveCommandExecution(smokeControlDeviceMode);
        }

        protected void ActivateControl(IDevice controlDevice)
        {
            if (controlDevice != null)
            {
                LogClientController.Activate(controlDevice.Node.Network.Address,
                    controlDevice.Node.Address, controlDevice.Address, MLStrings.SmokeControlActivate);
            }
        }

        protected void DeactivateControl(IDevice controlDevice)
        {
            if (controlDevice != null)
            {
                LogClientController.Deactivate(controlDevice.Node.Network.Address,
                     controlDevice.Node.Address, controlDevice.Address, MLStrings.SmokeControlDeactivate);
            }
        }

        /// <summary>
        /// Deactivation is done before activation. Either argument may be null and is then skipped.
        /// </summary>
        protected void UpdateControls(IDevice controlToActivate, IDevice controlToDeactivate)
        {
            DeactivateControl(controlToDeactivate);
            ActivateControl(controlToActivate);
        }

        /// <summary>
        /// Only the device id and the mode, as an int, are set here;
        /// SaveSmokeControlExecutionCommand stamps the time and picks insert or update.
        /// </summary>
        void SaveCommandExecution(SmokeControlDeviceMode smokeControlDeviceMode)
        {
            var smokeControlDeviceCommand = new SmokeControlDeviceCommand
            {
                DeviceID = Device.DeviceId,
                LastCommand = (int)smokeControlDeviceMode
            };
            var matrixDataUpdate = new MatrixDataUpdate(DataModule);
            matrixDataUpdate.SaveSmokeControlExecutionCommand(smokeControlDeviceCommand);
        }

        /// <summary>
        /// Point control is checked before local control, so a user lacking both sees only
        /// AccessDenied. A user with both permissions gets an empty suffix.
        /// </summary>
        void SetPermissionText()
        {
            if (!UserLoginService.User.Permissions.HasPointControl)
            {
                PermissionText = " ( " + MLStrings.AccessDenied + " )";
            }
            else if (!UserLoginService.User.Permissions.HasLocalControl)
            {
                PermissionText = " ( " + MLStrings.ControlRequired + " )";
            }
            else
            {
                PermissionText = string.Empty;
            }
        }
    }

    /// <summary>
    /// Turns the Switch2 output on and the Switch3 output off, and records the result as
    /// Switch2Command.
    /// </summary>
    sealed class SmokeControlManualOnCommand : SmokeControlNamedCommand
    {
        public SmokeControlManualOnCommand(DataModule dataModule, LogClientController logClientController, IDevice smokeControlDevice, 
            IEventAggregator eventAggregator, IUserLoginService userLoginService, SmokeControlControlState smokeControlControlState)
            : base(
                dataModule, logClientController, smokeControlDevice, eventAggregator, userLoginService, smokeControlControlState)
        {
            Name += Device.SmokeControlDevice.Switch2Text;
        }

        /// <summary>
        /// Execute returns as soon as ExecuteAsync first yields; the switching, publishing and
        /// saving finish afterwards.
        /// </summary>
        public override void Execute(object parameter)
        {
            ExecuteAsync(parameter);
        }

        public override async Task ExecuteAsync(object parameter)
        {
            // The event and the save follow only after both output calls have returned.
            await Task.Run(() => UpdateControls(Switch2ControlDevice, Switch3ControlDevice));
            OnSmokeControlCommandExecution(SmokeControlDeviceMode.Switch2Command);
        }
    }

    /// <summary>
    /// Mirrors the manual-on command with the outputs swapped: Switch3 goes on, Switch2 goes off,
    /// and the command is recorded as Switch3Command.
    /// </summary>
    sealed class SmokeControlManualOffCommand : SmokeControlNamedCommand
    {
        public SmokeControlManualOffCommand(DataModule dataModule, LogClientController logClientController, IDevice smokeControlDevice, 
            IEventAggregator eventAggregator, IUserLoginService userLoginService, SmokeControlControlState smokeControlControlState)
            : base(
                dataModule, logClientController, smokeControlDevice, eventAggregator, userLoginService, smokeControlControlState)
        {
            Name += Device.SmokeControlDevice.Switch3Text;
        }

        public override void Execute(object parameter)
        {
            ExecuteAsync(parameter);
        }

        public override async Task ExecuteAsync(object parameter)
        {
            await Task.Run(() => UpdateControls(Switch3ControlDevice, Switch2ControlDevice));
            OnSmokeControlCommandExecution(SmokeControlDeviceMode.Switch3Command);
        }
    }

    sealed class SmokeControlAutoCommand : SmokeControlNamedCommand
    {
        public SmokeControlAutoCommand(DataModule dataModule, LogClientController logClientController, IDevice smokeControlDevice, 
            IEventAggregator eventAggregator, IUserLoginService userLoginService, SmokeControlControlState smokeControlControlState)
            : base(
                dataModule, logClientController, smokeControlDevice, eventAggregator, userLoginService, smokeControlControlState)
        {
            Name += Device.SmokeControlDevice.Switch1Text;
        }

        public override void Execute(object parameter)
        {
            ExecuteAsync(parameter);
        }

        /// <summary>
        /// Deactivates both outputs unless a fire alarm blocks it. The Auto event and the saved
        /// command are issued even when the outputs were left unchanged.
        /// </summary>
        public override async Task ExecuteAsync(object parameter)
        {
            await Task.Run(() =>
            {
                // For example, with AllowSCSAutoCommandDuringFire false and one off-normal
                // FireAlarm event in the cache, neither output is touched.
                if (DataModule.WorkstationData.AllowSCSAutoCommandDuringFire ||
                    !MatrixDataCache.Events.Any(e => e.IsOffnormal && e.StatusId == Status.FireAlarm))
                {
                    DeactivateControl(Switch2ControlDevice);
                    DeactivateControl(Switch3ControlDevice);
                }
            });
            OnSmokeControlCommandExecution(SmokeControlDeviceMode.Auto);
        }
    }

    /// <summary>
    /// Base for commands applied to a list of devices of one type. It checks only user permissions
    /// and control state; each device's own checks are evaluated per device when executing.
    /// </summary>
    abstract class SmokeControlBulkNamedCommand : NamedCommand
    {
        /// <summary>
        /// Looks up the configuration by the deviceType passed in, not by each device's own type.
        /// The subclasses read its button text in their constructors, so a configuration for that
        /// type must already exist when they are built.
        /// </summary>
        public SmokeControlWidgetConfiguration Configuration
        {
            get
            {
                return
                    MatrixDataCache.SmokeControlWidgetConfigurations.FirstOrDefault(
                        wc => wc.DeviceType == DeviceType);
            }
        }


        protected string PermissionText { get; set; }

        public SmokeControlBulkNamedCommand(DataModule dataModule, LogClientController logClientController,
            IUserLoginService userLoginService, SmokeControlControlState smokeControlControlState,
            IEventAggregator eventAggregator, List<IDevice> smokeControlDevices, int deviceType, string name = "")
            : base(name)
        {
            DataModule = dataModule;
            MatrixDataCache = DataModule.MatrixDataCache;
            LogClientController = logClientController;
            EventAggregator = eventAggregator;

            UserLoginService = userLoginService;
            ControlState = smokeControlControlState;

            SmokeControlDevices = smokeControlDevices;

            DeviceType = deviceType;

            SetPermissionText();

            Name = PermissionText;
        }

        protected DataModule DataModule { get; }

        protected IMatrixDataCache MatrixDataCache { get; }

        protected LogClientController LogClientController { get; }

        protected IEventAggregator EventAggregator { get; }

        protected IUserLoginService UserLoginService { get; }

        protected SmokeControlControlState ControlState { get; set; }

        protected List<IDevice> SmokeControlDevices { get; }

        protected int DeviceType { get; }

        public override bool CanExecute(object parameter)
        {
            return
                UserLoginService.User.Permissions.HasPointControl &&
                UserLoginService.User.Permissions.HasLocalControl &&
                ControlState.HasControl;
        }

        public override void Execute(object parameter)
        {
            base.Execute(parameter);
        }

        void SetPermissionText()
        {
            if (!UserLoginService.User.Permissions.HasPointControl)
            {
                PermissionText = " ( " + MLStrings.AccessDenied + " )";
            }
            else if (!UserLoginService.User.Permissions.HasLocalControl)
            {
                PermissionText = " ( " + MLStrings.ControlRequired + " )";
            }
            else
            {
                PermissionText = string.Empty;
            }
        }
    }

    sealed class SmokeControlBulkManualOnCommand : SmokeControlBulkNamedCommand
    {
        public SmokeControlBulkManualOnCommand(DataModule dataModule, LogClientController logClientController,
            List<IDevice> smokeControlDevices, IEventAggregator eventAggregator, IUserLoginService userLoginService,
            SmokeControlControlState smokeControlControlState, int deviceType)
            : base(
                dataModule, logClientController, userLoginService, smokeControlControlState, eventAggregator, smokeControlDevices, deviceType)
        {
            Name += Configuration.OnButtonText;
        }

        /// <summary>
        /// Builds a new manual-on command for each device, which takes its name and checks from the
        /// current state. Devices that fail their own CanExecute are skipped without notice. Each
        /// Execute returns before its work ends, so the switching for different devices can
        /// overlap.
        /// </summary>
        public override void Execute(object parameter)
        {
            foreach (var smokeControlDevice in SmokeControlDevices)
            {
                var command = new SmokeControlManualOnCommand(DataModule, LogClientController, smokeControlDevice,
                    EventAggregator, UserLoginService, ControlState);
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
        }
    }

    sealed class SmokeControlBulkManualOffCommand : SmokeControlBulkNamedCommand
    {
        public SmokeControlBulkManualOffCommand(DataModule dataModule, LogClientController logClientController,
            List<IDevice> smokeControlDevices, IEventAggregator eventAggregator, IUserLoginService userLoginService,
            SmokeControlControlState smokeControlControlState, int deviceType)
            : base(
                dataModule, logClientController, userLoginService, smokeControlControlState, eventAggregator, smokeControlDevices, deviceType)
        {
            Name += Configuration.OffButtonText;
        }

        /// <summary>
        /// Same per-device pattern as the bulk manual-on command, but using manual-off commands.
        /// </summary>
        public override void Execute(object parameter)
        {
            foreach (var smokeControlDevice in SmokeControlDevices)
            {
                var command = new SmokeControlManualOffCommand(DataModule, LogClientController, smokeControlDevice,
                    EventAggregator, UserLoginService, ControlState);
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
        }
    }

    sealed class SmokeControlBulkAutoCommand : SmokeControlBulkNamedCommand
    {
        public SmokeControlBulkAutoCommand(DataModule dataModule, LogClientController logClientController,
            List<IDevice> smokeControlDevices, IEventAggregator eventAggregator, IUserLoginService userLoginService,
            SmokeControlControlState smokeControlControlState, int deviceType)
            : base(
                dataModule, logClientController, userLoginService, smokeControlControlState, eventAggregator,
                smokeControlDevices, deviceType)
        {
            Name += Configuration.AutoButtonText;
        }

        /// <summary>
        /// Same per-device pattern, so the fire-alarm rule of the auto command is applied to each
        /// device separately.
        /// </summary>
        public override void Execute(object parameter)
        {
            foreach (var smokeControlDevice in SmokeControlDevices)
            {
                var command = new SmokeControlAutoCommand(DataModule, LogClientController, smokeControlDevice,
                    EventAggregator, UserLoginService, ControlState);
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
            }
        }
    }
}
