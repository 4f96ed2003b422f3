/*
 * Code-behind for a docking pane that sets the screen tree view model as DataContext before
 * loading its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Matrix.Workstation.ViewModels;
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.Panes
{
    public sealed partial class NavigationPane : ContentPane
    {
        internal NavigationPane(ScreenTreeViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
