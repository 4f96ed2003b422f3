/*
 * Writes system-log entries for smoke-control activity by listening on the event aggregator.
 * Construction subscribes at once to two events: operator command executions, logged with the
 * chosen switch label and the logged-in user's name, and event updates, each handed to a
 * thread-pool task that logs a status change for every fan, damper and operation device assigned
 * to the event's device. The subscription tokens are held in one list, and Dispose releases them
 * to stop further logging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.History;
using Matrix.Workstation.SmokeControl;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.SmokeControl
{
    internal sealed class SmokeControlHistoryService
    {
        #region Constructor
        /// <summary>
        /// Subscriptions are made inside the constructor, so logging starts as soon as the service
        /// is built.
        /// </summary>
        public SmokeControlHistoryService(IMatrixDataCache matrixDataCache, SystemLogger systemLogger, IEventAggregator eventAggregator, IUserLoginService userLoginService)
        {
            MatrixDataCache = matrixDataCache;
            SystemLogger = systemLogger;
            EventAggregator = eventAggregator;
            UserLoginService = userLoginService;

            // Load all subscriptions
            Load();
        }
        #endregion

        #region Properties

        public IMatrixDataCache MatrixDataCache { get; }

        public SystemLogger SystemLogger { get; }

        public IEventAggregator EventAggregator { get; }

        public IUserLoginService UserLoginService { get; }

        /// <summary>
        /// Holds the tokens returned by Subscribe; it stays null until Subscribe runs, and Dispose
        /// releases every token in it.
        /// </summary>
        private List<IDisposable> Subscriptions { get; set; }
        #endregion

        #region Methods

        private void Load()
        {
            // Subscribe to all events
            Subscribe();
        }

        /// <summary>
        /// Builds a new list on each call; the constructor calls it once, through Load.
        /// </summary>
        private void Subscribe()
        {
            // Save in list
            Subscriptions = new List<IDisposable>
            {
                // SmokeControlCommandExecutionEvent
                EventAggregator.GetEvent<SmokeControlCommandExecutionEvent>().Subscribe(SmokeControlCommandExecution),

                EventAggregator.GetEvent<EventUpdateEvent>().Subscribe(async e =>
                {
                    // Each event update is logged on the thread pool rather than the publishing
                    // thread, so two updates that arrive close together can be logged at the same
                    // time and in either order.
                    await Task.Run(() =>
                    {
                        SmokeControlDeviceStatusLog(e.Event);
                    });
                })
            };
        }

        /// <summary>
        /// Maps the command to a switch label: Auto uses Switch1Text and the Switch2 to Switch4
        /// commands use the matching text. Any other mode leaves the label empty, so the entry
        /// reads as the description, " - ", two spaces, then the by-user text and the name.
        /// </summary>
        private void SmokeControlCommandExecution(SmokeControlCommandExecutionEvent e)
        {
            SmokeControlDevices smokeControlDevice = e.SmokeControlDevice.SmokeControlDevice;

            string logString = "";

            string controlName = "";

            if (e.SmokeControlCommand == SmokeControlDeviceMode.Auto)
            {
                controlName = smokeControlDevice.Switch1Text;
            }
            else if (e.SmokeControlCommand == SmokeControlDeviceMode.Switch2Command)
            {
                controlName = smokeControlDevice.Switch2Text;
            }
            else if (e.SmokeControlCommand == SmokeControlDeviceMode.Switch3Command)
            {
                controlName = smokeControlDevice.Switch3Text;
            }
            else if (e.SmokeControlCommand == SmokeControlDeviceMode.Switch4Command)
            {
                controlName = smokeControlDevice.Switch4Text;
            }

            // The user name is read from the login service when the entry is written, not when the
            // command was issued.
            logString = e.SmokeControlDevice.Description + " - " + controlName + " " + MLStrings.ByUser + " " + UserLoginService.User.NameFml;
            SystemLogger.Log(logString, e.SmokeControlDevice);
        }

        /// <summary>
        /// Logs one status line per assigned fan or damper and then per assigned operation device.
        /// For fans and dampers the wording depends on whether the cache classes the event as a
        /// smoke-control event; for operation devices it depends on whether the event is
        /// off-normal.
        /// </summary>
        private void SmokeControlDeviceStatusLog(IEvent scsEvent)
        {
            // Must have valid event
            if (scsEvent.Device.DeviceId == 0)
            {
                // A device ID of zero means the event has no real device. Because this guard runs
                // first, switch and indicator IDs left at zero can never match later on.
                return;
            }

            bool isSmokeControlEvent = MatrixDataCache.IsSmokeControlEvent(scsEvent);

            // Do not log offnormal event from monitor device
            if (!isSmokeControlEvent && scsEvent.IsOffnormal)
            {
                // Off-normal events from devices that are not smoke-control devices stop here,
                // while their return-to-normal events go on to be logged as restorals below.
                return;
            }

            // Only fans and dampers are picked here; operation devices are handled by the second
            // loop.
            var fanAndDamperDevices = scsEvent.Device.AssignedSCSIDevices.Where(d => d.DeviceType.Id == DeviceType.SmokeControl_Fan ||
                                                                                     d.DeviceType.Id == DeviceType.SmokeControl_Damper);

            // log device details
            foreach (var fanAndDamperDevice in fanAndDamperDevices)
            {
                SmokeControlDevices smokeControlDevice = fanAndDamperDevice.SmokeControlDevice;

                // When a monitor device ID is configured (greater than zero), the monitor device
                // is used, otherwise the control device; both are passed to the open-state check
                // below.
                IDevice switch2Device = smokeControlDevice.Switch2MonitorDeviceID > 0 ? smokeControlDevice.Switch2MonitorDevice : smokeControlDevice.Switch2ControlDevice;
                IDevice switch3Device = smokeControlDevice.Switch3MonitorDeviceID > 0 ? smokeControlDevice.Switch3MonitorDevice : smokeControlDevice.Switch3ControlDevice;

                // The template's %1 takes the device description, and %2 is filled per branch with
                // the status text.
                string logString = MLStrings.SmokeControlStatusChange.Replace("%1", fanAndDamperDevice.Description);

                // The checks run in a fixed order: fault indicator, then normal indicator, then
                // the open test. If an ID matched both indicators, the fault text would be logged.
                if (isSmokeControlEvent)
                {
                    if (scsEvent.Device.DeviceId.In(smokeControlDevice.FaultIndictorDeviceID))
                    {
                        SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.FaultLEDText), fanAndDamperDevice, smokeControlDevice.FaultLEDText);
                    }
                    else if (scsEvent.Device.DeviceId.In(smokeControlDevice.NormalIndictorDeviceID))
                    {
                        SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.NormalLEDText), fanAndDamperDevice, smokeControlDevice.NormalLEDText);
                    }
                    else if (MatrixDataCache.IsSmokeControlDeviceOpen(fanAndDamperDevice, scsEvent, switch2Device, switch3Device))
                    {
                        // Open is reported with the switch-2 LED text, and anything else with the
                        // switch-3 LED text.
                        SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.Switch2LEDText), fanAndDamperDevice, smokeControlDevice.Switch2LEDText);
                    }
                    else
                    {
                        SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.Switch3LEDText), fanAndDamperDevice, smokeControlDevice.Switch3LEDText);
                    }

                    // Skips the restoral wording below, which applies only to events that are not
                    // smoke-control events.
                    continue;
                }

                // Events reaching this point are never off-normal because of the guard above, so
                // the fault text gets the restored suffix, the normal text gets the off prefix,
                // and the open test uses the overload without the event.
                if (scsEvent.Device.DeviceId.In(smokeControlDevice.FaultIndictorDeviceID))
                {
                    SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.FaultLEDText + MLStrings.Restored), fanAndDamperDevice, smokeControlDevice.FaultLEDText + MLStrings.Restored);
                }
                else if (scsEvent.Device.DeviceId.In(smokeControlDevice.NormalIndictorDeviceID))
                {
                    SystemLogger.LogSmokeControl(logString.Replace("%2", MLStrings.Off_ + smokeControlDevice.NormalLEDText), fanAndDamperDevice, MLStrings.Off_ + smokeControlDevice.NormalLEDText);
                }
                else if (MatrixDataCache.IsSmokeControlDeviceOpen(fanAndDamperDevice, switch2Device, switch3Device))
                {
                    SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.Switch2LEDText), fanAndDamperDevice, smokeControlDevice.Switch2LEDText);
                }
                else
                {
                    SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.Switch3LEDText), fanAndDamperDevice, smokeControlDevice.Switch3LEDText);
                }
            }

            // Operation devices are logged in a second pass, after every fan and damper on the
            // same event.
            var operationDevices = scsEvent.Device.AssignedSCSIDevices.Where(d => d.DeviceType.Id == DeviceType.SmokeControl_Operation);

            // log operation device
            foreach (var operationDevice in operationDevices)
            {
                string logString = MLStrings.SmokeControlStatusChange.Replace("%1", operationDevice.Description);
                SmokeControlDevices smokeControlDevice = operationDevice.SmokeControlDevice;
                // Gives the LED text of whichever of switches 2 to 4 raised the event, or an empty
                // string when none matches, which makes the restoral case log "Off ()".
                string switchText = GetLEDText(scsEvent, smokeControlDevice);

                // Unlike fans and dampers, operation devices branch on the event's off-normal flag
                // rather than on the smoke-control check.
                if (!scsEvent.IsOffnormal)
                {
                    if (scsEvent.Device.DeviceId.In(smokeControlDevice.FaultIndictorDeviceID))
                    {
                        SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.FaultLEDText + MLStrings.Restored), operationDevice, smokeControlDevice.FaultLEDText + MLStrings.Restored);
                    }
                    else if (scsEvent.Device.DeviceId.In(smokeControlDevice.NormalIndictorDeviceID))
                    {
                        SystemLogger.LogSmokeControl(logString.Replace("%2", MLStrings.Off_ + smokeControlDevice.NormalLEDText), operationDevice, MLStrings.Off_ + smokeControlDevice.NormalLEDText);
                    }
                    else
                    {
                        // For example, a switch LED text of "Purge" is logged as "Off (Purge)".
                        SystemLogger.LogSmokeControl(logString.Replace("%2", "Off (" + switchText + ")"), operationDevice, "Off (" + switchText + ")");
                    }
                }
                else
                {
                    if (scsEvent.Device.DeviceId.In(smokeControlDevice.FaultIndictorDeviceID))
                    {
                        SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.FaultLEDText), operationDevice, smokeControlDevice.FaultLEDText);
                    }
                    else if (scsEvent.Device.DeviceId.In(smokeControlDevice.NormalIndictorDeviceID))
                    {
                        SystemLogger.LogSmokeControl(logString.Replace("%2", smokeControlDevice.NormalLEDText), operationDevice, smokeControlDevice.NormalLEDText);
                    }
                    else
                    {
                        SystemLogger.LogSmokeControl(logString.Replace("%2", switchText), operationDevice, switchText);
                    }
                }
            }
        }

        /// <summary>
        /// Checks switches 2, 3 and 4 in that order, each against its monitor ID and its control
        /// ID, so the first match wins and an empty string is returned when none matches.
        /// </summary>
        private string GetSwitchText(IEvent e, SmokeControlDevices smokeControlDevice)
        {
            int deviceId = e.Device.DeviceId;

            if (deviceId.In(smokeControlDevice.Switch2MonitorDeviceID, smokeControlDevice.Switch2ControlDeviceID))
            {
                return smokeControlDevice.Switch2Text;
            }

            if (deviceId.In(smokeControlDevice.Switch3MonitorDeviceID, smokeControlDevice.Switch3ControlDeviceID))
            {
                return smokeControlDevice.Switch3Text;
            }

            if (deviceId.In(smokeControlDevice.Switch4MonitorDeviceID, smokeControlDevice.Switch4ControlDeviceID))
            {
                return smokeControlDevice.Switch4Text;
            }

            return string.Empty;
        }

        /// <summary>
        /// Follows the same matching order as GetSwitchText but returns the LED text rather than
        /// the switch label.
        /// </summary>
        private string GetLEDText(IEvent e, SmokeControlDevices smokeControlDevice)
        {
            int deviceId = e.Device.DeviceId;

            if (deviceId.In(smokeControlDevice.Switch2MonitorDeviceID, smokeControlDevice.Switch2ControlDeviceID))
            {
                return smokeControlDevice.Switch2LEDText;
            }

            if (deviceId.In(smokeControlDevice.Switch3MonitorDeviceID, smokeControlDevice.Switch3ControlDeviceID))
            {
                return smokeControlDevice.Switch3LEDText;
            }

            if (deviceId.In(smokeControlDevice.Switch4MonitorDeviceID, smokeControlDevice.Switch4ControlDeviceID))
            {
                return smokeControlDevice.Switch4LEDText;
            }

            return string.Empty;
        }

        /// <summary>
        /// The null check covers the case where Subscribe never ran; each token is disposed in list
        /// order.
        /// </summary>
        public void Dispose()
        {
            Subscriptions?.ForEach(s =>
            {
                s.Dispose();
            });
        }
        #endregion
    }
}
