/*
 * Menu entry for leaving advanced diagnostics. It shows itself only while the diagnostics service
 * reports enabled, and when run it asks the user to confirm before calling Exit on that shared
 * service.
 */
using System;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.Diagnostic
{
    using Matrix.Workstation.ViewModels;

    internal sealed class AdvancedDiagnosticsExitMenuItem : MenuItemViewModel
    {
        public AdvancedDiagnosticsExitMenuItem(IDiagnostics diagnostics, IPromptDialog dialog) : base("Exit".TranslateUi())
        {
            Diagnostics = diagnostics;
            Dialog = dialog;
			
            // Each state the service pushes, including the current one, sets visibility, so the
            // entry hides again once Exit reports disabled.
            Diagnostics.IsEnabled.Subscribe(isDiagnosticsEnabled =>
            {
                IsVisible = isDiagnosticsEnabled;
            });
            
        }

        private IDiagnostics Diagnostics { get; }

        private IPromptDialog Dialog { get; }

        protected override void Execute()
        {
            if (Dialog.OpenPrompt("Are you sure you want to exit?".Translate(), "Advanced Diagnostics".Translate()))
            {
                Diagnostics.Exit();
            }
        }
    }
}
