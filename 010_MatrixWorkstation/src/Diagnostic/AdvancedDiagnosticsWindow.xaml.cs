/*
 * Code-behind for the diagnostics window; the view model becomes DataContext before
 * InitializeComponent, so the markup's bindings have their source as it loads.
 */
using System.Windows;

namespace Matrix.Workstation.Diagnostic
{
    internal sealed partial class AdvancedDiagnosticsWindow
    {
        public AdvancedDiagnosticsWindow(AdvancedDiagnosticsWindowViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }
    }
}
