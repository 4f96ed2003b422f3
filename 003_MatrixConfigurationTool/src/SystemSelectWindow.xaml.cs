/*
 * Shows the system selection window bound to the given view model, and closes itself when the view
 * model raises Exit.
 */
using Matrix.ConfigurationTool.ViewModels;

namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// Interaction logic for SystemSelectWindow.xaml
    /// </summary>
    public partial class SystemSelectWindow
    {
        internal SystemSelectWindow(SystemSelectWindowViewModel viewModel)
        {
            this.DataContext = viewModel;
            viewModel.Exit += (sender, e) => this.Close();
            this.InitializeComponent();
        }
    }
}
