/*
 * Window code-behind that binds a HistoryColumnsWindowViewModel and closes itself when the view
 * model raises Exit. DataContext is set before InitializeComponent, so bindings find the view
 * model while the XAML loads.
 */
using Matrix.Workstation.History.ViewModels;
using System.Windows;

namespace Matrix.Workstation.History.Views
{
    /// <summary>
    /// Interaction logic for HistoryColumnsWindow.xaml
    /// </summary>
    public sealed partial class HistoryColumnsWindow : Window
    {
        internal HistoryColumnsWindow(HistoryColumnsWindowViewModel viewModel)
        {
            this.DataContext = viewModel;
            viewModel.Exit += (sender, e) => this.Close();
            this.InitializeComponent();
        }
    }
}
