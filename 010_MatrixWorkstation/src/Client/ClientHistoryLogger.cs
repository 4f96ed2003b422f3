using System;
using System.Globalization;
using System.Linq;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.History;

namespace Matrix.Workstation.Client
{
	/// <summary>
	/// Performs logic for client event history interactions
	/// </summary>
	internal sealed class ClientHistoryLogger : IDisposable
    {
        #region Data Members

        /// <summary>
        /// Initializes a new instance of the <see cref="Workstation.Client.ClientHistoryLogger"/> class.
        /// </summary>
        public ClientHistoryLogger(
            IEventAggregator eventAggregator,
            WorkstationData workstationData,
            HistoryWriter historyLogger,
            IMatrixDataCache matrixDataCache)
        {
            // The constructor stores its dependencies before subscribing, so AddEvent never runs
            // against an unset property.
            EventAggregator = eventAggregator;
            WorkstationData = workstationData;
            HistoryLogger = historyLogger;
            MatrixDataCache = matrixDataCache;

            // Every EventUpdateEvent flows through AddEvent until Dispose drops this subscription.
            EventSubscription = EventAggregator.GetEvent<EventUpdateEvent>()
                .Select(e => e.Event)
                .Subscribe(AddEvent);
        }

        #endregion Data Members

        #region Properties

        /// <summary>
        /// Gets the event aggregator.
        /// </summary>
        /// <value>
        /// The event aggregator.
        /// </value>
        private IEventAggregator EventAggregator { get; }

        /// <summary>
        /// Gets the history logger.
        /// </summary>
        /// <value>
        /// The history logger.
        /// </value>
        private HistoryWriter HistoryLogger { get; }

        /// <summary>
        /// Gets the workstation data.
        /// </summary>
        /// <value>
        /// The workstation data.
        /// </value>
        private WorkstationData WorkstationData { get; }

        /// <summary>
        /// Gets the matrix data cache.
        /// </summary>
        /// <value>
        /// The matrix data cache.
        /// </value>
        private IMatrixDataCache MatrixDataCache { get; }

        /// <summary>
        /// Gets the event subscription.
        /// </summary>
        /// <value>
        /// The event subscription.
        /// </value>
        private IDisposable EventSubscription { get; }

        #endregion Properties

        #region Other Methods

		/// <summary>
		/// Performs cleanup
		/// </summary>
		public void Dispose() => EventSubscription?.Dispose();

		/// <summary>
		/// Determines whether the specified event is written to history or not
		/// </summary>
		/// <returns>
		/// <c>true</c> if [is written to history] [the specified event]; otherwise, <c>false</c>.
		/// </returns>
		private bool IsWrittenToHistory(IEvent e)
		{
			// A deleted event with an internal status is never written; deleted events with other
			// statuses still are.
			if (e.IsDeleted && e.StatusId.In(Status.InternalStatuses))
			{
				return false;
			}

			// Events flagged as already existing are skipped so they are not logged a second time.
			if (e.IsExistingEvent)
			{
				return false;
			}

			// With HistoryNoBackgroundEvents set, point-active, zone-on and control-point-on
			// events are kept out of history.
			if (WorkstationData.HistoryNoBackgroundEvents
				&& e.StatusId.In(Status.PointActive, Status.ZoneOn, Status.ControlPointOn))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adds the event to history
		/// </summary>
		private void AddEvent(IEvent e)
        {
            if (!IsWrittenToHistory(e))
            {
                return;
            }

            var hist = HistoryLogger;

			// Test-monitored events get the test monitoring text put in front of their status.
			var testing = e.IsTestMonitored ? MLStrings.TestMonitoringFilterText : string.Empty;

			// The card field pads the number to nine digits and then adds the facility code, so
			// card 42 with code 7 becomes "0000000427"; zero or a negative number shows the
			// translated "N/A".
			var rec = new HistoryRecord(
                e.ReceivedTime,
                e.Time,
                e.Time.ToUniversalTime(),
                testing + e.GetDetailedEventStatus().DefaultIfEmpty(),
                e.StatusClass?.Name,
                e.EventDescription,
                e.ActionDescription,
                e.IsClientAcknowledged,
                e.CardNumber > 0 ? $"{e.CardNumber.ToString("000000000", CultureInfo.CurrentCulture)}{e.CardFacilityCode}" : "N/A".Translate(),
                Math.Abs(e.AnalogValue) < 0.00001 ? " " : $"{e.AnalogValue.ToString(CultureInfo.CurrentCulture)} {e.AnalogUnit}",
                e.Network.Address,
                e.Network.Address > 1 ? e.Network.Name : "Network".Translate(),
                e.Node.Address,
                e.Node.Description,
                e.Node.NodeType.Name,
                e.Device.Address,
                e.Device.PointAlias,
                MatrixDataCache.UsePanelDescriptions ? e.DeviceDescription.DefaultIfEmpty() : e.Device.Description.DefaultIfEmpty(),
                e.Device.DeviceType.Description.Translate(e.Device.DeviceType.NumDescription),
				e.Device.Icons.FirstOrDefault()?.Screens.FirstOrDefault()?.Screen.GetScreenPath()?? string.Empty);

            // Only events that passed IsWrittenToHistory reach the writer.
            hist.Write(rec);
        }

        #endregion Other Methods
	}
}
