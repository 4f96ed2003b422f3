/*
 * Builds a filter view model for a DataGrid cell from its record, its column's display index and
 * an optional custom time filter passed as the parameter. Returns null when there is no cell or
 * column.
 */
using Matrix.Workstation.History.Database;
using Matrix.Workstation.History.ViewModels;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Matrix.Workstation.History.Views
{
    internal sealed class DataGridCellValueDataConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type _, object parameter, CultureInfo __)
        {
            var cellInfo = value as DataGridCellInfo?;
            // A non-record item or a parameter of another type becomes null instead of throwing.
            return ((cellInfo.HasValue && cellInfo.Value.Column != null) ? new HistoryColumnFilterViewModel(cellInfo.Value.Item as HistoryRecordViewModel, cellInfo.Value.Column.DisplayIndex, parameter as HistoryColumnCustomTimeFilter?) : null);
        }
    }
}
