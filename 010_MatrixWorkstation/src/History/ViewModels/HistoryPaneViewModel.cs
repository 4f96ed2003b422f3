/*
 * Hosts the history pane, switches between the event grid and a report view, and chooses which
 * history database both read. Load subscribes to label format and report filter events, and Close
 * removes the same handlers, so the two must be called in pairs. A device filter requested before
 * Load is kept and applied during Load. After Load it is applied at once, and the pane moves to
 * the live database first when another one is open. The report view is reloaded only while the
 * event grid is hidden.
 */
namespace Matrix.Workstation.History.ViewModels
{
  using System;
  using System.Windows.Input;
  using Matrix.Common;
  using Matrix.Common.Db;
  using Matrix.Workstation.History.Database;
  using Prism.Mvvm;

  internal sealed class HistoryPaneViewModel : BindableBase
  {
    private DialogService DialogService { get; } = new DialogService();

    private bool _isEventGridVisible = true;

    private bool _isFilterVisible = true;

    public HistoryPaneViewModel(
      EventViewViewModel eventView,
      HistoryReportControlViewModel historyReportControlView,
      HistoryDataAccessor historyDataAccessor,
      IMatrixFileSystem fileSystem,
      WorkstationData workstationData,
      HistoryViewPermission viewPermission,
      ICommand backupCommand)
    {
      EventView = eventView;
      HistoryReportControlView = historyReportControlView;
      HistoryDataAccessor = historyDataAccessor;
      FileSystem = fileSystem;
      WorkstationData = workstationData;
      ViewPermission = viewPermission;

      LoadCommand = new DelegateCommand(Load);
      ToggleFilterVisibilityCommand = new DelegateCommand(() => IsFilterVisible = !IsFilterVisible);
      HideFilterCommand = new DelegateCommand(() => IsFilterVisible = false);
      ShowFilterCommand = new DelegateCommand(() => IsFilterVisible = true);
      ChangeViewCommand = new DelegateCommand(ChangeView);
      // Closing only saves the event view's grid and filter state; unsubscribing and clearing are
      // left to CloseCommand.
      ClosingCommand = new DelegateCommand(EventView.Save);
      CloseCommand = new DelegateCommand(Close);
      RefreshCommand = new DelegateCommand(Refresh);
      ChangeDatabaseCommand = new DelegateCommand(ChangeDatabase);
      BackupCommand = backupCommand;
    }

    private HistoryDataAccessor HistoryDataAccessor { get; }

    private IMatrixFileSystem FileSystem { get; }

    private WorkstationData WorkstationData { get; }

    /// <summary>
    /// Set at the end of Load and cleared by Close; SetDeviceFilter uses it to decide whether to
    /// apply a filter now or defer it.
    /// </summary>
    private bool IsLoaded { get; set; }

    /// <summary>
    /// Device filter stored by SetDeviceFilter while the pane is not loaded; Load consumes it and
    /// resets it to null so it is applied only once.
    /// </summary>
    private DeviceAddress DeviceFilter { get; set; }

    public EventViewViewModel EventView { get; }

    public HistoryReportControlViewModel HistoryReportControlView { get; }

    public bool IsEventGridVisible
    {
      get { return _isEventGridVisible; }
      set { SetProperty(ref _isEventGridVisible, value); }
    }

    public bool IsFilterVisible
    {
      get { return _isFilterVisible; }
      private set { SetProperty(ref _isFilterVisible, value); }
    }

    public ICommand ChangeDatabaseCommand { get; }

    public ICommand ClosingCommand { get; }

    public ICommand RefreshCommand { get; }

    public ICommand ChangeViewCommand { get; }

    public ICommand HideFilterCommand { get; }

    public ICommand ShowFilterCommand { get; }

    public ICommand ToggleFilterVisibilityCommand { get; }

    public ICommand LoadCommand { get; }

    public ICommand CloseCommand { get; }

    public HistoryViewPermission ViewPermission { get; }

    public ICommand BackupCommand { get; }

