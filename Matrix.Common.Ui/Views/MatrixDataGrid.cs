using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// A data grid whose columns are made from ColumnDefinitions, in their order, and remade when
    /// the list or its contents change.
    /// </summary>
    public class MatrixDataGrid : DataGrid
    {
        public static readonly DependencyProperty ColumnDefinitionsProperty = DependencyProperty.Register(nameof(ColumnDefinitions),
            typeof(IList<MatrixDataGridColumnInfo>), typeof(MatrixDataGrid), new PropertyMetadata(OnColumnDefinitionsChanged));

        public MatrixDataGrid()
        {
            AutoGenerateColumns = false;
        }

        public IList<MatrixDataGridColumnInfo> ColumnDefinitions
        {
            get => (IList<MatrixDataGridColumnInfo>)GetValue(ColumnDefinitionsProperty);
            set => SetValue(ColumnDefinitionsProperty, value);
        }

        private static void OnColumnDefinitionsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var grid = (MatrixDataGrid)d;
            if (e.OldValue is INotifyCollectionChanged oldList)
                oldList.CollectionChanged -= grid.OnColumnDefinitionsCollectionChanged;
            if (e.NewValue is INotifyCollectionChanged newList)
                newList.CollectionChanged += grid.OnColumnDefinitionsCollectionChanged;
            grid.MakeColumns();
        }

        private void OnColumnDefinitionsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => MakeColumns();

        private void MakeColumns()
        {
            Columns.Clear();
            if (ColumnDefinitions == null)
                return;
            foreach (var columnInfo in ColumnDefinitions)
                Columns.Add(CreateColumn(columnInfo));
        }

        /// <summary>
        /// The column for the info: its cells show the row's value at BindingPath as text, or the
        /// data template of the resources named CellTemplateName. Its width, visibility and sort
        /// direction follow the info, and a resize by the user comes back to it.
        /// </summary>
        private DataGridColumn CreateColumn(MatrixDataGridColumnInfo columnInfo)
        {
            DataGridColumn column;
            if (columnInfo is MatrixDataGridTemplateColumnInfo templateColumnInfo)
                column = new DataGridTemplateColumn { CellTemplate = (DataTemplate)FindResource(templateColumnInfo.CellTemplateName) };
            else
                column = new DataGridTextColumn { Binding = new Binding((columnInfo as MatrixDataGridTextColumnInfo)?.BindingPath) { Mode = BindingMode.OneWay } };
            column.Header = columnInfo.Header;
            column.MinWidth = columnInfo.MinWidth;
            column.MaxWidth = columnInfo.MaxWidth;
            column.SortMemberPath = columnInfo.SortMemberPath;
            DataGridColumnEx.SetColumnInfo(column, columnInfo);
            BindingOperations.SetBinding(column, DataGridColumn.WidthProperty, new Binding(nameof(columnInfo.Width)) { Source = columnInfo, Mode = BindingMode.TwoWay });
            BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, new Binding(nameof(columnInfo.Visibility)) { Source = columnInfo });
            BindingOperations.SetBinding(column, DataGridColumn.SortDirectionProperty, new Binding(nameof(columnInfo.SortDirection)) { Source = columnInfo });
            return column;
        }
    }
}
