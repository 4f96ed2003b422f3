/*
 * Opens device details when the user releases the left button on a selected event row, by running
 * the pane view model's show-details command with that row's event.
 */
using System.Windows.Controls;
using Infragistics.Windows.DockManager;
using System.Windows.Input;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    public sealed partial class EventListPane
    {
        internal EventListPane(EventListPaneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void OnRowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var row = (DataGridRow)sender;
            // Rows that are not selected are ignored.
            if (row.IsSelected)
            {
                // Rows bound to anything other than an event view model do nothing.
                var eventViewModel = row.DataContext as EventListEventViewModel;
                if (eventViewModel != null)
                {
                    (DataContext as EventListPaneViewModel)?.ShowDeviceDetailsCommand.Execute(eventViewModel);
                }
            }
        }
    }
}
