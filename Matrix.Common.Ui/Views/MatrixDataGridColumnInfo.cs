using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Prism.Mvvm;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// A column that a view model describes for a data grid: its header, size, visibility and sort
    /// direction. Changes reach the MatrixDataGrid column made from it, and a resize by the user
    /// comes back to Width.
    /// </summary>
    public class MatrixDataGridColumnInfo : BindableBase
    {
        private DataGridLength _width = DataGridLength.Auto;
        private Visibility _visibility = Visibility.Visible;
        private ListSortDirection? _sortDirection;

        public string Header { get; set; }

        public DataGridLength Width
        {
            get => _width;
            set => SetProperty(ref _width, value);
        }

        public double MinWidth { get; set; }

        public double MaxWidth { get; set; } = double.PositiveInfinity;

        public Visibility Visibility
        {
            get => _visibility;
            set => SetProperty(ref _visibility, value);
        }

        /// <summary>
        /// Shown on the header; the view model does the sorting.
        /// </summary>
        public ListSortDirection? SortDirection
        {
            get => _sortDirection;
            set => SetProperty(ref _sortDirection, value);
        }

        public string SortMemberPath { get; set; }

        /// <summary>
        /// The grid column for this info, its cells made for the grid.
        /// </summary>
        internal DataGridColumn CreateColumn(FrameworkElement grid)
        {
            var column = CreateCellColumn(grid);
            column.Header = Header;
            column.MinWidth = MinWidth;
            column.MaxWidth = MaxWidth;
            column.SortMemberPath = SortMemberPath;
            BindingOperations.SetBinding(column, DataGridColumn.WidthProperty, new Binding(nameof(Width)) { Source = this, Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, new Binding(nameof(Visibility)) { Source = this });
            BindingOperations.SetBinding(column, DataGridColumn.SortDirectionProperty, new Binding(nameof(SortDirection)) { Source = this });
            return column;
        }

        protected virtual DataGridColumn CreateCellColumn(FrameworkElement grid) => new DataGridTextColumn();
    }

    /// <summary>
    /// A column whose cells show the row's value at BindingPath as text.
    /// </summary>
    public class MatrixDataGridTextColumnInfo : MatrixDataGridColumnInfo
    {
        public string BindingPath { get; set; }

        protected override DataGridColumn CreateCellColumn(FrameworkElement grid) =>
            new DataGridTextColumn { Binding = new Binding(BindingPath) { Mode = BindingMode.OneWay }, IsReadOnly = true };
    }

    /// <summary>
    /// A column whose cells show the data template of the grid's resources named CellTemplateName.
    /// </summary>
    public class MatrixDataGridTemplateColumnInfo : MatrixDataGridColumnInfo
    {
        public string CellTemplateName { get; set; }

        protected override DataGridColumn CreateCellColumn(FrameworkElement grid) =>
            new DataGridTemplateColumn { CellTemplate = (DataTemplate)grid.FindResource(CellTemplateName) };
    }

    /// <summary>
    /// A template column whose cells show the value at TemplateBindingPath of their row.
    /// </summary>
    public class MatrixDataGridTemplateBoundColumnInfo : MatrixDataGridTemplateColumnInfo
    {
        public string TemplateBindingPath { get; set; }
    }
}
