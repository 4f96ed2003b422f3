/*
 * Screen selection dialog owned by the main window; its view model's Exit event closes it, and the
 * DataContext is set before the XAML loads.
 */
using Matrix.ConfigurationTool.ViewModels;
using System.Windows;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class ScreenSelectionWindow 
    {
        internal ScreenSelectionWindow(ScreenSelectionWindowViewModel viewModel)
        {
            Owner = Application.Current.MainWindow;
            DataContext = viewModel;
            viewModel.Exit += (sender, e) => Close();
            InitializeComponent();
        }
    }
}
