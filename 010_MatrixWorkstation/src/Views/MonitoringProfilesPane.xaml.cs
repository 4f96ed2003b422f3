/*
 * Binds the monitoring profiles view model to its pane as the data context.
 */
using Infragistics.Windows.DockManager;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    public sealed partial class MonitoringProfilesPane
    {
        internal MonitoringProfilesPane(MonitoringProfilesPaneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
