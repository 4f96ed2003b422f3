/*
 * Window code-behind that sets PrintOptionsViewModel as DataContext after InitializeComponent and
 * closes itself when the view model raises Exit.
 */
using Matrix.Workstation.History.ViewModels;
using System.Windows;

namespace Matrix.Workstation.History.Views
{
    /// <summary>
    /// Interaction logic for PrintOptionsWindow.xaml
    /// </summary>
    public sealed partial class PrintOptionsWindow : Window
    {
        internal PrintOptionsWindow(PrintOptionsViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
            viewModel.Exit += (sender, e) => this.Close();
        }
    }
}
