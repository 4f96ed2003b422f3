/*
 * Indicator that is always active and shows the DCC control service's current state. It raises a
 * ControlState property change whenever the service reports one, so bindings re-read the state.
 */
using System.ComponentModel;
using System.Windows;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Ulc
{
    internal sealed class DccControlIndicatorViewModel : IndicatorViewModel
    {
        public DccControlIndicatorViewModel(DccControlService dccControlService)
        {
            DccControlService = dccControlService;
            DccControlService.ControlStateChanged += (sender, e) =>
            {
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ControlState)));
            };

            IsActive = true;
        }

        private DccControlService DccControlService { get; }

        public DccControlState ControlState => DccControlService.ControlState;
    }
}
