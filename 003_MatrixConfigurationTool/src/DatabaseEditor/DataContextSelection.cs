/*
 * Immutable snapshot of one grid cell: its row and column indices, two data contexts (the second
 * tied to the column), and whether the cell had focus when captured.
 */
namespace Matrix.ConfigurationTool.DatabaseEditor
{
    internal sealed class DataContextSelection
    {
        /// <summary>
        /// Values are stored as given, with no range or null checks.
        /// </summary>
        public DataContextSelection(object dataContext, object columnDataContext, int column, int row, bool isFocused)
        {
            this.DataContext = dataContext;
            this.ColumnDataContext = columnDataContext;
            this.Column = column;
            this.Row = row;
            this.IsFocused = isFocused;
        }

        public object DataContext { get; }

        public object ColumnDataContext { get; }

        public int Column { get; }

        public int Row { get; }

        public bool IsFocused { get; }
    }
}
