/*
 * Code-behind for the time filter window. It binds the view model and closes the window when it
 * raises Exit.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using Matrix.Workstation.History.ViewModels;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class HistoryTimeFilterWindow
    {
        internal HistoryTimeFilterWindow(HistoryTimeFilterWindowViewModel viewModel)
        {
            DataContext = viewModel;
            viewModel.Exit += (sender, e) => Close();
            InitializeComponent();
        }
    }
}
