using System;
using Matrix.Workstation.Diagnostic;

namespace Matrix.Workstation.Client
{
    /// <summary>
    /// Provides methods and properties to support viewing client debug information.
    /// </summary>
    /// <threadsafety static="false" instance="false"/>
    /// <seealso cref="ViewPermission"/>
    internal sealed class ClientDebuggerViewPermission : ViewPermission
    {
        public ClientDebuggerViewPermission(IDiagnostics diagnostics)
        {
            Diagnostics = diagnostics;
            Diagnostics.IsEnabled.Subscribe(UpdateProperties);
        }

        private IDiagnostics Diagnostics { get; }

        /// <summary>
        /// Closing is always allowed; opening and viewing follow the diagnostics switch.
        /// </summary>
        private void UpdateProperties(bool isDiagnosticsEnabled)
        {
            CanClose = true;
            CanOpen = isDiagnosticsEnabled;
            CanView = isDiagnosticsEnabled;
        }
    }
}
