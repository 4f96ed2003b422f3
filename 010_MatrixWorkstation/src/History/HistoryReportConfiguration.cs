/*
 * Carries the report settings: the time column to filter on, the time range and the status classes
 * to include. The class names are copied into a case-sensitive ordinal set. A null sequence would
 * make the HashSet constructor throw.
 */
namespace Matrix.Workstation.History {
    using System;
    using System.Collections.Generic;


    internal sealed class HistoryReportConfiguration {
        public HistoryReportConfiguration(string timeField, DateTime startTime, DateTime? endTime, IEnumerable<string> statusClasses)
        {
            TimeField = timeField;
            StartTime = startTime;
            EndTime = endTime;
            StatusClasses = new HashSet<string>(statusClasses, StringComparer.Ordinal);
        }


        public string TimeField { get; }


        public DateTime? StartTime { get; }


        public DateTime? EndTime { get; }


        public HashSet<string> StatusClasses { get; }
    }
}
