/*
 * Button for the alarm signal cancel service. It is applicable only while a second-stage alarm can
 * be aborted and enabled only while a first-stage alarm exists, and it is refreshed whenever
 * either service flag reports a change.
 */
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Ulc
{
    internal sealed class AlarmSignalCancelCommandViewModel : CommandButtonViewModel
    {
        public AlarmSignalCancelCommandViewModel(AlarmSignalCancelService alarmSignalCancelService)
        {
            AlarmSignalCancelService = alarmSignalCancelService;

            AlarmSignalCancelService.CanAbortSecondStageAlarmChanged += (sender, e) => Update();
            AlarmSignalCancelService.HasFirstStageAlarmChanged += (sender, e) => Update();

            // Sets the starting state, because the handlers only react to later changes.
            Update();
        }

        private AlarmSignalCancelService AlarmSignalCancelService { get; }

        private void Update()
        {
            IsApplicable = AlarmSignalCancelService.CanAbortSecondStageAlarm;
            IsEnabled = AlarmSignalCancelService.HasFirstStageAlarm;
        }

        protected override void Execute()
        {
            AlarmSignalCancelService.Abort();
        }
    }
}
