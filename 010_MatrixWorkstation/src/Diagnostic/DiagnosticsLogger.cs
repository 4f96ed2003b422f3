/*
 * Writes a history record whenever diagnostics are seen enabled, drawing on two sources. A live
 * subscription logs each enabled value the stream emits, and an hourly poll reads the current
 * value once and logs if it is enabled. Both sources feed the same logging routine, and the
 * returned handle tears down both.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.History;

namespace Matrix.Workstation.Diagnostic
{
    /// <summary>
    /// Logs when the diagnostics are enabled so operators are aware of this happening
    /// </summary>
    internal static class DiagnosticsLogger
    {
        public static IDisposable Initialize(IDiagnostics diagnostics, HistoryWriter historyLogger)
        {
            var disposables = new IDisposable[]
            {
                diagnostics
                    .IsEnabled
                    .Where(enabled => enabled)
                    .Subscribe(_ => LogDiagnosticsEnabled(historyLogger)),

                // it's possible the diagnostics state can change in a different workstation
                // so check it periodically
                TaskHelpers.Poll(() =>
                {
                    // Take(1) reads one value and completes, so each poll logs at most once; with
                    // the shown Diagnostics implementation that value is the replayed current
                    // state, delivered immediately.
                    diagnostics
                        .IsEnabled
                        .Take(1)
                        .Where(enabled => enabled)
                        .Subscribe(_ => LogDiagnosticsEnabled(historyLogger));
                }, (int) TimeSpan.FromHours(1).TotalMilliseconds)
            };

            // Disposing the returned handle disposes the live subscription, then the poller, in
            // array order.
            return Disposable.Create(() => disposables.ForEach(d => d.Dispose()));
        }

        private static void LogDiagnosticsEnabled(HistoryWriter historyLogger)
        {
            // Builds a fixed advisory record attributed to the workstation. Only the three
            // timestamps vary from call to call, all taken from the current clock: two in local
            // time and one in UTC.
            historyLogger.Write(new HistoryRecord(DateTime.Now,
                DateTime.Now,
                DateTime.Now.ToUniversalTime(),
                "Advise".Translate(),
                "Advise".Translate(),
                "Advanced diagnostics is activated".Translate(),
                null,
                false,
                "N/A".Translate(),
                " ",
                1,
                "Network".Translate(),
                "Workstation".Translate(),
                "Workstation".Translate(),
                "Node Not Defined",
                "Advanced Diagnostics".Translate(),
                "Advanced Diagnostics".Translate(),
                "Advanced diagnostics is activated".Translate(),
                "Device Type Unavailable".Translate("Device Type Unavailable"),
                null,
                0));
        }
    }
}
