/*
 * Docking pane whose constructor sets the supplied configuration view model as DataContext before
 * InitializeComponent loads the XAML, so bindings resolve against that view model.
 */
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DockManager;
using Matrix.Common.Ui;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    /// <summary>
    /// Interaction logic for TestMonitoringConfiguration.xaml
    /// </summary>
    public partial class TestMonitoringConfiguration : ContentPane
    {
        internal TestMonitoringConfiguration(TestMonitoringConfigurationPaneViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
