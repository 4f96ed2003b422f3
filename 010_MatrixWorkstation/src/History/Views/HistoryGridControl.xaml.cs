/*
 * Code-behind for the history grid. Scrolling tells the view model which rows are visible so it
 * can fill just that window. A right-click moves focus to the cell under the pointer. Header
 * clicks sort through the view model, and the grid's own sorting is cancelled so only that one
 * ordering applies.
 */
using Matrix.Common.Ui.Views;
using Matrix.Workstation.History.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class HistoryGridControl
    {
        public HistoryGridControl()
        {
            InitializeComponent();
            // AddHandler is used because ScrollChanged comes from the ScrollViewer inside the
            // template and reaches the grid as a routed event.
            this.HistoryRecordEventDataGrid.AddHandler(ScrollViewer.ScrollChangedEvent, new RoutedEventHandler(this.OnScrollChange));
        }

        private void OnScrollChange(object sender, RoutedEventArgs e)
        {
            var originalSource = e.OriginalSource as ScrollViewer;
            if (originalSource != null)
            {
                var viewModel = this.DataContext as HistoryGridControlViewModel;
                if (viewModel != null)
                {
                    // With item-based scrolling the offset and height count rows: an offset of 40
                    // with 25 visible rows gives the range 40 to 65.
                    var startRange = (int)originalSource.VerticalOffset;
                    if (viewModel.HistoryRecords != null)
                    {
                        viewModel.HistoryRecords.Range = new Common.Range<int>(startRange, (int)originalSource.ViewportHeight + startRange);
                    }
                }
            }
        }

        private void HistoryRecordEventDataGrid_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var depObj = e.OriginalSource as DependencyObject;

            // Climbs from the clicked element until a cell or header is reached, so a click on a
            // header focuses nothing.
            while ((depObj != null) && !(depObj is DataGridCell || depObj is DataGridColumnHeader))
            {
                depObj = VisualTreeHelper.GetParent(depObj);
            }

            if (depObj is DataGridCell)
            {
                var cell = (depObj as DataGridCell);
                // The event is left unhandled, so the right-click still routes on after focus
                // moves.
                cell.Focus();
            }
        }

        private void OnHeaderClick(object sender, RoutedEventArgs e)
        {
            var columnHeader = sender as DataGridColumnHeader;
            var dataGrid = columnHeader?.FindVisualParent<MatrixDataGrid>();
            // Column is null when no MatrixDataGrid is found above the header, and Sort then
            // receives null.
            Common.Ui.Views.MatrixDataGridColumnInfo column = dataGrid?.ColumnDefinitions[columnHeader.Column.DisplayIndex];

            (DataContext as HistoryGridControlViewModel)?.Sort(column);
            // Marked handled so the click does not go on to trigger the header's default
            // behaviour.
            e.Handled = true;
        }

        private void OnSorting(object sender, DataGridSortingEventArgs e)
        {
            // Handling Sorting stops the DataGrid from sorting its own view, which would fight the
            // view model's order.
            e.Handled = true;
        }
    }
}