    private void Load()
    {
      WorkstationData.DeviceLabelFormatChanged += OnDeviceLabelFormatChanged;
      HistoryReportControlView.NetworkFilterApplied += OnNetworkFilterApplied;
      HistoryReportControlView.ScreenPathFilterApplied += OnScreenPathFilterApplied;
      IsEventGridVisible = true;
      // With a pending device filter, the live database is selected if another is open and the
      // device filter replaces the saved one; otherwise the last saved filter is restored.
      if (DeviceFilter != null)
      {
        if (!HistoryDataAccessor.IsLiveDatabase)
        {
          HistoryDataAccessor.SetHistoryDbSource(FileSystem.LiveData.HistoryDbFile);
        }

        EventView.Load();
        EventView.LoadDeviceFilter(DeviceFilter);
        DeviceFilter = null; // don't need it any more after applying it
      }
      else
      {
        EventView.Load();
        EventView.LoadPreviousFilter();
      }

      IsLoaded = true;
    }

    public void SetDeviceFilter(int network, string node, string device)
    {
      var da = new DeviceAddress(network, node, device);
      if (IsLoaded)
      {
        IsEventGridVisible = true;
        // When another database is open, state is saved and the live file is validated first. If
        // validation fails, an error is shown and the device filter is still added against the
        // database already open.
        if (!HistoryDataAccessor.IsLiveDatabase)
        {
          EventView.Save();
          if (HistoryDbValidator.Validate(FileSystem.LiveData.HistoryDbFile))
          {
            HistoryDataAccessor.SetHistoryDbSource(FileSystem.LiveData.HistoryDbFile);
            EventView.Load();
          }
          else
          {
            DialogService.ShowError("History".Translate(2181), "Database Incompatible".Translate(7468));
          }
        }

        EventView.LoadDeviceFilter(da);
      }
      else
      {
        DeviceFilter = da;
      }
    }

    private void Close()
    {
      IsLoaded = false;
      WorkstationData.DeviceLabelFormatChanged -= OnDeviceLabelFormatChanged;
      HistoryReportControlView.NetworkFilterApplied  -= OnNetworkFilterApplied;
      HistoryReportControlView.ScreenPathFilterApplied -= OnScreenPathFilterApplied;
      EventView.Clear();
      HistoryReportControlView.Clear();
    }

    /// <summary>
    /// A null path from the dialog returns with nothing changed. Otherwise view state is saved
    /// before the source switches, then the view reloads and reapplies the accessor's last filter.
    /// Any exception is logged and not rethrown, so steps that already ran stay in effect.
    /// </summary>
    private void ChangeDatabase()
    {
      try
      {
        var path = DialogService.GetDatabaseFilePath(FileSystem);
        if (path == null)
        {
          return;
        }

        EventView.Save();
        HistoryDataAccessor.SetHistoryDbSource(path);
        EventView.Load();
        EventView.LoadPreviousFilter();
        if (!IsEventGridVisible)
        {
          HistoryReportControlView.Load();
        }
      }
      catch (Exception ex)
      {
        LoggerProvider.Current.Log(ex);
      }
    }

    private void Refresh()
    {
      EventView.Refresh();
      if (!IsEventGridVisible)
      {
        HistoryReportControlView.Load();
      }
    }

    private void ChangeView()
    {
      // The report is reloaded each time it becomes the visible view; switching back to the grid
      // reloads nothing.
      IsEventGridVisible = !IsEventGridVisible;

      if (!IsEventGridVisible)
      {
        HistoryReportControlView.Load();
      }
    }

    /// <summary>
    /// A report-side network choice brings the grid back into view and replaces all current filters
    /// with a single device filter.
    /// </summary>
    private void OnNetworkFilterApplied(object sender, DeviceAddress deviceAddress)
    {
      IsEventGridVisible = true;
      EventView.FilterControl.ClearFilters(false);
      EventView.FilterControl.AddDeviceFilter(deviceAddress);
    }

    /// <summary>
    /// Same pattern for a screen: all filters are replaced by one equality filter on the screen
    /// column for the chosen path.
    /// </summary>
    private void OnScreenPathFilterApplied(object sender, string screen)
    {
      IsEventGridVisible = true;
      EventView.FilterControl.ClearFilters(false);
      EventView.FilterControl.AddFilter(new SqlEqualityPredicate(HistoryDB.HistoryTable.Screen, SqlEqualityOperator.Equal, screen, false), true);
    }

    /// <summary>
    /// Label format changes refresh the filter display, and the report is rebuilt only when it is
    /// the view currently shown.
    /// </summary>
    private void OnDeviceLabelFormatChanged(object sender, EventArgs e)
    {
      EventView.UpdateDisplay();
      if (!IsEventGridVisible)
      {
        HistoryReportControlView.Load();
      }
    }
  }
}
