/*
 * Turns a DataGrid cell into a Visibility for its filter control. It climbs from the cell's
 * content to the enclosing MatrixDataGrid and takes that column's definition. It reads the
 * definition's property name and finds that property's type on HistoryRecordViewModel by
 * reflection. The control is shown only when the converter parameter contains the keyword for that
 * type, so a parameter of "int,bool" shows filters for int and bool columns. Any failure along the
 * way, and any other property type, yields Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Matrix.Common.Ui.Views;
using Matrix.Workstation.History.ViewModels;
using Prism.Events;

namespace Matrix.Workstation.History.Views
{
    internal sealed class ColumnFilterVisibilityConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type type, object parameter, CultureInfo __)
        {
            try
            {
                var cellInfo = value as DataGridCellInfo?;
                var column = cellInfo.HasValue ? GetColumnInfo(cellInfo.Value) : null;
                if (column == null)
                    return Visibility.Collapsed;

                // A definition that is not an IHistoryColumnViewModel throws here and ends up
                // Collapsed through the catch.
                var propertyName = ((IHistoryColumnViewModel)column).PropertyName;
                // A property name that matches nothing gives a null type, which fails every branch
                // below and reaches the final Collapsed.
                var propertyType = typeof(Database.HistoryRecordViewModel).GetProperty(propertyName)?.PropertyType;
                // Lower-cased so the keyword match ignores case; with a null parameter nothing
                // matches.
                var columnFilter = (parameter?.ToString() ?? string.Empty).ToLowerInvariant();

                // The checks compare exact types, so a property of type int? or long matches none
                // of them and is collapsed.
                if (propertyType == typeof(int))
                    return ToVisibility(columnFilter.Contains("int"));
                else if (propertyType == typeof(bool))
                    return ToVisibility(columnFilter.Contains("bool"));
                else if (propertyType == typeof(string))
                    return ToVisibility(columnFilter.Contains("string"));
                else if (propertyType == typeof(DateTime))
                    return ToVisibility(columnFilter.Contains("datetime"));
            }
            catch
            {
                return Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        #region Helpers

        /// <summary>
        /// Returns the column definition for a cell, or null when the cell is not yet realised or
        /// no MatrixDataGrid is found above it.
        /// </summary>
        private static MatrixDataGridColumnInfo GetColumnInfo(DataGridCellInfo cellInfo)
        {
            var cellContent = cellInfo.Column.GetCellContent(cellInfo.Item) as FrameworkElement;
            if (cellContent == null)
                return null;

            // Starts from the content's parent and walks visual parents until the grid is reached
            // or the tree runs out.
            var grid = VisualTreeHelper.GetParent(cellContent.Parent);
            while (grid != null && !(grid is MatrixDataGrid))
            {
                grid = VisualTreeHelper.GetParent(grid);
            }

            var dataGrid = grid as MatrixDataGrid;
            // The index is the column's current display position, so ColumnDefinitions is read by
            // that position.
            return dataGrid?.ColumnDefinitions[cellInfo.Column.DisplayIndex];
        }

        private static Visibility ToVisibility(bool value)
        {
            return value ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion Helpers
    }
}
