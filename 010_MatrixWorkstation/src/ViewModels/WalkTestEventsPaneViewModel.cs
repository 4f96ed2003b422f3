/*
 * Backs the walk-test events pane. Load subscribes to the walk-test service, builds the grid
 * columns once from the saved order and widths, and fills Events. Close writes the layout back and
 * unsubscribes, and it relies on the Columns that Load built. Each event becomes a row whose
 * IsVisible reflects all applied filters, and service updates and deletions add or remove rows. A
 * column context request builds hide, show-all and filter commands whose filters call back into
 * ApplyFilter, and Print reports the visible rows in column display order and grid sort.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Matrix.Common;
using Matrix.Common.Ui.Views;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class WalkTestEventsPaneViewModel : Prism.Mvvm.BindableBase
    {
        private WalkTestEventCommandsViewModel _eventCommandsViewModel;

        public WalkTestEventsPaneViewModel(WalkTestService service, IDialogService dialogService, EventListReportPrinter eventListReportPrinter, WorkstationData workstationData, ViewPermission viewPermission)
        {
            this.Service = service;
            this.DialogService = dialogService;
            this.EventListReportPrinter = eventListReportPrinter;
            this.WorkstationData = workstationData;
            this.ViewPermission = viewPermission;
            this.Events = new ObservableCollection<WalkTestEventViewModel>();
            this.PrintCommand = new DelegateCommand(this.Print, () => this.Events.Any(e => e.IsVisible));
            this.ClearFiltersCommand = new DelegateCommand(this.ClearFilters, () => this.AppliedFilters.Count > 0);
            this.ClearEventsCommand = new DelegateCommand(this.ClearEvents, () => this.Events.Count > 0);
            this.ContextPropertyChangedCommand = new DelegateCommand<MatrixDataGridTextColumnInfo>(this.ChangeContextProperty);
            this.ChangeContextEventCommand = new DelegateCommand<WalkTestEventViewModel>(e => this.ContextEvent = e);
            // Adding or removing rows changes what can be printed and the visible count. Changes
            // to IsVisible do not fire this event, so ApplyFilter raises both itself.
            this.Events.CollectionChanged += (sender, e) =>
            {
                this.PrintCommand.RaiseCanExecuteChanged();
                this.OnPropertyChanged(new PropertyChangedEventArgs("VisibleEventCount"));
            };

            this.ColumnDefinitions = new ObservableCollection<MatrixDataGridColumnInfo>();
            this.LoadCommand = new DelegateCommand(this.Load);
            this.CloseCommand = new DelegateCommand(this.Close);
        }

        public DelegateCommand LoadCommand { get; }
        public DelegateCommand CloseCommand { get; }
        public DelegateCommand PrintCommand { get; }
        public DelegateCommand ClearFiltersCommand { get; }
        public DelegateCommand ClearEventsCommand { get; }
        public DelegateCommand<MatrixDataGridTextColumnInfo> ContextPropertyChangedCommand { get; }
        public DelegateCommand<WalkTestEventViewModel> ChangeContextEventCommand { get; }

        public ObservableCollection<WalkTestEventViewModel> Events { get; set; }
        public ObservableCollection<MatrixDataGridColumnInfo> ColumnDefinitions { get; }

        public WalkTestEventCommandsViewModel EventCommands
        {
            get => this._eventCommandsViewModel;
            set => this.SetProperty(ref this._eventCommandsViewModel, value);
        }

        public WalkTestEventViewModel ContextEvent { get; set; }

        /// <summary>
        /// It is counted on each read and never stored, so code that changes rows or filters raises
        /// its change by name.
        /// </summary>
        public int VisibleEventCount
        {
            get => this.Events.Count(e => e.IsVisible);
        }

        private WalkTestService Service { get; }
        private IDialogService DialogService { get; }
        /// <summary>
        /// Columns keeps the fixed logical order from Time to Description that the saved settings
        /// index, while ColumnDefinitions holds the same objects in display order.
        /// </summary>
        private MatrixDataGridTextColumnInfo[] Columns { get; set; }
        /// <summary>
        /// Filters pile up until ClearFilters, and a row is visible only while it passes every one
        /// of them.
        /// </summary>
        private ICollection<WalkTestAppliedFilter> AppliedFilters { get; } = new List<WalkTestAppliedFilter>();
        private EventListReportPrinter EventListReportPrinter { get; }
        private WorkstationData WorkstationData { get; }
        public ViewPermission ViewPermission { get; }

        private void Load()
        {
            // Handlers are attached on every Load and detached in Close, so the two calls must
            // alternate or events are handled twice.
            this.Service.EventUpdate += this.OnEventUpdate;
            this.Service.EventDelete += this.OnEventDelete;

            // The columns are built only on the first Load; later loads keep the layout already in
            // ColumnDefinitions.
            if (this.Columns == null)
            {
                this.Columns = new[]
                {
                    new MatrixDataGridTextColumnInfo { Header = "Time/Date".Translate(1854), BindingPath = "Time", SortDirection = ListSortDirection.Descending },
                    new MatrixDataGridTextColumnInfo { Header = "Node".Translate(2195), BindingPath = "Node" },
                    new MatrixDataGridTextColumnInfo { Header = "Device Type".Translate(2172), BindingPath = "DeviceType" },
                    new MatrixDataGridTextColumnInfo { Header = "Network".Translate(2456), BindingPath = "Network" },
                    new MatrixDataGridTextColumnInfo { Header = "Point".Translate(2660), BindingPath = "Device" },
                    new MatrixDataGridTextColumnInfo { Header = "Status".Translate(1715), BindingPath = "Status" },
                    new MatrixDataGridTextColumnInfo { Header = "Description".Translate(2169), BindingPath = "Description" }
                };

                // The saved order maps each logical column to its display position, and the widths
                // are stored in twips per logical column.
                var order = this.WorkstationData.WalkTestColumnOrders.ToList();
                var widths = this.WorkstationData.WalkTestColumnWidths.ToList();

                for (int i = 0; i < this.Columns.Length; i++)
                {
                    // This finds the logical column at display position i. For example, with the
                    // order [1, 0, 2, 3, 4, 5, 6], position 0 gets Columns[1], the Node column.
                    int index = order.IndexOf(i);
                    var column = this.Columns[index];

                    column.Width = widths[index].FromTwips();
                    // A width that converts to 0 marks a hidden column, which matches Close saving
                    // each hidden column as 0.
                    column.Visibility = column.Width == 0.0 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                    this.ColumnDefinitions.Add(column);
                }
            }

            this.LoadEventList();
        }

        private void Close()
        {
            // The layout is saved per logical column: its position in ColumnDefinitions and its
            // width in twips, or 0 for any column that is not visible, so the next Load collapses
            // it again.
            var columnOrder = new List<int>();
            var columnWidths = new List<int>();
            foreach (var column in this.Columns)
            {
                columnOrder.Add(this.ColumnDefinitions.IndexOf(column));

                if (column.Visibility != System.Windows.Visibility.Visible)
                {
                    columnWidths.Add(0);
                }
                else
                {
                    columnWidths.Add(((int)column.Width.Value).ToTwips());
                }
            }

            this.WorkstationData.WalkTestColumnOrders = columnOrder;
            this.WorkstationData.WalkTestColumnWidths = columnWidths;

            // With the handlers detached and the rows cleared, the service no longer changes a
            // closed pane.
            this.Service.EventUpdate -= this.OnEventUpdate;
            this.Service.EventDelete -= this.OnEventDelete;
            this.Events.Clear();
        }

        /// <summary>
        /// All rows are rebuilt from the service, and CreateWalkTestEvent applies the current
        /// filters to each one.
        /// </summary>
        private void LoadEventList()
        {
            this.Events.Clear();
            foreach (var walkTestEvent in this.Service.GetEvents())
            {
                this.Events.Add(this.CreateWalkTestEvent(walkTestEvent));
            }

            // ClearEvents depends on Events.Count, and the CollectionChanged handler does not
            // raise it.
            this.ClearEventsCommand.RaiseCanExecuteChanged();
        }

        private void ClearEvents()
        {
            // Only when OpenPrompt returns true is the service cleared; the list is then reloaded
            // from the service rather than just emptied here.
            if (this.DialogService.OpenPrompt("Are you sure you want to clear all events?".Translate(10553), string.Empty))
            {
                this.Service.Clear();
                this.LoadEventList();
            }
        }

        private void ClearFilters()
        {
            // With the filters gone, the reload rebuilds every row as visible.
            this.AppliedFilters.Clear();
            this.ClearFiltersCommand.RaiseCanExecuteChanged();
            this.LoadEventList();
        }

        private void Print()
        {
            var printer = new EventListReportPrinter();
            var report = new EventsReport("Walk Test Points".Translate(6788));

            // We use a list here to ensure sorting is preserved.
            var eventList = new List<WalkTestEventViewModel>(this.Events.Where(ee => ee.IsVisible));
            // The first column that has a sort direction is treated as the grid sort, and the
            // printed list is sorted to match it, because Events is kept in arrival order.
            var sortColumn = this.ColumnDefinitions.FirstOrDefault(c => c.SortDirection.HasValue) as MatrixDataGridTextColumnInfo;

            if (sortColumn?.SortDirection != null)
            {
                var propertyInfo = typeof(WalkTestEventViewModel).GetProperty(sortColumn.BindingPath);

                eventList.Sort((a, b) =>
                {
                    var ia = propertyInfo?.GetValue(a) as IComparable;
                    var ib = propertyInfo?.GetValue(b) as IComparable;
                    // The sign flips for a descending sort. For example, with Time descending, a
                    // later a compares as 1 and is multiplied by -1, so later events print first.
                    // A null left value yields -1 before the sign is applied.
                    return (sortColumn.SortDirection.Value == ListSortDirection.Ascending ? 1 : -1) * (ia?.CompareTo(ib) ?? -1);
                });
            }

            foreach (var events in eventList)
            {
                var eventReport = new EventReport();

                report.Events.Add(eventReport);

                // Each report row gets one property per visible column, in display order, labelled
                // with the column header.
                foreach (var column in this.ColumnDefinitions)
                {
                    if (column.Visibility != System.Windows.Visibility.Visible)
                    {
                        continue;
                    }

                    var dataGridColumn = (MatrixDataGridTextColumnInfo)column;
                    var info = events.GetType().GetProperty(dataGridColumn.BindingPath);

                    if (info == null)
                    {
                        continue;
                    }

                    var value = info.GetValue(events);
                    // DateTime values are formatted in the current culture, other values use
                    // ToString, and a null value becomes null text.
                    var valueText = value is DateTime time ? time.ToString(CultureInfo.CurrentCulture) : value?.ToString();
                    eventReport.AddProperty(dataGridColumn.Header, valueText);
                }
            }

            printer.Print(report);
        }

        /// <summary>
        /// Callback of WalkTestFilterCommand. It reads the row's value for the column, asks for
        /// text when the filter is Contains, stores the filter and hides the visible rows that fail
        /// it.
        /// </summary>
        private void ApplyFilter(WalkTestEventViewModel @event, WalkTestFilterType filterType, string propertyName)
        {
            PropertyInfo propertyInfo = @event.GetType().GetProperty(propertyName);
            if (propertyInfo == null)
            {
                return;
            }

            var value = propertyInfo.GetValue(@event);
            // For Contains the prompt is prefilled with the row's value, and a null result adds no
            // filter. The other types compare against the row's own value, so Equal on a Node of
            // "N1" keeps only rows whose Node is "N1".
            var filterValue = filterType == WalkTestFilterType.Contains ? this.DialogService.OpenTextInputPrompt("Add Filter".Translate(2728), "Enter a filter".Translate(2728), string.Empty, value.ToString()) : value;

            if (filterValue != null)
            {
                var filter = new WalkTestAppliedFilter(filterValue, propertyName, filterType);
                this.AppliedFilters.Add(filter);

                this.ClearFiltersCommand.RaiseCanExecuteChanged();
                // Only rows that are still visible are tested, since a hidden row already failed
                // an earlier filter.
                var visibleEvents = this.Events.Where(ev => ev.IsVisible);

                foreach (var e in visibleEvents)
                {
                    e.IsVisible = !IsFilteredOut(filter, e);
                }
            }

            // These run even when no filter was added.
            this.PrintCommand.RaiseCanExecuteChanged();
            this.OnPropertyChanged(new PropertyChangedEventArgs("VisibleEventCount"));
        }

        private void ChangeContextProperty(MatrixDataGridTextColumnInfo column)
        {
            var eventCommands = new WalkTestEventCommandsViewModel();

            var visibleColumnsCount = this.ColumnDefinitions.Count(c => c.Visibility == System.Windows.Visibility.Visible);
            // Hiding is offered only while more than one column is visible, so the last visible
            // column cannot be hidden.
            if (visibleColumnsCount > 1)
            {
                eventCommands.HideColumnCommand = new DelegateCommand(() => column.Visibility = System.Windows.Visibility.Collapsed);
            }

            if (this.ColumnDefinitions.Count != visibleColumnsCount)
            {
                eventCommands.ShowAllColumnsCommand = new DelegateCommand(this.ShowAllColumns);
            }

            if (this.ContextEvent != null)
            {
                // Time gets range filters, and the other columns get equal, not-equal and contains
                // filters, all taken from ContextEvent's value.
                if (column.BindingPath == "Time")
                {
                    eventCommands.FilterCommands.Add(new WalkTestFilterCommand("Filter If Less Than Or Equal To".Translate(5984), this.ContextEvent, WalkTestFilterType.LessOrEqual, column.BindingPath, this.ApplyFilter));
                    eventCommands.FilterCommands.Add(new WalkTestFilterCommand("Filter If Greater Than Or Equal To".Translate(5983), this.ContextEvent, WalkTestFilterType.GreaterOrEqual, column.BindingPath, this.ApplyFilter));
                }
                else
                {
                    eventCommands.FilterCommands.Add(new WalkTestFilterCommand("Filter By Selection".Translate(4654), this.ContextEvent, WalkTestFilterType.Equal, column.BindingPath, this.ApplyFilter));
                    eventCommands.FilterCommands.Add(new WalkTestFilterCommand("Filter Excluding Selection".Translate(4653), this.ContextEvent, WalkTestFilterType.NotEqual, column.BindingPath, this.ApplyFilter));
                    eventCommands.FilterCommands.Add(new WalkTestFilterCommand("Filter For".Translate(4657), this.ContextEvent, WalkTestFilterType.Contains, column.BindingPath, this.ApplyFilter));
                }
            }

            this.EventCommands = eventCommands;
        }

        private void ShowAllColumns()
        {
            foreach (var mc in this.ColumnDefinitions.Where(c => c.Visibility != System.Windows.Visibility.Visible))
            {
                // Make sure the column has some width
                mc.Visibility = System.Windows.Visibility.Visible;
                // For example, a saved width of 0 becomes 600, while a width of 120 stays 120.
                mc.Width = mc.Width.Value <= 15 ? 600 : mc.Width;
            }
        }

        /// <summary>
        /// A new row starts visible and stops at the first filter that rejects it.
        /// </summary>
        private WalkTestEventViewModel CreateWalkTestEvent(IEvent e)
        {
            var viewModel = new WalkTestEventViewModel(e, this.WorkstationData);

            foreach (WalkTestAppliedFilter filter in this.AppliedFilters)
            {
                viewModel.IsVisible = !IsFilteredOut(filter, viewModel);
                if (!viewModel.IsVisible)
                {
                    break;
                }
            }

            return viewModel;
        }

        /// <summary>
        /// Returns true when the row fails the filter; a property name that does not exist never
        /// hides a row.
        /// </summary>
        private static bool IsFilteredOut(WalkTestAppliedFilter filter, WalkTestEventViewModel e)
        {
            var propertyInfo = e.GetType().GetProperty(filter.PropertyName);
            if (propertyInfo == null)
            {
                return false;
            }

            var eventValue = propertyInfo.GetValue(e);

            switch (filter.FilterType)
            {
                case WalkTestFilterType.Contains:
                    var stringValue = eventValue as string;
                    var filterValue = filter.Value as string;

                    // string.Contains is case-sensitive, and a row is hidden only when both values
                    // are strings; for example, the filter "Door" hides "Window 3" but keeps "Door
                    // 12".
                    return stringValue != null && filterValue != null && !stringValue.Contains(filterValue);
                case WalkTestFilterType.Equal:
                    return !eventValue.Equals(filter.Value);
                case WalkTestFilterType.NotEqual:
                    return eventValue.Equals(filter.Value);
                case WalkTestFilterType.GreaterOrEqual:
                    // Only DateTime values take part in the range filters; GreaterOrEqual hides
                    // earlier rows and LessOrEqual hides later ones, so a row exactly at the
                    // boundary stays visible.
                    return eventValue is DateTime && filter.Value is DateTime && (DateTime)eventValue < (DateTime)filter.Value;
                case WalkTestFilterType.LessOrEqual:
                    return eventValue is DateTime && filter.Value is DateTime && (DateTime)eventValue > (DateTime)filter.Value;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Rows are matched to deletions by sequence number, and a number with no matching row is
        /// ignored.
        /// </summary>
        private void OnEventDelete(object sender, IEvent e)
        {
            var walkTestEvent = this.Events.FirstOrDefault(ev => ev.Id == e.SequenceNumber);

            if (walkTestEvent != null)
            {
                this.Events.Remove(walkTestEvent);
                this.ClearEventsCommand.RaiseCanExecuteChanged();
            }
        }

        private void OnEventUpdate(object sender, IEvent e)
        {
            // Live events pass through the current filters, so a new event can arrive already
            // hidden.
            this.Events.Add(this.CreateWalkTestEvent(e));
            this.ClearEventsCommand.RaiseCanExecuteChanged();
        }
    }
}
