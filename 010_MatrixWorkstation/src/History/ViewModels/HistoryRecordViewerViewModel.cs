/*
 * Holds the display fields of the detail pane for one history record. SetHistoryRecord copies and
 * formats the record's fields into bindable properties and looks up an icon color from the
 * accessor's status classes. It also turns the record's screen path into a nested folder chain and
 * starts a separate request for per-device statistics. The request handle is kept so that the next
 * record disposes the earlier request before starting its own.
 */
namespace Matrix.Workstation.History.ViewModels
{
  using System;
  using System.Collections.ObjectModel;
  using System.Globalization;
  using System.IO;
  using System.Windows;
  using System.Windows.Media;
  using Matrix.Common;
  using Matrix.Workstation.History.Database;
  using Prism.Mvvm;

  internal sealed class HistoryRecordViewerViewModel : BindableBase
  {
    private bool _hasData;

    private string _iconLabel;

    private string _iconFilePath;

    private Color _iconColor;

    private string _time;

    private string _receivedTime;

    private string _status;

    private string _acknowledged;

    private string _eventInformation;

    private string _eventDescription;

    private string _analogInformation;

    private string _action;

    private string _network;

    private string _node;

    private string _nodeType;

    private string _device;

    private string _deviceDescription;

    private string _deviceType;

    private int _sequenceNumber;

    private int _deviceEventCount;

    private string _deviceMostRecentEvent;

    /// <summary>
    /// Screen folder chain for the current record; a new collection is built for every record, and
    /// the event view's Clear empties it.
    /// </summary>
    private ObservableCollection<ScreenViewModel> _screens;

    public HistoryRecordViewerViewModel(
      HistoryDataAccessor historyDataAccessor,
      WorkstationData workstationData)
    {
      HistoryDataAccessor = historyDataAccessor;
      WorkstationData = workstationData;
    }

    private HistoryDataAccessor HistoryDataAccessor { get; }

    private HistoryRecordViewModel HistoryRecord { get; set; }

    private WorkstationData WorkstationData { get; }

    /// <summary>
    /// Handle of the latest statistics request; disposed before each new request is started.
    /// </summary>
    private IDisposable StatisticsRequest { get; set; }

    public bool HasData
    {
      get { return _hasData; }
      private set { SetProperty(ref _hasData, value); }
    }

    public string IconLabel
    {
      get { return _iconLabel; }
      private set { SetProperty(ref _iconLabel, value); }
    }

    public string IconFilePath
    {
      get { return _iconFilePath; }
      private set { SetProperty(ref _iconFilePath, value); }
    }

    public Color IconColor
    {
      get { return _iconColor; }
      private set { SetProperty(ref _iconColor, value); }
    }

    public string Network
    {
      get { return _network; }
      private set { SetProperty(ref _network, value); }
    }

    public string Node
    {
      get { return _node; }
      private set { SetProperty(ref _node, value); }
    }

    public string NodeType
    {
      get { return _nodeType; }
      private set { SetProperty(ref _nodeType, value); }
    }

    public string Device
    {
      get { return _device; }
      private set { SetProperty(ref _device, value); }
    }

    public string DeviceDescription
    {
      get { return _deviceDescription; }
      private set { SetProperty(ref _deviceDescription, value); }
    }

    public string DeviceType
    {
      get { return _deviceType; }
      private set { SetProperty(ref _deviceType, value); }
    }

    public string ActualTime
    {
      get { return _time; }
      private set { SetProperty(ref _time, value); }
    }

    public string ReceivedTime
    {
      get { return _receivedTime; }
      private set { SetProperty(ref _receivedTime, value); }
    }

    public string Status
    {
      get { return _status; }
      private set { SetProperty(ref _status, value); }
    }

    public string Acknowledged
    {
      get { return _acknowledged; }
      private set { SetProperty(ref _acknowledged, value); }
    }

    public string EventInformation
    {
      get { return _eventInformation; }
      private set { SetProperty(ref _eventInformation, value); }
    }

    public string Action
    {
      get { return _action; }
      private set { SetProperty(ref _action, value); }
    }

    public string AnalogInformation
    {
      get { return _analogInformation; }
      private set { SetProperty(ref _analogInformation, value); }
    }

    public string EventDescription
    {
      get { return _eventDescription; }
      private set { SetProperty(ref _eventDescription, value); }
    }

    public int SequenceNumber
    {
      get { return _sequenceNumber; }
      private set { SetProperty(ref _sequenceNumber, value); }
    }

    public int DeviceEventCount
    {
      get { return _deviceEventCount; }
      private set { SetProperty(ref _deviceEventCount, value); }
    }

    public string DeviceMostRecentEvent
    {
      get { return _deviceMostRecentEvent; }
      private set { SetProperty(ref _deviceMostRecentEvent, value); }
    }

    public ObservableCollection<ScreenViewModel> Screens
    {
      get { return _screens; }
      private set { SetProperty(ref _screens, value); }
    }

