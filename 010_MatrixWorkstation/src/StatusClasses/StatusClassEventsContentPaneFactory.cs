using System;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.ViewModels;
using Matrix.Workstation.Views;

namespace Matrix.Workstation.StatusClasses
{
    /// <summary>
    /// A content pane factory creating a new pane of type StatusClassEventsContentPaneFactory.
    /// </summary>
    internal sealed class StatusClassEventsContentPaneFactory : IContentPaneFactory
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusClassEventsContentPaneFactory"/> class.
        /// </summary>
        /// <param name="matrixDataCache"> Cache of matrix data. </param>
        /// <param name="eventListPaneFactory"> Factory for event list panes. </param>
        /// <param name="viewPermission"> The view permission service. </param>
        /// <param name="eventAggregator"> The event aggregator. </param>
        public StatusClassEventsContentPaneFactory(
            IMatrixDataCache matrixDataCache, 
            EventListPaneFactory eventListPaneFactory,
            StatusClassViewPermission viewPermission,
            IEventAggregator eventAggregator) {
            this.MatrixDataCache = matrixDataCache;
            EventListPaneFactory = eventListPaneFactory;
            ViewPermission = viewPermission;
            EventAggregator = eventAggregator;
        }

        private IMatrixDataCache MatrixDataCache { get; }

        private IEventAggregator EventAggregator { get; }

        private EventListPaneFactory EventListPaneFactory { get; }

        private StatusClassViewPermission ViewPermission { get; }

        /// <inheritdoc />
        public Infragistics.Windows.DockManager.ContentPane Create(string key)
        {
            // The key looks like "StatusClassEvents_7"; the id is the text after the first
            // underscore, and a non-numeric key throws.
            int statusClassId = int.Parse(key.Substring(key.IndexOf('_') + 1));

            var statusClass = this.MatrixDataCache.GetStatusClass(statusClassId);

            // Hidden unless status class is VeriFire.
            if (!statusClass.IsVisible && statusClass.Id != 11)
            {
                // Returning null means no pane is created for a hidden class.
                return null;
            }

            // trouble and test.
            bool showDetails = statusClass.Id == 7;

            return EventListPaneFactory.Create(
                new EventListDisplayConfiguration(statusClass.Name, showDetails, false, ViewPermission),
                new EventListEventSource(
                    EventAggregator,
                    this.MatrixDataCache,
                    e => MatrixDataCache.GetStatusClassForList(e.OffnormalStatusClass).Id == statusClassId && !e.IsWalkTest
                         && !e.IsTestMonitored));
        }
    }
}
