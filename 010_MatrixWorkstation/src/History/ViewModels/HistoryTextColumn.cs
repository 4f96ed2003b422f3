/*
 * Describes a text grid column tied to a database field. Its property name is its binding path,
 * which Load sets from the field-to-property map.
 */
using System.Windows;
using Matrix.Common.Ui.Views;

namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class HistoryTextColumn : MatrixDataGridTextColumnInfo, IHistoryColumnViewModel
    {
        public HistoryTextColumn(string dbField)
        {
            DbField = dbField;
        }

        public string DbField { get; }
        public string PropertyName => BindingPath;
        string IHistoryColumnViewModel.Header => Header;
        Visibility IHistoryColumnViewModel.Visibility => Visibility;
    }
}
