/*
 * Builds the history grid's column list from stored column settings and turns context-menu
 * commands on a clicked cell into SQL predicates raised through events. It also reloads the
 * virtual record list with the current sort order. Load must run before the column commands,
 * LoadSql, Sort or Save, because they all index into or enumerate Columns. Load always puts the
 * status icon column at index 0, which the resize, hide, show-columns and save paths skip.
 * Filtering never queries directly: it raises FilterApplied, DeviceFilterApplied or
 * FiltersCleared, and the subscriber decides how the predicate is applied.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using Matrix.Workstation.History.Database;
using Prism.Mvvm;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Ui.Views;
using Matrix.Workstation;

namespace Matrix.Workstation.History.ViewModels
{
    internal sealed class HistoryGridControlViewModel : BindableBase
    {
        /// <summary>
        /// Sentinel stored in column settings to mean auto width; Load maps it to
        /// DataGridLength.Auto, and Save writes it back for any auto-sized column.
        /// </summary>
        private const int AutoColumnWidth = -2;

        /// <summary>
        /// Null until Load runs; Close empties it but keeps the instance.
        /// </summary>
        private ObservableCollection<MatrixDataGridColumnInfo> _columns;

        public HistoryGridControlViewModel(HistoryDataAccessor historyDataAccessor, DialogService dialogService,
            HistoryCsvGenerator csvGenerator)
        {
            HistoryDataAccessor = historyDataAccessor;
            DialogService = dialogService;
            CsvGenerator = csvGenerator;

            ResizeAllColumnsCommand = new DelegateCommand(ResizeAllColumns);
            ShowAllColumnsCommand = new DelegateCommand(ShowAllColumns);
            HideColumnCommand = new DelegateCommand<int>(HideColumn);
            ResizeColumnCommand = new DelegateCommand<int>(ResizeColumn);
            ShowColumnsCommand = new DelegateCommand(ShowColumns);

            // The filter commands differ only in operator and inversion; the excluding variant
            // reuses Equal with isInverted set, so it builds the negated form from the same record
            // value.
            FilterBySelectionCommand =
                new DelegateCommand<HistoryColumnFilterViewModel>(data =>
                    Filter(data, SqlEqualityOperator.Equal));
            FilterByExcludingSelectionCommand =
                new DelegateCommand<HistoryColumnFilterViewModel>(data =>
                    Filter(data, SqlEqualityOperator.Equal, true));
            FilterForCommand = new DelegateCommand<HistoryColumnFilterViewModel>(FilterFor);
            FilterIfLessThanOrEqualToCommand =
                new DelegateCommand<HistoryColumnFilterViewModel>(data =>
                    Filter(data, SqlEqualityOperator.LessOrEqual));
            FilterIfGreaterThanOrEqualToCommand =
                new DelegateCommand<HistoryColumnFilterViewModel>(data =>
                    Filter(data, SqlEqualityOperator.GreaterOrEqual));

            // Ignores the clicked column and filters on the record's network number, node address
            // and point address.
            DeviceHistoryCommand = new DelegateCommand<HistoryColumnFilterViewModel>(data => FilterDevice(data.HistoryRecord));

            // Clearing is only signalled; no column or SQL state is reset here.
            ClearAllFiltersCommand = new DelegateCommand(() => FiltersCleared?.Invoke(this, EventArgs.Empty));
            ExportCommand = new DelegateCommand(() =>
            {
                // A null or empty path skips the export. The export uses the parent's current
                // filter SQL, so Parent must be set before this command fires.
                string filePath = DialogService.GetCsvFilePath();
                if (!string.IsNullOrEmpty(filePath)) CsvGenerator.Generate(filePath, Parent.FilterControl.Sql);
            });
        }

        public event EventHandler<DeviceAddress> DeviceFilterApplied;
        public event EventHandler<SqlPredicate> FilterApplied;
        public event EventHandler FiltersCleared;
        private HistoryDataAccessor HistoryDataAccessor { get; }
        private DialogService DialogService { get; }
        private HistoryCsvGenerator CsvGenerator { get; }
        public HistoryRecordListViewModel HistoryRecords { get; } = new HistoryRecordListViewModel();
        /// <summary>
        /// Set by the owner after construction; Export and Sort read its FilterControl.Sql.
        /// </summary>
        public EventViewViewModel Parent { get; set; }

        public ObservableCollection<MatrixDataGridColumnInfo> Columns
        {
            get { return _columns; }
            set { SetProperty(ref _columns, value); }
        }
        public DelegateCommand ResizeAllColumnsCommand { get; }
        public DelegateCommand ShowAllColumnsCommand { get; }
        public DelegateCommand ShowColumnsCommand { get; }
        public DelegateCommand<int> ResizeColumnCommand { get; }
        public DelegateCommand<int> HideColumnCommand { get; }
        public DelegateCommand<HistoryColumnFilterViewModel> FilterBySelectionCommand { get; }
        public DelegateCommand<HistoryColumnFilterViewModel> FilterByExcludingSelectionCommand { get; }
        public DelegateCommand<HistoryColumnFilterViewModel> FilterForCommand { get; }
        public DelegateCommand<HistoryColumnFilterViewModel> FilterIfLessThanOrEqualToCommand { get; }
        public DelegateCommand<HistoryColumnFilterViewModel> FilterIfGreaterThanOrEqualToCommand { get; }
        public DelegateCommand<HistoryColumnFilterViewModel> DeviceHistoryCommand { get; }
        public DelegateCommand ClearAllFiltersCommand { get; }
        public DelegateCommand ExportCommand { get; }

        /// <summary>
        /// Rebuilds Columns from scratch: the fixed icon column first, then each stored setting in
        /// ascending Order that has a property mapping. Settings whose Id is not in the map are
        /// dropped, so they also vanish from the next Save. Assigning a whole new collection raises
        /// one property change through SetProperty rather than per-item changes.
        /// </summary>
        public void Load()
        {
            var columns = new List<MatrixDataGridColumnInfo>();

            var dbFieldToPropertyMap = CreateDbFieldToPropertyMap();

            // Add icon column
            columns.Add(new HistoryTemplateColumn(HistoryDB.HistoryTable.StatusClass, nameof(HistoryRecordViewModel.StatusClass))
            {
                CellTemplateName = "StatusClassImageColumn",
                Header = " ",
                MaxWidth = 23,
                MinWidth = 23
            });

            // LINQ ordering is stable, so settings with equal Order values keep their stored
            // sequence.
            foreach (var column in HistoryDataAccessor.ColumnSettings.OrderBy(c => c.Order))
            {
                if (dbFieldToPropertyMap.TryGetValue(column.Id, out var bindingPath))
                {
                    // The Ack column always renders through its template at auto width, ignoring
                    // the stored width; only its visibility follows the setting.
                    if (column.Id == HistoryDB.HistoryTable.Ack)
                    {
                        columns.Add(new HistoryTemplateColumn(column.Id, bindingPath)
                        {
                            Header = column.Name.Translate(column.NameResourceId),
                            CellTemplateName = "AckColumn",
                            Width = System.Windows.Controls.DataGridLength.Auto,
                            Visibility = column.IsVisible ? Visibility.Visible : Visibility.Collapsed
                        });
                    }
                    else
                    {
                        // A stored width of 120 becomes a fixed width of 120, while -2 becomes
                        // Auto. Only the SeqNum column starts with a sort direction (descending),
                        // which LoadSql turns into the initial sort order.
                        columns.Add(new HistoryTextColumn(column.Id)
                        {
                            Width = column.Width != AutoColumnWidth ? (System.Windows.Controls.DataGridLength) (double) column.Width : System.Windows.Controls.DataGridLength.Auto,
                            Visibility = column.IsVisible ? Visibility.Visible : Visibility.Collapsed,
                            BindingPath = bindingPath,
                            Header = column.Name.Translate(column.NameResourceId),
                            SortDirection = column.Id == HistoryDB.HistoryTable.SeqNum ? ListSortDirection.Descending : (ListSortDirection?) null,
                        });
                    }
                }
            }

            Columns = new ObservableCollection<MatrixDataGridColumnInfo>(columns);
        }

        /// <summary>
        /// Maps database field names to HistoryRecordViewModel property names, used both as binding
        /// paths and as reflection targets in Filter and FilterFor. Ordinal comparison means field
        /// ids must match case exactly. A database column with no entry here is skipped by Load.
        /// Each call returns a new dictionary.
        /// </summary>
        public static Dictionary<string, string> CreateDbFieldToPropertyMap()
        {
            // ReSharper disable StringLiteralTypo
            return new Dictionary<string, string>(StringComparer.Ordinal)
            {
                { HistoryDB.HistoryTable.Ack, nameof(HistoryRecordViewModel.AckState) },
                { HistoryDB.HistoryTable.ActionDesc, nameof(HistoryRecordViewModel.ActionDescription) },
                { HistoryDB.HistoryTable.AnalogInfo, nameof(HistoryRecordViewModel.AnalogInfo) },
                { HistoryDB.HistoryTable.CardInfo, nameof(HistoryRecordViewModel.CardInfo) },
                { HistoryDB.HistoryTable.EventDesc, nameof(HistoryRecordViewModel.EventDescription) },
                { HistoryDB.HistoryTable.EventInfo, nameof(HistoryRecordViewModel.EventInfo) },
                { HistoryDB.HistoryTable.NetAlias, nameof(HistoryRecordViewModel.NetAlias) },
                { HistoryDB.HistoryTable.NodeAddr, nameof(HistoryRecordViewModel.NodeAddress) },
                { HistoryDB.HistoryTable.NodeAlias, nameof(HistoryRecordViewModel.NodeAlias) },
                { HistoryDB.HistoryTable.NodeType, nameof(HistoryRecordViewModel.NodeType) },
                { HistoryDB.HistoryTable.PointAddr, nameof(HistoryRecordViewModel.PointAddress) },
                { HistoryDB.HistoryTable.PointAlias, nameof(HistoryRecordViewModel.PointAlias) },
                { HistoryDB.HistoryTable.Screen, nameof(HistoryRecordViewModel.Screen) },
                { HistoryDB.HistoryTable.TimeLocal, nameof(HistoryRecordViewModel.Time) },
                { HistoryDB.HistoryTable.ReceiveTime, nameof(HistoryRecordViewModel.ReceiveTimeLocal) },
                { HistoryDB.HistoryTable.TimeUtc, nameof(HistoryRecordViewModel.TimeUtc) },
                { HistoryDB.HistoryTable.NetNum, nameof(HistoryRecordViewModel.NetNum) },
                { HistoryDB.HistoryTable.SeqNum, nameof(HistoryRecordViewModel.SeqNo) },
                { HistoryDB.HistoryTable.PointType, nameof(HistoryRecordViewModel.PointType) },
                { HistoryDB.HistoryTable.PointDesc, nameof(HistoryRecordViewModel.PointDescription) },
                { HistoryDB.HistoryTable.StatusClass, nameof(HistoryRecordViewModel.StatusClass) },
            };
            // ReSharper restore StringLiteralTypo
        }

        public void LoadSql(SqlQueryCommand sql)
        {
            // Wraps the passed command in a new SqlQueryCommand before adding the sort order.
            sql = new SqlQueryCommand(sql);

            // Only the first column with a sort direction is used; Load sets only SeqNum and Sort
            // clears every other column, so at most one is set. The cast holds because both column
            // types Load creates implement IHistoryColumnViewModel.
            var sortColumn = Columns.FirstOrDefault(c => c.SortDirection.HasValue);
            if (sortColumn != null && sortColumn.SortDirection.HasValue)
            {
                var column = (IHistoryColumnViewModel) sortColumn;
                // The second argument is true for ascending and false for descending.
                sql.Orders.Add(new SqlSortOrder(column.DbField, sortColumn.SortDirection.Value == ListSortDirection.Ascending));
            }
            
            // Replaces the previous virtual list, so the grid shows rows for the new filter and
            // order.
            HistoryRecords.VirtualList = new HistoryRecordViewModelVirtualList(HistoryDataAccessor, sql);
        }

        /// <summary>
        /// Persists width, visibility and position of each stored column still present in the grid,
        /// keeping the stored Id, name and resource id. Skip(1) drops the icon column, so order
        /// counts data columns only: the third data column is saved with order 2.
        /// </summary>
        public void Save()
        {
            var columns = Columns.Skip(1).ToList();
            var columnSettings = new List<HistoryColumn>();

            foreach (var column in HistoryDataAccessor.ColumnSettings)
            {
                var historyColumn = columns.FirstOrDefault(c => ((IHistoryColumnViewModel) c).DbField == column.Id);
                if (historyColumn != null)
                {
                    // Auto widths go back as the sentinel; fixed widths are truncated, so 120.7 is
                    // saved as 120.
                    var width = historyColumn.Width.IsAuto
                        ? AutoColumnWidth
                        : (int) historyColumn.Width.Value;
                    var isVisible = historyColumn.Visibility == Visibility.Visible;
                    var order = columns.IndexOf(historyColumn);
                    columnSettings.Add(new HistoryColumn(column.Id, column.Name, column.NameResourceId, width, isVisible, order));
                }
            }

            HistoryDataAccessor.SaveColumnSettings(columnSettings);
        }

        /// <summary>
        /// columnId is an index into Columns, not a database id; index 0 (the icon column) and
        /// negative values are ignored.
        /// </summary>
        private void ResizeColumn(int columnId)
        {
            // Ignore the icon column.
            if (columnId > 0) Columns[columnId].Width = System.Windows.Controls.DataGridLength.Auto;
        }

        private void HideColumn(int columnId)
        {
            // Ignore the icon column.
            if (columnId > 0) Columns[columnId].Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Includes the icon column; the other commands never collapse it.
        /// </summary>
        private void ShowAllColumns()
        {
            Columns.ForEach(c => c.Visibility = Visibility.Visible);
        }

        private void ResizeAllColumns()
        {
            // Ignore the icon column.
            Columns.Skip(1).ForEach(x => x.Width = System.Windows.Controls.DataGridLength.Auto);
        }

        /// <summary>
        /// Offers the data columns with their current visibility to a dialog. The returned set
        /// holds the db fields to show, and every data column not in it is collapsed, so an empty
        /// set hides all data columns while null leaves everything unchanged.
        /// </summary>
        private void ShowColumns()
        {
            // Ignore the icon column.
            var columnViewModels = Columns.Skip(1).Cast<IHistoryColumnViewModel>()
                .Select(c => new ColumnViewModel(c.DbField, c.Header, c.Visibility == Visibility.Visible));

            var changedColumnIds = DialogService.SelectVisibleColumns(columnViewModels)?.ToHashSet();

            // Cancel, no change.
            if (changedColumnIds is null)
            {
                return;
            }

            foreach (var column in Columns.Skip(1))
            {
                column.Visibility = changedColumnIds.Contains(((IHistoryColumnViewModel) column).DbField)
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Reads the clicked record's value by reflection on the column's bound property name. If
        /// that property is missing, value is null and the equality predicate is built with null. A
        /// date value with a TimeFilter goes to DateTimeSqlPredicateFactory at that granularity;
        /// for example, LessOrEqual on the Time column with Day passes the record's timestamp to
        /// CreateDayPredicate.
        /// </summary>
        private void Filter(HistoryColumnFilterViewModel data, SqlEqualityOperator @operator, bool isInverted = false)
        {
            // ColumnIndex is the grid index, icon column included; index 0 would filter on
            // StatusClass, since the icon column also implements the interface.
            var column = (IHistoryColumnViewModel) Columns[data.ColumnIndex];

            var property = typeof(HistoryRecordViewModel).GetProperty(column.PropertyName);
            var value = property?.GetValue(data.HistoryRecord);

            if (value is DateTime dateTime && data.TimeFilter != null)
            {
                switch (data.TimeFilter)
                {
                    case HistoryColumnCustomTimeFilter.Year:
                        FilterApplied?.Invoke(this,
                            DateTimeSqlPredicateFactory.CreateYearPredicate(column.DbField, @operator, dateTime, isInverted));
                        return;
                    case HistoryColumnCustomTimeFilter.Month:
                        FilterApplied?.Invoke(this,
                            DateTimeSqlPredicateFactory.CreateMonthPredicate(column.DbField, @operator, dateTime, isInverted));
                        return;
                    case HistoryColumnCustomTimeFilter.Day:
                        FilterApplied?.Invoke(this,
                            DateTimeSqlPredicateFactory.CreateDayPredicate(column.DbField, @operator, dateTime, isInverted));
                        return;
                    case HistoryColumnCustomTimeFilter.Hour:
                        FilterApplied?.Invoke(this,
                            DateTimeSqlPredicateFactory.CreateHourPredicate(column.DbField, @operator, dateTime, isInverted));
                        return;
                    case HistoryColumnCustomTimeFilter.Minute:
                        FilterApplied?.Invoke(this,
                            DateTimeSqlPredicateFactory.CreateMinutePredicate(column.DbField, @operator, dateTime, isInverted));
                        return;
                }
            }

            // Reached for non-date values, dates with no TimeFilter, and any TimeFilter value the
            // switch does not list.
            FilterApplied?.Invoke(this, new SqlEqualityPredicate(column.DbField, @operator, value, isInverted));
        }

        /// <summary>
        /// Asks the user for a value, titled with the column header and seeded with the clicked
        /// cell's value, but only for string or int properties; other types, dates included, return
        /// without a dialog. An int result filters by equality and a string result by Contains; any
        /// other result, null included, raises nothing.
        /// </summary>
        private void FilterFor(HistoryColumnFilterViewModel data)
        {
            var property = Columns[data.ColumnIndex].Header;
            var column = (IHistoryColumnViewModel) Columns[data.ColumnIndex];

            var propertyInfo = typeof(HistoryRecordViewModel).GetProperty(column.PropertyName);
            if (propertyInfo == null)
                return;

            if (propertyInfo.PropertyType != typeof(string) && propertyInfo.PropertyType != typeof(int))
                return;

            var value = propertyInfo.GetValue(data.HistoryRecord);

            var filterValue = DialogService.GetFilterValue(property, value);

            if (filterValue is int)
                FilterApplied?.Invoke(this, new SqlEqualityPredicate(column.DbField, SqlEqualityOperator.Equal, filterValue, false));
            if (filterValue is string)
                FilterApplied?.Invoke(this, new SqlEqualityPredicate(column.DbField, SqlEqualityOperator.Contains, filterValue, false));
        }

        private void FilterDevice(HistoryRecordViewModel historyRecord)
        {
            DeviceFilterApplied?.Invoke(this, new DeviceAddress(historyRecord.NetNum, historyRecord.NodeAddress, historyRecord.PointAddress));
        }

        /// <summary>
        /// Toggles the clicked column: unsorted or descending becomes ascending, and ascending
        /// becomes descending. For example, clicking SeqNum, which Load sets descending, makes it
        /// ascending, and a second click returns it to descending. Clearing every other column
        /// keeps a single sort column for LoadSql, and the grid then reloads with the parent's
        /// current filter SQL.
        /// </summary>
        public void Sort(MatrixDataGridColumnInfo column)
        {
            var isAscending = column.SortDirection == null || column.SortDirection == ListSortDirection.Descending;
            column.SortDirection = isAscending ? ListSortDirection.Ascending : ListSortDirection.Descending;

            Columns.Where(c => c != column).ForEach(c => c.SortDirection = null);
            LoadSql(DynamicSqlQueryCommandExtensions.FromDynamic(Parent.FilterControl.Sql));
        }

        /// <summary>
        /// Cancels any running CSV export and empties records and columns; Columns is still null if
        /// Load never ran, hence the null check. After Close, Load must run again before the column
        /// commands work.
        /// </summary>
        public void Close()
        {
            CsvGenerator.Cancel();
            HistoryRecords.Clear();
            Columns?.Clear();
        }
    }
}
