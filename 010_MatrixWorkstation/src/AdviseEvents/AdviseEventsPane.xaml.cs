/*
 * Hosts the advise-events view; the view model is set as DataContext before the XAML content is
 * built.
 */
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.AdviseEvents
{
    internal sealed partial class AdviseEventsPane
    {
        public AdviseEventsPane(AdviseEventsPaneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
