/*
 * Holds the time filter chosen in the history time filter dialog and exposes it through
 * ITimeDateFilter. The user picks one of the time columns and a filter kind: today, yesterday,
 * this month, a range or a number of previous days. For a range, the user also sets start and stop
 * dates with optional times. Save marks the result as saved before raising Exit, Cancel only
 * raises Exit, and the owner reads the interface members afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Matrix.Common;
using Matrix.Common.Db;
using static Matrix.Common.Db.HistoryDB;
using Prism.Mvvm;

namespace Matrix.Workstation.History.ViewModels {
    /// <summary>
    /// Pairs a filter kind with the text shown for it in the picker.
    /// </summary>
    internal sealed class TimeDateFilterTypeOption {
        public TimeDateFilterTypeOption(TimeDateFilterType id, string name) {
            Id = id;
            Name = name;
        }

        public TimeDateFilterType Id { get; }

        public string Name { get; }
    }

    internal sealed class HistoryTimeFilterWindowViewModel : BindableBase, ITimeDateFilter {
        /// <summary>
        /// Offers the time columns among the columns, with timeField chosen, and starts on Today
        /// with today as the range.
        /// </summary>
        public HistoryTimeFilterWindowViewModel(IEnumerable<HistoryColumn> columns, string timeField) {
            // Only the local time, UTC time and received time columns can be filtered on; every
            // other column is dropped.
            TimeFields = new ObservableCollection<TimeFieldViewModel>(columns
                .Where(c => c.Id.In(HistoryTable.TimeLocal, HistoryTable.TimeUtc, HistoryTable.ReceiveTime))
                .Select(c => new TimeFieldViewModel(c.Id, c.Name.Translate(c.NameResourceId))));
            // Stays null when timeField is not one of those time columns.
            TimeField = TimeFields.FirstOrDefault(f => f.Id == timeField);
            TimeDateFilterTypes = new List<TimeDateFilterTypeOption> {
                new TimeDateFilterTypeOption(ViewModels.TimeDateFilterType.Today, "Today".Translate(2911)),
                new TimeDateFilterTypeOption(ViewModels.TimeDateFilterType.Yesterday, "Yesterday".Translate(2921)),
                new TimeDateFilterTypeOption(ViewModels.TimeDateFilterType.ThisMonth, "This Month".Translate(9882)),
                new TimeDateFilterTypeOption(ViewModels.TimeDateFilterType.TimeRange, "Time Range"),
                new TimeDateFilterTypeOption(ViewModels.TimeDateFilterType.PreviousDays, $"{"Previous".Translate(5537)} {"days".Translate(786)}"),
            };
            TimeDateFilterType = TimeDateFilterTypes[0];
            StartDate = StopDate = DateTime.Today;
            StartTime = DateTime.Today;
            // Ends the day at 23:59:59, the same end the date-only range uses.
            StopTime = DateTime.Today.AddDays(1).AddSeconds(-1);
            PreviousDays = 1;
            SaveCommand = new DelegateCommand(Save);
            CancelCommand = new DelegateCommand(() => Exit?.Invoke(this, EventArgs.Empty));
        }


        public event EventHandler Exit;

        public bool IsSaved { get; private set; }

        public ICommand SaveCommand { get; }

        public ICommand CancelCommand { get; }

        private TimeDateFilterTypeOption _timeDateFilterType;

        /// <summary>
        /// The filter kind is the only property here that raises change notification; the rest are
        /// plain properties.
        /// </summary>
        public TimeDateFilterTypeOption TimeDateFilterType { get => _timeDateFilterType; set => SetProperty(ref _timeDateFilterType, value); }

        public List<TimeDateFilterTypeOption> TimeDateFilterTypes { get; }

        public TimeFieldViewModel TimeField { get; set; }

        public ObservableCollection<TimeFieldViewModel> TimeFields { get; }

        public bool HasTime { get; set; }

        public int PreviousDays { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime StopDate { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime StopTime { get; set; }

        /// <summary>
        /// Reads TimeField.Id, so a time field must be selected before the filter is read.
        /// </summary>
        string ITimeDateFilter.TimeFieldName => TimeField.Id;

        TimeDateFilterType ITimeDateFilter.TimeDateFilterType => TimeDateFilterType.Id;

        int ITimeDateFilter.PreviousDays => PreviousDays;

        /// <summary>
        /// Without HasTime the range starts at midnight of StartDate; with it, the time of day
        /// comes from StartTime, so a StartTime of 08:30 puts the start at 08:30 on StartDate.
        /// </summary>
        DateTime ITimeDateFilter.TimeRangeStart =>
            HasTime ? StartDate.Date.AddTicks(StartTime.TimeOfDay.Ticks) : StartDate.Date;

        /// <summary>
        /// A date-only stop is the last second of StopDate, so a stop date of day D ends at D
        /// 23:59:59 and that whole day is included.
        /// </summary>
        DateTime ITimeDateFilter.TimeRangeEnd =>
            HasTime ? StopDate.Date.AddTicks(StopTime.TimeOfDay.Ticks) : StopDate.Date.AddDays(1).AddSeconds(-1);

        private void Save() {
            IsSaved = true;
            Exit?.Invoke(this, EventArgs.Empty);
        }
    }

    internal sealed class TimeFieldViewModel {
        public TimeFieldViewModel(string id, string name) {
            Id = id;
            Name = name;
        }

        public string Id { get; }

        public string Name { get; }
    }
}
