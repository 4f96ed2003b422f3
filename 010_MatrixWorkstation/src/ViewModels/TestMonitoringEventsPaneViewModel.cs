/*
 * Drives a test-monitoring events pane, shown either as the common tab or as a tab for one node.
 * In the common tab it lists events from nodes that have no tab of their own; in a node tab it
 * lists events for that node only. Load subscribes to service updates, builds the grid columns,
 * starts a session-time poll, sets the context-menu state and fills Events. After that,
 * OnEventUpdate keeps Events in step with the service, filtered the same way LoadEventList
 * filters. Close undoes the service subscription, the poll and the aggregator subscriptions, so it
 * should follow Load.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Ui.Views;
using Matrix.Workstation.Client;
using Prism.Mvvm;
using System.Windows.Controls;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.ViewModels
{
  internal sealed class TestMonitoringEventsPaneViewModel : BindableBase
  {
    /// <summary>
    /// Common-tab constructor: passes a null node and sets isCommonTab to true.
    /// </summary>
    public TestMonitoringEventsPaneViewModel(
      TestMonitoringService monitoringService,
      IEventAggregator eventAggregator,
      DataModule data,
      DeviceContextMenuViewModelFactory contextMenuFactory,
      TestMonitoringTimeoutService timeoutService,
      IUserLoginService userLoginService,
      IDialogService dialogService,
      IClientController clientController)
        : this(
          monitoringService, eventAggregator, data, null, /*isCommonTab:*/true, contextMenuFactory, timeoutService, userLoginService, dialogService, clientController)
    {
    }

    /// <summary>
    /// Node-tab constructor: the node must not be null, because IsNodeEvent reads its Address and
    /// NetworkAddress for every event.
    /// </summary>
    public TestMonitoringEventsPaneViewModel(
      TestMonitoringService monitoringService,
      IEventAggregator eventAggregator,
      DataModule data,
      TestMonitoringNodesModel testMonitoringNodesModel,
      DeviceContextMenuViewModelFactory contextMenuFactory,
      TestMonitoringTimeoutService timeoutService,
      IUserLoginService userLoginService,
      IDialogService dialogService,
      IClientController clientController)
        : this(
          monitoringService, eventAggregator, data, testMonitoringNodesModel, /*isCommonTab:*/false, contextMenuFactory, timeoutService, userLoginService, dialogService, clientController)
    {
    }

    /// <summary>
    /// Both public constructors lead here; the isCommonTab flag chosen by the caller decides every
    /// later filter and cleanup branch.
    /// </summary>
    private TestMonitoringEventsPaneViewModel(
      TestMonitoringService monitoringService,
      IEventAggregator eventAggregator,
      DataModule data,
      TestMonitoringNodesModel testMonitoringTabNode,
      bool isCommonTab,
      DeviceContextMenuViewModelFactory contextMenuFactory,
      TestMonitoringTimeoutService timeoutService,
      IUserLoginService userLoginService,
      IDialogService dialogService,
      IClientController clientController)
    {
      MonitoringService = monitoringService;
      EventAggregator = eventAggregator;
      Data = data;
      TestMonitoringTabNode = testMonitoringTabNode;
      IsCommonTab = isCommonTab;
      ContextMenuFactory = contextMenuFactory;
      TimeOutService = timeoutService;
      ClientController = clientController;
      UserLoginService = userLoginService;
      DialogService = dialogService;

      Events = new ObservableCollection<TestMonitoringEventModel>();
      ColumnDefinitions = new ObservableCollection<MatrixDataGridColumnInfo>();

      // Only the common tab keeps the list of node tabs. It starts empty, so until a
      // tab-collection change arrives, every event counts as common.
      if (IsCommonTab)
      {
        TestMonitoringNodeTabCollection = new List<TestMonitoringNodesModel>();
      }

      LoadCommand = new DelegateCommand(Load);
      CloseCommand = new DelegateCommand(Close);
      // Print is enabled only while at least one event is visible.
      PrintCommand = new DelegateCommand(Print, () => Events.Any(e => e.IsVisible));
      // Clearing also needs the context menu to be visible, which the session timeout can switch
      // off.
      ClearEventsCommand = new DelegateCommand(ClearAllEvents, () => Events.Any(e => e.IsVisible) && IsContextMenuVisible);

      // Any add, replace, remove or clear of Events re-evaluates both commands and tells the view
      // to recount VisibleEventCount.
      Events.CollectionChanged += (sender, e) =>
      {
        PrintCommand.RaiseCanExecuteChanged();
        ClearEventsCommand.RaiseCanExecuteChanged();
        OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(VisibleEventCount)));
      };
    }

    // dependencies
    IUserLoginService UserLoginService { get; }
    IClientController ClientController { get; }
    IDialogService DialogService { get; }

    TestMonitoringService MonitoringService { get; set; }
    WorkstationData WorkstationData => Data.WorkstationData;

    MatrixDataGridTextColumnInfo[] Columns { get; set; }

    public ObservableCollection<TestMonitoringEventModel> Events { get; set; }

    public DelegateCommand LoadCommand { get; }
    public DelegateCommand CloseCommand { get; }
    public DelegateCommand PrintCommand { get; }
    public DelegateCommand ClearEventsCommand { get; }
    public ObservableCollection<MatrixDataGridColumnInfo> ColumnDefinitions { get; }
    /// <summary>
    /// Recounted on every read. Only events with IsVisible set are counted, not the full size of
    /// Events.
    /// </summary>
    public int VisibleEventCount => Events.Count(e => e.IsVisible);

    public IEventAggregator EventAggregator { get; }
    DataModule Data { get; set; }
    TestMonitoringNodesModel TestMonitoringTabNode { get; }
    bool IsCommonTab { get; }

    /// <summary>
    /// Set only by Load, and only for the common tab; a node tab leaves it null.
    /// </summary>
    List<IDisposable> Subscriptions { get; set; }

    List<TestMonitoringNodesModel> TestMonitoringNodeTabCollection { get; set; }
    DeviceContextMenuViewModelFactory ContextMenuFactory { get; }

    string _remainingSessionTime;
    public string RemainingSessionTime
    {
      get => _remainingSessionTime;
      set => SetProperty(ref _remainingSessionTime, value);
    }

    bool _isContextMenuVisible;
    public bool IsContextMenuVisible
    {
      get => _isContextMenuVisible;
      // The command is re-evaluated after the property is set, because its CanExecute reads this
      // flag.
      set
      {
        SetProperty(ref _isContextMenuVisible, value);
        ClearEventsCommand.RaiseCanExecuteChanged();
      }
    }

    IDisposable SessionTimePoll { get; set; }
    TestMonitoringTimeoutService TimeOutService { get; }

    Matrix.Common.Db.TestMonitoringContactDetails _testMonitoringContactDetails;
    public TestMonitoringContactDetails TestMonitoringContactDetails
    {
      get { return _testMonitoringContactDetails; }
      set { SetProperty(ref _testMonitoringContactDetails, value); }
    }

    public string UserNameTranslation => MLStrings.UserName;
    public string ContactNoTranslation => MLStrings.PhoneNumber;
    public string EmailIdTranslation => MLStrings.EmailId;
    public string DescriptionTranslation => MLStrings.Description;
    public string SessionTimeTranslation => MLStrings.SessionTimeLabel;

    void Load()
    {
      MonitoringService.EventUpdate += OnEventUpdate;
      if (IsCommonTab)
      {
        Subscriptions = new List<IDisposable> {
          EventAggregator
            .GetEvent<TestMonitoringNodeTabCollectionChangeEvent>()
            .Subscribe(OnNodeTabCollectionChange),
          EventAggregator
            .GetEvent<TestMonitoringProfileUpdateEvent>()
            .Subscribe((e) => LoadTestMonitoringContactDetails()) };
      }

      // Columns are built only on the first Load, so a repeated Load does not add duplicate
      // ColumnDefinitions.
      if (Columns == null)
      {
        Columns = new[] {
               new MatrixDataGridTextColumnInfo {
        					// This is the only column with an initial sort direction (descending
        					// by time), so Print sorts by it unless the view changes sort state.
        					Header = "Time/Date".Translate(1854),
        					BindingPath = nameof(TestMonitoringEventModel.Time),
                  SortDirection = ListSortDirection.Descending,
        					Width = 2699 },
              new MatrixDataGridTextColumnInfo {
        					Header = "Node".Translate(2195),
        					BindingPath = nameof(TestMonitoringEventModel.Node),
        					Width = 2200 },
              new MatrixDataGridTextColumnInfo {
        					Header = "Device Type".Translate(2172),
        					BindingPath = nameof(TestMonitoringEventModel.DeviceType),
        					Width = 2400 },
              new MatrixDataGridTextColumnInfo {
                 Header = "Network".Translate(2456),
                 BindingPath = nameof(TestMonitoringEventModel.Network),
                 Width = 2200 },
              new MatrixDataGridTextColumnInfo {
        					Header = MLStrings.PointLabel,
        					BindingPath = nameof(TestMonitoringEventModel.Device),
        					Width = 2900 },
              new MatrixDataGridTextColumnInfo {
        					Header = "Status".Translate(1715),
        					BindingPath = nameof(TestMonitoringEventModel.Status),
        					Width = 1800 },
              new MatrixDataGridTextColumnInfo {
        					Header = "Description".Translate(2169),
        					BindingPath = nameof(TestMonitoringEventModel.Description),
        					Width = 3200 }
          };

        // Widths are written in twips. Each one is converted with FromTwips and added to
        // ColumnDefinitions in declaration order, which is also the order of fields in a printed
        // report.
        for (int i = 0; i < Columns.Length; i++)
        {
          var column = Columns[i];
          // convert column width from twips to pixels
          column.Width = ((double)((int)column.Width.Value).FromTwips());
          ColumnDefinitions.Add(column);
        }
      }

      // Every poll rebuilds RemainingSessionTime from the configured EndTime. For example, 1 h 5
      // min 3 s left gives "1:5:3", with no zero padding. Once EndTime has passed, it shows
      // "00:00:00".
      SessionTimePoll = TaskHelpers.Poll(() =>
       {
         var diff = WorkstationData.TestMonitoringConfigContactDetails.EndTime.Subtract(DateTime.Now);
        if (diff.TotalSeconds > 0)
          RemainingSessionTime = diff.Hours + ":" + diff.Minutes + ":" + diff.Seconds;
        else
          RemainingSessionTime = "00:00:00";
      }, 1 * 1000);

      // A TimeOut of zero or less means the session has no limit, so the menu is shown. Otherwise
      // it is shown only while EndTime is still at or after now.
      IsContextMenuVisible = Data.WorkstationData.TestMonitoringConfigContactDetails.TimeOut > 0 ? Data.WorkstationData.TestMonitoringConfigContactDetails.EndTime >= DateTime.Now : true;
      // The timeout event hides the menu, and a change to the timeout settings shows it again.
      // Both go through the setter, so the clear command is re-evaluated.
      TimeOutService.TestMonitoringSessionTimeOutEvent += () =>
        {
          IsContextMenuVisible = false;
        };
      Data.WorkstationData.TestMonitoringTimeoutChanged += (sender, e) =>
      {
        IsContextMenuVisible = true;
      };

      LoadTestMonitoringContactDetails();
      LoadEventList();
    }

    /// <summary>
    /// Rebuilds Events from scratch with the service's full event list, using the filter for this
    /// tab kind.
    /// </summary>
    void LoadEventList()
    {
      Events.Clear();
      if (IsCommonTab)
      {
        foreach (var e in MonitoringService.GetEvents().Where(e => IsCommonEvent(e)))
        {
          Events.Add(new TestMonitoringEventModel(e, WorkstationData, ContextMenuFactory, this));
        }
      }
      else
      {
        foreach (var e in MonitoringService.GetEvents().Where(e => IsNodeEvent(e)))
        {
          Events.Add(new TestMonitoringEventModel(e, WorkstationData, ContextMenuFactory, this));
        }
      }
    }

    /// <summary>
    /// An event belongs to the common tab unless some open node tab matches both its node address
    /// and its network address. For example, a tab for node 3 on network 1 takes event (3,1) but
    /// not event (3,2).
    /// </summary>
    bool IsCommonEvent(IEvent e)
    {
      if (TestMonitoringNodeTabCollection.Any(n => n.Address == e.Node.Address && n.NetworkAddress == e.Node.Network.Address))
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Both addresses must match; the same node address on another network is a different node.
    /// </summary>
    bool IsNodeEvent(IEvent e)
    {
      return e.Node.Address == TestMonitoringTabNode.Address 
        && e.Node.Network.Address == TestMonitoringTabNode.NetworkAddress;
    }

    /// <summary>
    /// Applies the same tab-specific filter as LoadEventList, so live updates and full reloads
    /// agree on what belongs to this pane.
    /// </summary>
    bool IsAddEvent(IEvent e)
    {
      if (IsCommonTab)
      {
        if (IsCommonEvent(e))
        {
          return true;
        }
      }
      else
      {
        if (IsNodeEvent(e))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Events are matched by Key. ADD is ignored if the key is already present, which prevents
    /// duplicates. UPDATE replaces the item at the same index, so its position is kept. UPDATE or
    /// REMOVE for an unknown key does nothing.
    /// </summary>
    void OnEventUpdate(object sender, TestMonitoringEventArgs args)
    {
      var e = args.Event;
      if (IsAddEvent(e))
      {
        // Within this class, only this handler locks Events, so concurrent update calls are
        // applied one at a time.
        lock (Events)
        {
          // A new model is built for every action, including REMOVE; for REMOVE it is only used to
          // find the match by Key.
          var newEvent = new TestMonitoringEventModel(e, WorkstationData, ContextMenuFactory , this);
          var foundEvent = Events.FirstOrDefault(ev => ev.Key == e.Key);

          switch (args.Action)
          {
            case TestMonitoringService.EventAction.ADD:
              {
                if (foundEvent == null)
                {
                  Events.Add(newEvent);
                }
                break;
              }

            case TestMonitoringService.EventAction.UPDATE:
              {
                if (foundEvent != null)
                {
                  Events[Events.IndexOf(foundEvent)] = newEvent;
                }
                break;
              }

            case TestMonitoringService.EventAction.REMOVE:
              {
                if (foundEvent != null)
                {
                  Events.Remove(foundEvent);
                }
                break;
              }
          }
        }
      }
    }

    /// <summary>
    /// Called when the set of open node tabs changes. Reloading moves events of newly tabbed nodes
    /// out of the common list and brings back events of nodes whose tab is gone.
    /// </summary>
    void OnNodeTabCollectionChange(TestMonitoringNodeTabCollectionChangeEvent e)
    {
      TestMonitoringNodeTabCollection = e.TestMonitoringNodeTabs;
      LoadEventList();
    }

    void LoadTestMonitoringContactDetails()
    {
      TestMonitoringContactDetails = WorkstationData.TestMonitoringConfigContactDetails;
    }

    /// <summary>
    /// Prints only visible events, sorted to match the grid, with one report field for each visible
    /// column.
    /// </summary>
    void Print()
    {
      var printer = new EventListReportPrinter();
      var report = new EventsReport(MLStrings.TestMonitoringEvents);

      var events = new List<TestMonitoringEventModel>(Events.Where(ee => ee.IsVisible));

      // Uses the first column that has a sort direction. The multiplier is 1 for ascending and -1
      // for descending.
      var sortColumn = ColumnDefinitions.FirstOrDefault(c => c.SortDirection != null) as MatrixDataGridTextColumnInfo;
      if (sortColumn?.SortDirection != null)
      {
        var propertyInfo = typeof(TestMonitoringEventModel)
          .GetProperty(sortColumn.BindingPath);
        // If a value is null or not IComparable, the inner result is -1, so that item is placed
        // before the other one for that comparison, before the multiplier is applied.
        events.Sort((a, b) => 
          (sortColumn.SortDirection.Value == ListSortDirection.Ascending ? 1 : -1) 
            * ((propertyInfo?.GetValue(a) as IComparable)?.CompareTo(propertyInfo?.GetValue(b)) ?? -1));
      }

      foreach (var ee in events)
      {
        var @event = new EventReport();

        report.Events.Add(@event);

        // Fields are added under each column's header, in column order. DateTime values are
        // formatted with the current culture; other values use ToString, or null if the value is
        // null.
        foreach (var column in ColumnDefinitions)
        {
          if (column.Visibility == System.Windows.Visibility.Visible)
          {
            // The cast holds because Load adds only MatrixDataGridTextColumnInfo columns to
            // ColumnDefinitions.
            var textColumn = (MatrixDataGridTextColumnInfo)column;
            var propertyInfo = ee.GetType().GetProperty(textColumn.BindingPath);
            if (propertyInfo != null)
            {
              var value = propertyInfo.GetValue(ee);

              string valueString;
              if (value is DateTime dateTime)
              {
                valueString = dateTime.ToString(System.Globalization.CultureInfo.CurrentCulture);
              }
              else
              {
                valueString = value?.ToString();
              }

              @event.AddProperty(textColumn.Header, valueString);
            }
          }
        }
      }

      printer.Print(new EventsReport[] { report });
    }

    /// <summary>
    /// The snapshot is taken before the prompt and includes hidden events as well as visible ones.
    /// If confirmed, one ClearEvent request per event goes to the client controller, with a
    /// translated message naming the logged-in user, or an empty name if none. Events itself is not
    /// changed here.
    /// </summary>
    void ClearAllEvents()
    {
      var events = Events.ToList();
      var confirmationResult = DialogService.OpenPrompt(MLStrings.ClearEventsMessage, MLStrings.ClearEvents);
      if (confirmationResult)
      {
        foreach (var e in events)
        {
          var finalMessage = "User %1 cleared event".Translate(6772, UserLoginService.User?.NameFml ?? string.Empty);
          ClientController.ClearEvent(e.Event.Network.Address, e.Event.Node.Address, e.Event.Device.Address, e.Event.CardNumber, e.Event.CardFacilityCode, e.Event.StatusId, finalMessage, false);
        }
      }
    }
    /// <summary>
    /// Reverses Load's subscriptions and stops the poll. A node tab instead publishes a close event
    /// with its node, and Events is emptied in both cases.
    /// </summary>
    void Close()
    {
      if (MonitoringService != null)
      {
        MonitoringService.EventUpdate -= OnEventUpdate;
      }

      SessionTimePoll?.Dispose();

      if (IsCommonTab)
      {
        Subscriptions?.ForEach((s) =>
        {
          s.Dispose();
        });
        // The list is cleared in place, so a later reload here treats every event as common until
        // a new tab collection arrives.
        TestMonitoringNodeTabCollection?.Clear();
      }
      else
      {
        EventAggregator?.Publish(new TestMonitoringNodeTabCloseEvent(TestMonitoringTabNode));
      }

      Events?.Clear();
    }
  }
}
