/*
 * Dialog listing unmigrated devices, owned by the main window and closed when its view model
 * raises Close; the DataContext is set before InitializeComponent.
 */
using Matrix.ConfigurationTool.ViewModels;
using System.Windows;

namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class UnmigratedDevicesWindow
    {
        internal UnmigratedDevicesWindow(UnmigratedDevicesViewModel viewModel)
        {
            Owner = Application.Current.MainWindow;
            DataContext = viewModel;
            viewModel.Close += (sender, e) => Close();
            InitializeComponent();
        }
    }
}
