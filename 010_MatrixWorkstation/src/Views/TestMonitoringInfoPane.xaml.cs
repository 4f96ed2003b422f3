/*
 * Tab item whose constructor sets the given TestMonitoringEventsPaneViewModel as DataContext and
 * then builds the layout declared in XAML.
 */
using Infragistics.Windows.Controls;

using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    /// <summary>
    /// Interaction logic for TestMonitoringEventsPane.xaml
    /// </summary>
    public sealed partial class TestMonitoringEventsPane : TabItemEx
    {
        internal TestMonitoringEventsPane(TestMonitoringEventsPaneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
