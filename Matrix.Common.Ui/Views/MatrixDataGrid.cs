using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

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
                Columns.Add(columnInfo.CreateColumn(this));
        }
    }
}
