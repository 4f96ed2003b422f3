/*
 * Indicator that is active while the automatic alarm silence monitor reports any active event. It
 * reads the monitor at construction and again on each change notification.
 */
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Ulc
{
    internal sealed class AudiblesAutomaticSilenceIndicatorViewModel : IndicatorViewModel
    {
        public AudiblesAutomaticSilenceIndicatorViewModel(AutomaticAlarmSilenceMonitor automaticAlarmSilenceMonitor)
        {
            AutomaticAlarmSilenceMonitor = automaticAlarmSilenceMonitor;
            AutomaticAlarmSilenceMonitor.HasAutoSilencedEventsChanged += (sender, e) => UpdateIsActive();
            UpdateIsActive();
        }

        private AutomaticAlarmSilenceMonitor AutomaticAlarmSilenceMonitor { get; }

        private void UpdateIsActive()
        {
            IsActive = AutomaticAlarmSilenceMonitor.HasAutoSilencedEvents;
        }
    }
}
