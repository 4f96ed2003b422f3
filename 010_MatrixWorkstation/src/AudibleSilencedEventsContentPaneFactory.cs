using Infragistics.Windows.DockManager;
using Matrix.Workstation.ViewModels;
using Prism.Events;
using Matrix.Workstation.Views;
using Matrix.Common;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation
{
    /// <summary>
    /// Provides support for creating a <see cref="ContentPane">content pane</see> that can display audible silenced events.
    /// </summary>
    internal sealed class AudibleSilencedEventsContentPaneFactory : IContentPaneFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AudibleSilencedEventsContentPaneFactory"/> class.
        /// </summary>
        /// <param name="eventListPaneFactory">The event list pane factory to use to create the content pane.</param>
        /// <param name="systemConfiguration">The system configuration.</param>
        /// <param name="silencedPanelsContentPaneFactory">The silence panels content pane factory.</param>
        /// <param name="viewPermission">The <see cref="ViewPermission">permission</see> to use to determine if a user has permission to view acknowledge buttons.</param>
        /// <param name="matrixDataCache">The <see cref="IMatrixDataCache"/> to use to lookup event information.</param>
        /// <param name="eventAggregator">The <see cref="IEventAggregator">event aggregator</see> to use to dispatch network related events.</param>
        public AudibleSilencedEventsContentPaneFactory(EventListPaneFactory eventListPaneFactory, SystemConfiguration systemConfiguration, SilencedPanelsContentPaneFactory silencedPanelsContentPaneFactory, ViewPermission viewPermission, IMatrixDataCache matrixDataCache, IEventAggregator eventAggregator)
        {
            this.EventListPaneFactory = eventListPaneFactory;
            this.SystemConfiguration = systemConfiguration;
            this.SilencedPanelsContentPaneFactory = silencedPanelsContentPaneFactory;
            this.ViewPermission = viewPermission;
            this.MatrixDataCache = matrixDataCache;
            this.EventAggregator = eventAggregator;
        }

        /// <summary>
        /// Gets the event list pane factory to use to create the content pane.
        /// </summary>
        private EventListPaneFactory EventListPaneFactory { get; }

        /// <summary>
        /// Gets <see cref="SystemConfiguration"/>.
        /// </summary>
        private SystemConfiguration SystemConfiguration { get; }

        /// <summary>
        /// Gets the silence panels content pane factory.
        /// </summary>
        private SilencedPanelsContentPaneFactory SilencedPanelsContentPaneFactory { get; }

        /// <summary>
        /// Gets the <see cref="IMatrixDataCache"/> to use to lookup event information.
        /// </summary>
        private IMatrixDataCache MatrixDataCache { get; }

        /// <summary>
        /// Gets the <see cref="IEventAggregator">event aggregator</see> to use to dispatch network related events.
        /// </summary>
        private IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Gets the <see cref="ViewPermission">permission</see> to use to determine if a user has permission to view or acknowledge events.
        /// </summary>
        private ViewPermission ViewPermission { get; }

        /// <summary>
        /// Creates a new <see cref="ContentPane">content pane</see> that will display audible silenced events.
        /// </summary>
        /// <param name="key">The internal key to give to the returned content pane.</param>
        /// <returns>A <see cref="ContentPane">content pane</see> that is configured to display audible silenced events.</returns>
        public ContentPane Create(string key)
        {
            // When AckFollowsPanel is set, this returns the silenced-panels pane instead of the
            // event-list pane.
            if (this.SystemConfiguration.AckFollowsPanel)
            {
                return this.SilencedPanelsContentPaneFactory.Create(key);
            }

            // The two false flags are passed positionally; their meaning is defined by
            // EventListDisplayConfiguration.
            var configuration = new EventListDisplayConfiguration("Audibles Silenced".Translate(2250), false, false, this.ViewPermission);
            // The filter keeps only events whose IsSilence flag is set.
            var eventSource = new EventListEventSource(EventAggregator, MatrixDataCache, e => e.IsSilence);
            return this.EventListPaneFactory.Create(configuration, eventSource);
        }
    }
}
