/*
 * Networks tree window: its view model is the DataContext, and its selection handler scrolls the
 * newly selected tree node into view.
 */
using Matrix.ConfigurationTool.ViewModels;
using System.Windows;
using System.Windows.Controls;


namespace Matrix.ConfigurationTool.Views
{
    public sealed partial class NetworksWindow
    {
        internal NetworksWindow(NetworksViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        private void OnSelected(object sender, RoutedEventArgs e)
        {
            // Handles only TreeViewItem senders; the event can come from other elements, which are
            // ignored.
            if (sender is TreeViewItem item)
            {
                item.BringIntoView();
            }
        }

        private void OnUnselected(object sender, RoutedEventArgs e)
        {
        }
    }
}
