/*
 * Carries what a history grid filter command needs: the clicked record, its column's index in the
 * grid's column list (icon column included), and an optional time granularity used only for date
 * values.
 */
using Matrix.Workstation.History.Database;

namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class HistoryColumnFilterViewModel
    {
        public HistoryColumnFilterViewModel(HistoryRecordViewModel historyRecord, int columnIndex, HistoryColumnCustomTimeFilter? timeFilter)
        {
            HistoryRecord = historyRecord;
            ColumnIndex = columnIndex;
            TimeFilter = timeFilter;
        }

        public HistoryRecordViewModel HistoryRecord { get; }
        public int ColumnIndex { get; }
        public HistoryColumnCustomTimeFilter? TimeFilter { get; }
    }
}
