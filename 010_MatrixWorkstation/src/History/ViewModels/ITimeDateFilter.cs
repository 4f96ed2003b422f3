/*
 * Describes a history time filter by its field name, its kind, a count of previous days and start
 * and end bounds.
 */
using System;

namespace Matrix.Workstation.History.ViewModels
{
    internal interface ITimeDateFilter
    {
        string TimeFieldName { get; }
        TimeDateFilterType TimeDateFilterType { get; }
        int PreviousDays { get; }
        DateTime TimeRangeStart { get; }
        DateTime TimeRangeEnd { get; }
    }
    
    public enum TimeDateFilterType
    {
        Today,
        Yesterday,
        ThisMonth,
        TimeRange,
        PreviousDays,
    }
}
