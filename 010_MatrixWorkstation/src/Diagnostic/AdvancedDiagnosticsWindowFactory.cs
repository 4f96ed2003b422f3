/*
 * Builds the diagnostics window on demand. Every Create pairs a new window with a new view model
 * over the same injected diagnostics service and message dialog, so no challenge or typed response
 * carries over from one opening to the next.
 */
using System.Windows;
using Matrix.Common;

namespace Matrix.Workstation.Diagnostic
{
    internal sealed class AdvancedDiagnosticsWindowFactory : IFactory<Window>
    {
        public AdvancedDiagnosticsWindowFactory(IDiagnostics diagnostics, IMessageDialog dialog)
        {
            Diagnostics = diagnostics;
            Dialog = dialog;
        }

        private IDiagnostics Diagnostics { get; }

        private IMessageDialog Dialog { get; }

        public Window Create()
        {
            return new AdvancedDiagnosticsWindow(new AdvancedDiagnosticsWindowViewModel(Diagnostics, Dialog));
        }
    }
}
