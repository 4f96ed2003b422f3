/*
 * Derives this workstation's smoke control state from the configured lockout devices and live
 * events. Configuration is loaded at construction and again whenever the lockout device list
 * changes. The load splits the devices into one local control device and a set of other lockout
 * devices, and seeds which of them are active from ZoneOn events in the cache. Later
 * EventUpdateEvent messages adjust that state step by step. After each load or relevant event, the
 * three Update methods run in a fixed order, and the flags with events raise them on change.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.Users;
using Prism.Mvvm;
using System.Collections.Generic;

namespace Matrix.Workstation
{
    internal sealed class SmokeControlControlState : IDisposable
    {
        public SmokeControlControlState(IMatrixDataCache matrixDataCache, WorkstationData workstationData, IEventAggregator eventAggregator)
        {
            MatrixDataCache = matrixDataCache;
            WorkstationData = workstationData;
            EventAggregator = eventAggregator;

            // The subscription exists before the first load; Dispose releases it and detaches the
            // WorkstationData handler.
            EventSubscription = EventAggregator.GetEvent<EventUpdateEvent>()
                                               .Select(e => e.Event)
                                               .Subscribe(OnEventUpdate);
            WorkstationData.SmokeControlLockOutDevicesChanged += OnWorkstationDataSmokeControlLockOutDevicesChanged;

            LoadSmokeControlConfiguration();
        }

        private bool _hasControl = false;
        private bool _hasRequestedControl = false;
        private bool _isControlRequestRequired = false;
        private bool _canRequestControl = false;
        private string _workstationLabel = null;

        private WorkstationData WorkstationData { get; }
        private IEventAggregator EventAggregator { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private IDisposable EventSubscription { get; }

        public bool HasControl
        {
            get => _hasControl;
            private set => ObjectExtensions.SetField(ref _hasControl, value, () => HasControlChanged?.Invoke(this, EventArgs.Empty));
        }

        public bool HasRequestedControl
        {
            get => _hasRequestedControl;
            private set => ObjectExtensions.SetField(ref _hasRequestedControl, value, () => HasRequestedControlChanged?.Invoke(this, EventArgs.Empty));
        }

        public bool IsControlRequestRequired
        {
            get => _isControlRequestRequired;
            private set => ObjectExtensions.SetField(ref _isControlRequestRequired, value, () => IsControlRequestRequiredChanged?.Invoke(this, EventArgs.Empty));
        }

        public bool CanRequestControl
        {
            get => _canRequestControl;
            private set => ObjectExtensions.SetField(ref _canRequestControl, value);
        }

        public string WorkstationLabel
        {
            get => _workstationLabel;
            private set => ObjectExtensions.SetField(ref _workstationLabel, value);
        }

        public event EventHandler HasControlChanged;
        public event EventHandler HasRequestedControlChanged;
        public event EventHandler IsControlRequestRequiredChanged;

        /// <summary>
        /// Keys of non-local lockout devices currently off-normal; it must be empty for HasControl
        /// and CanRequestControl to be true.
        /// </summary>
        private HashSet<string> ActiveLockOutDeviceKeys { get; set; }
        /// <summary>
        /// Every non-local lockout device key, used to decide whether an incoming event concerns a
        /// lockout device at all.
        /// </summary>
        private HashSet<string> AllLockOutDeviceKeys { get; set; }
        /// <summary>
        /// Null when no device is flagged IsLocalControl; if several are flagged, only the first is
        /// used.
        /// </summary>
        private string LocalControlDeviceKey { get; set; }
        private bool IsLocalControlDeviceActive { get; set; }

        /// <inheritdoc/>
        public void Dispose()
        {
            EventSubscription.Dispose();
            WorkstationData.SmokeControlLockOutDevicesChanged -= OnWorkstationDataSmokeControlLockOutDevicesChanged;
        }

        private void LoadSmokeControlConfiguration()
        {
            // The sets compare ordinally, so the keys must match exactly the strings produced by
            // Device.GetKey and IEvent.Device.Key.
            AllLockOutDeviceKeys = WorkstationData.SmokeControlLockOutDevices
                                                  .Where(d => !d.IsLocalControl)
                                                  .Select(d => Device.GetKey(d.Network, d.Node, d.Device))
                                                  .ToHashSet(StringComparer.Ordinal);
            LocalControlDeviceKey = WorkstationData.SmokeControlLockOutDevices
                                                   .Where(d => d.IsLocalControl)
                                                   .Select(d => Device.GetKey(d.Network, d.Node, d.Device))
                                                   .FirstOrDefault();
            // A control request is needed exactly when a local control device is configured.
            IsControlRequestRequired = LocalControlDeviceKey != null;
            // Devices missing from the cache are skipped, so they start out inactive until an
            // event reports otherwise.
            ActiveLockOutDeviceKeys = AllLockOutDeviceKeys
                                                  .Select(key => MatrixDataCache.GetDevice(key))
                                                  .Where(device => device != null && device.Events.Any(ev => ev.StatusId == Status.ZoneOn))
                                                  .Select(device => device.Key)
                                                  .ToHashSet(StringComparer.Ordinal);

            var localControlDevice = LocalControlDeviceKey != null ? MatrixDataCache.GetDevice(LocalControlDeviceKey) : null;
            IsLocalControlDeviceActive = localControlDevice?.Events.Any(ev => ev.StatusId == Status.ZoneOn) ?? false;

            // Order matters: UpdateHasControl reads HasRequestedControl, so the requested flag
            // must be refreshed first.
            UpdateHasRequestedControl();
            UpdateHasControl();
            UpdateCanRequestControl();
        }

        private void UpdateHasRequestedControl()
        {
            // HasRequestedControl is true if no control device is configured (e.g. no MCP) or if the local control device is active.
            HasRequestedControl = LocalControlDeviceKey == null || IsLocalControlDeviceActive;
        }

        private void UpdateHasControl()
        {
            // HasControl means we have requested control and no other lockout devices are active.
            HasControl = HasRequestedControl && ActiveLockOutDeviceKeys.Count == 0;
        }

        /// <summary>
        /// Rebuilds every set from configuration and the cache, replacing any state built up from
        /// earlier events.
        /// </summary>
        private void OnWorkstationDataSmokeControlLockOutDevicesChanged(object sender, EventArgs e)
        {
            LoadSmokeControlConfiguration();
        }

        private void UpdateCanRequestControl()
        {
            CanRequestControl = ActiveLockOutDeviceKeys.Count == 0;
            // Shows the label of one active lockout device. A HashSet has no defined order, so
            // with several devices active the label shown is not fixed. When no configured device
            // matches, the label is null.
            WorkstationLabel = WorkstationData.SmokeControlLockOutDevices
                                              .Where(d => !d.IsLocalControl)
                                              .Where(d => Device.GetKey(d.Network, d.Node, d.Device) == ActiveLockOutDeviceKeys.FirstOrDefault())
                                              .Select(d => d.WorkstationLabel)
                                              .FirstOrDefault();
        }

        private void OnEventUpdate(IEvent e)
        {
            // Only events with ZoneOn or ControlPointOn status, or active events, are considered;
            // any other event leaves the state unchanged.
            if (e.StatusId == Status.ZoneOn ||
                e.StatusId == Status.ControlPointOn ||
                e.IsActive
            )
            {
                if (e.Device.Key == LocalControlDeviceKey)
                {
                    // A deleted event, or one that is no longer off-normal, for the local control
                    // device clears its active flag.
                    IsLocalControlDeviceActive = e.IsOffnormal && !e.IsDeleted;
                }

                // Example: lockout keys {A, B}. An off-normal event for A makes the active set
                // {A}, so HasControl and CanRequestControl become false and WorkstationLabel shows
                // A's label. A later deleted event for A empties the set, and HasControl follows
                // HasRequestedControl again.
                if (AllLockOutDeviceKeys.Contains(e.Device.Key))
                {
                    if (e.IsOffnormal && !e.IsDeleted)
                    {
                        ActiveLockOutDeviceKeys.Add(e.Device.Key);
                    }
                    else
                    {
                        ActiveLockOutDeviceKeys.Remove(e.Device.Key);
                    }
                }

                // Same order as in the load: requested control first, then control, then request
                // availability.
                UpdateHasRequestedControl();
                UpdateHasControl();
                UpdateCanRequestControl();
            }
        }
    }
}
