using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Matrix.Workstation.ViewModels;
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.Panes
{
    public sealed partial class AcknowledgedEventsPane : ContentPane
    {
        /// <summary>
        /// Takes the view model it is bound to; the DataContext is set before InitializeComponent
        /// so bindings resolve against it from the first pass.
        /// </summary>
        internal AcknowledgedEventsPane(AcknowledgedEventsPaneViewModel viewModel)
        {
            // Set the DataContext
            DataContext = viewModel;

            // Initialize the component
            InitializeComponent();

            // The CollectionViewSource has no view until the pane is loaded, so the priority sort
            // is attached here rather than in the constructor.
            Loaded += (sender, e) =>
            {
                // Get the EventCollection CollectionViewSource
                if ((Resources["EventCollection"] as CollectionViewSource)?.View is ListCollectionView collectionView)
                {
                    // Set the sort
                    collectionView.CustomSort = new EventsPaneEventViewModelPriorityComparer();
                }
            };
        }

        /// <summary>
        /// Callback for reordering the columns.  Ensures the device column is always first
        /// </summary>
        /// <param name="sender">The object that is calling this handler</param>
        /// <param name="e">The event arguments</param>
        private void OnColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            // The column at collection index 0 is the device column; it is pinned back to display
            // position 0 whatever position it was dragged to.
            if (((DataGrid)sender).Columns.IndexOf(e.Column) == 0)
            {
                e.Column.DisplayIndex = 0;
                return;
            }

            // Any other column is clamped to position 1 or later so it can never take the first
            // slot. Example: a column dropped at 0 ends at 1.
            e.Column.DisplayIndex = Math.Max(1, e.Column.DisplayIndex);
        }

        /// <summary>
        /// Callback for mouse double click event on a data grid row.
        /// </summary>
        /// <param name="sender">The object that is calling this handler.</param>
        /// <param name="e">The event arguments.</param>
        private void OnRowMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Get the DataContext
            (((sender as FrameworkElement)?.DataContext) as EventsPaneEventViewModel)?.ShowFloorplanCommand.Execute(null);
        }

        /// <summary>
        /// Callback for mouse left button up on a data grid row.
        /// </summary>
        /// <param name="sender">The object that is calling this handler.</param>
        /// <param name="e">The event arguments.</param>
        private void OnRowMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Get the DataGridRow
            var dataGridRow = (DataGridRow)sender;

            // Check to see if the row is selected
            if (dataGridRow.IsSelected)
            {
                // Get the DataContext
                (dataGridRow.DataContext as EventsPaneEventViewModel)?.ShowDeviceDetailsCommand.Execute(null);
            }
        }
    }
}
