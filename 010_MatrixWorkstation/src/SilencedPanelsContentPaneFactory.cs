using Infragistics.Windows.DockManager;
using Matrix.Common.Interop.LdcSharedKernel;
using Matrix.Workstation.ViewModels;
using Prism.Events;
using Matrix.Workstation.Views;

namespace Matrix.Workstation
{
    /// <summary>
    /// Provides support for creating a <see cref="ContentPane">content pane</see> that can display silenced events.
    /// </summary>
    internal sealed class SilencedPanelsContentPaneFactory : IContentPaneFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SilencedPanelsContentPaneFactory"/> class.
        /// </summary>
        /// <param name="matrixDataCache">The <see cref="IMatrixDataCache"/> to use to lookup event information.</param>
        /// <param name="eventAggregator">The <see cref="IEventAggregator">event aggregator</see> to use to dispatch network related events.</param>
        /// <param name="eventListReportPrinter">The report printer that will be used to print event details.</param>
        /// <param name="silenceEventMonitor">The silence event monitor to determine silences with specific audible and panel security level permissions.</param>
        /// <param name="workstationData">Workstation Data</param>
        /// <param name="viewPermission">View Permission used in view acknowledge for panel</param>
        public SilencedPanelsContentPaneFactory(IMatrixDataCache matrixDataCache,
                                         IEventAggregator eventAggregator,
                                         EventListReportPrinter eventListReportPrinter,
                                         SilenceEventMonitor silenceEventMonitor, WorkstationData workstationData, ViewPermission viewPermission)
        {
            // The order of these assignments has no effect; Create reads them all only when a pane
            // is built.
            this.EventAggregator = eventAggregator;
            this.EventListReportPrinter = eventListReportPrinter;
            this.SilenceEventMonitor = silenceEventMonitor;
            this.WorkstationData = workstationData;
            this.ViewPermission = viewPermission;
            this.MatrixDataCache = matrixDataCache;

        }

        /// <summary>
        /// Gets the report printer that will be used to print event details.
        /// </summary>
        private EventListReportPrinter EventListReportPrinter { get; }

        /// <summary>
        /// Gets the <see cref="IMatrixDataCache"/> to use to lookup event information.
        /// </summary>
        private IMatrixDataCache MatrixDataCache { get; }

        /// <summary>
        /// Gets the <see cref="IEventAggregator">event aggregator</see> to use to dispatch network related events.
        /// </summary>
        private IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Gets the silence event monitor to determine silences with specific audible and panel security level permissions.
        /// </summary>
        private SilenceEventMonitor SilenceEventMonitor { get; }

        /// <summary>
        /// Gets the UAC workspace data.
        /// </summary>
        private WorkstationData WorkstationData { get; }

        /// <summary>
        /// Gets the <see cref="ViewPermission">permission</see> to use to determine if a user has permission to view or acknowledge events.
        /// </summary>
        private ViewPermission ViewPermission { get; }

        /// <summary>
        /// Creates a new <see cref="ContentPane">content pane</see> that will display silenced events.
        /// </summary>
        /// <param name="key">The internal key to give to the returned content pane.</param>
        /// <returns>A <see cref="SilencedPanelsPane"/> that is configured to display silenced panels.</returns>
        public ContentPane Create(string key)
        {
            // Each call builds a new view model, so panes do not share state. The key argument is
            // not used.
            return new SilencedPanelsPane(new SilencedPanelsPaneViewModel(this.MatrixDataCache,
                                                                          this.EventAggregator,
                                                                          this.EventListReportPrinter,
                                                                          this.SilenceEventMonitor,
                                                                          this.WorkstationData,
                                                                          this.ViewPermission));
        }
    }
}
