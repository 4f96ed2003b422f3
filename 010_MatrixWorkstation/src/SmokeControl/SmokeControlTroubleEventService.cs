/*
 * Raises and clears local trouble events for smoke control fan, damper and operation devices
 * through TroubleEventGenerator. On construction it starts a background scan of the data cache
 * that raises a configuration trouble for each smoke control device that
 * IsSmokeControlDeviceConfigured rejects, then subscribes to EventUpdateEvent. For each update,
 * assigned smoke control devices whose fault indicator is the event's device get trouble or normal
 * depending on the event kind. When the event status is Trouble, every assigned device with any
 * switch configured follows the event's offnormal and deleted state. Dispose drops the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Client;

namespace Matrix.Workstation.SmokeControl
{
    internal sealed class SmokeControlTroubleEventService
    {
        private readonly TimeSpan ResponseTimeOut = TimeSpan.FromMinutes(3);

        /// <summary>
        /// The cache scan is started before subscribing, but it runs on a thread-pool task, so the
        /// constructor does not wait for it and update events may be handled while the scan is
        /// still running.
        /// </summary>
        public SmokeControlTroubleEventService(IMatrixDataCache matrixDataCache, IEventAggregator eventAggregator, TroubleEventGenerator troubleEventGenerator)
        {
            MatrixDataCache = matrixDataCache;
            EventAggregator = eventAggregator;
            TroubleEventGenerator = troubleEventGenerator;

            CheckNonConfiguredSmokeControlDevices(matrixDataCache, troubleEventGenerator);

            // Holds the single EventUpdateEvent subscription so Dispose can release it.
            Subscriptions = new List<IDisposable>
            {
                EventAggregator.GetEvent<EventUpdateEvent>().Subscribe(e =>
                {
                    CreateTroubleEventForSmokeControlDevice(e.Event);
                })
            };
        }

        private IMatrixDataCache MatrixDataCache { get; }
        private IEventAggregator EventAggregator { get; }
        private TroubleEventGenerator TroubleEventGenerator { get; }
        private List<IDisposable> Subscriptions { get; }

        private Task EventCreatorTask { get; set; }
        private System.Threading.CancellationTokenSource CancellationTokenSource { get; set; }

        private void CreateTroubleEventForSmokeControlDevice(IEvent e)
        {
            // With no assigned smoke control devices the method returns here, which skips the
            // configuration pass as well as the fault-indicator pass.
            if (!e.Device.AssignedSCSIDevices.Any())
                return;

            // Keeps only assigned devices with any switch configured whose FaultIndictorDeviceID
            // equals the event's device id; for example, an event from device 12 affects only
            // smoke control devices whose fault indicator is 12.
            var scsIDevices = e.Device.AssignedSCSIDevices.Where(d => IsSmokeCtrlDeviceWithAnySwitchConfigured(d)).ToList().Where(d => d.SmokeControlDevice.FaultIndictorDeviceID == e.Device.DeviceId);

            foreach (var assignedSCSIDevice in scsIDevices)
            {
                var smokeControlDevices = assignedSCSIDevice.SmokeControlDevice;

                var deviceTroubleText = GetTroubleMessage(assignedSCSIDevice);

                // A smoke control event raises trouble, and a non-offnormal event clears it with
                // isOffNormal false; an offnormal event that is not a smoke control event changes
                // nothing in this loop.
                if (e.IsSmokeControlEvent())
                {
                    TroubleEventGenerator.CreateTroubleEvent(assignedSCSIDevice, EvntPlEnumState.enumPlStateTrouble, deviceTroubleText);
                }
                else if (!e.IsOffnormal)
                {
                    TroubleEventGenerator.CreateTroubleEvent(assignedSCSIDevice, EvntPlEnumState.enumPlStateNormal, deviceTroubleText, false);
                }
            }

            // Runs after the fault-indicator pass so a Trouble-status event can also raise or
            // clear trouble on configured assigned devices, whatever their fault indicator.
            CreateSmokeControlDeviceTroubleForConfiguration(e);
        }

        private void CreateSmokeControlDeviceTroubleForConfiguration(IEvent e)
        {
            // Events with any other status leave the assigned devices untouched here.
            if (e.StatusId == Status.Trouble)
            {
                IEnumerable<IDevice> scsDevices = null;
                // A device id of 0 leaves scsDevices null, so no events are raised.
                if (e.Device.DeviceId != 0)
                {
                    scsDevices = e.Device.AssignedSCSIDevices.Where(d => IsSmokeCtrlDeviceWithAnySwitchConfigured(d)).ToList();
                }

                if (scsDevices != null)
                {
                    foreach (var assignedSCSIDevice in scsDevices)
                    {
                        var smokeControlDevices = assignedSCSIDevice.SmokeControlDevice;
                        var deviceTroubleText = GetTroubleMessage(assignedSCSIDevice);
                        // A trouble that is offnormal and not deleted raises trouble; a restored
                        // or deleted one clears it with isOffNormal false.
                        if (e.IsOffnormal && !e.IsDeleted)
                        {
                            TroubleEventGenerator.CreateTroubleEvent(assignedSCSIDevice, EvntPlEnumState.enumPlStateTrouble, deviceTroubleText);
                        }
                        else
                        {
                            TroubleEventGenerator.CreateTroubleEvent(assignedSCSIDevice, EvntPlEnumState.enumPlStateNormal, deviceTroubleText, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the text as the type word, a space and the localized Fault word; for any other
        /// type the prefix is empty, so the text begins with the space.
        /// </summary>
        private string GetTroubleMessage(IDevice device)
        {
            string deviceTroubleText = "";

            if (device.DeviceType.Id == DeviceType.SmokeControl_Fan)
                deviceTroubleText = MLStrings.Fan;
            else if (device.DeviceType.Id == DeviceType.SmokeControl_Damper)
                deviceTroubleText = MLStrings.Damper;
            else if (device.DeviceType.Id == DeviceType.SmokeControl_Operation)
                deviceTroubleText = MLStrings.Operation;

            deviceTroubleText = deviceTroubleText + " " + MLStrings.Fault;

            return deviceTroubleText;
        }

        /// <summary>
        /// True only for fan, damper or operation devices that have a smoke control record and at
        /// least one positive switch 2, 3 or 4 control or monitor id, or a positive fault indicator
        /// id.
        /// </summary>
        private bool IsSmokeCtrlDeviceWithAnySwitchConfigured(IDevice device)
        {
            SmokeControlDevices smokeControlDevice = device.SmokeControlDevice;

            return smokeControlDevice != null && device.DeviceType.Id.In(DeviceType.SmokeControl_Fan, DeviceType.SmokeControl_Damper, DeviceType.SmokeControl_Operation) &&
                (smokeControlDevice.Switch2ControlDeviceID > 0 || smokeControlDevice.Switch2MonitorDeviceID > 0 ||
                smokeControlDevice.Switch3ControlDeviceID > 0 || smokeControlDevice.Switch3MonitorDeviceID > 0 ||
                smokeControlDevice.Switch4ControlDeviceID > 0 || smokeControlDevice.Switch4MonitorDeviceID > 0 ||
                smokeControlDevice.FaultIndictorDeviceID > 0);
        }

        private async void CheckNonConfiguredSmokeControlDevices(IMatrixDataCache matrixDataCache, TroubleEventGenerator troubleEventGenerator)
        {
            await Task.Run(() => GenerateTroubleforNonConfiguredSmokeControlDevices(matrixDataCache, troubleEventGenerator));
        }

        /// <summary>
        /// Each device with a smoke control record that fails the configuration check gets a
        /// trouble event whose text is the configuration message followed by the device address.
        /// </summary>
        private void GenerateTroubleforNonConfiguredSmokeControlDevices(IMatrixDataCache matrixDataCache, TroubleEventGenerator troubleEventGenerator)
        {
            var smokeControlDevices = matrixDataCache.Devices.Where(d => d.SmokeControlDevice != null);

            foreach (var device in smokeControlDevices)
            {
                if (!IsSmokeControlDeviceConfigured(device))
                {
                    troubleEventGenerator.CreateTroubleEvent(device, EvntPlEnumState.enumPlStateTrouble, MLStrings.SmokeControlDeviceConfigTroubleText + device.Address);
                }
            }
        }

        /// <summary>
        /// Device types other than fan, operation and damper fall through the switch and count as
        /// configured.
        /// </summary>
        private static bool IsSmokeControlDeviceConfigured(IDevice device)
        {
            bool configured = true;
            var smokeControlDevice = device.SmokeControlDevice;

            switch (device.DeviceType.Id)
            {
                case DeviceType.SmokeControl_Fan:
                case DeviceType.SmokeControl_Operation:
                    // Fan and operation devices are unconfigured only when all four switch 2 and 3
                    // control and monitor ids are zero.
                    if (smokeControlDevice.Switch2ControlDeviceID == 0 && smokeControlDevice.Switch2MonitorDeviceID == 0 &&
                        smokeControlDevice.Switch3ControlDeviceID == 0 && smokeControlDevice.Switch3MonitorDeviceID == 0)
                        configured = false;
                    break;

                case DeviceType.SmokeControl_Damper:
                    // A damper with Switch4Text needs control ids for switches 2, 3 and 4,
                    // otherwise for switches 2 and 3; for example, Switch2ControlDeviceID 5 with
                    // Switch3ControlDeviceID 0 is unconfigured.
                    if (!string.IsNullOrEmpty(smokeControlDevice.Switch4Text))
                    {
                        if (smokeControlDevice.Switch2ControlDeviceID == 0 || smokeControlDevice.Switch3ControlDeviceID == 0 || smokeControlDevice.Switch4ControlDeviceID == 0)
                            configured = false;
                    }
                    else if (smokeControlDevice.Switch2ControlDeviceID == 0 || smokeControlDevice.Switch3ControlDeviceID == 0)
                        configured = false;
                    break;

            }

            return configured;
        }

        /// <summary>
        /// Unsubscribes from update events so no further trouble events are generated from them.
        /// </summary>
        public void Dispose()
        {
            Subscriptions.ForEach(s => s.Dispose());
        }
    }
}
