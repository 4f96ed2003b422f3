/*
 * Base collection for an events pane that shows one list type from MainEventListService. Load
 * subscribes to the service's events and adds a row for every monitored event whose client
 * acknowledgement matches the list type. It then lays out the grid columns from the stored
 * ColumnOrders and ColumnWidths. Close undoes the subscriptions, empties the collection and writes
 * the current column order and widths back. Subclasses supply the list type and where orders and
 * widths are stored. Between Load and Close, service events add, remove and relabel rows in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Matrix.Common;
using Matrix.Common.Ui;
using Matrix.Common.Ui.Views;

namespace Matrix.Workstation.ViewModels
{
    abstract class EventsPaneViewModel : ObservableCollection<EventsPaneEventViewModel>
    {
        protected EventsPaneViewModel(MainEventListService monitoredEventService,
                                      DeviceContextMenuViewModelFactory deviceContextMenuViewModelFactory,
                                      IEventAggregator eventAggregator,
                                      WorkstationData workstationData,
                                      IMatrixDataCache matrixDataCache,
                                      ViewPermission viewPermission)
        {
            MainEventListService = monitoredEventService;
            DeviceContextMenuViewModelFactory = deviceContextMenuViewModelFactory;
            EventAggregator = eventAggregator;
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;
            ViewPermission = viewPermission;

            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
            ColumnDefinitions = new ObservableCollection<MatrixDataGridColumnInfo>();
            // These are the seven data columns in their canonical order. Each index in
            // ColumnOrders and ColumnWidths refers to a position in this array, not to a position
            // on screen.
            Columns = new MatrixDataGridColumnInfo[]
                          {
                              new MatrixDataGridTextColumnInfo {Header = "Point".Translate(2660), BindingPath = "DeviceDisplay"},
                              new MatrixDataGridTextColumnInfo {Header = "Reported Time".Translate(2659), BindingPath = "Time"},
                              new MatrixDataGridTextColumnInfo {Header = "Status".Translate(1715), BindingPath = "Status"},
                              new MatrixDataGridTextColumnInfo {Header = "Network".Translate(2456), BindingPath = "Network"},
                              new MatrixDataGridTextColumnInfo {Header = "Node".Translate(2195), BindingPath = "Node"},
                              new MatrixDataGridTextColumnInfo {Header = "Point Type".Translate(2172), BindingPath = "DeviceType"},
                              new MatrixDataGridTextColumnInfo {Header = "Description".Translate(2169), BindingPath = "DeviceDescription"}
                          };
            // The index is a position in ColumnDefinitions. Index 0 is the fixed indicator column,
            // so it can never be hidden. The visible count includes the indicator. For example,
            // indicator plus two data columns makes 3 visible, so one more can be hidden. Once
            // only 2 are visible, requests are ignored, which leaves at least one data column
            // showing.
            HideColumnCommand = new DelegateCommand<object>(c =>
            {
                var index = (int)c;
                if (index > 0 && ColumnDefinitions.Count(c2 => c2.Visibility == Visibility.Visible) > 2)
                    ColumnDefinitions[index].Visibility = Visibility.Collapsed;
            });

            ShowAllColumnsCommand = new DelegateCommand(() =>
            {
                foreach (var col in ColumnDefinitions.Where(c => c.Visibility != Visibility.Visible))
                {
                    col.Visibility = Visibility.Visible;
                    // A restored column keeps its width if that width is over 15. Otherwise it
                    // reopens at 100, so a column dragged almost shut does not come back
                    // invisible.
                    col.Width = (col.Width.Value > 15) ? col.Width : 100;
                }
            });
        }

        MainEventListService MainEventListService { get; }

        DeviceContextMenuViewModelFactory DeviceContextMenuViewModelFactory { get; }

        IEventAggregator EventAggregator { get; }

        protected WorkstationData WorkstationData { get; }

        IMatrixDataCache MatrixDataCache { get; }

        public ViewPermission ViewPermission { get; }

        public System.Windows.Input.ICommand LoadCommand { get; }

        public System.Windows.Input.ICommand CloseCommand { get; }

        public System.Windows.Input.ICommand HideColumnCommand { get; }

        public System.Windows.Input.ICommand ShowAllColumnsCommand { get; }

        public ObservableCollection<MatrixDataGridColumnInfo> ColumnDefinitions { get; }

        protected MatrixDataGridColumnInfo[] Columns { get; }

        protected abstract MainEventListService.ListType ListType { get; }

        protected abstract IList<int> ColumnOrders { get; set; }

        protected abstract IList<int> ColumnWidths { get; set; }

        private void OnDeviceDescriptionFormatChanged(object sender, EventArgs e)
        {
            // A change of label format re-labels every row with the new format.
            this.ForEach(ev => ev.DeviceDisplay = ev.Model.Device.ToString(MainEventListService.WorkstationData.DeviceLabelFormat));
        }

        void OnNodeUpdate(object sender, INode node)
        {
            // HasControl is refreshed on every row belonging to the updated node, whatever the
            // label settings are.
            this.Where(ev => ev.NodeKey == node.Key)
                .ForEach(ev => ev.HasControl = node.HasControl);

            // Labels are rebuilt only when the node label shows node descriptions and
            // UsePanelDescriptions is on.
            if (MainEventListService.WorkstationData.DeviceLabelFormat.NodeLabel == NodeDisplay.NodeDescription && MatrixDataCache.UsePanelDescriptions)
            {
                this.Where(ev => ev.NodeKey == node.Key)
                    .ForEach(ev => ev.DeviceDisplay = ev.Model.Device.ToString(MainEventListService.WorkstationData.DeviceLabelFormat));
            }
        }

        void OnDeviceUpdate(object sender, IDevice device)
        {
            // The same rule as for nodes applies: only a description-based device label with
            // UsePanelDescriptions on causes these rows to be rebuilt.
            if (MainEventListService.WorkstationData.DeviceLabelFormat.DeviceLabel == DeviceDisplay.DeviceDescription && MatrixDataCache.UsePanelDescriptions)
            {
                this.Where(ev => ev.DeviceKey == device.Key)
                    .ForEach(ev => ev.DeviceDisplay = ev.Model.Device.ToString(MainEventListService.WorkstationData.DeviceLabelFormat));
            }
        }

        private void Model_Update(object sender, MainEventListUpdateEventArgs e)
        {
            // The service reports changes for every list. Updates for any other list type are
            // ignored.
            if (e.ListType == ListType)
            {
                switch (e.Action)
                {
                    case MainEventListService.Action.Add:
                        // New rows are appended at the end; nothing in this class re-sorts the
                        // collection.
                        Add(new EventsPaneEventViewModel(e.Event, e.Event.Device.ToString(MainEventListService.WorkstationData.DeviceLabelFormat), DeviceContextMenuViewModelFactory, EventAggregator));
                        break;

                    case MainEventListService.Action.Remove:
                        // Rows are matched by event Key, and only the first match is removed. A
                        // key that is not present is ignored.
                        var evm = this.FirstOrDefault(ev => ev.Key == e.Event.Key);
                        if (evm != null)
                        {
                            Remove(evm);
                        }
                        break;

                }
            }
        }

        IDisposable PopupSubscription { get; set; }

        /// <summary>
        /// Subscriptions are made before the existing events are copied in. Load does not clear the
        /// collection; Close does.
        /// </summary>
        public void Load()
        {
            MainEventListService.DeviceDescriptionFormatChanged += OnDeviceDescriptionFormatChanged;
            MainEventListService.Update += Model_Update;
            MainEventListService.Load += Model_Load;
            MainEventListService.NodeUpdate += OnNodeUpdate;
            MainEventListService.DeviceUpdate += OnDeviceUpdate;
            // The token is kept so that Close can dispose it.
            PopupSubscription = EventAggregator.GetEvent<DevicePopupClosedEvent>().Subscribe(_ => OnDevicePopupClosed());

            // The Acknowledged list shows only client-acknowledged events. Every other list type
            // shows only the events that are not client-acknowledged.
            var isClientAcked = ListType == MainEventListService.ListType.Acknowledged;
            foreach(var ev in MainEventListService.MonitoredEvents.Where(ee => ee.IsClientAcknowledged == isClientAcked))
            {
                Add(new EventsPaneEventViewModel(ev, ev.Device.ToString(MainEventListService.WorkstationData.DeviceLabelFormat), DeviceContextMenuViewModelFactory, EventAggregator));
            }
            LoadColumns();
        }

        private void LoadColumns()
        {
            ColumnDefinitions.Clear();
            // The indicator column always sits at position 0 with a fixed width of 48. This is why
            // data columns start at position 1 in ColumnDefinitions.
            ColumnDefinitions.Add(new MatrixDataGridTemplateColumnInfo
                                  {
                                      CellTemplateName = "EventsPaneIndicatorCellTemplate",
                                      Width = 48,
                                      MinWidth = 48,
                                      MaxWidth = 48
                                  });

            var columnOrders = ColumnOrders;
            var columnWidths = ColumnWidths;

            // Loop step i is a screen position. IndexOf(i) finds which canonical column belongs
            // there, and its width is looked up by that canonical index. For example, if orders
            // start [1, 0, …], then "Reported Time" comes first and "Point" second. ColumnOrders
            // must contain every value from 0 to Columns.Length - 1, or IndexOf returns -1. A
            // stored width of 0 brings the column back collapsed.
            for (int i = 0; i < Columns.Length; i++)
            {
                var index = columnOrders.IndexOf(i);
                var col = Columns[index];
                col.Width = columnWidths[index];
                col.Visibility = (col.Width == 0) ? Visibility.Collapsed : Visibility.Visible;
                ColumnDefinitions.Add(col);
            }
        }

        private void Close()
        {
            // Rows are cleared before unsubscribing. Clearing does not touch the column
            // definitions that are read below.
            Clear();
            MainEventListService.DeviceDescriptionFormatChanged -= OnDeviceDescriptionFormatChanged;
            MainEventListService.Update -= Model_Update;
            MainEventListService.Load -= Model_Load;
            MainEventListService.DeviceUpdate -= OnDeviceUpdate;
            MainEventListService.NodeUpdate -= OnNodeUpdate;
            PopupSubscription?.Dispose();

            var orders = new List<int>();
            var widths = new List<int>();
            foreach(var col in Columns)
            {
                // Subtracting 1 removes the indicator column, so the saved order uses the same
                // 0-based positions that LoadColumns reads.
                orders.Add(ColumnDefinitions.IndexOf(col)-1);
                if (col.Visibility != Visibility.Visible)
                {
                    // A hidden column is saved as width 0. LoadColumns reads 0 as collapsed, so
                    // hidden columns stay hidden on the next Load.
                    widths.Add(0);
                }
                else
                {
                    widths.Add((int)col.Width.Value);
                }
            }
            ColumnOrders = orders;
            ColumnWidths = widths;
        }

        private void Model_Load(object sender, EventArgs e)
        {
            // A service Load only empties this pane. Rows come back through later Update Add
            // actions or through another call to this class's Load.
            Clear();
        }

        private void OnDevicePopupClosed()
        {
            // This undoes the IsSelected that ShowDeviceDetails set on whichever row opened the
            // popup.
            this.ForEach(e => e.IsSelected = false);
        }
    }
}
