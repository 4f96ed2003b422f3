/*
 * Menu entry that opens the advanced diagnostics window: each run asks the injected factory for a
 * fresh window and shows it modally, blocking until the user closes it.
 */
using System.Windows;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Diagnostic
{
    internal sealed class AdvancedDiagnosticsMenuItem : MenuItemViewModel
    {
        public AdvancedDiagnosticsMenuItem(IFactory<Window> windowFactory) : base("Advanced Diagnostics".TranslateUi())
        {
            WindowFactory = windowFactory;
        }

        private IFactory<Window> WindowFactory { get; }

        protected override void Execute()
        {
            WindowFactory.Create().ShowDialog();
        }
    }
}
