/*
 * Code-behind for the view editor window. It binds the view model, then closes the window whenever
 * the view model raises Exit.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Matrix.Workstation.History.ViewModels;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class HistoryReportViewEditorWindow
    {
        internal HistoryReportViewEditorWindow(HistoryReportViewEditorViewModel viewModel)
        {
            DataContext = viewModel;
            viewModel.Exit += (sender, e) => Close();
            InitializeComponent();
        }
    }
}
