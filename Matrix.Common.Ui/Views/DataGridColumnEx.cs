using System.Windows;
using System.Windows.Controls;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// The column info that a MatrixDataGrid column was made from.
    /// </summary>
    public static class DataGridColumnEx
    {
        public static readonly DependencyProperty ColumnInfoProperty = DependencyProperty.RegisterAttached("ColumnInfo",
            typeof(MatrixDataGridColumnInfo), typeof(DataGridColumnEx));

        public static MatrixDataGridColumnInfo GetColumnInfo(DataGridColumn column) => (MatrixDataGridColumnInfo)column.GetValue(ColumnInfoProperty);

        public static void SetColumnInfo(DataGridColumn column, MatrixDataGridColumnInfo value) => column.SetValue(ColumnInfoProperty, value);
    }
}
