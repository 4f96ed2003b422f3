/*
 * Shows the monitoring profiles editor; its view model is set as DataContext before the XAML and
 * its bindings load.
 */
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class MonitoringProfilesWindow
    {
        internal MonitoringProfilesWindow(MonitoringProfilesViewModel  viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
