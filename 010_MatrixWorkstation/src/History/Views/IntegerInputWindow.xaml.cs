/*
 * Hosts the integer input dialog and closes it when either Save or Cancel raises Exit.
 */
using Matrix.Workstation.History.ViewModels;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class IntegerInputWindow
    {
        internal IntegerInputWindow(IntegerInputWindowViewModel viewModel)
        {
            DataContext = viewModel;
            viewModel.Exit += (sender, e) => Close();
            InitializeComponent();
        }
    }
}
