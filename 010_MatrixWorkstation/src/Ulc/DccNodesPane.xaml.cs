/*
 * Dockable pane whose DataContext is set to its view model before InitializeComponent runs.
 */
using System.Windows;
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.Ulc
{
    /// <summary>
    /// Interaction logic for DccNodesPane
    /// </summary>
    public sealed partial class DccNodesPane : ContentPane
    {
        internal DccNodesPane( DccNodesPaneViewModel viewModel )
        {
            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
