/*
 * Describes a grid column drawn from a named cell template that also exposes its database field
 * and bound property, so history filtering, sorting and saving treat it like text columns.
 */
using System.Windows;
using Matrix.Common.Ui.Views;

namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class HistoryTemplateColumn : MatrixDataGridTemplateColumnInfo, IHistoryColumnViewModel
    {
        public HistoryTemplateColumn(string dbField, string propertyName)
        {
            DbField = dbField;
            PropertyName = propertyName;
            SortMemberPath = propertyName;
        }

        public string DbField { get; }
        public string PropertyName { get; }
        string IHistoryColumnViewModel.Header => Header;
        Visibility IHistoryColumnViewModel.Visibility => Visibility;
    }
}
