/*
 * Indicator that is active while the alarm-canceled monitor reports any active event. It reads the
 * monitor once at construction and again on each change notification.
 */
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Ulc
{
    internal sealed class AlarmSignalsCanceledIndicatorViewModel : IndicatorViewModel
    {
        public AlarmSignalsCanceledIndicatorViewModel(AlarmCanceledMonitor alarmCanceledMonitor)
        {
            AlarmCanceledMonitor = alarmCanceledMonitor;
            AlarmCanceledMonitor.HasAlarmCanceledChanged += (sender, e) => UpdateIsActive();
            UpdateIsActive();
        }

        private AlarmCanceledMonitor AlarmCanceledMonitor { get; }

        private void UpdateIsActive()
        {
            IsActive = AlarmCanceledMonitor.HasAlarmCanceled;
        }
    }
}
