/*
 * Hosts the macro pane view and sets its view model as DataContext before loading the markup.
 */
using Infragistics.Windows.DockManager;

namespace Matrix.Workstation.Commands
{
    public sealed partial class MacroPane : ContentPane
    {
        internal MacroPane(MacroPaneViewModel viewModel)
        {
            DataContext = viewModel;

            InitializeComponent();
        }
    }
}
