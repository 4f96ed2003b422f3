/*
 * Code-behind for the history pane. The view model is set as DataContext before
 * InitializeComponent, so bindings resolve against it from the first load.
 */
using Infragistics.Windows.DockManager;
using Matrix.Common;
using Matrix.Workstation.History.ViewModels;
using Prism.Events;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Matrix.Workstation.History.Views
{
    public sealed partial class HistoryPane
    {
        internal HistoryPane(HistoryPaneViewModel viewModel)
        {
            this.DataContext = viewModel;
            this.InitializeComponent();
        }
    }
}
