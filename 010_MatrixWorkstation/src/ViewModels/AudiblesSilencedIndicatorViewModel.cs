/*
 * A button view model that opens the "AudiblesSilenced" view in the modular view when executed. It
 * recomputes its state whenever the silence monitor's events or the view permission change.
 */
using System.Windows;
using Matrix.Common;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class AudiblesSilencedIndicatorViewModel : CommandButtonViewModel
    {
        public AudiblesSilencedIndicatorViewModel(ModularView modularView, SilenceEventMonitor silenceEventMonitor, SilencedPanelViewPermission viewPermission)
        {
            ModularView = modularView;
            SilenceEventMonitor = silenceEventMonitor;
            ViewPermission = viewPermission;

            SilenceEventMonitor.SilencedEventsChanged += (sender, e) => Update();
            ViewPermission.CanOpenChanged += (sender, e) => Update();

            // Runs once here so the initial state matches the monitor and the permission before
            // any change event fires.
            Update();
        }

        private ModularView ModularView { get; }

        private SilenceEventMonitor SilenceEventMonitor { get; }

        private SilencedPanelViewPermission ViewPermission { get; }

        private void Update()
        {
            IsEnabled = ViewPermission.CanOpen;
            // IsEnabled is set at once, while IsApplicable is assigned inside the action handed to
            // InvokeUiIdle on the current application.
            System.Windows.Application.Current.InvokeUiIdle(() => IsApplicable = SilenceEventMonitor.HasSilencedEvents);
        }

        protected override void Execute()
        {
            ModularView.AddOrShow("AudiblesSilenced");
        }
    }
}
