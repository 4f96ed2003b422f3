using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Infragistics.Collections;
using Matrix.Common;
using Matrix.Common.Ui;
using Prism.Events;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    /// Provides information related to the silenced panels pane.
    /// </summary>
    internal sealed class SilencedPanelsPaneViewModel : BindableBase
    {
        /// <summary>
        /// Gets data context used by the view.
        /// </summary>
        public ObservableCollectionExtended<SilencablePanelViewModel> Panels { get; }
            = new ObservableCollectionExtended<SilencablePanelViewModel>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SilencedPanelsPaneViewModel"/> class.
        /// </summary>
        /// <param name="matrixDataCache">The matrix data cache.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="eventListReportPrinter">The event list printer.</param>
        /// <param name="silencedEventMonitor">The silence event monitor.</param>
        /// <param name="workstationData">The workstation data.</param>
        /// <param name="viewPermission">The viewPermission.</param>
        public SilencedPanelsPaneViewModel(
            IMatrixDataCache matrixDataCache,
            IEventAggregator eventAggregator,
            EventListReportPrinter eventListReportPrinter,
            SilenceEventMonitor silencedEventMonitor,
            WorkstationData workstationData,
            ViewPermission viewPermission)
        {
            EventAggregator = eventAggregator;
            EventListReportPrinter = eventListReportPrinter;
            SilencedEventMonitor = silencedEventMonitor;
            WorkstationData = workstationData;
            ViewPermission = viewPermission;
            MatrixDataCache = matrixDataCache;

            PrintCommand = new DelegateCommand(Print);
            LoadCommand = new DelegateCommand(Load);
            CloseCommand = new DelegateCommand(Close);
        }

        /// <summary>
        /// Gets InitializationCommand used to initialize the Panel view.
        /// </summary>
        public ICommand LoadCommand { get; }

        /// <summary>
        /// Gets CloseCommand is used to close the panel.
        /// </summary>
        public ICommand CloseCommand { get; }

        /// <summary>
        /// Gets DelegateCommand to Print.
        /// </summary>
        public DelegateCommand PrintCommand { get; }

        /// <summary>
        /// Gets Node silence subscription.
        /// </summary>
        private IDisposable NodeSubscription { get; set; }

        /// <summary>
        /// Gets the event list report printer.
        /// </summary>
        private EventListReportPrinter EventListReportPrinter { get; }

        /// <summary>
        /// Gets the matrix data cache.
        /// </summary>
        private IMatrixDataCache MatrixDataCache { get; }

        /// <summary>
        /// Gets the event aggregator.
        /// </summary>
        private IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Gets the silence event monitor.
        /// </summary>
        private SilenceEventMonitor SilencedEventMonitor { get; }

        /// <summary>
        /// Gets the workstation data.
        /// </summary>
        private WorkstationData WorkstationData { get; }

        /// <summary>
        /// Gets the current device label format.
        /// </summary>
        private DeviceLabelFormat NodeFormat { get; set; }

        /// <summary>
        /// Gets the view's permission.
        /// </summary>
        public ViewPermission ViewPermission { get; }

        /// <summary>
        /// Loads the view model.
        /// </summary>
        private void Load()
        {
            // The format is built before any subscription or load, because every panel row created
            // below captures NodeFormat when it is constructed.
            BuildNodeFormat();

            // The node stream is consumed on the UI thread through SubscribeUi, so OnNodeUpdate
            // changes Panels directly and needs no dispatch of its own.
            NodeSubscription = EventAggregator
                .GetEvent<NodeUpdateEvent>()
                .Select(e => e.Node)
                .SubscribeUi(OnNodeUpdate);

            SilencedEventMonitor.SilencedEventsChanged += OnSilencedEventsChanged;
            WorkstationData.DeviceLabelFormatChanged += OnDeviceLabelFormatChanged;

            // Subscriptions are attached before the initial load so that node or silence changes
            // raised during loading reach the handlers as well.
            LoadNodes();
        }

        /// <summary>
        /// Closes the view model.
        /// </summary>
        private void Close()
        {
            // Unsubscribing here matters because the monitor and workstation data keep their
            // handlers, and therefore this view model, reachable until they are removed.
            NodeSubscription?.Dispose();
            SilencedEventMonitor.SilencedEventsChanged -= OnSilencedEventsChanged;
            WorkstationData.DeviceLabelFormatChanged -= OnDeviceLabelFormatChanged;

            lock (Panels)
            {
                Panels.Clear();
            }
        }

        /// <summary>
        /// Prints the panels.
        /// </summary>
        private void Print()
        {
            var report = new EventsReport(TranslatorExtensions.Translate("Audibles Silenced", 2250));
            List<SilencablePanelViewModel> nodes;
            lock (Panels)
            {
                nodes = Panels.ToList();
            }

            foreach (var es in nodes)
            {
                var r = new EventReport();
                report.Events.Add(r);

                r.AddProperty(TranslatorExtensions.Translate("Node:", 1313), es.DisplayName);
                // A description that is empty stays empty, because the fallback given is the same
                // value.
                r.AddProperty(TranslatorExtensions.Translate("Description:", 6176), es.Description.DefaultIfEmpty(es.Description));
                r.AddProperty(
                    TranslatorExtensions.Translate("Date/Time:", 8450),
                    es.DateTime?.ToString(CultureInfo.CurrentCulture) ?? string.Empty);
                r.AddProperty(
                    TranslatorExtensions.Translate("Silenced", 2252),
                    es.IsSilenced
                        ? TranslatorExtensions.Translate("Yes", 1962)
                        : TranslatorExtensions.Translate("No", 1271));
            }

            EventListReportPrinter.Print(new[] { report });
        }

        /// <summary>
        /// Determines if the specified node wrapper object should be monitored.
        /// </summary>
        /// <param name="node">The node object.</param>
        /// <returns><c>true</c> if it should be monitored; <c>false</c> otherwise.</returns>
        private static bool IsMonitored(INode node)
        {
            // Network address 1 is excluded here and again in LoadNodes, so nodes arriving through
            // update or silence events are filtered the same way as the initial list.
            return node.Network.Address != 1
                && Nfn.IsNode(node.Address);
        }

        /// <summary>
        /// Adds a node to the list.
        /// </summary>
        /// <param name="node">The node object.</param>
        private void AddNode(INode node)
        {
            // A node with a current silence event is listed with its event time and silenced flag;
            // any other node appears as an unsilenced row.
            var e = SilencedEventMonitor.SilencedNodeEvents.FirstOrDefault(s => s.Node.Key == node.Key);
            if (e != null)
            {
                Panels.Add(new SilencablePanelViewModel(e, NodeFormat));
            }
            else
            {
                Panels.Add(new SilencablePanelViewModel(node, NodeFormat));
            }
        }

        /// <summary>
        /// Builds the node label format to display for panels.
        /// </summary>
        private void BuildNodeFormat()
        {
            // A Description node label is replaced by Name for the pane, so the panel row shows
            // the name and keeps the description for its own column.
            NodeFormat = new DeviceLabelFormat(
                WorkstationData.DeviceLabelFormat.NetLabel,
                WorkstationData.DeviceLabelFormat.NodeLabel != NodeDisplay.Description ? WorkstationData.DeviceLabelFormat.NodeLabel : NodeDisplay.Name,
                WorkstationData.DeviceLabelFormat.DeviceLabel);
        }

        /// <summary>
        /// Loads all listed nodes.
        /// </summary>
        private void LoadNodes()
        {
            var nodes = MatrixDataCache.Networks
                .Where(n => n.Address != 1)
                .SelectMany(n => n.Nodes)
                .Where(IsMonitored)
                .ToList();

            lock (Panels)
            {
                // BeginUpdate suppresses change notifications during the clear and refill, so the
                // view reacts once at EndUpdate instead of once for each node.
                Panels.BeginUpdate();
                Panels.Clear();
                nodes.ForEach(AddNode);
            }

            // EndUpdate runs after the lock is released, so the bound view handles the batched
            // notification without the lock held.
            Panels.EndUpdate();
        }

        /// <summary>
        /// Event handler for silenced events changed.
        /// </summary>
        /// <param name="sender">Information about the event monitor that sent the event.</param>
        /// <param name="events">The silenced event.</param>
        private void OnSilencedEventsChanged(object sender, IEnumerable<IEvent> events)
        {
            // The monitor may raise this event away from the UI thread, so changes to Panels are
            // posted to the UI dispatcher.
            Application.Current.InvokeUiIdle(() =>
            {
                lock (Panels)
                {
                    // Each event replaces the node's row: the old row is removed and a new one
                    // added at the end, so a node keeps exactly one row but its position changes.
                    foreach (var e in events.Where(b => IsMonitored(b.Node)))
                    {
                        // Remove the existing node
                        var o = Panels.FirstOrDefault(n => n.Key == e.Node.Key);
                        if (o != null)
                        {
                            Panels.Remove(o);
                        }

                        // A deleted or normal event returns the node to an unsilenced row rather
                        // than removing it, because every monitored node stays listed.
                        if (!e.IsDeleted && e.IsOffnormal)
                        {
                            Panels.Add(new SilencablePanelViewModel(e, NodeFormat));
                        }
                        else
                        {
                            Panels.Add(new SilencablePanelViewModel(e.Node, NodeFormat));
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Event handler for node update.
        /// </summary>
        /// <param name="node">The node object.</param>
        private void OnNodeUpdate(INode node)
        {
            if (!IsMonitored(node))
            {
                return;
            }

            lock (Panels)
            {
                var o = Panels.FirstOrDefault(n => n.Key == node.Key);
                // A row is rebuilt only for a new node or a changed description; other node
                // updates leave the existing row and its silence state in place.
                if (o == null || o.Description != node.Description)
                {
                    if (o != null)
                    {
                        Panels.Remove(o);
                    }

                    // AddNode looks the node up again in the monitor's silenced events, so
                    // rebuilding a row does not lose its silenced time.
                    AddNode(node);
                }
            }
        }

        /// <summary>
        /// Event handler for device label format change.
        /// </summary>
        /// <param name="sender">Information about the sender.</param>
        /// <param name="e">Event information for this event.</param>
        private void OnDeviceLabelFormatChanged(object sender, EventArgs e)
        {
            // The format is rebuilt at once, but the reload is deferred until the UI is idle; rows
            // created before that time already use the new format.
            BuildNodeFormat();
            Application.Current.InvokeUiIdle(LoadNodes);
        }
    }
}
