/*
 * Node migration dialog owned by the application's main window and closed when its view model
 * raises Close.
 */
using Matrix.ConfigurationTool.ViewModels;
using System.Windows;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class NodeMigrationWindow
    {
        internal NodeMigrationWindow(NodeMigrationViewModel viewModel)
        {
            // Setting Owner keeps the dialog above the main window and minimizes it along with it.
            Owner = Application.Current.MainWindow;
            DataContext = viewModel;
            viewModel.Close += (sender, e) => Close();
            InitializeComponent();
        }
    }
}
