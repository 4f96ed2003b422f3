/*
 * Describes a history column by its database field, its bound property, its header text and its
 * WPF visibility.
 */
using System.Windows;

namespace Matrix.Workstation.History.ViewModels
{
    internal interface IHistoryColumnViewModel
    {
        string DbField { get; }
        string PropertyName { get; }
        string Header { get; }
        Visibility Visibility { get; }
    }
}
