/*
 * Code-behind for the explorer pane that binds it to its view model and turns a right-click on a
 * tree item into a change of the view model's context object.
 */
using System.Windows;
using System.Windows.Input;

namespace Matrix.Workstation.IxdaRen
{
    public sealed partial class IxdaRenExplorerPane
    {
        internal IxdaRenExplorerPane(IxdaRenExplorerPaneViewModel paneViewModel)
        {
            // Set before InitializeComponent so bindings created while loading already see the
            // view model.
            DataContext = paneViewModel;

            InitializeComponent();
        }

        private void TreeViewItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            IxdaRenExplorerPaneViewModel viewModel = (IxdaRenExplorerPaneViewModel)DataContext;

            viewModel.ChangeContextObjectCommand.Execute(((FrameworkElement)sender).DataContext);

            // Handling the bubbling event stops elements further up the route from acting on it
            // again with their own data.
            e.Handled = true;
        }
    }
}