    public void SetHistoryRecord(HistoryRecordViewModel historyRecord)
    {
      HistoryRecord = historyRecord;
      // A null record only clears HasData; every other property keeps the values of the previous
      // record.
      HasData = historyRecord != null;

      if (historyRecord != null)
      {
        // When the label format shows addresses, the icon label uses the point description, with
        // the address taken instead when the description is empty; in any other format it uses the
        // address.
        IconLabel = WorkstationData.DeviceLabelFormat.DeviceLabel == DeviceDisplay.Address
          ? historyRecord.PointDescription.DefaultIfEmpty(HistoryRecord.PointAddress)
          : historyRecord.PointAddress;
        IconFilePath = HistoryDataAccessor.GetDeviceIcon(
          historyRecord.NetNum,
          historyRecord.NodeAddress,
          historyRecord.PointAddress);
        IconColor = GetIconColor(historyRecord.StatusClass);

        // Actual time shows the record's time followed by a translated label and the UTC time in
        // parentheses; status joins the class name and event info with a dash.
        ActualTime = $"{historyRecord.Time} ({"Actual Time UTC".Translate(6263)} {historyRecord.TimeUtc})";
        Status = $"{historyRecord.StatusClass} - {historyRecord.EventInfo}";
        ReceivedTime = historyRecord.ReceiveTimeLocal.ToString(CultureInfo.CurrentCulture);

        EventDescription = historyRecord.EventDescription;
        Acknowledged = historyRecord.AckState.ToString();
        // Event information, action and analog text pass through DefaultIfEmpty, unlike
        // EventDescription above, which is assigned as is.
        EventInformation = historyRecord.EventDescription.DefaultIfEmpty();
        Action = historyRecord.ActionDescription.DefaultIfEmpty();
        AnalogInformation = historyRecord.AnalogInfo.DefaultIfEmpty();

        Network = $"{historyRecord.NetNum} - {historyRecord.NetAlias}";
        Node = $"{historyRecord.NodeAddress} ({historyRecord.NodeAlias})";
        NodeType = historyRecord.NodeType;

        Device = historyRecord.PointAddress;
        DeviceDescription = historyRecord.PointDescription;
        DeviceType = historyRecord.PointType;

        Screens = GetScreen(historyRecord);

        SequenceNumber = historyRecord.SeqNo;
        RequestStatisticsAsync(historyRecord);
      }
    }

    /// <summary>
    /// Linear search through the accessor's status classes on each call. The first class whose name
    /// equals the record's status class supplies the color, and White is returned when none
    /// matches.
    /// </summary>
    private Color GetIconColor(string statusClassName)
    {
      foreach (var statusClass in HistoryDataAccessor.GetStatusClasses())
      {
        if (statusClass.Name == statusClassName)
        {
          return statusClass.Color.ToColor();
        }
      }

      return Colors.White;
    }

    /// <summary>
    /// Splits the screen path on the platform directory separator and links the tokens into a
    /// single chain rather than siblings. The first token is the only root in the result, and each
    /// later token becomes the child of the one before. For example, with a backslash separator,
    /// Site\Floor\Room gives root Site containing Floor containing Room. A null or empty path
    /// yields an empty collection, and empty segments between separators still become nodes with
    /// empty names.
    /// </summary>
    private static ObservableCollection<ScreenViewModel> GetScreen(HistoryRecordViewModel historyRecord)
    {
      var result = new ObservableCollection<ScreenViewModel>();
      if (!string.IsNullOrEmpty(historyRecord.Screen))
      {
        var tokens = historyRecord.Screen.Split(Path.DirectorySeparatorChar);
        ScreenViewModel lastScreenFolder = null;
        foreach (var token in tokens)
        {
          if (lastScreenFolder == null)
          {
            lastScreenFolder = new ScreenViewModel(token);
            result.Add(lastScreenFolder);
          }
          else
          {
            var childFolder = new ScreenViewModel(token);
            lastScreenFolder.Screens.Add(childFolder);
            lastScreenFolder = childFolder;
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Any earlier request is disposed before the new one is stored. The work asks the accessor for
    /// the device's history, keyed by the local time column, and writes the event count and the
    /// most recent event; a missing most recent event is shown as an empty string.
    /// </summary>
    private void RequestStatisticsAsync(HistoryRecordViewModel historyRecord)
    {
      StatisticsRequest?.Dispose();
      StatisticsRequest = TaskHelpers.Delay(() =>
      {
        var statistics = HistoryDataAccessor.GetDeviceHistory(historyRecord, global::Matrix.Common.Db.HistoryDB.HistoryTable.TimeLocal);
        DeviceEventCount = statistics.EventCount;
        DeviceMostRecentEvent = statistics.MostRecentEvent?.ToString(CultureInfo.CurrentCulture) ?? string.Empty;
      }, 750);
    }
  }
}
