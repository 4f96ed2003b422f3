using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation
{
    /// <summary>
    /// Analyzes the user's Event Queue and raises events to update the UI for
    /// the mass notification reset button and the MassNotification global function.
    /// </summary>
    internal sealed class NfnMassNotificationService : IDisposable
    {
        /// <summary>
        /// Raised whenever the highest priority event changes or a function zone 20/21 device is
        /// added or removed; listeners must re-read both properties.
        /// </summary>
        public event EventHandler IsFireProtectionSuppressedChange;
        public event EventHandler IsMassNotificationResetRequiredChange;

        /// <summary>
        /// Keys of devices whose function zone 20 event is currently off-normal; a device key
        /// appears at most once.
        /// </summary>
        private HashSet<string> ActiveFunctionZone20DeviceKeys { get; } = new();

        private HashSet<string> ActiveFunctionZone21DeviceKeys { get; } = new();

        public NfnMassNotificationService(
            IEventAggregator eventAggregator,
            IMatrixDataCache matrixDataCache,
            SystemConfiguration systemConfiguration,
            IMstStatDB mstStatDb)
        {
            EventAggregator = eventAggregator;
            MatrixDataCache = matrixDataCache;
            SystemConfiguration = systemConfiguration;
            MstStatDb = mstStatDb;
            // Computed once at construction, so a later change of system mode does not update this
            // threshold.
            MassNotificationSupervisoryLowPriority = GetUnadjustedPriority(Status.MassNotificationSupervisoryLow);

            // Only enable if there's either a notification appliance circuit (CP 390/460) or a
            // sounder base (CP 574). Otherwise, someone using it would get it enabled at any time.
            if (MatrixDataCache.MassNotificationMode != MassNotificationMode.Disabled)
            {
                // Only subscribed when mass notification is enabled; otherwise EventSubscription
                // stays null and both properties stay false.
                EventSubscription = EventAggregator.GetEvent<EventUpdateEvent>()
                    .Select(e => e.Event)
                    .Subscribe(OnEventUpdate);
            }
        }

        private IEventAggregator EventAggregator { get; }
        private IMatrixDataCache MatrixDataCache { get; }
        private SystemConfiguration SystemConfiguration { get; }
        private IMstStatDB MstStatDb { get; }
        private IDisposable EventSubscription { get; }

        private int MassNotificationSupervisoryLowPriority { get; }
        private IEvent HighestPriorityEvent { get; set; }

        public bool IsFireProtectionSuppressed
        {
            get
            {
                // Only FunctionZone mode can report suppression; every other mode returns false.
                switch (MatrixDataCache.MassNotificationMode)
                {
                    case MassNotificationMode.FunctionZone:
                        return ActiveFunctionZone20DeviceKeys.Count > 0 || (HighestPriorityEvent?.IsMassNotificationAlarm ?? false);
                }

                return false;
            }
        }

        public bool IsMassNotificationResetRequired
        {
            get
            {
                // While this case technically shouldn't happen, we'll play it safe for now
                if (HighestPriorityEvent == null)
                {
                    // With no events at all, any active zone 20 or 21 device still requires a
                    // reset.
                    return ActiveFunctionZone20DeviceKeys.Count > 0 || ActiveFunctionZone21DeviceKeys.Count > 0;
                }

                // For global notification events, always return true so long as the notification is active,
                // even if the event is acknowledged and no longer the highest priority. This way the user
                // cannot unsilence the notification indirectly until it's time to. For example: Global
                // notification events have a lower priority, so once acknowledged another alarm event can
                // be "higher" priority, which would deactivate the reset button, technically leading to
                // no way to stop the notification until after that alarm event is resolved. This case in
                // particular would be confusing considering it's the clearing of an alarm that determines
                // when a notification stops (at sites wanting to turn off those at their leisure). This
                // check also covers situations where the notification is to be indefinite like a supervisory
                // global notification (always active until cleared) or a latchable EXIT alarm.
                if (HighestPriorityEvent.IsMassNotificationAlarm)
                {
                    return true;
                }

                switch (MatrixDataCache.MassNotificationMode)
                {
                    case MassNotificationMode.NotificationAppliance:
                        // In NotificationAppliance mode a fire alarm on top never requires a
                        // reset. Zone 21 only counts while the top event is at or above the
                        // supervisory low priority.
                        return HighestPriorityEvent.StatusId != Status.FireAlarm && ActiveFunctionZone20DeviceKeys.Count > 0 ||
                            HighestPriorityEvent.StatusId != Status.FireAlarm && HighestPriorityEvent.Priority <= MassNotificationSupervisoryLowPriority && ActiveFunctionZone21DeviceKeys.Count > 0;

                    case MassNotificationMode.FunctionZone:
                        // Zone 20 always requires a reset here, even under a fire alarm; zone 21
                        // and the supervisory statuses count only when the top event is not a fire
                        // alarm.
                        return ActiveFunctionZone20DeviceKeys.Count > 0 || HighestPriorityEvent.StatusId != Status.FireAlarm &&
                            (ActiveFunctionZone21DeviceKeys.Count > 0 || HighestPriorityEvent.StatusId.In(Status.MassNotificationSupervisoryHigh, Status.MassNotificationSupervisoryLow));
                }

                return false;
            }
        }

        public void Dispose()
        {
            EventSubscription?.Dispose();
        }

        private void OnEventUpdate(IEvent e)
        {
            // Kept so that a change of top event raises the change events even when no zone key
            // changes.
            var previousPriorityEvent = HighestPriorityEvent;
            HighestPriorityEvent = null; // Cleared to modify the list below

            // (Un)acknowledged and non-sounding events don't have a known priority in-code since they depend on the system mode
            var events = MatrixDataCache.Events.ToList();
            var unacknowledgedEvent = events.FirstOrDefault(ee => !ee.IsClientAcknowledged);
            var acknowledgedEvent = events.FirstOrDefault(ee => ee.IsClientAcknowledged);

            if (unacknowledgedEvent == null)
            {
                HighestPriorityEvent = acknowledgedEvent;
            }
            else if (acknowledgedEvent == null)
            {
                HighestPriorityEvent = unacknowledgedEvent;
            }
            else
            {
                // A lower number means higher priority here. On a tie the unacknowledged event
                // wins.
                HighestPriorityEvent = GetUnadjustedPriority(acknowledgedEvent.StatusId) < GetUnadjustedPriority(unacknowledgedEvent.StatusId)
                    ? acknowledgedEvent : unacknowledgedEvent;
            }

            // Reference comparison: the same event object counts as unchanged even if its state
            // changed.
            var isAlarmStatusChanged = HighestPriorityEvent != previousPriorityEvent;

            // Only ZoneOn events from network type 17 feed the function zone sets.
            if (e.Network.NetworkType.Id == 17 && e.StatusId == Status.ZoneOn)
            {
                HashSet<string> deviceKeys = null;
                if (e.Device.Address == "F-Zn0020") // 20 = CP/ACIN Reset
                {
                    deviceKeys = ActiveFunctionZone20DeviceKeys;
                }
                else if (e.Device.Address == "F-Zn0021") // 21 = CP/AUX4 Circuit Activate
                {
                    deviceKeys = ActiveFunctionZone21DeviceKeys;
                }

                if (deviceKeys != null)
                {
                    // A deleted or restored-to-normal event removes the device; Add and Remove
                    // return false for duplicates, so repeats raise no change.
                    if (e.IsDeleted || !e.IsOffnormal)
                    {
                        isAlarmStatusChanged |= deviceKeys.Remove(e.Device.Key);
                    }
                    else
                    {
                        isAlarmStatusChanged |= deviceKeys.Add(e.Device.Key);
                    }
                }
            }

            if (isAlarmStatusChanged)
            {
                IsMassNotificationResetRequiredChange?.Invoke(this, EventArgs.Empty);
                IsFireProtectionSuppressedChange?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Uses the override for the current system mode when one exists, else the status's base
        /// priority.
        /// </summary>
        private int GetUnadjustedPriority(int statusNum)
        {
            var status = MstStatDb.GetStatus(statusNum);
            var statusOverride = MstStatDb.GetStatusOverrides()
                .FirstOrDefault(so => so.StatusId == statusNum && so.SystemModeId == (int)SystemConfiguration.SystemMode);
            return statusOverride?.Priority ?? status.Priority;
        }
    }
}
