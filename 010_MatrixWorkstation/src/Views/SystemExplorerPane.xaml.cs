using System.Windows.Controls;
using Infragistics.Windows.DockManager;
using Matrix.Common;
using Matrix.Common.Ui.Views;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Views
{
    public sealed partial class SystemExplorerPane
    {
        /// <summary>
        /// The view model is set before the markup is built so bindings resolve against it.
        /// </summary>
        internal SystemExplorerPane(SystemExplorerPaneViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// A double-click on a device row focuses the device, as the pane's show command does.
        /// </summary>
        private void OnDeviceRowMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (DataContext as SystemExplorerPaneViewModel)?.ShowDeviceCommand.Execute(((DataGridRow)sender).DataContext as SystemExplorerDeviceViewModel);
        }
    }
}
