/*
 * Operator commands for one smoke-control operation device, one class for each mode: Auto and
 * switches 2 to 4. Each constructor appends the configured switch text to the command's Name.
 * Executing a command runs the device changes on a thread-pool task and then raises the
 * command-execution event with its mode, which SmokeControlHistoryService turns into a log entry.
 * A switch command activates its own control device after deactivating the other two, and Auto
 * deactivates all three unless the fire-alarm rule blocks it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Matrix.Common.Db;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.SmokeControl
{
    /// <summary>
    /// Shared base for the four mode commands; it adds the switch-4 control device and the ordered
    /// deactivate-then-activate helper to the inherited command.
    /// </summary>
    internal abstract class SmokeControlOperationCommand : SmokeControlNamedCommand
    {
        #region Constructor
        public SmokeControlOperationCommand(DataModule dataModule, 
                                            LogClientController logClientController,
                                            IDevice device,
                                            IEventAggregator eventAggregator,
                                            IUserLoginService userLoginService,
                                            SmokeControlControlState smokeControlControlState)
            : base(dataModule,
                   logClientController,
                   device,
                   eventAggregator,
                   userLoginService,
                   smokeControlControlState,
                   "")
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Looked up in the device cache on every read. A switch-4 ID of zero returns null without
        /// a search, and an ID with no matching device also gives null through FirstOrDefault.
        /// </summary>
        public IDevice Switch4ControlDevice
        {
            get
            {
                // Check to see if switch4ControlDeviceID is valid
                if (Device.SmokeControlDevice.Switch4ControlDeviceID == 0)
                {
                    return null;
                }

                // Return Device from Devices
                return MatrixDataCache.Devices.FirstOrDefault(d => d.DeviceId == Device.SmokeControlDevice.Switch4ControlDeviceID);
            }
        }
        #endregion

        /// <summary>
        /// Turns every other switch off before the requested one is turned on. List entries can be
        /// null when a switch has no control device configured.
        /// </summary>
        protected void UpdateControls(IDevice controlToActivate, List<IDevice> controlsToDeactivate)
        {
            controlsToDeactivate.ForEach(controlToDeactivate =>
            {
                DeactivateControl(controlToDeactivate);
            });

            ActivateControl(controlToActivate);
        }
    }

    internal sealed class SmokeControlOperationAutoCommand : SmokeControlOperationCommand
    {
        #region Constructor
        /// <summary>
        /// The name takes Switch1Text, the same label the history service logs for the Auto mode.
        /// </summary>
        public SmokeControlOperationAutoCommand(DataModule dataModule, 
                                                LogClientController logClientController,
                                                IDevice smokeControlDevice,
                                                IEventAggregator eventAggregator,
                                                IUserLoginService userLoginService,
                                                SmokeControlControlState smokeControlControlState)
            :base(dataModule,
                  logClientController,
                  smokeControlDevice, 
                  eventAggregator, 
                  userLoginService,
                  smokeControlControlState)
        {
            // Update the name
            Name += Device.SmokeControlDevice.Switch1Text;
        }
        #endregion

        /// <summary>
        /// Starts ExecuteAsync without awaiting it, so this returns before the device changes or
        /// the log event have happened.
        /// </summary>
        public override void Execute(object parameter)
        {
            ExecuteAsync(parameter);
        }

        /// <summary>
        /// The deactivation runs when the workstation setting allows Auto during fire, or when no
        /// cached event is both off-normal and a fire alarm. With the setting false and one active
        /// fire alarm, nothing is deactivated, but the Auto execution event is still raised after
        /// the task.
        /// </summary>
        public async override Task ExecuteAsync(object parameter)
        {
            // Start the task
            await Task.Run(() =>
            {
                // Deactivate the switch2ControlDevice
                if (DataModule.WorkstationData.AllowSCSAutoCommandDuringFire || !MatrixDataCache.Events.Any(e => e.IsOffnormal && e.StatusId == Status.FireAlarm))
                {
                    // Auto only releases switches 2 to 4 and activates nothing, which hands the
                    // device back to its automatic state.
                    DeactivateControl(Switch2ControlDevice);

                    // Deactivate the switch3ControlDevice
                    DeactivateControl(Switch3ControlDevice);

                    // Deactivate the switch4ControlDevice
                    DeactivateControl(Switch4ControlDevice);
                }
            });

            // Log command execution
            OnSmokeControlCommandExecution(SmokeControlDeviceMode.Auto);
        }
    }

    internal sealed class SmokeControlOperationSwitch2Command : SmokeControlOperationCommand
    {
        #region Constructor
        /// <summary>
        /// The name takes Switch2Text, matching the label logged for Switch2Command.
        /// </summary>
        public SmokeControlOperationSwitch2Command(DataModule dataModule, 
                                                   LogClientController logClientController,
                                                   IDevice smokeControlDevice,
                                                   IEventAggregator eventAggregator,
                                                   IUserLoginService userLoginService,
                                                   SmokeControlControlState smokeControlControlState)
                                                   : base(dataModule,
                                                          logClientController,
                                                          smokeControlDevice,
                                                          eventAggregator,
                                                          userLoginService,
                                                          smokeControlControlState)
        {
            // Update the name
            Name += Device.SmokeControlDevice.Switch2Text;
        }
        #endregion

        public override void Execute(object parameter)
        {
            ExecuteAsync(parameter);
        }

        /// <summary>
        /// Activates switch 2 after releasing switches 3 and 4. The execution event is raised only
        /// after the task completes, so the log entry follows the device changes.
        /// </summary>
        public async override Task ExecuteAsync(object parameter)
        {
            // Start the task
            await Task.Run(() =>
            {
                // Update all controls
                UpdateControls(Switch2ControlDevice, new List<IDevice> { Switch3ControlDevice, Switch4ControlDevice });
            });

            // Log command execution
            OnSmokeControlCommandExecution(SmokeControlDeviceMode.Switch2Command);
        }
    }

    internal sealed class SmokeControlOperationSwitch3Command : SmokeControlOperationCommand
    {
        #region Constructor
        /// <summary>
        /// The name takes Switch3Text, matching the label logged for Switch3Command.
        /// </summary>
        public SmokeControlOperationSwitch3Command(DataModule dataModule, 
                                                   LogClientController logClientController,
                                                   IDevice smokeControlDevice,
                                                   IEventAggregator eventAggregator,
                                                   IUserLoginService userLoginService,
                                                   SmokeControlControlState smokeControlControlState)
                                                   : base(dataModule,
                                                          logClientController,
                                                          smokeControlDevice,
                                                          eventAggregator,
                                                          userLoginService,
                                                          smokeControlControlState)
        {
            // Update the name
            Name += Device.SmokeControlDevice.Switch3Text;
        }
        #endregion

        public override void Execute(object parameter)
        {
            ExecuteAsync(parameter);
        }

        /// <summary>
        /// Activates switch 3 after releasing switches 2 and 4, then raises the execution event.
        /// </summary>
        public async override Task ExecuteAsync(object parameter)
        {
            // Start the task
            await Task.Run(() =>
            {
                // Update all controls
                UpdateControls(Switch3ControlDevice, new List<IDevice> { Switch2ControlDevice, Switch4ControlDevice });
            });

            // Log command execution
            OnSmokeControlCommandExecution(SmokeControlDeviceMode.Switch3Command);
        }
    }

    internal sealed class SmokeControlOperationSwitch4Command : SmokeControlOperationCommand
    {
        #region Constructor
        /// <summary>
        /// The name takes Switch4Text, matching the label logged for Switch4Command.
        /// </summary>
        public SmokeControlOperationSwitch4Command(DataModule dataModule, 
                                                   LogClientController logClientController,
                                                   IDevice smokeControlDevice,
                                                   IEventAggregator eventAggregator,
                                                   IUserLoginService userLoginService,
                                                   SmokeControlControlState smokeControlControlState)
                                                   : base(dataModule,
                                                          logClientController,
                                                          smokeControlDevice,
                                                          eventAggregator,
                                                          userLoginService,
                                                          smokeControlControlState)
        {
            // Update the name
            Name += Device.SmokeControlDevice.Switch4Text;
        }
        #endregion

        public override void Execute(object parameter)
        {
            ExecuteAsync(parameter);
        }

        /// <summary>
        /// Activates switch 4 after releasing switches 2 and 3. Switch4ControlDevice is null when
        /// no ID is configured, and that null is passed on as the device to activate.
        /// </summary>
        public async override Task ExecuteAsync(object parameter)
        {
            // Start the task
            await Task.Run(() =>
            {
                // Update all controls
                UpdateControls(Switch4ControlDevice, new List<IDevice> { Switch2ControlDevice, Switch3ControlDevice });
            });

            // Log command execution
            OnSmokeControlCommandExecution(SmokeControlDeviceMode.Switch4Command);
        }
    }
}
