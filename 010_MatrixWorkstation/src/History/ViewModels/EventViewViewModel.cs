/*
 * Coordinates the history event view: a filter panel, a results grid and a record detail pane. The
 * constructor forwards the grid's filter and clear events to the filter control. Every change in
 * the filter control reruns its SQL on the grid. Each change of the grid's current record is
 * pushed into the record viewer. Load and Save pass through to the grid and then the filter
 * control, and Clear tears all three down. Printing builds its query from the same filter SQL plus
 * the grid's sort.
 */
namespace Matrix.Workstation.History.ViewModels
{
  using System;
  using System.Linq;
  using System.Windows.Input;
  using Matrix.Common;
  using Matrix.Common.Ui.Views;
  using Prism.Mvvm;

  internal sealed class EventViewViewModel : BindableBase
  {
    /// <summary>
    /// Backing field for IsRecordViewerVisible; the detail pane starts shown and only the three
    /// visibility commands change it.
    /// </summary>
    private bool _isRecordViewerVisible = true;

    public EventViewViewModel(
      DialogService dialogService,
      HistoryGridFilterControlViewModel filterControl,
      HistoryRecordViewerViewModel recordViewer,
      HistoryGridControlViewModel gridControl,
      HistoryDataAccessor historyDataAccessor)
    {
      DialogService = dialogService;
      FilterControl = filterControl;
      RecordViewer = recordViewer;
      GridControl = gridControl;
      HistoryDataAccessor = historyDataAccessor;
      GridControl.Parent = this;

      GridControl.DeviceFilterApplied += (sender, e) => FilterControl.AddDeviceFilter(e);
      GridControl.FilterApplied += (sender, e) => FilterControl.AddFilter(e, false);
      GridControl.FiltersCleared += (sender, e) => FilterControl.ClearFilters(true);

      // Only changes of the Current property are forwarded, so the detail pane follows the
      // selected row; a null current record makes the viewer clear its HasData flag.
      GridControl.HistoryRecords.PropertyChanged += (sender, e) =>
      {
        if (e.PropertyName == nameof(GridControl.HistoryRecords.Current))
        {
          RecordViewer.SetHistoryRecord(GridControl.HistoryRecords.Current);
        }
      };

      // Every filter change reloads the grid from the filter control's SQL through
      // LoadCurrentQuery, the same path Refresh takes.
      FilterControl.FilterChanged += (sender, e) => LoadCurrentQuery();

      ToggleRecordViewerCommand = new DelegateCommand(() => IsRecordViewerVisible = !IsRecordViewerVisible);
      ShowRecordViewerCommand = new DelegateCommand(() => IsRecordViewerVisible = true);
      HideRecordViewerCommand = new DelegateCommand(() => IsRecordViewerVisible = false);
      PrintCommand = new DelegateCommand(Print);
    }

    private DialogService DialogService { get; }

    private HistoryDataAccessor HistoryDataAccessor { get; }

    /// <summary>
    /// Holds a handle whose disposal runs the print options' cancel command; Clear disposes it so
    /// an open print setup is cancelled along with the view.
    /// </summary>
    private IDisposable PrintOperation { get; set; }

    public ICommand HideRecordViewerCommand { get; }

    public ICommand ShowRecordViewerCommand { get; }

    public ICommand ToggleRecordViewerCommand { get; }

    public ICommand PrintCommand { get; }

    public bool IsRecordViewerVisible
    {
      get { return _isRecordViewerVisible; }
      private set { SetProperty(ref _isRecordViewerVisible, value); }
    }

    public HistoryGridFilterControlViewModel FilterControl { get; }

    public HistoryRecordViewerViewModel RecordViewer { get; }

    public HistoryGridControlViewModel GridControl { get; }

    public void Load()
    {
      GridControl.Load();
      FilterControl.Load();
    }

    public void LoadDeviceFilter(DeviceAddress devFilter)
    {
      FilterControl.AddDeviceFilter(devFilter);
    }

    public void LoadPreviousFilter()
    {
      FilterControl.ApplySavedFilter(HistoryDataAccessor.LastFilter);
    }

    public void Save()
    {
      GridControl.Save();
      FilterControl.Save();
    }

    public void UpdateDisplay()
    {
      FilterControl.UpdateDisplay();
    }

    public void Refresh()
    {
      LoadCurrentQuery();
    }

    private void LoadCurrentQuery()
    {
      GridControl.LoadSql(FilterControl.Sql.FromDynamic());
    }

    public void Clear()
    {
      PrintOperation?.Dispose();

      RecordViewer.Screens?.Clear();

      GridControl.Close();

      FilterControl.Queries.Clear();
      FilterControl.AppliedFilters.Clear();

      FilterControl.NetworkFilters?.Clear();
      FilterControl.ScreenFilters?.Clear();
    }

    private void Print()
    {
      GridControl.Save();

      // After the grid state is saved, the filter SQL gets an extra order on the database field of
      // the first column that carries a sort direction, ascending when that direction is Ascending
      // and descending otherwise; later sorted columns are ignored.
      var sql = FilterControl.Sql.FromDynamic();
      var defaultSortedCol = GridControl.Columns.FirstOrDefault(c => c.SortDirection.HasValue);
      if (defaultSortedCol != null && defaultSortedCol.SortDirection.HasValue)
      {
        var hc = (IHistoryColumnViewModel)defaultSortedCol;
        sql.Orders.Add(new SqlSortOrder(hc.DbField, defaultSortedCol.SortDirection.Value == System.ComponentModel.ListSortDirection.Ascending));
      }
      var viewModel = new PrintOptionsViewModel(DialogService, HistoryDataAccessor, sql);
      PrintOperation = Disposable.Create(() => viewModel.CancelCommand.Execute(null));
      DialogService.ConfigurePrinter(viewModel);
    }
  }
}
