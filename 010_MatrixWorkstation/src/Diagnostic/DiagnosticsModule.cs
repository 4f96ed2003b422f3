/*
 * Wires up the diagnostics feature when the module initializes. It creates the diagnostics
 * service, attaches the history logger, and registers the two menu entries that open and exit
 * diagnostics. Every disposable it creates goes into one list, and Dispose releases them newest
 * first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Workstation.History;

namespace Matrix.Workstation.Diagnostic
{
    /// <summary>
    /// Represents the advanced diagnostics plugin wrapper and utilities
    /// </summary>
    internal sealed class DiagnosticsModule : IModule
    {
        private ICollection<IDisposable> Disposables { get; } = new List<IDisposable>();

        public DiagnosticsModule(ModularizationModule modularization, HistoryModule history)
        {
            Modularization = modularization;
            History = history;
        }

        private ModularizationModule Modularization { get; }

        private HistoryModule History { get; }

        public IDiagnostics Diagnostics { get; private set; }

        void IModule.Initialize()
        {
            Diagnostics = new Diagnostics();
            // The cast relies on the concrete Diagnostics type implementing IDisposable; disposing
            // it stops its hourly poller.
            Disposables.Add((IDisposable)Diagnostics);

            Disposables.Add(DiagnosticsLogger.Initialize(Diagnostics, History.HistoryWriter));

            var windowFactory = new AdvancedDiagnosticsWindowFactory(Diagnostics, Modularization.DialogService);

            Modularization.ViewModelLocator.Register(new AdvancedDiagnosticsMenuItem(windowFactory));

            Modularization.ViewModelLocator.Register(new AdvancedDiagnosticsExitMenuItem(Diagnostics, Modularization.DialogService));
        }

        public void Dispose()
        {
            // Reverse order disposes the logger's subscriptions before the service they observe.
            Disposables.Reverse().ForEach(d => d.Dispose());
        }
    }
}
