using System;
using Matrix.Common;
using Matrix.Workstation.Diagnostic;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// A menu item that opens a pane when called with its Execute method. The visibility of the menu item depends on the diagnostic values
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    /// <seealso cref="MenuItemViewModel"/>
    internal sealed class ClientDebugMenuItem : MenuItemViewModel
    {
        /// <summary>
        /// Visibility follows the diagnostics switch for the life of the item; the subscription is
        /// never disposed.
        /// </summary>
        public ClientDebugMenuItem(ModularView modularView, IDiagnostics diagnostics)
            : base("Show Client Form".TranslateUi())
        {
            ModularView = modularView;
            Diagnostics = diagnostics;

            Diagnostics.IsEnabled.Subscribe(UpdateIsVisible);
        }

        private ModularView ModularView { get; }

        private IDiagnostics Diagnostics { get; }

        /// <summary>
        /// Raises the click event for the menu.
        /// </summary>
        protected override void Execute()
        {
            // Opens the pane registered as "ClientDebugger", or brings it forward if already open.
            ModularView.AddOrShow("ClientDebugger");
        }

        private void UpdateIsVisible(bool isEnabled)
        {
            IsVisible = isEnabled;
        }
    }
}
