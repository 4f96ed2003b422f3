using System.Windows.Controls;

namespace Matrix.Common.Ui.Views
{
    /// <summary>
    /// A column that a view model describes for a data grid: its size.
    /// </summary>
    public class MatrixDataGridColumnInfo
    {
        public DataGridLength Width { get; set; } = DataGridLength.Auto;

        public double MinWidth { get; set; }

        public double MaxWidth { get; set; } = double.PositiveInfinity;
    }

    /// <summary>
    /// A column whose cells show the data template of the grid's resources named CellTemplateName.
    /// </summary>
    public class MatrixDataGridTemplateColumnInfo : MatrixDataGridColumnInfo
    {
        public string CellTemplateName { get; set; }
    }

    /// <summary>
    /// A template column whose cells show the value at TemplateBindingPath of their row.
    /// </summary>
    public class MatrixDataGridTemplateBoundColumnInfo : MatrixDataGridTemplateColumnInfo
    {
        public string TemplateBindingPath { get; set; }
    }
}
