/*
 * Links advise events to persistent history and turns a data-import result into advise events.
 * LogLocalEvents keeps only events flagged as local, converts each one to a history record and
 * passes it to the given writer until the returned subscription is disposed.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.DataImport;

namespace Matrix.Workstation.AdviseEvents
{
    internal static class Logger
    {
        public static IDisposable LogLocalEvents(this IObservable<AdviseEvent> adviseEvents,
            Action<HistoryRecord> log)
        {
            return adviseEvents
                .Where(adviseEvent => adviseEvent.IsLocalOnly)
                .Select(AdviseEventExtensions.ToHistoryRecord)
                .Subscribe(log);
        }

        public static void LogImportResult(this IAdviseEventReporter adviseEventReporter,
            DataImportResult importResult)
        {
            // A null result means there is no import to report. Otherwise a header naming the
            // source comes first, then each import message, then the error if the import failed,
            // all under the "System Data" device.
            if (importResult != null)
            {
                adviseEventReporter.Add(new AdviseEvent("Importing from %1".Translate(importResult.Source), "System Data".Translate()));

                foreach (var auditEvent in importResult.AdviserEventsDesc)
                {
                    adviseEventReporter.Add(new AdviseEvent(auditEvent, "System Data".Translate()));
                }

                if (!importResult.IsSuccess)
                {
                    adviseEventReporter.Add(new AdviseEvent(importResult.Error, "System Data".Translate()));
                }
            }
        }
    }
}
